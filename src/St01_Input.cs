/*
 * Holds a row of input elements, each cycling through input_max values and showing its value as a
 * sprite, color, position or rotation according to mode. ToggleInput changes one value or runs a
 * reset or check. ToggleCheck joins the values into a string and compares it with answer_text,
 * firing clear once on a match and faild otherwise.
 */
using UnityEngine;
using UnityEngine.Events;

public class St01_Input : MonoBehaviour
{
    public enum Mode
    {
        Sprite = 0,
        Color = 1,
        Position = 2,
        Rotation = 3
    }
    [SerializeField]
    Mode mode;
    [SerializeField]
    GameObject[] input_objs;
    [SerializeField]
    SpriteController[] change_sprt;
    [SerializeField]
    Vector3[] change_transform;
    [SerializeField]
    Color[] change_color;
    /// <summary>
    /// Sized to input_objs in Start, so ToggleInput and ToggleCheck need Start to have run first.
    /// </summary>
    public int[] input_num { get; set; }
    public string answer_text;
    public int input_max;
    public bool autocheck;
    /// <summary>
    /// Once set, ToggleCheck returns at once, so clear fires at most once.
    /// </summary>
    bool clear_flg;

    [SerializeField]
    UnityEvent clear;
    [SerializeField]
    UnityEvent faild;

    void Start()
    {
        input_num = new int[input_objs.Length];
    }

    /// <summary>
    /// 100 runs a check, 101 resets, and any other value is an element index. Values wrap, so with
    /// input_max 4 an element goes 0, 1, 2, 3, 0.
    /// </summary>
    public void ToggleInput(int num)
    {
        if (num == 100)
        {
            ToggleCheck();
        }
        else if (num == 101)
        {
            TenkeyReset();
        }
        else
        {
            if (input_num[num] == input_max - 1)
            {
                input_num[num] = 0;
            }
            else
            {
                input_num[num]++;
            }
            ToggleElement(num);

            if (autocheck)
            {
                ToggleCheck();
            }
        }
    }

    /// <summary>
    /// In Color, Position and Rotation modes the value indexes change_color or change_transform, so
    /// those arrays need at least input_max entries.
    /// </summary>
    void ToggleElement(int num)
    {
        if (mode == Mode.Sprite)
        {
            var obj = input_objs[num].GetComponent<SpriteController>();
            obj.ChangeNum(input_num[num]);
        }
        else if (mode == Mode.Color)
        {
            var obj = input_objs[num].GetComponent<SpriteRenderer>();
            obj.color = change_color[input_num[num]];
        }
        else if (mode == Mode.Position)
        {
            var obj = input_objs[num].transform;
            obj.localPosition = change_transform[input_num[num]];
        }
        else if (mode == Mode.Rotation)
        {
            var obj = input_objs[num].transform;
            obj.localEulerAngles = change_transform[input_num[num]];
        }
    }

    /// <summary>
    /// Sets every value to 0 and shows entry 0 of the mode's array on each element.
    /// </summary>
    public void TenkeyReset()
    {
        for (int i = 0; i < input_num.Length; i++)
        {
            input_num[i] = 0;
        }

        for (int i = 0; i < input_objs.Length; i++)
        {
            if (mode == Mode.Sprite)
            {
                input_objs[i].GetComponent<SpriteController>().ChangeNum(0);
            }
            else if (mode == Mode.Color)
            {
                input_objs[i].GetComponent<SpriteRenderer>().color = change_color[0];
            }
            else if (mode == Mode.Position)
            {
                input_objs[i].transform.localPosition = change_transform[0];
            }
            else if (mode == Mode.Rotation)
            {
                input_objs[i].transform.localEulerAngles = change_transform[0];
            }
        }
    }

    /// <summary>
    /// Values are joined digit by digit, so {1, 0, 3} gives "103"; a value of 10 or more adds two
    /// characters. On a match, colliders are turned off only on elements that have one.
    /// </summary>
    public void ToggleCheck()
    {
        string val = string.Empty;
        if (clear_flg) { return; }

        for (int i = 0; i < input_num.Length; i++)
        {
            val += input_num[i];
        }

        if (val == answer_text)
        {
            for (int i = 0; i < input_objs.Length; i++)
            {
                if (input_objs[i].GetComponent<Collider>() != null)
                {
                    input_objs[i].GetComponent<Collider>().enabled = false;
                }
            }

            clear.Invoke();
            clear_flg = true;
        }
        else
        {
            faild.Invoke();
        }
    }
}
