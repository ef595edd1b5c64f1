/*
 * Runs another puzzle stage as a GameManager subclass built the same way: Gimmic sends tapped
 * object names to pickup and use handlers. Progress lives in the inherited flags, the item list,
 * book_clear, and which scene objects and colliders are active. The first back press moves the
 * balloon. Pickups of the box, key, ribbon and book then lead to a book code panel and a numeric
 * pad driven through St04_Input. Solving the numeric pad makes the box openable, and opening it
 * starts the clear sequence that TapBtnAction and BackBtnAction advance through clear_flg.
 */
using System.Collections;
using UnityEngine;

public class Manager06 : GameManager
{
    /// <summary>
    /// Tool panel fades, cached in Awake and used by Start and ClearEvent.
    /// </summary>
    private UI_Fade top_fade;
    private UI_Fade bottom_fade;

    public TweenAlpha clear_effect;

    public TweenAlpha st06_up_ring;

    public GameObject st06_cutter;      // cutter

    public GameObject st06_balloon;     // balloon

    /// <summary>
    /// BalloonMove tweens this together with st06_balloon.
    /// </summary>
    public GameObject st06_balloon_updown;
    public GameObject st06_lock;
    /// <summary>
    /// OpenLockMove plays its TweenAlpha and only then enables its collider.
    /// </summary>
    public GameObject sc05_move;
    /// <summary>
    /// Index 0 is the open box and index 1 the closed box; St06_Box_Open keeps one active and the
    /// other inactive.
    /// </summary>
    public GameObject[] st06_box_open;
    public GameObject st06_key;

    public GameObject st06_ribbon;
    public GameObject st06_book;

    public GameObject st06_box;

    public GameObject st06_input_obj;
    /// <summary>
    /// Numeric pad whose TenkeyInput, TenkeyCheck and TenkeyReset are called by the pad handlers
    /// below.
    /// </summary>
    public St04_Input st06_input;

    public GameObject[] st06_input_btns;

    /// <summary>
    /// Code panel for the book's hint page. A tap on the hint page shows it, and either outcome
    /// hides it.
    /// </summary>
    public GameObject st06_input_obj_02;
    /// <summary>
    /// Stays false until InputClear02. It decides whether tapping the hint page opens the code
    /// panel or shows the opened book.
    /// </summary>
    bool book_clear;

    protected override void Awake()
    {
        base.Awake();

        top_fade = ui.tool.top.obj.GetComponent<UI_Fade>();
        bottom_fade = ui.tool.bottom.obj.GetComponent<UI_Fade>();

        top_fade.Init(0);
        bottom_fade.Init(0);
    }

    protected override IEnumerator Start()
    {
        // Waits for the base start-up before fading in the stage.
        yield return StartCoroutine(base.Start());

        AudioController.PlayMusic("stage");

        yield return StartCoroutine(ui.top_fade.FadeOut(2, 1));

        ui.tool.top.obj.SetActive(true);
        ui.tool.bottom.obj.SetActive(true);

        StartCoroutine(top_fade.FadeIn(1, 0));
        yield return StartCoroutine(bottom_fade.FadeIn(1, 0));

        AdsBanner(true);

        ScreenActive(true);
        ui.tool.move.obj.SetActive(true);
        ScreenActive(true);

        UpscreenShow("TextUp", "upscreen");
        TextShow("Intro_01", -1);
    }

    protected override void StageUpdate()
    {
        base.StageUpdate();
    }

