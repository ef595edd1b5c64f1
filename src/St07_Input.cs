/*
 * Holds a row of cycling inputs that together form a combination lock. Each ToggleInput call
 * advances one element's value, wrapping at input_max, and redraws that element according to mode
 * as a sprite frame, colour, position or rotation. ToggleCheck joins all the values into a digit
 * string, compares it with answer_text, and invokes clear or faild. After one success it disables
 * the input colliders and returns early on later checks.
 */
using UnityEngine;
using UnityEngine.Events;

public class St07_Input : MonoBehaviour
{
    /// <summary> Mode </summary>
	public enum Mode
    {
        Sprite,
        Color,
        Position,
        Rotation
    }

    /// <summary> 入力 配列 </summary>
    public int[] input_num { get; set; }
    /// <summary> Mode </summary>
    [SerializeField] private Mode mode;
    /// <summary> 　入力　番号 </summary>
    [SerializeField] private GameObject[] input_objs;
    /// <summary> 変化　スプライト </summary>
    [SerializeField] private SpriteController[] change_sprt;
    /// <summary> 変化　位置 </summary>
    [SerializeField] private Vector3[] change_transform;
    /// <summary> 変化　色 </summary>
    [SerializeField] private Color[] change_color;
    /// <summary> 正解　テキスト</summary>
    public string answer_text;
    /// <summary> 入力　最大数 </summary>
    public int input_max;
    /// <summary> オート　チェック</summary>
    public bool autocheck;
    /// <summary>
    /// Once true, ToggleCheck returns at once, so clear never fires twice.
    /// </summary>
    private bool clear_flg;   //　クリア　した　フラグ
    /// <summary>
    /// The clear event is invoked on a match and the faild event on each mismatch.
    /// </summary>
    [SerializeField] UnityEvent clear;
    [SerializeField] UnityEvent faild;



    void Start()
    {
        // One value per input object, all starting at 0. Calling ToggleInput before Start has run
        // would find this array null.
        input_num = new int[input_objs.Length];
    }


    public void ToggleInput(int num)
    {
        // The codes 100 and 101 are commands for check and reset, not element indices.
        if ( num == 100 )
        {
            ToggleCheck();
        }
        else if( num == 101 )
        {
            TenkeyReset();
        }
        else
        {
            // Values wrap to 0 after input_max - 1. With input_max 4 a value cycles 0, 1, 2, 3, 0.
            // In Color, Position and Rotation modes, change_color or change_transform needs at
            // least input_max entries.
            if ( input_num[num] == input_max - 1 )
            {
                input_num[num] = 0;
            }
            else
            {
                input_num[num] += 1;
            }
            ToggleElement(num);

            if( autocheck )
            {
                ToggleCheck();
            }
        }
    }


    private void ToggleElement( int num)
    {
        if (mode == Mode.Sprite)
        {
            SpriteController spt =  input_objs[num].GetComponent<SpriteController>(); 
            spt.ChangeNum(input_num[num]);
        }
        else if (mode == Mode.Color)
        {
            SpriteRenderer spt = input_objs[num].GetComponent<SpriteRenderer>();
            spt.color = change_color[input_num[num]];
        }
        else if (mode == Mode.Position)
        {
            Transform trans = input_objs[num].transform;
            trans.localPosition = change_transform[input_num[num]];
        }
        else if (mode == Mode.Rotation)
        {
            Transform trans = input_objs[num].transform;
            trans.localEulerAngles = change_transform[input_num[num]];
        }
    }


    public void TenkeyReset()
    {
        for ( int i = 0; i < input_num.Length; i ++)
        {
            input_num[i] = 0;
        }

        for ( int i = 0; i < input_objs.Length; i ++ )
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


    public void ToggleCheck()       //　チェック
    {
        string num = string.Empty;

        if ( clear_flg )
        {
            return;
        }

        for ( int i = 0; i < input_num.Length; i ++)
        {
            // Values are appended as decimal text: {1, 0, 3} gives "103". A value of 10 or more
            // adds two characters, which answer_text has to match.
            num += input_num[i]; 
        }

        if( num == answer_text )
        {
            for ( int i = 0; i < input_objs.Length; i++ )
            {
                // Input objects without a collider are skipped rather than failing.
                if( input_objs[i].GetComponent<Collider>() != null )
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
