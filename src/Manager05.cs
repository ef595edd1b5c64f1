/*
 * Runs one puzzle stage as a GameManager subclass. Gimmic sends each tapped 3D object, by its
 * exact name, to a pickup or use handler. The handlers move the stage through a chain of items:
 * the bucket cleans the dirt and reveals the bag spot, the handle frees the pole, the shovel digs
 * the hole, and a code pad unlocks the box. Progress is kept in the inherited flags, the item
 * list, and which scene objects and colliders are active, so each step unlocks the next by
 * switching objects on. Opening the box starts the clear sequence, which TapBtnAction and
 * BackBtnAction advance through clear_flg until StageClear.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Manager05 : GameManager
{
    /// <summary>
    /// Fade controllers on the top and bottom tool panels. Awake caches them so Start and
    /// ClearEvent can fade these panels separately from ui.top_fade and ui.mid_fade.
    /// </summary>
    private UI_Fade top_fade;
    private UI_Fade bottom_fade;

    public TweenAlpha clear_effect;

    public TweenAlpha st03_up_keychain;

    /// <summary>
    /// UseHandle shows entries 0 to 2 and hides entry 3, so the array needs at least four entries.
    /// </summary>
    public GameObject[] st05_use_handle;

    /// <summary>
    /// CleanDirt hides index 0 and fades index 1, then disables its collider so it can no longer be
    /// tapped.
    /// </summary>
    public GameObject[] st05_dirt;

    /// <summary>
    /// DigHole shows both entries. BackBtnAction checks index 0 to decide whether a placed bag
    /// stays.
    /// </summary>
    public GameObject[] st05_hole;

    /// <summary>
    /// CleanDirt activates it. Its sprite shows a placed bag and its collider is the tap target;
    /// UseBag and BackBtnAction always set these two to opposite states.
    /// </summary>
    public GameObject st05_use_bag;

    public GameObject sc06_pole_move;

    public GameObject st05_use_shovel;

    /// <summary>
    /// Index 0 is the open box and index 1 the closed box. St05_Box_Open keeps one active and the
    /// other inactive.
    /// </summary>
    public GameObject[] st05_box_open;

    public GameObject st05_shovel;

    public GameObject[] st05_handle;

    public GameObject[] st05_bag;

    public GameObject[] st05_bucket;

    public GameObject[] st05_box;

    public St05_Input st05_input;
    /// <summary>
    /// Code pad panel; OpenLockBox hides it once the combination is solved.
    /// </summary>
    public GameObject st05_input_obj;

    public GameObject[] st05_input_btns;
    /// <summary>
    /// The pending delayed check, kept so that a new press can stop the previous check before it
    /// fires.
    /// </summary>
    IEnumerator invoke_check;

    protected override void Awake()
    {
        base.Awake();

        top_fade = ui.tool.top.obj.GetComponent<UI_Fade>();
        bottom_fade = ui.tool.bottom.obj.GetComponent<UI_Fade>();

        // Both panel fades are initialised here, before Start runs its fade-ins on them.
        top_fade.Init(0);
        bottom_fade.Init(0);
    }

    protected override IEnumerator Start()
    {
        // Waits for the base start-up to finish before any stage-specific setup.
        yield return StartCoroutine(base.Start());

        AudioController.PlayMusic("stage");

        // The screen-wide fade finishes before the tool panels are activated. The two panel fades
        // then start together, and only the bottom one is awaited because both take the same time.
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
        TextShow("Intro", -1);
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

            // Names with no case below do nothing here.
            switch (_objname3d)
            {
                // Tapping the open box closes it again, with sound.
                case "St05_Box_Open":
                    St05_Box_Open(false, true);
                    break;

                // Tapping the closed box opens it and starts the clear sequence. Its collider is
                // only enabled by OpenLockBox.
                case "St05_Box_Close":
                    TextClose();
                    St05_Box_Open(true, true);
                    StartCoroutine(ClearEvent());
                    break;

                case "St05_Shovel":
                    GetShovel();
                    break;

                case "St05_Bucket":
                    GetBucket01();
                    break;

                case "St05_Handle":
                    GetHandle();
                    break;

                // Tapping the beach only has an effect while item_bucket_01 is held.
                case "Sc03_Up_Beach":
                    UseBucket01();
                    break;

                case "St05_Dirt":
                    UseBucket02();
                    break;

                case "St05_Use_Handle":
                    UseHandle();
                    break;

                case "St05_Bag":
                    GetBag();
                    break;

                case "St05_Use_Bag":
                    UseBag();
                    break;

                case "St05_Use_Shovel":
                    UseShovel();
                    break;

                case "St05_Box":
                    GetBox();
                    break;

                case "St05_Input":
                    TextClose();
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

        // The gimmic tag of the current text decides which tap starts which clear animation. Any
        // other tag does nothing.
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

        // Only one branch runs per press. The first press ends the intro. Once ClearEvent has set
        // clear_flg to 1, the next press sets it to 2 and starts ClearEvent4, and the press after
        // that starts StageClear.
        if (intro_flg == 0)
        {
            intro_flg = 1;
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

        // Backing out while the box is open closes it without sound.
        if (st05_box_open[0].activeSelf)
        {
            St05_Box_Open(false, false);
        }

        // A bag placed by UseBag is taken back if the hole is not yet showing: the sprite is
        // hidden, the collider is restored and the item is returned. The bag only stays once
        // DigHole has shown the hole.
        if (st05_use_bag.GetComponent<SpriteRenderer>().enabled && !st05_hole[0].activeSelf)
        {
            st05_use_bag.GetComponent<SpriteRenderer>().enabled = false;
            st05_use_bag.GetComponent<Collider>().enabled = true;
            ItemGet("item_bag_01", false);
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
    /// The Get methods share one pattern: hide the scene object, add the item, replace the up
    /// screen with the item image, then show the item text.
    /// </summary>
    public void GetShovel()
    {
        st05_shovel.SetActive(false);

        ItemGet("item_shovel_01", true);

        UpscreenClose();
        UpscreenShow("item_shovel_01", "item");

        TextShow("Item", 0);
    }

    public void GetBucket01()
    {
        st05_bucket[0].SetActive(false);
        st05_bucket[1].SetActive(false);

        ItemGet("item_bucket_01", true);

        UpscreenClose();
        UpscreenShow("item_bucket_01", "item");

        TextShow("Item", 2);
    }

    /// <summary>
    /// There is no scene object to hide here. UseBucket01 calls it to swap the empty bucket for the
    /// filled one.
    /// </summary>
    public void GetBucket02()
    {
        ItemGet("item_bucket_02", true);

        UpscreenClose();
        UpscreenShow("item_bucket_02", "item");

        TextShow("Item", 4);
    }

    public void GetHandle()
    {
        st05_handle[0].SetActive(false);
        st05_handle[1].SetActive(false);

        ItemGet("item_handle_01", true);

        UpscreenClose();
        UpscreenShow("item_handle_01", "item");

        TextShow("Item", 6);
    }

    public void GetBag()
    {
        st05_bag[0].SetActive(false);
        st05_bag[1].SetActive(false);

        ItemGet("item_bag_01", true);

        UpscreenClose();
        UpscreenShow("item_bag_01", "item");

        TextShow("Item", 8);
    }

    public void GetBox()
    {
        st05_box[0].SetActive(false);
        st05_box[1].SetActive(false);

        ItemGet("item_box_02", true);

        UpscreenClose();
        UpscreenShow("item_box_02", "item");

        TextShow("Item", 10);
    }
    /// <summary>
    /// Example: holding item_bucket_01 when tapping the beach consumes it and grants
    /// item_bucket_02. Without it the tap is ignored, while the other Use methods show a hint text
    /// instead.
    /// </summary>
    public void UseBucket01()
    {
        if (item.item_state.Contains("item_bucket_01"))
        {
            ItemUse("item_bucket_01");
            GetBucket02();
        }
    }

    /// <summary>
    /// The filled bucket cleans the dirt. Without it a stage text is shown.
    /// </summary>
    public void UseBucket02()
    {
        if (item.item_state.Contains("item_bucket_02"))
        {
            ItemUse("item_bucket_02");
            StartCoroutine(CleanDirt());
        }
        else
        {
            TextShow("Stage", 0);
        }
    }

    /// <summary>
    /// Showing entries 0 to 2 and hiding entry 3 swaps in the fitted handle. The pole's collider
    /// and the up-screen arrow are enabled only here, so the pole cannot be moved before the handle
    /// is set.
    /// </summary>
    public void UseHandle()
    {
        if (item.item_state.Contains("item_handle_01"))
        {
            ItemUse("item_handle_01");

            st05_use_handle[0].SetActive(true);
            st05_use_handle[1].SetActive(true);
            st05_use_handle[2].SetActive(true);
            st05_use_handle[3].SetActive(false);

            sc06_pole_move.GetComponent<Collider>().enabled = true;
            up_screen.sc06_arrow[0].SetActive(true);

            AudioController.Play("set_01");

            TextShow("Stage", 6);
        }
        else
        {
            TextShow("Stage", 4);
        }
    }

    /// <summary>
    /// The sprite shows the placed bag, and the collider is disabled so the spot cannot be tapped
    /// again while the bag is there.
    /// </summary>
    public void UseBag()
    {
        if (item.item_state.Contains("item_bag_01"))
        {
            TextClose();

            ItemUse("item_bag_01");
            st05_use_bag.GetComponent<SpriteRenderer>().enabled = true;
            st05_use_bag.GetComponent<Collider>().enabled = false;
        }
        else
        {
            TextShow("Stage", 8);
        }
    }

    public void UseShovel()
    {
        if (item.item_state.Contains("item_shovel_01"))
        {
            ItemUse("item_shovel_01");
            StartCoroutine(DigHole());
        }
        else
        {
            TextShow("Stage", 10);
        }
    }

    /// <summary>
    /// Entry point for code pad button num. The index is used for st05_input_btns and is also
    /// passed on to St05_Input.ToggleInput.
    /// </summary>
    public void InputAction01(int num)
    {
        StartCoroutine(InputEvent01(num));
    }

    /// <summary>
    /// Lowers both limiters raised during input. Every pad button is disabled so the solved code
    /// cannot change before OpenLockBox hides the pad.
    /// </summary>
    public void InputClear01()
    {
        btn.top_limiter = false;
        btn.bottom_limiter = false;

        for (int i = 0; i < st05_input_btns.Length; i++)
        {
            st05_input_btns[i].GetComponent<Collider>().enabled = false;
        }

        StartCoroutine(OpenLockBox());
    }

    /// <summary>
    /// A wrong combination only lowers the limiters; the pad stays live for more presses.
    /// </summary>
    public void InputFaild01()
    {
        btn.top_limiter = false;
        btn.bottom_limiter = false;
    }

    /// <summary>
    /// All pad colliders stay off during the 0.1 second press flash, so a second press cannot
    /// overlap it.
    /// </summary>
    IEnumerator InputEvent01(int num)
    {
        AudioController.Play("input_02");

        for (int i = 0; i < st05_input_btns.Length; i++)
        {
            st05_input_btns[i].GetComponent<Collider>().enabled = false;
        }

        st05_input_btns[num].GetComponent<SpriteRenderer>().enabled = true;

        yield return new WaitForSeconds(0.1f);

        st05_input_btns[num].GetComponent<SpriteRenderer>().enabled = false;

        for (int i = 0; i < st05_input_btns.Length; i++)
        {
            st05_input_btns[i].GetComponent<Collider>().enabled = true;
        }

        // Debounce: each press cancels the pending check and starts a fresh one, so the answer is
        // only checked 0.5 seconds after the last press. Example: presses 0.3 seconds apart never
        // trigger a check until the pause after the final one.
        if (invoke_check != null)
        {
            StopCoroutine(invoke_check);
        }
        invoke_check = null;
        invoke_check = CheckInvoke();

        // The limiters stay raised until the check ends in InputClear01 or InputFaild01.
        btn.top_limiter = true;
        btn.bottom_limiter = true;

        // The value is stepped before the delayed check starts, so the check sees the new value.
        st05_input.ToggleInput(num);

        StartCoroutine(invoke_check);
    }

    IEnumerator CheckInvoke()
    {
        yield return new WaitForSeconds(0.5f);

        st05_input.ToggleCheck();
    }

    /// <summary>
    /// Passing open as true shows index 0 and hides index 1; false does the reverse. sound is false
    /// when the back button closes the box.
    /// </summary>
    public void St05_Box_Open(bool open, bool sound = true)
    {
        if (sound)
        {
            AudioController.Play("open_06");
        }

        st05_box_open[0].SetActive(open);
        st05_box_open[1].SetActive(!open);
    }

    /// <summary>
    /// The dirt's TweenAlpha plays during the 2 second wait. Revealing the bag spot and removing
    /// the dirt happen only after that.
    /// </summary>
    IEnumerator CleanDirt()
    {
        EventMode(true);

        AudioController.Play("water_01");

        st05_dirt[1].GetComponent<TweenAlpha>().PlayForward();

        yield return new WaitForSeconds(2);

        EventMode(false);

        st05_use_bag.SetActive(true);
        st05_dirt[0].SetActive(false);
        st05_dirt[1].GetComponent<Collider>().enabled = false;

        TextShow("Stage", 2);
    }

    /// <summary>
    /// The shovel spot is swapped for the hole at once. The 2 second wait only keeps EventMode on
    /// while the dig sound plays.
    /// </summary>
    IEnumerator DigHole()
    {
        TextClose();
        EventMode(true);

        AudioController.Play("shovel_01");

        st05_use_shovel.SetActive(false);
        st05_hole[0].SetActive(true);
        st05_hole[1].SetActive(true);

        yield return new WaitForSeconds(2);

        EventMode(false);
    }

    /// <summary>
    /// After the unlock sound the pad closes and the closed box's collider is enabled. That
    /// collider is what lets the St05_Box_Close case start the clear.
    /// </summary>
    IEnumerator OpenLockBox()
    {
        EventMode(true);

        AudioController.Play("unlock_01");

        yield return new WaitForSeconds(1);

        EventMode(false);

        st05_input_obj.SetActive(false);

        st05_box_open[1].GetComponent<Collider>().enabled = true;

        UpscreenClose();
        UpscreenShow("item_box_02", "upscreen");

        TextShow("Common_01", 2);
    }

    /// <summary>
    /// Sets clear_flg to 1, which BackBtnAction reads next. Both panels fade out together; then
    /// only the bottom one is brought back almost at once and its limiter lowered, while the top
    /// panel stays faded.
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
        UpscreenShow("St05_Keychain", "upscreen");
        TextShow("Clear", 0);
    }

    /// <summary>
    /// Plays the clear effect forward, holding EventMode for 2 seconds before the next clear text.
    /// </summary>
    IEnumerator ClearEvent2()
    {
        EventMode(true);

        clear_effect.PlayForward();

        yield return new WaitForSeconds(2);

        EventMode(false);

        TextShow("Clear", 6);
    }

    /// <summary>
    /// Reverses the effect started by ClearEvent2 while the keychain fades in on the up screen.
    /// </summary>
    IEnumerator ClearEvent3()
    {
        EventMode(true);

        AudioController.Play("stage_clear");

        clear_effect.PlayReverse();
        st03_up_keychain.PlayForward();

        yield return new WaitForSeconds(2);

        EventMode(false);

        TextShow("Clear", 10);
    }

    /// <summary>
    /// Started by BackBtnAction when clear_flg moves from 1 to 2. It waits for the mid fade plus
    /// one second before showing the closing text.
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
    /// ContextMenu puts Test in the component's context menu in the Unity editor, so the clear
    /// sequence can be run without solving the stage.
    /// </summary>
    [ContextMenu("Test")]
    public void Test()
    {
        StartCoroutine(ClearEvent());
    }
}
