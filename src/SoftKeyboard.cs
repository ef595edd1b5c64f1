/*
 * Builds an answer in a label from soft-key taps and checks it. Start shows the placeholder, and
 * the first TextInput after Start or InitInput clears it before appending. TextCheck fires clear
 * on an exact match with any answer_text entry, or faild otherwise.
 */
using UnityEngine;
using UnityEngine.Events;

public class SoftKeyboard : MonoBehaviour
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
        AudioController.Play("input_03");

        // Trailing newlines, spaces and full-width spaces are stripped, so a key made only of
        // these adds nothing.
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
            if (input_label.text == answer_text[i] && clear != null)
            {
                clear.Invoke();
                return;
            }
        }

        if(faild != null)
        {
            faild.Invoke();
            // The reset to the placeholder happens only after a failure, and only when faild is
            // assigned.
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
