/*
 * Runs one stage on top of the shared GameManager base. Awake takes the fade components from the
 * top and bottom toolbars, and Start waits for the base start-up and a screen fade before showing
 * the toolbars and enabling the screen. Gimmic starts the stage-clear sequence when the touched 3D
 * object is named Sc00_Clear. GetTest and UseTest pick up and spend item_dummy_01 through the base
 * item store.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// ステージ処理
/// </summary>
public class Manager00 : GameManager
{
    /// <summary>
    /// Fade on the top toolbar's object, which is a different fade from the full-screen ui.top_fade
    /// that Start runs first.
    /// </summary>
    UI_Fade top_fade;
    UI_Fade bottom_fade;
    public GameObject dummy;

    protected override void Awake()
    {
        base.Awake();
        top_fade = ui.tool.top.obj.GetComponent<UI_Fade>();
        bottom_fade = ui.tool.bottom.obj.GetComponent<UI_Fade>();
        top_fade.Init(0f);
        bottom_fade.Init(0f);
    }

    protected override IEnumerator Start()
    {
        yield return StartCoroutine(base.Start());
        yield return StartCoroutine(ui.top_fade.FadeOut(2f, 1f));
        ui.tool.top.obj.SetActive(true);                            //上部ツールバー
        ui.tool.bottom.obj.SetActive(true);                         //下部ツールバー
        // The top toolbar fade is not awaited, but both fades last 1 second, so waiting on the
        // bottom one is enough before ScreenActive runs.
        StartCoroutine(top_fade.FadeIn(1f, 0f));
        yield return StartCoroutine(bottom_fade.FadeIn(1f, 0f));
        ScreenActive(true);

        ui.tool.move.obj.SetActive(true);
    }

    protected override void StageUpdate()
    {
        base.StageUpdate();
    }

    protected override void Gimmic(Transform obj3d = null, Transform obj2d = null)
    {
        base.Gimmic(obj3d, obj2d);
        string tmp_3d = string.Empty;
        string tmp_2d = string.Empty;
        if (obj3d != null)
        {
            tmp_3d = obj3d.name;
            switch (tmp_3d)
            {
                // Only a 3D object named exactly Sc00_Clear starts the clear sequence, and any
                // other name does nothing here.
                case "Sc00_Clear":
                    StartCoroutine(StageClear());
                    break;

                default:
                    break;
            }
        }
        if (obj2d != null)
        {
            tmp_2d = obj2d.name;
            switch (tmp_2d)
            {
                case "()":
                    break;
                default:
                    break;
            }
        }
    }

    public override void TapBtnAction()
    {
        base.TapBtnAction();
        switch (ui.text.text_gimmic)
        {
            case "()":
                break;
            default:
                break;
        }
    }

    public override void BackBtnAction()
    {
        base.BackBtnAction();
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


    public void GetTest()
    {
        dummy.SetActive(false);
        // The upper screen is closed before the item's view is shown, so the item view replaces
        // whatever was open.
        ItemGet("item_dummy_01", true);
        UpscreenClose();
        UpscreenShow("item_dummy_01", "item");
        TextShow("Common", 4);
    }

    public void UseTest()
    {
        // The item is used only while item_state still lists it. Otherwise text 0 of the Common
        // set is shown and nothing is spent.
        if (item.item_state.Contains("item_dummy_01"))
        {
            ItemUse("item_dummy_01");
            UpscreenShow("item_dummy_01", "upscreen");
            TextShow("Common", 6);
        }
        else
        {
            TextShow("Common", 0);
        }
    }

    public void InputAction01()
    {
       
    }

    public void InputClear01()
    {
        
    }

    public void InputFaild01()
    {
       
    }
}
