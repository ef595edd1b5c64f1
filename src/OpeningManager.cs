/*
 * Runs the opening scene. Start resets the item and upper-screen state itself instead of calling
 * the base start-up, fades the screen in, shows the bottom toolbar and starts the first opening
 * text. The back button starts, once only, a sequence that plays the opening movie with a warp
 * sound, fades out the audio and moves to Stage01. The gimmick, tap and location hooks replace the
 * base versions without calling them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Video;

/// <summary>
/// 冒頭の処理
/// </summary>
public class OpeningManager : GameManager
{
    UI_Fade top_fade;
    UI_Fade bottom_fade;
    public VideoPlayer opening_movie;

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
        item.InitItem();
        up_screen.InitUpscreen();
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(ui.top_fade.FadeOut(2f, 1f));
        bottom_fade.gameObject.SetActive(true);                     //下部ツールバー
        ads_limiter = true;
        StartCoroutine(Opening_01());
    }

    /// <summary>
    /// This is left empty and does not call base, so the base StageUpdate never runs in this scene.
    /// </summary>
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
        // intro_flg goes from 0 to 1 before the sequence starts, so repeated back presses start
        // Opening_02 only once.
        if (intro_flg == 0)
        {
            intro_flg = 1;
            StartCoroutine(Opening_02());
        }
    }

    public override void LocationEvent(int screen_num)
    {
        switch (screen_num)
        {
            default:
                break;
        }
    }

    IEnumerator Opening_01()
    {

        yield return StartCoroutine(bottom_fade.FadeIn(0.01f, 0f));
        UpscreenShow("TextUp", "upscreen");
        TextShow("Opening", 0);

    }

    IEnumerator Opening_02()
    {
        EventMode(true);
        opening_movie.Play();
        yield return new WaitForSeconds(0.5f);
        // The mid fade runs alongside the movie. The movie starts at 0 s, the fade and warp sound
        // at 0.5 s, and the music and sound fade out over 2 s from 3.5 s.
        StartCoroutine(ui.mid_fade.FadeOut(0.5f, 1f));
        AudioController.Play("warp_01");
        yield return new WaitForSeconds(3f);
        AudioController.StopMusic(2f);
        AudioController.Stop("warp_01", 2f);
        // The top fade is passed to SceneMove as an enumerator that has not been started.
        StartCoroutine(SceneMove("Stage01", ui.top_fade.FadeIn(2f, 0f)));

    }
}