    protected override void Gimmic(Transform obj3d = null, Transform obj2d = null)
    {
        base.Gimmic(obj3d, obj2d);

        string _objname3d = string.Empty;
        string _objname2d = string.Empty;

        if (obj3d != null)
        {
            _objname3d = obj3d.name;

            // Names with no case below do nothing.
            switch (_objname3d)
            {
                case "St06_Box_Open":
                    St06_Box_Open(false, true);
                    break;

                // The closed box's collider is enabled by OpenLockBox, so this clear path opens
                // only after the numeric pad is solved.
                case "St06_Box_Close":
                    TextClose();
                    St06_Box_Open(true, true);
                    StartCoroutine(ClearEvent());
                    break;

                case "St06_Box":
                    GetBox();
                    break;

                case "St06_Key":
                    GetKey();
                    break;

                case "St06_Ribbon":
                    GetRibbon();
                    break;

                case "Sc03_Up_Hint":
                    UseRibbon();
                    break;

                case "St06_Lock":
                    UseKey();
                    break;

                case "St06_Book":
                    GetBook();
                    break;

                case "St06_Hint_Page":
                    // Before the book is solved, EventMode is turned on and the code panel shown;
                    // InputClear02 turns EventMode off again. Afterwards the tap goes straight to
                    // the opened book.
                    if (!book_clear)
                    {
                        EventMode(true);
                        st06_input_obj_02.SetActive(true);
                    }
                    else
                    {
                        TextClose();
                        UpscreenClose();
                        UpscreenShow("St06_Open_Book", "upscreen");
                    }
                    break;

                case "St06_Input":
                    TextClose();
                    break;

                case "Sc10_Up_Switch":
                    TextShow("Stage", 8);
                    break;
            }
        }

        // No 2D object names are handled.
        if (obj2d != null)
        {
            _objname2d = obj2d.name;
            switch (_objname2d)
            {
            }
        }
    }

    public override void TapBtnAction()
    {
        base.TapBtnAction();

        // The gimmic tag of the current text picks which clear animation a tap starts.
        switch (ui.text.text_gimmic)
        {
            case "event_01":
                StartCoroutine(ClearEvent2());
                break;

            case "event_02":
                StartCoroutine(ClearEvent3());
                break;

            default:
                break;
        }
    }

    public override void BackBtnAction()
    {
        base.BackBtnAction();

        // The first press ends the intro and moves the balloon. Later presses follow clear_flg: 1
        // becomes 2 and starts ClearEvent4, and 2 starts StageClear.
        if (intro_flg == 0)
        {
            intro_flg = 1;
            StartCoroutine(BalloonMove());
        }
        else if (clear_flg == 1)
        {
            clear_flg = 2;
            StartCoroutine(ClearEvent4());
        }
        else if (clear_flg == 2)
        {
            StartCoroutine(StageClear());
        }
    }

    public override void LocationEvent(int screen_num)
    {
        base.LocationEvent(screen_num);

        switch (screen_num)
        {
            default:
                break;
        }
    }

    /// <summary>
    /// The balloon is hidden together with the box it holds.
    /// </summary>
    public void GetBox()
    {
        st06_balloon.SetActive(false);
        st06_box.SetActive(false);

        ItemGet("item_box_03", true);

        UpscreenClose();
        UpscreenShow("item_box_03", "item");

        TextShow("Item", 0);
    }

    /// <summary>
    /// The ribbon only appears once the key is taken.
    /// </summary>
    public void GetKey()
    {
        st06_key.SetActive(false);
        st06_ribbon.SetActive(true);

        ItemGet("item_key_02", true);

        UpscreenClose();
        UpscreenShow("item_key_02", "item");

        TextShow("Item", 2);
    }

    /// <summary>
    /// item_box_03 is replaced by item_box_04 in the item list before the ribbon is granted.
    /// </summary>
    public void GetRibbon()
    {
        st06_ribbon.SetActive(false);

        ItemUse("item_box_03");
        ItemGet("item_box_04", false);

        ItemGet("item_ribbon_01", true);

        UpscreenClose();
        UpscreenShow("item_ribbon_01", "item");

        TextShow("Item", 4);
    }

    public void GetBook()
    {
        st06_book.SetActive(false);

        ItemGet("item_book_01", true);

        UpscreenClose();
        UpscreenShow("item_book_01", "item");

        TextShow("Item", 6);
    }

