/*
 * Keeps inspector-assigned references to a top bar, a bottom bar, and two button groups (move and
 * action), and switches which of them are visible. Init first positions the bars through
 * ToolderSetting, then hides every group and the bottom text frame. Callers reveal parts later
 * through ChangeBtnMode, ChangeBtnAction and ChangeBtnMove. Bar positions are absolute anchor
 * offsets on each bar's UI2DSprite, shifted by per-device values from Act.ActData and the
 * "use_terminal" preference. RePosition overwrites those anchors with fixed values.
 */
using UnityEngine;
using UnityEngine.UI;

/* ツールバークラス */
public class UI_Toolbar : MonoBehaviour {
    public GameObject obj;

    public TopToolbar top;
    public BottomToolbar bottom;

    public BtnMove move;
    public BtnAction action;

    // 上部表示ツールバー
    [System.Serializable]
    public struct TopToolbar {
        /// <summary>
        /// Root of the top bar. Init hides it, and ToolderSetting and RePosition move its
        /// UI2DSprite anchors.
        /// </summary>
        public GameObject obj;
        public GameObject menu;
        public GameObject hint;
        public GameObject location_frame;

        /// <summary>
        /// ChangeLocationLabel writes this label, and ChangeLocationText drives location_text.
        /// </summary>
        public UILabel location_label;
        public UI_SpriteController location_text;
    }
    // 下部表示ツールバー
    [System.Serializable]
    public struct BottomToolbar {
        /// <summary>
        /// Init hides this root and, separately, text_frame. Its UI2DSprite anchors are moved like
        /// the top bar's.
        /// </summary>
        public GameObject obj;
        public GameObject text_frame;
        public GameObject chara_frame;
    }
    // 移動ボタン群
    [System.Serializable]
    public struct BtnMove {
        /// <summary>
        /// ChangeBtnMode toggles this root. ChangeBtnMove picks which of the three buttons inside
        /// it are active.
        /// </summary>
        public GameObject obj;
        public GameObject btn_left;
        public GameObject btn_right;
        public GameObject btn_center;
    }
    // アクションボタン群
    [System.Serializable]
    public struct BtnAction {
        /// <summary>
        /// ChangeBtnMode toggles this root, and ChangeBtnAction picks which of the three buttons is
        /// active.
        /// </summary>
        public GameObject obj;
        public GameObject btn_tap;
        public GameObject btn_back;
        public GameObject btn_close;
    }

    /* 初期化処理 */
    public void Init() {
        // Anchors are set before the bars are hidden, so they are already placed when the bars are
        // shown later.
        ToolderSetting();
        top.obj.SetActive(false);
        bottom.obj.SetActive(false);
        move.obj.SetActive(false);
        action.obj.SetActive(false);
        bottom.text_frame.SetActive(false);
    }

    // ツールバーの位置を端末毎に調整
    public void ToolderSetting()
    {
        // Device offsets, in the same units as the anchor values below. The top offset is negated,
        // and the bottom offset is added.
        int top_dif = Act.ActData.GetInt("tool_top");
        int bottom_dif = Act.ActData.GetInt("tool_bottom");
        UI2DSprite t = top.obj.GetComponent<UI2DSprite>();
        UI2DSprite b = bottom.obj.GetComponent<UI2DSprite>();
        UI2DSprite bm = move.obj.GetComponent<UI2DSprite>();
        UI2DSprite ba = action.obj.GetComponent<UI2DSprite>();

        //タイトル画面の場合はタイトルスタートの位置へ
        if(GameManager.Instance.stage_num == -1)
        {
            // This gives a 192-unit top bar and a 320-unit bottom bar. This is not an else branch:
            // when use_terminal matches smartphone or and_tablet, the block below overwrites these
            // four anchors.
            t.topAnchor.absolute = 0;
            t.bottomAnchor.absolute = -192;
            b.topAnchor.absolute = 320;
            b.bottomAnchor.absolute = 0;
        }

        if (PlayerPrefs.GetString("use_terminal", "smartphone") == "smartphone") {
            // Example: top_dif 40 gives top -40 and bottom -232, keeping the 192 height.
            // bottom_dif 30 gives bottom 30 and top 350, keeping 320. An unset preference counts
            // as "smartphone".
            t.topAnchor.absolute = -1 * top_dif;
            t.bottomAnchor.absolute = -192 + -1 * top_dif;
            b.topAnchor.absolute = (320 + bottom_dif);
            b.bottomAnchor.absolute = bottom_dif;
        }

        else if (PlayerPrefs.GetString("use_terminal", "smartphone") == "and_tablet")
        {
            // Uses the same arithmetic as the smartphone branch.
            t.topAnchor.absolute = -1 * top_dif;
            t.bottomAnchor.absolute = -192 + -1 * top_dif;
            b.topAnchor.absolute = (320 + bottom_dif);
            b.bottomAnchor.absolute = bottom_dif;
        }

        else if (PlayerPrefs.GetString("use_terminal", "smartphone") == "ios_tablet")
        {
            // ipadはアンドロイドタブレットと全然違うサイズなのでそれにあわせる
            bottom_dif = Act.ActData.GetInt("tool_bottom_ipad");

            // Only the bottom bar moves, using the iPad offset. The top bar keeps whatever anchors
            // it already had.
            b.topAnchor.absolute = (320 + bottom_dif);
            b.bottomAnchor.absolute = bottom_dif;

        }


    }

