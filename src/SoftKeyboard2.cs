/*
 * Works like SoftKeyboard but plays a different key sound. Taps append trimmed text after the
 * placeholder is cleared once, and TextCheck invokes clear on the first exact match or faild
 * otherwise.
 */
using UnityEngine;
using UnityEngine.Events;

public class SoftKeyboard2 : MonoBehaviour
{
    public UILabel input_label;//ソフトキーボード
    public string init_text;//初期設定テキスト
    public bool reset_flg;//初期設定テキストに戻す
    public string[] answer_text;//回答設定テキスト

    bool init_flg;

    [SerializeField]
    UnityEvent clear;
    [SerializeField]
    UnityEvent faild;

    void Start()
    {
        init_flg = true;
        input_label.text = init_text;
    }

    //ソフトキーボードのClickスクリプト
    //文字を反映させる
    public void TextInput(string text)
    {
        AudioController.Play("btn_tap");

        string trim_text = text.TrimEnd('\n', ' ', '　');//改行文字、空白文字、全角空白文字の削除

        if (init_flg)
        {
            init_flg = false;
            input_label.text = string.Empty;
        }

        input_label.text += trim_text;
    }

    //ソフトキーボードの決定ボタンのスクリプト
    //正解かどうか見る
    public void TextCheck()
    {
        for (int i = 0; i < answer_text.Length; i++)
        {
            // The comparison is exact and ordinal, so case and inner spaces must match an entry.
            if (input_label.text == answer_text[i] && clear != null)
            {
                clear.Invoke();
                return;
            }
        }

        if(faild != null)
        {
            faild.Invoke();
            // With reset_flg set, a wrong answer restores the placeholder, and the next tap clears
            // it again.
            if (reset_flg) InitInput();
        }
    }

    //初期化
    public void InitInput()
    {
        init_flg = true;
        input_label.text = init_text;
    }
}