    /// <summary>
    /// Three outcomes: with the ribbon, it is used and the hat is shown on both screens; without it
    /// but with the hat already placed, the text is just closed; otherwise the tap does nothing.
    /// </summary>
    public void UseRibbon()
    {
        if (item.item_state.Contains("item_ribbon_01"))
        {
            ItemUse("item_ribbon_01");

            AudioController.Play("rope_01");

            screen.sc03_hat_02.SetActive(true);
            up_screen.sc03_hat_02[0].SetActive(true);
            up_screen.sc03_hat_02[1].SetActive(true);

            TextShow("Stage", 0);
        }
        else if (screen.sc03_hat_02.activeSelf)
        {
            TextClose();
        }
    }

    public void UseKey()
    {
        if (item.item_state.Contains("item_key_02"))
        {
            ItemUse("item_key_02");
            // OpenLockMove opens the shutter once the key is used.
            StartCoroutine(OpenLockMove());
        }
        else
        {
            TextShow("Common_01", 0);
        }
    }

    public void InputAction01(int num)
    {
        StartCoroutine(InputEvent01(num));
    }

    public void InputClear01()
    {
        StartCoroutine(OpenLockBox());
    }

    public void InputFaild01()
    {
        StartCoroutine(FaildEvent());
    }

    /// <summary>
    /// Button index 5 triggers the pad's check; any other index is passed to TenkeyInput. All
    /// colliders stay off during the 0.1 second flash. Example: pressing 2 then 5 sends 2 and then
    /// checks.
    /// </summary>
    private IEnumerator InputEvent01(int num)
    {
        AudioController.Play("input_02");

        for (int i = 0; i < st06_input_btns.Length; i++)
        {
            st06_input_btns[i].GetComponent<Collider>().enabled = false;
        }

        st06_input_btns[num].GetComponent<SpriteRenderer>().enabled = true;

        yield return new WaitForSeconds(0.1f);

        st06_input_btns[num].GetComponent<SpriteRenderer>().enabled = false;

        for (int i = 0; i < st06_input_btns.Length; i++)
        {
            st06_input_btns[i].GetComponent<Collider>().enabled = true;
        }

        if (num == 5)
        {
            st06_input.TenkeyCheck();
        }
        else
        {
            st06_input.TenkeyInput(num);
        }
    }

    /// <summary>
    /// After a 1 second pause under EventMode, the pad is reset before the failure text is shown.
    /// </summary>
    private IEnumerator FaildEvent()
    {
        EventMode(true);

        yield return new WaitForSeconds(1);

        EventMode(false);

        st06_input.TenkeyReset();

        TextShow("Common_01", 4);
    }

    /// <summary>
    /// Marks the book solved so later hint page taps show the opened book directly. It also ends
    /// the EventMode started by the hint page tap.
    /// </summary>
    public void InputClear02()
    {
        book_clear = true;
        st06_input_obj_02.SetActive(false);

        EventMode(false);

        UpscreenClose();
        UpscreenShow("St06_Open_Book", "upscreen");
        TextShow("Stage", 6);
    }

    /// <summary>
    /// Hides the panel and shows a failure text. book_clear stays false, so tapping the hint page
    /// again reopens the panel.
    /// </summary>
    public void InputFaild02()
    {
        EventMode(true);
        st06_input_obj_02.SetActive(false);

        EventMode(false);

        TextShow("Stage", 4);
    }

    

    /// <summary>
    /// Passing open as true shows index 0 and hides index 1; false does the reverse.
    /// </summary>
    public void St06_Box_Open(bool open, bool sound = true)
    {
        if (sound)
        {
            AudioController.Play("put_01");
        }

        st06_box_open[0].SetActive(open);
        st06_box_open[1].SetActive(!open);
    }

