/*
 * Runs one puzzle stage by reacting to taps on scene objects, which it matches by their exact
 * GameObject names, and by running coroutine sequences for the intro, the unlocks and the stage
 * clear. Items chain through the stage: coffee goes into the mill, and turning the handle gives
 * the drawer. The drawer, used on the bottle, gives a second bottle and a hidden drawer_02, which
 * yields the parts. The parts open the lock box, and case_02 is swapped for the cleaner, whose use
 * on the sign starts the clear. Progress through the intro and clear steps is kept in intro_flg
 * and clear_flg, which BackBtnAction advances one step per press. A combination lock routes
 * presses through St01_Input with a debounced check.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Advertisements;

public class Manager01 : GameManager
{
    /// <summary>
    /// UI_Fade components of the top and bottom tool bars, fetched in Awake; these are separate
    /// from ui.top_fade, which Start uses for the whole-screen fade.
    /// </summary>
    UI_Fade top_fade;
    UI_Fade bottom_fade;

    /// <summary>
    /// clear_effect is played forward in ClearEvent2 and reversed in ClearEvent3, which also plays
    /// both signboard tweens.
    /// </summary>
    public TweenAlpha clear_effect;
    public TweenAlpha[] sc01_signboard;

    public GameObject st01_mill_coffee;
    public GameObject[] st01_mill_open;
    public GameObject st01_mill_handle;
    public GameObject[] st01_scale_bottle;
    public GameObject[] st01_scale;
    public GameObject st01_box;
    public GameObject st01_box_top;
    public GameObject[] st01_set_parts;
    /// <summary>
    /// Records which bottle sits on the scale: 0 none, 1 item_bottle_01, 2 item_bottle_02.
    /// UseBottles sets it, and BackBtnAction gives the bottle back and resets it to 0.
    /// </summary>
    private int use_bottle;
    public GameObject[] st01_box_open;
    public GameObject[] st01_money;
    public GameObject st01_bottle;
    public GameObject st01_coffee;
    public St01_Input st01_input;
    public GameObject st01_input_obj;
    /// <summary>
    /// Pending delayed-check coroutine from InputAction01, kept so the next press can stop it.
    /// </summary>
    IEnumerator invoke_check;

    protected override void Awake()
    {
        base.Awake();

        // The move buttons stay hidden and untappable until BackBtnAction advances intro_flg to 3.
        ui.tool.move.btn_left.GetComponent<UI2DSprite>().enabled = false;
        ui.tool.move.btn_left.GetComponent<Collider2D>().enabled = false;
        ui.tool.move.btn_right.GetComponent<UI2DSprite>().enabled = false;
        ui.tool.move.btn_right.GetComponent<Collider2D>().enabled = false;

        top_fade = ui.tool.top.obj.GetComponent<UI_Fade>();
        bottom_fade = ui.tool.bottom.obj.GetComponent<UI_Fade>();

        // Both bars start from the value 0 given to Init, and Start fades them in after the screen
        // fade.
        top_fade.Init(0.0f);
        bottom_fade.Init(0.0f);
    }

    protected override IEnumerator Start()
    {
        // Reset before base.Start on every stage load; only GetMoney sets it to "true".
        PlayerPrefs.SetString("get_money", "false");

        yield return StartCoroutine(base.Start());

        AudioController.PlayMusic("stage");
        // The tool bars are activated only after the screen fade finishes. Their two fades then
        // run in parallel, and only the bottom one is awaited because both last 1.0 s.
        yield return StartCoroutine(ui.top_fade.FadeOut(2.0f, 1.0f));

        ui.tool.top.obj.SetActive(true);
        ui.tool.bottom.obj.SetActive(true);

        StartCoroutine(top_fade.FadeIn(1.0f, 0.0f));
        yield return StartCoroutine(bottom_fade.FadeIn(1.0f, 0.0f));

        AdsBanner(true);
        ScreenActive(true);

        // The later intro pages are shown by BackBtnAction through Intro_01 and Intro_02.
        UpscreenShow("TextUp", "upscreen");
        TextShow("Intro", -1);
    }

    protected override void StageUpdate()
    {
        base.StageUpdate();
    }

    /// <summary>
    /// Dispatches on the tapped object's exact name, and names that don't match do nothing. The 2D
    /// switch has only a default case, so obj2d has no effect here beyond the base call.
    /// </summary>
    protected override void Gimmic(Transform obj3d = null, Transform obj2d = null)
    {
        base.Gimmic(obj3d, obj2d);

        string name3d = string.Empty;
        string name2d = string.Empty;

        if (obj3d != null)
        {
            name3d = obj3d.name;
            switch (name3d)
            {
                // Tapping the object named St01_Box_Open passes false, which shows
                // st01_box_open[1]; the one named St01_Box_Close passes true, which shows
                // st01_box_open[0].
                case "St01_Box_Open":
                    St01_Box_Open(false);
                    break;
                case "St01_Box_Close":
                    TextClose();
                    St01_Box_Open(true);
                    break;
                case "St01_Money":
                    GetMoney();
                    break;
                case "St01_Bottle":
                    GetBottle();
                    break;
                case "St01_Coffee":
                    GetCoffee();
                    break;
                case "St01_Mill_Coffee":
                    UseCoffee();
                    break;
                case "St01_Mill_Handle":
                    StartCoroutine(CoffeeMill());
                    break;
                case "Up_Bottle_01":
                    UseDrawer01();
                    break;
                case "Up_Bottle_02":
                    UpscreenShow("St01_Hint_02", "upscreen");
                    break;
                case "Up_Drawer_02":
                    GetParts();
                    break;
                case "St02_Scale":
                    UseBottles();
                    break;
                case "St01_Set_Parts":
                    UseParts();
                    break;
                case "St01_Cleaner":
                    GetCleaner();
                    break;
                case "Sc01_SignWhite":
                    UseCleaner();
                    break;
                case "St01_Input":
                    TextClose();
                    break;
                case "St01_Box":
                    GetBox();
                    break;
                default:
                    break;
            }
        }

        if (obj2d != null)
        {
            name2d = obj2d.name;
            switch (name2d)
            {
                default:
                    break;
            }
        }
    }

    /// <summary>
    /// Tags set on the shown text pick the next clear step, so "event_01" runs ClearEvent2 and
    /// "event_02" runs ClearEvent3.
    /// </summary>
    public override void TapBtnAction()
    {
        base.TapBtnAction();

        switch (ui.text.text_gimmic)
        {
            case "event_01":
                StartCoroutine(ClearEvent2());
                break;
            case "event_02":
                StartCoroutine(ClearEvent3());
                break;
        }
    }

    /// <summary>
    /// Only one branch of the chain runs per press. The intro steps take priority, and clear_flg is
    /// checked only once intro_flg has reached 3. The box closing and bottle return below run on
    /// every press.
    /// </summary>
    public override void BackBtnAction()
    {
        base.BackBtnAction();

        if (intro_flg == 0)
        {
            intro_flg = 1;
            StartCoroutine(Intro_01());
        }
        else if (intro_flg == 1)
        {
            intro_flg = 2;
            StartCoroutine(Intro_02());
        }
        else if (intro_flg == 2)
        {
            intro_flg = 3;
            ui.tool.move.btn_left.GetComponent<UI2DSprite>().enabled = true;
            ui.tool.move.btn_left.GetComponent<Collider2D>().enabled = true;
            ui.tool.move.btn_right.GetComponent<UI2DSprite>().enabled = true;
            ui.tool.move.btn_right.GetComponent<Collider2D>().enabled = true;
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

        // An open box is closed without the sound whenever back is pressed.
        if (st01_box_open[0].activeSelf)
        {
            St01_Box_Open(false, false);
        }

        // The bottle comes back only when no up screen is showing. For example, with use_bottle 1,
        // item_bottle_01 is given back and scale[0] and scale_bottle[1] are hidden, undoing
        // UseBottles.
        if (up_screen.now_up == string.Empty)
        {
            if (use_bottle == 1)
            {
                use_bottle = 0;
                ItemGet("item_bottle_01", false);
                st01_scale[0].SetActive(false);
                st01_scale_bottle[1].SetActive(false);
            }
            else if (use_bottle == 2)
            {
                use_bottle = 0;
                ItemGet("item_bottle_02", false);
                st01_scale[1].SetActive(false);
                st01_scale_bottle[0].SetActive(false);
            }
        }
    }

    /// <summary>
    /// No screen number triggers anything here beyond the base call.
    /// </summary>
    public override void LocationEvent(int screen_num)
    {
        base.LocationEvent(screen_num);

        switch (screen_num)
        {
            case 0:
                break;
            case 1:
                break;
        }
    }

    /// <summary>
    /// Each Get method follows one pattern: hide the scene object, add the item with ItemGet(...,
    /// true), replace the up screen with the item's view and show its text. The text indices step
    /// by two: 0, 2, 4, 6, 8, 10, then 14 and 12.
    /// </summary>
    public void GetMoney()
    {
        st01_money[0].SetActive(false);
        st01_money[1].SetActive(false);

        PlayerPrefs.SetString("get_money", "true");
        ItemGet("item_money_01", true);
        UpscreenClose();
        UpscreenShow("item_money_01", "item");
        TextShow("Item", 0);
    }

    public void GetBottle()
    {
        st01_bottle.SetActive(false);

        ItemGet("item_bottle_01", true);
        UpscreenClose();
        UpscreenShow("item_bottle_01", "item");
        TextShow("Item", 2);
    }

    public void GetCoffee()
    {
        st01_coffee.SetActive(false);

        ItemGet("item_coffee_01", true);
        UpscreenClose();
        UpscreenShow("item_coffee_01", "item");
        TextShow("Item", 4);
    }

    /// <summary>
    /// Called at the end of CoffeeMill, and hides all three mill_open objects.
    /// </summary>
    public void GetDrawer()
    {
        st01_mill_open[0].SetActive(false);
        st01_mill_open[1].SetActive(false);
        st01_mill_open[2].SetActive(false);

        ItemGet("item_drawer_01", true);
        UpscreenClose();
        UpscreenShow("item_drawer_01", "item");
        TextShow("Item", 6);
    }

    public void GetBottle2()
    {
        ItemGet("item_bottle_02", true);
        UpscreenClose();
        UpscreenShow("item_bottle_02", "item");
        TextShow("Item", 8);
    }

    /// <summary>
    /// Consumes item_drawer_02, which UseDrawer01 added with false.
    /// </summary>
    public void GetParts()
    {
        ItemUse("item_drawer_02");
        ItemGet("item_parts_01", true);
        UpscreenClose();
        UpscreenShow("item_parts_01", "item");
        TextShow("Item", 10);
    }

    public void GetBox()
    {
        st01_box.SetActive(false);

        ItemGet("item_case_01", true);
        UpscreenClose();
        UpscreenShow("item_case_01", "item");
        TextShow("Item", 14);
    }

    public void GetCleaner()
    {
        ItemUse("item_case_02");
        ItemGet("item_cleaner_01", true);
        UpscreenClose();
        UpscreenShow("item_cleaner_01", "item");
        TextShow("Item", 12);
    }

    /// <summary>
    /// Needs item_coffee_01. It shows the coffee in the mill, turns off its collider and turns on
    /// the handle's collider, so the handle can start CoffeeMill only after this runs.
    /// </summary>
    public void UseCoffee()
    {
        if (item.item_state.Contains("item_coffee_01"))
        {
            ItemUse("item_coffee_01");
            AudioController.Play("coffee_01");
            st01_mill_coffee.GetComponent<SpriteRenderer>().enabled = true;
            st01_mill_coffee.GetComponent<Collider>().enabled = false;
            st01_mill_handle.GetComponent<Collider>().enabled = true;
            TextShow("Stage", 0);
        }
        else
        {
            TextShow("Common_02", 2);
        }
    }

    /// <summary>
    /// With item_drawer_01 it consumes that item and item_bottle_01, adds item_drawer_02 with
    /// false, and gives item_bottle_02 through GetBottle2. Without it, a hint screen is shown.
    /// </summary>
    public void UseDrawer01()
    {
        if (item.item_state.Contains("item_drawer_01"))
        {
            ItemUse("item_drawer_01");
            ItemUse("item_bottle_01");
            ItemGet("item_drawer_02", false);
            GetBottle2();
        }
        else
        {
            UpscreenShow("St01_Hint_01", "upscreen");
        }
    }

    /// <summary>
    /// Places one bottle at a time. item_bottle_01 is checked first, so it is used when both are
    /// held.
    /// </summary>
    public void UseBottles()
    {
        if (item.item_state.Contains("item_bottle_01"))
        {
            use_bottle = 1;
            ItemUse("item_bottle_01");
            st01_scale[0].SetActive(true);
            st01_scale_bottle[1].SetActive(true);
            AudioController.Play("put_02");
        }
        else if (item.item_state.Contains("item_bottle_02"))
        {
            use_bottle = 2;
            ItemUse("item_bottle_02");
            st01_scale[1].SetActive(true);
            st01_scale_bottle[0].SetActive(true);
            AudioController.Play("put_02");
        }
        else
        {
            UpscreenShow("Sc02_Scale", "upscreen");
        }
    }

    public void UseParts()
    {
        if (item.item_state.Contains("item_parts_01"))
        {
            ItemUse("item_parts_01");
            StartCoroutine(OpenLockBox());
        }
        else
        {
            TextShow("Stage", 2);
        }
    }

    public void UseCleaner()
    {
        if (item.item_state.Contains("item_cleaner_01"))
        {
            ItemUse("item_cleaner_01");
            StartCoroutine(ClearEvent());
        }
        else
        {
            TextShow("Stage", 4);
        }
    }

    /// <summary>
    /// Each press restarts a 0.5 s timer, so the check runs only after a pause. For example,
    /// presses at 0.0 s and 0.3 s give a single ToggleCheck at 0.8 s. The limiters stay on until
    /// InputClear01 or InputFaild01 runs.
    /// </summary>
    public void InputAction01(int num)
    {
        AudioController.Play("input_01");

        if (invoke_check != null)
        {
            StopCoroutine(invoke_check);
        }
        invoke_check = null;
        invoke_check = CheckInvoke();

        // St01_Input.ToggleInput may itself check at once when autocheck is set or num is 100.
        btn.top_limiter = true;
        btn.bottom_limiter = true;
        st01_input.ToggleInput(num);
        StartCoroutine(invoke_check);
    }

    /// <summary>
    /// Releases the button limiters set by InputAction01 and starts the drawer unlock.
    /// </summary>
    public void InputClear01()
    {
        btn.top_limiter = false;
        btn.bottom_limiter = false;
        StartCoroutine(OpenLockDrawer());
    }

    public void InputFaild01()
    {
        btn.top_limiter = false;
        btn.bottom_limiter = false;
    }

    IEnumerator CheckInvoke()
    {
        yield return new WaitForSeconds(0.5f);
        st01_input.ToggleCheck();
    }

    /// <summary>
    /// Keeps the two box objects opposite: exactly one of st01_box_open[0] and [1] is active.
    /// </summary>
    public void St01_Box_Open(bool open, bool sound = true)
    {
        if (sound)
        {
            AudioController.Play("open_04");
        }

        st01_box_open[0].SetActive(open);
        st01_box_open[1].SetActive(!open);
    }

    IEnumerator Intro_01()
    {
        AudioController.Stop("btn_close");
        yield return StartCoroutine(LocationFade(1, 1.0f, false));
        UpscreenShow("TextUp", "upscreen");
        TextShow("Intro", 2);
    }

    IEnumerator Intro_02()
    {
        AudioController.Stop("btn_close");
        yield return StartCoroutine(LocationFade(0, 1.0f, true));
        UpscreenShow("TextUp", "upscreen");
        TextShow("Intro", 4);
    }

    /// <summary>
    /// Event mode lasts 4.5 s (3.5 + 1.0). The handle's collider is turned off at the start so a
    /// second tap can't start another run. At the end the coffee is hidden and both colliders are
    /// off, so the mill can't be used again.
    /// </summary>
    IEnumerator CoffeeMill()
    {
        EventMode(true);
        AudioController.Play("handle_01");
        st01_mill_coffee.GetComponent<TweenAlpha>().PlayForward();
        st01_mill_handle.GetComponent<Collider>().enabled = false;
        st01_mill_handle.GetComponent<TweenAlpha>().PlayForward();

        yield return new WaitForSeconds(3.5f);
        AudioController.Play("open_04");
        st01_mill_open[1].SetActive(true);
        st01_mill_open[2].SetActive(false);

        yield return new WaitForSeconds(1.0f);
        EventMode(false);
        GetDrawer();
        st01_mill_coffee.GetComponent<SpriteRenderer>().enabled = false;
        st01_mill_coffee.GetComponent<Collider>().enabled = false;
        st01_mill_handle.GetComponent<Collider>().enabled = false;
    }

    /// <summary>
    /// After the unlock sound it hides the input panel and turns on the collider of sc00_drawer[1]
    /// on the up screen, then returns to the shelf view.
    /// </summary>
    IEnumerator OpenLockDrawer()
    {
        EventMode(true);

        AudioController.Play("unlock_01");
        yield return new WaitForSeconds(1.0f);
        st01_input_obj.SetActive(false);
        up_screen.sc00_drawer[1].GetComponent<Collider>().enabled = true;

        EventMode(false);

        UpscreenClose();
        UpscreenShow("Sc00_Shelf", "upscreen");
        TextShow("Common_01", 2);
    }

    /// <summary>
    /// Swaps item_case_01 for item_case_02. The open box's collider is turned on only after both 1
    /// s waits, so the box can't be tapped mid-animation.
    /// </summary>
    IEnumerator OpenLockBox()
    {
        EventMode(true);

        yield return new WaitForSeconds(1.0f);
        AudioController.Play("unlock_01");
        st01_box_top.SetActive(false);
        st01_set_parts[0].SetActive(true);
        st01_set_parts[1].GetComponent<Collider>().enabled = false;
        st01_set_parts[1].GetComponent<SpriteRenderer>().enabled = true;
        yield return new WaitForSeconds(1.0f);
        st01_box_open[1].GetComponent<Collider>().enabled = true;

        EventMode(false);

        ItemUse("item_case_01");
        ItemGet("item_case_02", true);
        UpscreenClose();
        UpscreenShow("item_case_02", "soundoff");
        TextShow("Common_01", 2);
    }

    /// <summary>
    /// Sets clear_flg to 1 so the next back press runs ClearEvent4. Both bars fade out in parallel,
    /// the bottom one is awaited, and only the bottom bar is brought back, almost at once in 0.01
    /// s. The top limiter stays on.
    /// </summary>
    IEnumerator ClearEvent()
    {
        clear_flg = 1;
        btn.top_limiter = true;
        btn.bottom_limiter = true;
        ScreenActive(false);

        StartCoroutine(top_fade.FadeOut(1.5f, 1.0f));
        yield return StartCoroutine(bottom_fade.FadeOut(1.5f, 1.0f));

        AudioController.Play("wipe_01");
        up_screen.sc01_signwhite.GetComponent<TweenAlpha>().PlayForward();
        yield return new WaitForSeconds(2.0f);
        screen.sc01_signwhite.SetActive(false);
        up_screen.sc01_signwhite.SetActive(false);

        // Only the bottom limiter is released, leaving the bottom bar for advancing the clear
        // text.
        yield return StartCoroutine(bottom_fade.FadeIn(0.01f, 0.0f));
        btn.bottom_limiter = false;

        TextShow("Clear", 0);
    }

    /// <summary>
    /// Reached from TapBtnAction with text tag "event_01".
    /// </summary>
    IEnumerator ClearEvent2()
    {
        EventMode(true);

        clear_effect.PlayForward();
        yield return new WaitForSeconds(2.0f);
        EventMode(false);

        TextShow("Clear", 4);
    }

    IEnumerator ClearEvent3()
    {
        EventMode(true);

        AudioController.Play("stage_clear");
        clear_effect.PlayReverse();
        sc01_signboard[0].PlayForward();
        sc01_signboard[1].PlayForward();
        yield return new WaitForSeconds(2.0f);
        EventMode(false);

        TextShow("Clear", 8);
    }

    /// <summary>
    /// BackBtnAction sets clear_flg to 2 before starting this, so the press after it calls
    /// StageClear. The music fades over 2 s while the mid fade runs.
    /// </summary>
    IEnumerator ClearEvent4()
    {
        EventMode(true);
        ChangeWindowMode(1);

        AudioController.StopMusic(2.0f);
        yield return StartCoroutine(ui.mid_fade.FadeIn(2.0f, 0.0f));
        yield return new WaitForSeconds(1.0f);
        EventMode(false);

        UpscreenShow("TextUp", "upscreen");
        TextShow("Joint", 0);
    }

    /// <summary>
    /// Editor context-menu entry that shows the signboard and runs ClearEvent directly, without
    /// needing item_cleaner_01.
    /// </summary>
    [ContextMenu("Test")]
    public void Test()
    {
        UpscreenShow("Sc01_Signboard", "upscreen");
        StartCoroutine(ClearEvent());
    }
}
