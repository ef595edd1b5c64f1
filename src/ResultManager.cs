/*
 * Shows the end-of-game results. Start writes ending flags to PlayerPrefs, resets the item and
 * upper-screen state and hides both toolbars, then after a second starts the background sound and
 * runs ResultShow. ResultShow shows the result panel, fades the screen, and brings in the thanks
 * message, then the review, SNS and home buttons. ResultClose and ReviewClose hide those parts
 * again, and the other hooks override the base without calling it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// 終わった直後の処理
/// </summary>
public class ResultManager : GameManager
{
    /// <summary>
    /// Both fades are taken from the toolbar objects in Awake. bottom_fade sits on the same object
    /// that Start hides and later shows again.
    /// </summary>
    UI_Fade top_fade;
    UI_Fade bottom_fade;

    public GameObject end_obj;
    public GameObject result_obj;
    public GameObject result_thanks;
    public GameObject btn_home;
    public GameObject result_review;
    public GameObject result_sns;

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
        PlayerPrefs.SetString("ending_flg", "true");
        item.InitItem();
        up_screen.InitUpscreen();
        ui.tool.top.obj.SetActive(false);                           //上部ツールバー
        ui.tool.bottom.obj.SetActive(false);                        //下部ツールバー
        yield return new WaitForSeconds(1f);
        AudioController.PlayMusic("bgs");                            //背景音起動
        // This is the bottom toolbar object hidden a second earlier, so the bottom toolbar comes
        // back while the top one stays hidden.
        bottom_fade.gameObject.SetActive(true);
        ads_limiter = true;
        yield return StartCoroutine(ResultShow());
    }

    protected override void StageUpdate()
    {
       
    }

    protected override void Gimmic(Transform obj3d = null, Transform obj2d = null)
    {
        string tmp_3d = string.Empty;
        string tmp_2d = string.Empty;
        if (obj3d != null) tmp_3d = obj3d.name;
        if (obj2d != null) tmp_2d = obj2d.name;      
        switch (tmp_3d)
        {
            case "()":
                break;
            default:
                break;
        }
        switch (tmp_2d)
        {
            case "()":
                break;
            default:
                break;
        }
    }

    public override void TapBtnAction()
    {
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
       
    }

    public override void LocationEvent(int screen_num)
    {
        switch (screen_num)
        {
            default:
                break;
        }
    }

    public void ResultClose()
    {
        result_obj.SetActive(false);
    }

    public void ReviewClose()
    {
        // This hides the review, thanks and SNS parts but leaves btn_home and result_obj as they
        // are.
        result_review.SetActive(false);
        result_thanks.SetActive(false);
        result_sns.SetActive(false);
    }

    IEnumerator ResultShow()
    {
        PlayerPrefs.SetString("CheckEnding", "true");                 //ゲーム終了したことを記録
        result_obj.SetActive(true);
        // From the start of ResultShow, the panel appears at 0 s and the fade starts at 1 s. The
        // thanks message appears once the fade ends, and review, SNS and home appear 2 s later.
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(ui.top_fade.FadeOut(2f, 1f));
        result_thanks.SetActive(true);
        yield return new WaitForSeconds(2f);
        result_review.SetActive(true);
        result_sns.SetActive(true);
        btn_home.SetActive(true);
    }
}