    /// <summary>
    /// Both TweenPositions start together. The sound plays 2.5 seconds in, and EventMode is held
    /// for one more second.
    /// </summary>
    IEnumerator BalloonMove()
    {
        EventMode(true);

        st06_balloon.GetComponent<TweenPosition>().PlayForward();
        st06_balloon_updown.GetComponent<TweenPosition>().PlayForward();

        yield return new WaitForSeconds(2.5f);

        AudioController.Play("gasa_01");

        yield return new WaitForSeconds(1);

        EventMode(false);
    }

    /// <summary>
    /// The collider on sc05_move is enabled, and the shutter on the main screen hidden, only after
    /// the 2 second fade, so the move target cannot be used mid-animation.
    /// </summary>
    IEnumerator OpenLockMove()
    {
        EventMode(true);

        AudioController.Play("unlock_01");

        yield return new WaitForSeconds(1);

        AudioController.Play("shutter_01");

        UpscreenClose();
        sc05_move.GetComponent<TweenAlpha>().PlayForward();

        yield return new WaitForSeconds(2);

        EventMode(false);

        UpscreenShow("TextUp", "upscreen");
        TextShow("Stage", 2);

        sc05_move.GetComponent<Collider>().enabled = true;

        screen.sc05_shutter.SetActive(false);
    }

    /// <summary>
    /// After the unlock sound, hides the pad and enables the closed box's collider so its Gimmic
    /// case can start the clear.
    /// </summary>
    IEnumerator OpenLockBox()
    {
        EventMode(true);

        AudioController.Play("unlock_01");

        yield return new WaitForSeconds(1);

        EventMode(false);

        st06_input_obj.SetActive(false);

        st06_box_open[1].GetComponent<Collider>().enabled = true;

        UpscreenClose();
        UpscreenShow("item_box_04", "upscreen");

        TextShow("Common_01", 2);
    }

    /// <summary>
    /// Sets clear_flg to 1 for BackBtnAction. Both panels fade out; the bottom one returns almost
    /// at once with its limiter lowered, and then the ring is shown.
    /// </summary>
    IEnumerator ClearEvent()
    {
        clear_flg = 1;

        btn.top_limiter = true;
        btn.bottom_limiter = true;

        ScreenActive(false);

        StartCoroutine(top_fade.FadeOut(1.5f, 1));
        yield return StartCoroutine(bottom_fade.FadeOut(1.5f, 1));
        yield return StartCoroutine(bottom_fade.FadeIn(0.01f, 0));

        btn.bottom_limiter = false;

        UpscreenClose();
        UpscreenShow("St06_Ring", "upscreen");
        TextShow("Clear", 0);
    }

    IEnumerator ClearEvent2()
    {
        EventMode(true);

        clear_effect.PlayForward();

        yield return new WaitForSeconds(2);

        EventMode(false);

        TextShow("Clear", 6);
    }

    /// <summary>
    /// Reverses ClearEvent2's effect while the ring fades in on the up screen.
    /// </summary>
    IEnumerator ClearEvent3()
    {
        EventMode(true);

        AudioController.Play("stage_clear");

        clear_effect.PlayReverse();
        st06_up_ring.PlayForward();

        yield return new WaitForSeconds(2);

        EventMode(false);

        TextShow("Clear", 10);
    }

    /// <summary>
    /// Started when BackBtnAction moves clear_flg from 1 to 2.
    /// </summary>
    IEnumerator ClearEvent4()
    {
        EventMode(true);

        ChangeWindowMode(1);

        AudioController.StopMusic(2);
        yield return StartCoroutine(ui.mid_fade.FadeIn(2, 0));

        yield return new WaitForSeconds(1);

        EventMode(false);

        UpscreenShow("TextUp", "upscreen");

        TextShow("Joint", 0);
    }

    /// <summary>
    /// Runs the clear sequence from the editor's context menu.
    /// </summary>
    [ContextMenu("Test")]
    public void Test()
    {
        StartCoroutine(ClearEvent());
    }
}
