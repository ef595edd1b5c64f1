/*
 * Runs one puzzle stage. Start fades in the top and bottom tool bars, and Gimmic sends each tapped
 * 3D object, by name, to an item pickup, an item use or an open/close toggle. The items form a
 * chain: the spanner removes two bolts in RemoveVolt, CutCloth turns the first cloth into a second
 * cloth, that cloth reveals a hint and is spent when the binoculars are taken, and the binoculars
 * show the windmill close-up. A St07_Input dial lock is driven through InputAction01, with
 * InputClear01 and InputFaild01 releasing the button limiters. StageUpdate starts the clear
 * sequence once the dragged windmill lands in a narrow x window, and BackBtnAction then steps
 * clear_flg from 1 to 2 and on to StageClear.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AdExtension;

public class Manager07 : GameManager
{
    /// <summary>
    /// Fade components on the top and bottom tool bars. Awake fetches them and initialises them
    /// with 0; Start fades them in and ClearEvent fades them out.
    /// </summary>
    private UI_Fade top_fade;
    private UI_Fade bottom_fade;

    public GameObject sc10_switch_02;
    public GameObject sc10_cutter;
    public GameObject st07_hint;
    public GameObject st07_up_windmill;
    /// <summary>
    /// Two views toggled as a pair by St07_Trunk_Open, so exactly one is active. BackBtnAction
    /// treats element 0 being active as the state to undo, and OpenLockTrunk enables element 1's
    /// collider.
    /// </summary>
    public GameObject[] st07_trunk_open;
    public GameObject[] st07_wall_open;
    public GameObject st07_cloth;
    public GameObject st07_spanner;
    public GameObject st07_trunk;
    public GameObject st07_binoculars;
    public St07_Input st07_input;
    public GameObject st07_input_obj;
    /// <summary>
    /// The pending CheckInvoke coroutine. InputAction01 keeps it so that a new press can stop the
    /// previous delayed check before scheduling another.
    /// </summary>
    IEnumerator invoke_check;

    protected override void Awake()
    {
        base.Awake();

        top_fade = ui.tool.top.obj.GetComponent<UI_Fade>();
        bottom_fade = ui.tool.bottom.obj.GetComponent<UI_Fade>();
        top_fade.Init(0f);
        bottom_fade.Init(0f);
    }

    protected override IEnumerator Start()    //　開始
    {
        // The base Start must finish before music, fades and input are enabled.
        yield return StartCoroutine(base.Start());
        AudioController.PlayMusic("stage");

        yield return StartCoroutine(ui.top_fade.FadeOut(2f, 1f));
        ui.tool.top.obj.SetActive(true);
        ui.tool.bottom.obj.SetActive(true);
        // The top fade is not awaited, so both bars fade in together and only the bottom fade sets
        // the wait.
        StartCoroutine(top_fade.FadeIn(1f, 0f));
        yield return StartCoroutine(bottom_fade.FadeIn(1f, 0f));

        AdsBanner(true);      //　バナー広告　表示

        ScreenActive(true);      //　行動　許可
        ui.tool.move.obj.SetActive(true);

        ScreenActive(true);      //　行動　許可
        UpscreenShow("TextUp", "upscreen");
        TextShow("Intro", -1);
    }

    protected override void StageUpdate()
    {
        base.StageUpdate();

        // The clear fires when the windmill's local x lies between -2.16 and -2.14 inclusive. For
        // example, -2.155 triggers it and -2.13 does not. The clear_flg == 0 test and setting
        // clear_flg to 1 at once make it fire on a single frame only.
        float pos_x = st07_up_windmill.transform.localPosition.x;
        if (pos_x >= -2.16f && pos_x <= -2.14f && clear_flg == 0)
        {
            clear_flg = 1;
            // Pausing the drag keeps the windmill inside the window while the clear sequence runs.
            st07_up_windmill.gameObject.GetComponent<DragMoveObject>().pause_flg = true;
            StartCoroutine(ClearEvent());
        }
    }


    /// <param name="obj3d">3D表示物</param>
    /// <param name="obj2d">2D表示物</param>
    protected override void Gimmic(Transform obj3d = null , Transform obj2d = null)
    {
        // The base handling runs first, and then the stage-specific reactions below.
        base.Gimmic(obj3d , obj2d);

        string obj_name = string.Empty;
        string obj2d_name = string.Empty;

        if( obj3d != null)      //　　３ｄ　障害物などの　名前取得
        {
            obj_name = obj3d.name;

            switch(obj_name)
            {
                // Objects named _Open pass false, which shows view 1, and those named _Close pass
                // true, which shows view 0. A tap therefore flips to the other view of the pair.
                case "St07_Trunk_Open":
                    St07_Trunk_Open(false , true);
                    break;
                case "St07_Trunk_Close":
                    TextClose();
                    St07_Trunk_Open(true, true);
                    break;
                case "St07_Wall_Open":
                    St07_Wall_Open(false, true);
                    break;
                case "St07_Wall_Close":
                    TextClose();
                    St07_Wall_Open(true, true);
                    break;
                case "St07_Trunk":
                    GetTrunk();
                    break;
                case "St07_Spanner":
                    GetSpanner();
                    break;
                // The two bolt objects map to indices 0 and 1 of up_screen.sc10_volt for
                // RemoveVolt.
                case "Sc10_Volt_01":
                    UseSpanner(0);
                    break;
                case "Sc10_Volt_02":
                    UseSpanner(1);
                    break;
                case "St07_Cloth":
                    GetCloth();
                    break;
                case "Sc10_Up_Wall":
                    UseCloth();
                    break;
                case "St07_Up_Hint":
                case "St07_Hint":
                    UseCloth02();
                    break;
                case "St07_Binoculars":
                    GetBinoculars();
                    break;
                case "Sc07_Windmill":
                case "Sc07_Up_Windmill":
                    UseBinoculars();
                    break;
                case "St07_Input":
                    TextClose();
                    break;

            }
        }

        if( obj2d != null )     //　　２ｄ　障害物などの　名前取得
        {
            obj2d_name = obj2d.name;

            switch(obj2d_name)      //　　障害物ごとの　処理
            {

            }
        }
    }


    public override void TapBtnAction()
    {
        base.TapBtnAction();

        if(!string.IsNullOrEmpty(ui.text.text_gimmic))
        {

        }
    }   //　臨時


    public override void BackBtnAction()
    {
        base.BackBtnAction();
        // Only one branch of this chain runs per press. After ClearEvent sets clear_flg to 1, the
        // first press starts ClearEvent2 and the next press starts StageClear, unless the intro
        // has not yet been dismissed.
        if (intro_flg == 0)
        {
            intro_flg = 1;
        }

        else if (clear_flg == 1)
        {
            clear_flg = 2;
            StartCoroutine(ClearEvent2());
        }

        else if (clear_flg == 2)
        {
            StartCoroutine(StageClear());
        }

        // These resets run on every back press, whatever the branch above did, and pass
        // sound=false so they close silently.
        if (st07_trunk_open[0].activeSelf)
        {
            St07_Trunk_Open(false , false);
        }
        if (st07_wall_open[0].activeSelf)
        {
            St07_Wall_Open(false , false);
        }

        // A visible hint sprite means the second cloth was placed. Backing out hides it, makes it
        // tappable again and hands item_cloth_02 back so it can be reused.
        if(st07_hint.GetComponent<SpriteRenderer>().enabled)
        {
            st07_hint.GetComponent<SpriteRenderer>().enabled = false;
            st07_hint.GetComponent<Collider>().enabled = true;
            ItemGet("item_cloth_02", false);
        }
    }


    /// <param name="screen_num">スクリーン ＩＤ</param>
    public override void LocationEvent(int screen_num)
    {
        base.LocationEvent(screen_num);

        if(screen_num == 0)
        {
        }

        else if(screen_num == 7)
        {
        }
    }   //　臨時

    /// <summary>
    /// Each pickup follows the same pattern: hide the scene object, grant the item, replace the
    /// close-up with the item view and show an Item text. The text indices run 0, 2, 4, 6 and 8
    /// across the pickups.
    /// </summary>
    public void GetTrunk()
    {
        st07_trunk.SetActive(false);
        ItemGet("item_trunk_01", true);
        UpscreenClose();
        UpscreenShow("item_trunk_01", "item");
        TextShow("Item", 0);
    }

    public void GetSpanner()
    {
        st07_spanner.SetActive(false);
        ItemGet("item_spanner_01", true);
        UpscreenClose();
        UpscreenShow("item_spanner_01", "item");
        TextShow("Item", 2);
    }

    public void GetCloth()
    {
        st07_cloth.SetActive(false);
        ItemGet("item_cloth_01", true);
        UpscreenClose();
        UpscreenShow("item_cloth_01", "item");
        TextShow("Item", 4);
    }

    /// <summary>
    /// Reached only from CutCloth. It consumes item_cloth_01 and grants item_cloth_02 in its place.
    /// </summary>
    public void GetCloth02()
    {
        st07_cloth.SetActive(false);
        ItemUse("item_cloth_01");
        ItemGet("item_cloth_02", true);
        UpscreenClose();
        UpscreenShow("item_cloth_02", "item");
        TextShow("Item", 6);
    }

    public void GetBinoculars()
    {
        st07_binoculars.SetActive(false);
        // Taking the binoculars spends item_cloth_02 at the same moment.
        ItemUse("item_cloth_02");
        ItemGet("item_binoculars_01", true);
        UpscreenClose();
        UpscreenShow("item_binoculars_01", "item");
        TextShow("Item", 8);
    }

    public void UseSpanner(int num)
    {
        // The spanner stays in the inventory until both bolts are off. RemoveVolt consumes it only
        // on the second bolt.
        if(item.item_state.Contains("item_spanner_01"))
        {
            StartCoroutine(RemoveVolt(num));
        }
        else
        {
            TextShow("Stage", 0);
        }
    }

    public void UseCloth()
    {
        // There is no else branch, so tapping the wall without the first cloth does nothing.
        if(item.item_state.Contains("item_cloth_01"))
        {
            StartCoroutine(CutCloth());
        }
    }

    public void UseCloth02()
    {
        if(item.item_state.Contains("item_cloth_02"))
        {
            ItemUse("item_cloth_02");
            TextClose();
            AudioController.Play("put_01");
            // Showing the hint and disabling its collider stops repeat taps. BackBtnAction
            // reverses both changes.
            st07_hint.GetComponent<SpriteRenderer>().enabled = true;
            st07_hint.GetComponent<Collider>().enabled = false;
        }
        else
        {
            TextShow("Common_02", 26);
        }
    }

    public void UseBinoculars()
    {
        if(item.item_state.Contains("item_binoculars_01"))
        {
            UpscreenClose();
            UpscreenShow("St07_Windmill","upscreen");
            TextShow("Stage", 6);
        }
    }

    public void InputAction01(int num)
    {
        AudioController.Play("input_01");
        // Restarting the coroutine means the check runs 0.5 s after the last press, not after the
        // first. The limiters stay set until InputClear01 or InputFaild01 clears them.
        if(invoke_check != null)
        {
            StopCoroutine(invoke_check);
        }
        invoke_check = null;
        invoke_check = CheckInvoke();
        btn.top_limiter = true;
        btn.bottom_limiter = true;
        st07_input.ToggleInput(num);
        StartCoroutine(invoke_check);
    }

    public void InputClear01()
    {
        btn.top_limiter = false;
        btn.bottom_limiter = false;
        StartCoroutine(OpenLockTrunk());
    }

    public void InputFaild01()
    {
        btn.top_limiter = false;
        btn.bottom_limiter = false;
    }

    IEnumerator CheckInvoke()
    {
        yield return new WaitForSeconds(0.5f);
        st07_input.ToggleCheck();
    }

    /// <summary>
    /// sound is false when called from BackBtnAction, so only taps play the open sound.
    /// </summary>
    public void St07_Trunk_Open(bool open, bool sound = true)
    {
        if(sound) { AudioController.Play("open_04");}
        st07_trunk_open[0].SetActive(open);
        st07_trunk_open[1].SetActive(!open);
    }

    public void St07_Wall_Open(bool open, bool sound = true)
    {
        if(sound) { AudioController.Play("open_03");}
        st07_wall_open[0].SetActive(open);
        st07_wall_open[1].SetActive(!open);
    }

    /// <summary>
    /// The method waits 1 s in EventMode, hides bolt num, then counts every inactive bolt in the
    /// array. After the first bolt the count is 1 and the Stage 2 text shows; after the second it
    /// is 2, so the switch appears and the spanner is consumed.
    /// </summary>
    IEnumerator RemoveVolt(int num)
    {
        int screw_num;
        screw_num = 0;
        EventMode(true);
        AudioController.Play("driver_01");
        yield return new WaitForSeconds(1f);
        up_screen.sc10_volt[num].SetActive(false);
        for(int i = 0; i < up_screen.sc10_volt.Length; i++)
        {
            if(!up_screen.sc10_volt[i].activeSelf)
            {
                screw_num += 1;
            }
        }

        if(screw_num == 2)
        {
            yield return new WaitForSeconds(1f);
            AudioController.Play("open_04");
            sc10_switch_02.SetActive(true);
            up_screen.sc10_switch_01.SetActive(true);
            // EventMode is released in both branches before the text appears.
            EventMode(false);
            ItemUse("item_spanner_01");
            TextShow("Stage", 4);
        }

        else
        {
            EventMode(false);
            TextShow("Stage", 2);
        }
    }

    IEnumerator CutCloth()
    {
        EventMode(true);
        // The cutter is visible only for the 1.5 s sound window before the cloth swap.
        sc10_cutter.SetActive(true);
        AudioController.Play("cutter_01");
        yield return new WaitForSeconds(1.5f);
        EventMode(false);
        sc10_cutter.SetActive(false);
        GetCloth02();
    }

    IEnumerator OpenLockTrunk()
    {
        EventMode(true);
        AudioController.Play("unlock_01");
        yield return new WaitForSeconds(1f);
        st07_input_obj.SetActive(false);
        // Enabling this collider is what lets the trunk view be tapped open after the lock is
        // solved.
        st07_trunk_open[1].GetComponent<Collider>().enabled = true;
        EventMode(false);
        UpscreenClose();
        UpscreenShow("item_trunk_01","upscreen");
        TextShow("Common_01", 2);
    }

    /// <summary>
    /// Only the bottom bar comes back: it fades in over 0.01 s with its limiter freed, so the Clear
    /// text can be advanced while the top bar stays faded out.
    /// </summary>
    IEnumerator ClearEvent()
    {
        clear_flg = 1;
        btn.top_limiter = true;
        btn.bottom_limiter = true;
        ScreenActive(false);
        StartCoroutine(top_fade.FadeOut(1.5f, 1f));
        yield return StartCoroutine(bottom_fade.FadeOut(1.5f, 1f));
        yield return StartCoroutine(bottom_fade.FadeIn(0.01f, 0f));
        btn.bottom_limiter = false;
        TextShow("Clear", 0);
    }

    IEnumerator ClearEvent2()
    {
        EventMode(true);
        // The music stops over 2 s while the mid fade runs for its own 2 s, then there is a 1 s
        // pause before the Joint text. The next back press calls StageClear.
        ChangeWindowMode(1);
        AudioController.StopMusic(2f);
        yield return StartCoroutine(ui.mid_fade.FadeIn(2f, 0f));
        yield return new WaitForSeconds(1f);
        EventMode(false);
        UpscreenShow("TextUp", "upscreen");
        TextShow("Joint", 0);
    }

    /// <summary>
    /// Runs from the inspector context menu. It skips StageUpdate's position check, and because
    /// ClearEvent sets clear_flg to 1 itself, the back-button steps still follow.
    /// </summary>
    [ContextMenu("Test")]
    public void Test()
    {
        UpscreenShow("St07_Windmill", "upscreen");
        StartCoroutine(ClearEvent());
    }
}
