/*
 * Keypad model. TenkeyInput appends digits to input_text up to input_max and lights one display
 * sprite per digit. The entry is compared with answer_text on request or, with autocheck, once the
 * limit is reached; a match invokes clear and a mismatch invokes faild.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;

public class St04_Input : MonoBehaviour
{
    public string input_text { get; set; }
    public int input_cnt { get; set; }

    public GameObject[] tenkey_obj;

    public GameObject[] display_num;
    public string answer_text;
    public int input_max;
    public bool autocheck = false;

    [SerializeField]
    private UnityEvent clear;
    [SerializeField]
    private UnityEvent faild;

    public void TenkeyInput(int num)
    {
        // The codes 100 and 101 mean check and reset; any other num is appended as decimal text. A
        // digit past input_max is dropped, but with autocheck it still triggers another check.
        // Example: with input_max 4 and autocheck on, pressing 1, 2, 3, 4 gives "1234" and a
        // check.
        if(num == 100)
        {
            TenkeyCheck();
        }
        else if(num == 101)
        {
            TenkeyReset();
        }
        else
        {
            if (input_cnt < input_max)
            {
                input_cnt++;
                input_text += num;
                NumberDisplay();
            }

            if(autocheck && input_cnt == input_max)
            {
                TenkeyCheck();
            }
        }
    }

    public void TenkeyReset()
    {
        input_cnt = 0;
        input_text = String.Empty;
        for (int i = 0; i < display_num.Length; i++)
        {
            display_num[i].GetComponent<SpriteRenderer>().enabled = false;
        }
    }

    public void TenkeyCheck()
    {
        if(input_text == answer_text)
        {
            clear.Invoke();
        }
        else
        {
            // With autocheck the entry is cleared before faild runs; without it, the wrong digits
            // stay until a reset.
            if (autocheck)
            {
                TenkeyReset();
            }
            faild.Invoke();
        }
    }

    private void NumberDisplay()
    {
        if (display_num.Length > 0)
        {
            for (int i = 0; i < display_num.Length; i++)
            {
                display_num[i].GetComponent<SpriteRenderer>().enabled = false;
            }
            // Lights the first input_cnt sprites, so display_num needs at least input_max entries.
            for (int i = 0; i < input_cnt; i++)
            {
                int input_num = int.Parse(input_text.Substring(i, 1));
                display_num[i].GetComponent<SpriteRenderer>().enabled = true;
            }
        }
    }
}