    /* ボタンモード切替 */
    public void ChangeBtnMode(string mode) {
        // Any other mode string leaves both groups unchanged.
        if (mode == "action") {
            move.obj.SetActive(false);
            action.obj.SetActive(true);
        } else if (mode == "move") {
            move.obj.SetActive(true);
            action.obj.SetActive(false);
        }
    }

    /* ボタンモード切替：アクション系 */
    public void ChangeBtnAction(string btn_name) {
        // Hiding all three first leaves at most one visible. An unknown name leaves none visible.
        action.btn_tap.SetActive(false);
        action.btn_back.SetActive(false);
        action.btn_close.SetActive(false);

        if (btn_name == "tap") {
            action.btn_tap.SetActive(true);
        } else if (btn_name == "back") {
            action.btn_back.SetActive(true);
        } else if (btn_name == "close") {
            action.btn_close.SetActive(true);
        }
    }

    /* ボタンモード切替：移動系 */
    public void ChangeBtnMove(int screen_num) {
        // Reset first, so a screen_num outside 0–10 leaves every move button hidden.
        move.btn_left.SetActive(false);
        move.btn_right.SetActive(false);
        move.btn_center.SetActive(false);

        switch (screen_num) {
            case 0:
                move.btn_center.SetActive(true);
                break;
            case 1:
                move.btn_left.SetActive(true);
                move.btn_right.SetActive(true);
                break;
            case 2:
                move.btn_right.SetActive(true);
                break;
            case 3:
                move.btn_center.SetActive(true);
                break;
            case 4:
                move.btn_left.SetActive(true);
                // The right button appears only past stage 2 or on title (-1). Stage 2 shows left
                // only, and stage 3 shows both.
                if (GameManager.Instance.stage_num > 2 || GameManager.Instance.stage_num == -1) {
                    move.btn_right.SetActive(true);
                }
                break;
            case 5:
                move.btn_left.SetActive(true);
                move.btn_right.SetActive(true);
                break;
            case 6:
                move.btn_center.SetActive(true);
                break;
            case 7:
                move.btn_center.SetActive(true);
                break;
            case 8:
                move.btn_left.SetActive(true);
                // Same rule as screen 4 with threshold 7: stage 7 shows left only, and stage 8
                // shows both.
                if (GameManager.Instance.stage_num > 7 || GameManager.Instance.stage_num == -1) {
                    move.btn_right.SetActive(true);
                }
                break;
            case 9:
                move.btn_left.SetActive(true);
                break;
            case 10:
                move.btn_center.SetActive(true);
                break;
            default:
                break;
        }
    }

    /* 現在地ラベル切替 */
    public void ChangeLocationLabel(string name) {
        top.location_label.text = name;
    }

    /* 現在地テキスト切替 */
    public void ChangeLocationText(int num) {
        // The number is handed to UI_SpriteController.ChangeNum.
        top.location_text.ChangeNum(num);
    }

    /* 寄りだったツールバー位置調整 */
    public void RePosition() {

        UI2DSprite t = top.obj.GetComponent<UI2DSprite>();
        UI2DSprite b = bottom.obj.GetComponent<UI2DSprite>();
        UI2DSprite bm = move.obj.GetComponent<UI2DSprite>();
        UI2DSprite ba = action.obj.GetComponent<UI2DSprite>();
        // Fixed values that ignore device offsets: the top bar spans 0 to -256 and the bottom bar
        // spans 0 to 256. Calling ToolderSetting again reapplies the offsets.
        t.topAnchor.absolute = 0;
        t.bottomAnchor.absolute = -192 - 64;
        b.topAnchor.absolute = 64 + 192;
        b.bottomAnchor.absolute = 0;

    }
}
