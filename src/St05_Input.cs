/*
 * Keeps the state of a combination lock made of several elements. Each press steps one element's
 * value from 0 up to input_max - 1 and back to 0. The element's look is then updated in the way
 * chosen by mode. ToggleCheck joins the values into a digit string and compares it with
 * answer_text. A match raises the clear event once; a mismatch raises faild.
 */
using UnityEngine;
using UnityEngine.Events;

public class St05_Input : MonoBehaviour
{
    [SerializeField] Mode mode;
    public enum Mode { Sprite, Color, Position, Rotation }

    [SerializeField] GameObject[] input_objs;
    [SerializeField] SpriteController[] change_sprt;
    /// <summary>
    /// Indexed by an element's value. Position uses only the y of each entry, while Rotation uses
    /// the whole vector as Euler angles. The array used by the current mode needs at least
    /// input_max entries.
    /// </summary>
    [SerializeField] Vector3[] change_transform;
    [SerializeField] Color[] change_color;

    public string answer_text;
    public int input_max;

    /// <summary>
    /// When true, every element press is checked immediately, with no separate confirm.
    /// </summary>
    public bool autocheck;

    /// <summary>
    /// Set after the first match, so that ToggleCheck does nothing afterwards.
    /// </summary>
    bool clear_flg;
    [SerializeField] UnityEvent clear;
    [SerializeField] UnityEvent faild;

    /// <summary>
    /// Holds one value per input_objs entry and is allocated in Start, so it is null until Start
    /// runs.
    /// </summary>
    public int[] input_num { get; set; }

    void Start ()
    {
        input_num = new int[input_objs.Length];
	}

    /// <summary>
    /// The values 100 and 101 are commands; any other num is an element index. Example with
    /// input_max 3: presses take an element through 0, 1, 2 and back to 0.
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
    void ToggleElement(int num)
    {
        if (mode == Mode.Sprite)
        {
            SpriteController spr = input_objs[num].GetComponent<SpriteController>();

            spr.ChangeNum(input_num[num]);
        }

        if (mode == Mode.Color)
        {
            SpriteRenderer spr = input_objs[num].GetComponent<SpriteRenderer>();
           
            spr.color = change_color[input_num[num]];
        }

        if (mode == Mode.Position)
        {
            Transform tf = input_objs[num].transform;

            // Only y changes; x and z keep the element's current local position.
            tf.localPosition = new Vector3(tf.localPosition.x, change_transform[input_num[num]].y, tf.localPosition.z);
        }

        if (mode == Mode.Rotation)
        {
            Transform tf = input_objs[num].transform;

            tf.localEulerAngles = change_transform[input_num[num]];
        }
    }

    public void TenkeyReset()
    {
        // Every value is zeroed first, then every element is redrawn for value 0.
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

            if (mode == Mode.Color)
            {
                input_objs[i].GetComponent<SpriteRenderer>().color = change_color[0];
            }

            if (mode == Mode.Position)
            {
                Transform tf = input_objs[i].transform;
                // input_num[0] is already 0 here, so every element takes change_transform[0].y.
                tf.localPosition = new Vector3(tf.localPosition.x, change_transform[input_num[0]].y, tf.localPosition.z);

            }

            if (mode == Mode.Rotation)
            {
                input_objs[i].transform.localEulerAngles = change_transform[0];
            }
        }
    }

    public void ToggleCheck()
    {
        string _str = string.Empty;

        if (clear_flg) return;

        // Example: the values 2, 0 and 7 give "207". A value of 10 or more adds two characters.
        for (int i = 0; i < input_num.Length; i++)
        {
            _str += input_num[i];
        }

        if (_str == answer_text)
        {
            // The elements' colliders are disabled before clear fires, so a solved lock takes no
            // more taps.
            for(int i=0; i < input_objs.Length; i++)
            {
                if(input_objs[i].GetComponent<Collider>() != null)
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
