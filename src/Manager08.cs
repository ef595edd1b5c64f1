/*
 * Runs another puzzle stage in the same pattern: Start fades in the tool bars, Gimmic dispatches
 * tapped 3D objects by name, and BackBtnAction resets open views and advances the ending. The
 * items chain from note to pencil, which is drawn over the hint, to the album, which opens the
 * garbage close-up and reveals the box. The box is opened by a tenkey lock and yields the watch,
 * which consumes the box and sets clear_flg to 1. Two locks report back to the manager: a
 * St07_Input dial used through InputAction01 with a delayed check, and a St04_Input tenkey used
 * through InputAction02. Once clear_flg is 1 on screen 9, ComeTrain plays the arrival sequence,
 * and a later back press moves to the Ending scene.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AdExtension;

public class Manager08 : GameManager
{
    private UI_Fade top_fade;
    private UI_Fade bottom_fade;

    public GameObject st08_hint;
    /// <summary>
    /// Two objects that DrawPencil activates together with the hint fade.
    /// </summary>
    public GameObject[] st08_hint_dummy;
    /// <summary>
    /// Two staged train images: ComeTrain shows element 0, fades it out in reverse, then shows
    /// element 1.
    /// </summary>
    public GameObject[] st08_station;
    public GameObject st08_station_door;
    /// <summary>
    /// Set by GetAlbum and by every photo tap, and cleared at the end of each back press.
    /// BackBtnAction closes the album only when view 0's active state differs from this flag.
    /// </summary>
    bool open_close;
    /// <summary>
    /// Set by GetAlbum so that the next back press calls Sc09_Garbage_Open(true, false) once.
    /// </summary>
    bool get_album;
    /// <summary>
    /// Three note views. St08_Note_Open shows exactly one of them by index.
    /// </summary>
    public GameObject[] st08_note_open;
    public GameObject[] st08_zipper_open;
    public GameObject[] st08_album_open;
    public GameObject[] st08_box_open;
    public GameObject st08_note;
    public GameObject st08_pencil;
    public GameObject st08_album;
    public GameObject st08_box;
    public GameObject st08_watch;
    public St07_Input st08_input_01;
    public GameObject st08_input_obj_01;
    IEnumerator invoke_check;
    public GameObject st08_input_obj_02;
    public St04_Input st08_input_02;
    /// <summary>
    /// Tenkey buttons. InputEvent02 treats index 7 as the check key and every other index as a
    /// digit for TenkeyInput.
    /// </summary>
    public GameObject[] st08_input_btns_02;
    public GameObject end_girl;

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
        yield return StartCoroutine(base.Start());
        AudioController.PlayMusic("stage");

        yield return StartCoroutine(ui.top_fade.FadeOut(2f, 1f));
        ui.tool.top.obj.SetActive(true);
        ui.tool.bottom.obj.SetActive(true);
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
    }


    /// <param name="obj3d">3D表示物</param>
    /// <param name="obj2d">2D表示物</param>
    protected override void Gimmic(Transform obj3d = null , Transform obj2d = null)
    {
        base.Gimmic(obj3d , obj2d);

        string obj_name = string.Empty;
        string obj2d_name = string.Empty;

        if( obj3d != null)      //　　３ｄ　障害物などの　名前取得
        {
            obj_name = obj3d.name;

            switch(obj_name)
            {
                case "St08_Note_Open_01":
                    // While the pencil is still in the scene, view 1 opens; once GetPencil has
                    // hidden it, the same tap opens view 2.
                    if( st08_pencil.activeSelf)
                    {
                        TextClose();
                        St08_Note_Open(1, true);
                    }
                    else
                    {
                        TextClose();
                        St08_Note_Open(2, true);
                    }
                    break;
                case "St08_Note_Open_02":
                    TextClose();
                    St08_Note_Open(2, true);
                    break;
                case "St08_Note_Close":
                    TextClose();
                    St08_Note_Open(0, true);
                    break;
                case "St08_Zipper_Open":
                    St08_Zipper_Open(false,true);
                    break;
                case "St08_Zipper_Close":
                    TextClose();
                    St08_Zipper_Open(true, true);
                    break;
                case "St08_Album_Open":
                    St08_Album_Open(false, true);
                    break;
                case "St08_Album_Close":
                    TextClose();
                    St08_Album_Open(true, true);
                    break;
                case "St08_Box_Open":
                    St08_Box_Open(false, true);
                    break;
                case "St08_Box_Close":
                    TextClose();
                    St08_Box_Open(true, true);
                    break;
                case "St08_Note":
                    GetNote();
                    break;
                case "St08_Pencil":
                    // The pencil pickup goes through a coroutine so its sprite shows for 1 s
                    // before the item is granted.
                    StartCoroutine(PickUpPencil());
                    break;
                case "St08_Hint":
                    UsePencil();
                    break;
                case "St08_Album":
                    GetAlbum();
                    break;
                case "St08_Box":
                    GetBox();
                    break;
                case "St08_Photo_01":
                    // The photos share one effect: with open_close true, the next back press
                    // leaves an open album open. For example, if view 0 is active and the flag is
                    // true, they are equal and St08_Album_Open is skipped.
                    open_close = true;
                    TextClose();
                    break;
                case "St08_Photo_02":
                    open_close = true;
                    TextClose();
                    break;
                case "St08_Photo_03":
                    open_close = true;
                    TextClose();
                    break;
                case "St08_Photo_04":
                    open_close = true;
                    TextClose();
                    break;
                case "St08_Dial":
                    TextClose();
                    break;
                case "St08_Watch":
                    GetWatch();
                    // Setting clear_flg to 1 arms ComeTrain, which starts from either a back press
                    // or LocationEvent on screen 9.
                    clear_flg = 1;
                    break;
                case "St08_Input_01":
                    TextClose();
                    break;
                case "St08_Input_02":
                    TextClose();
                    break;
            }
        }

        if( obj2d != null )     //　　２ｄ　障害物などの　名前取得
        {
            obj2d_name = obj2d.name;

            switch( obj2d_name )      //　　障害物ごとの　処理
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

        // Whenever another note view is showing, a back press forces the note back to view 2.
        if (!st08_note_open[2].activeSelf)
        {
            St08_Note_Open(2, false);
        }
        if (st08_zipper_open[0].activeSelf)
        {
            St08_Zipper_Open(false , false );
        }
        if (st08_album_open[0].activeSelf != open_close)
        {
            St08_Album_Open(false,false);
        }
        if (st08_box_open[0].activeSelf)
        {
            St08_Box_Open(false,false);
        }

        if(get_album)
        {
            get_album = false;
            Sc09_Garbage_Open(true, false);
        }

        if( open_close)
        {
            open_close = false;
        }

        // ComeTrain is started here only if the player is already on screen 9; LocationEvent
        // covers arriving at screen 9. ComeTrain sets clear_flg to 2 before its first yield, so
        // the next press takes the ending branch.
        if( clear_flg == 1 && screen.now_screen == 9)
        {
            StartCoroutine(ComeTrain());
        }

        else if ( clear_flg == 2 )
        {
            // clear_flg goes to 3 before MoveEnding starts, so further presses match no branch.
            clear_flg = 3;
            StartCoroutine(MoveEnding());
        }
    }


    /// <param name="screen_num">スクリーン ＩＤ</param>
    public override void LocationEvent(int screen_num)
    {
        base.LocationEvent(screen_num);

        if(screen_num == 9)
        {
            if(clear_flg == 1)
            {
                StartCoroutine(ComeTrain());
            }
        }
    }   //　臨時


    public void GetNote()
    {
        st08_note.SetActive(false);
        ItemGet("item_note_01", true);
        UpscreenClose();
        UpscreenShow("item_note_01", "item");
        TextShow("Item", 0);
    }

    public void GetPencil()
    {
        st08_pencil.SetActive(false);
        ItemGet("item_pencil_01", true);
        UpscreenClose();
        UpscreenShow("item_pencil_01", "item");
        TextShow("Item", 2);
    }

    public void GetAlbum()
    {
        st08_album.SetActive(false);
        // Taking the album is what makes the box appear in the scene.
        st08_box.SetActive(true);

        open_close = true;
        get_album = true;
        ItemGet("item_album_01", true);
        UpscreenClose();
        // The garbage close-up is opened with the soundoff mode first, then the album item view.
        UpscreenShow("Sc09_Garbage", "soundoff");
        UpscreenShow("item_album_01", "item");
        TextShow("Item", 4);
    }

    public void GetBox()
    {
        st08_box.SetActive(false);
        ItemGet("item_box_05", true);
        UpscreenClose();
        UpscreenShow("item_box_05", "item");
        TextShow("Item", 6);
    }

    public void GetWatch()
    {
        st08_watch.SetActive(false);
        // The watch replaces item_box_05 in the inventory.
        ItemUse("item_box_05");
        ItemGet("item_watch_01", true);
        UpscreenClose();
        UpscreenShow("item_watch_01", "item");
        TextShow("Item", 8);
    }

    public void UsePencil()
    {
        if(item.item_state.Contains("item_pencil_01"))
        {
            // The pencil is spent before drawing starts. Without it, the Common_02 text at index
            // 24 is shown instead.
            ItemUse("item_pencil_01");
            StartCoroutine(DrawPencil());
        }
        else
        {
            TextShow("Common_02", 24);
        }
    }

    public void InputAction01(int num)
    {
        AudioController.Play("input_01");
        // Same restart logic as a debounce: the dial is checked 0.5 s after the last press, and
        // the limiters stay set until InputClear01 or InputFaild01 releases them.
        if(invoke_check != null)
        {
            StopCoroutine(invoke_check);
        }
        invoke_check = null;
        invoke_check = CheckInvoke();
        btn.top_limiter = true;
        btn.bottom_limiter = true;
        st08_input_01.ToggleInput(num);
        StartCoroutine(invoke_check);
    }

    public void InputClear01()
    {
        btn.top_limiter = false;
        btn.bottom_limiter = false;
        StartCoroutine(OpenLockGarbage());
    }

    public void InputFaild01()
    {
        btn.top_limiter = false;
        btn.bottom_limiter = false;
    }

    IEnumerator CheckInvoke()
    {
        yield return new WaitForSeconds(0.5f);
        st08_input_01.ToggleCheck();
    }

    public void InputAction02(int num)
    {
        StartCoroutine(InputEvent02(num));
    }

    public void InputClear02()
    {
        StartCoroutine(OpenLockBox());
    }

    public void InputFaild02()
    {
        StartCoroutine(FaildEvent());
    }

    IEnumerator InputEvent02(int num)
    {
        AudioController.Play("input_02");
        // All button colliders are off during the 0.1 s flash, so no second press lands mid-flash.
        // The input is registered only after they are re-enabled. For example, num 3 calls
        // TenkeyInput(3), and num 7 calls TenkeyCheck.
        for ( int i = 0; i < st08_input_btns_02.Length; i ++ )
        {
            st08_input_btns_02[i].GetComponent<Collider>().enabled = false;
        }
        st08_input_btns_02[num].GetComponent<SpriteRenderer>().enabled = true;
        yield return new WaitForSeconds(0.1f);
        st08_input_btns_02[num].GetComponent<SpriteRenderer>().enabled = false;
        for (int i = 0; i < st08_input_btns_02.Length; i++)
        {
            st08_input_btns_02[i].GetComponent<Collider>().enabled = true;
        }
        if(num ==  7)
        {
            st08_input_02.TenkeyCheck();
        }
        else
        {
            st08_input_02.TenkeyInput(num);
        }
    }

    IEnumerator FaildEvent()
    {
        // The input is held for 1 s before the tenkey is cleared and the failure text appears.
        EventMode(true);
        yield return new WaitForSeconds(1f);
        EventMode(false);
        st08_input_02.TenkeyReset();
        TextShow("Common_01", 4);
    }

    public void St08_Note_Open(int open, bool sound = true)
    {
        if (sound) { AudioController.Play("paper_01");}
        // All three views are hidden first, then one is shown. open must be 0, 1 or 2, or the
        // array index throws.
        st08_note_open[0].SetActive(false);
        st08_note_open[1].SetActive(false);
        st08_note_open[2].SetActive(false);
        st08_note_open[open].SetActive(true);
    }

    public void St08_Zipper_Open(bool open, bool sound = true)
    {
        if (sound) { AudioController.Play("rope_01");}
        st08_zipper_open[0].SetActive(open);
        st08_zipper_open[1].SetActive(!open);
    }

    public void St08_Album_Open(bool open, bool sound = true)
    {
        if (sound) { AudioController.Play("paper_02");}
        st08_album_open[0].SetActive(open);
        st08_album_open[1].SetActive(!open);
    }

    public void St08_Box_Open(bool open, bool sound = true)
    {
        if (sound) { AudioController.Play("open_05");}
        st08_box_open[0].SetActive(open);
        st08_box_open[1].SetActive(!open);
    }

    IEnumerator PickUpPencil()
    {
        EventMode(true);
        st08_pencil.GetComponent<SpriteRenderer>().enabled = true;
        st08_pencil.GetComponent<Collider>().enabled = false;
        yield return new WaitForSeconds(1f);
        EventMode(false);
        GetPencil();
    }

    IEnumerator DrawPencil()
    {
        EventMode(true);
        AudioController.Play("draw_01");
        // The hint fades in forward while the two dummy objects appear, and input is blocked for
        // the 1 s the sound plays.
        st08_hint.GetComponent<TweenAlpha>().PlayForward();
        st08_hint_dummy[0].SetActive(true);
        st08_hint_dummy[1].SetActive(true);
        yield return new WaitForSeconds(1f);
        EventMode(false);
        TextShow("Stage", 2);
    }

    IEnumerator OpenLockGarbage()
    {
        EventMode(true);
        AudioController.Play("unlock_01");
        yield return new WaitForSeconds(1f);
        st08_input_obj_01.SetActive(false);
        // Enabling this collider lets the garbage close-up be opened once the dial lock is solved.
        up_screen.sc09_garbage_open[1].GetComponent<Collider>().enabled = true;
        EventMode(false);
        UpscreenClose();
        UpscreenShow("Sc09_Garbage", "upscreen");
        TextShow("Common_01", 2);
    }

    IEnumerator OpenLockBox()
    {
        EventMode(true);
        AudioController.Play("unlock_01");
        yield return new WaitForSeconds(1f);
        EventMode(false);
        st08_input_obj_02.SetActive(false);
        // Enabling element 1's collider lets the box be tapped open after the tenkey is solved.
        st08_box_open[1].GetComponent<Collider>().enabled = true;
        UpscreenClose();
        UpscreenShow("item_box_05", "upscreen");
        TextShow("Common_01", 2);
    }

    /// <summary>
    /// The timeline runs about 10.5 s after the fades. The bars and music fade out over 2 s, the
    /// train sound and station[0] appear, then 2 s later station[0] fades in reverse as station[1]
    /// shows. After 2.5 s the door and steam come, after another 2 s the walk and girl, and after a
    /// final 2 s the bottom bar returns.
    /// </summary>
    IEnumerator ComeTrain()
    {
        clear_flg = 2;
        UpscreenClose();
        btn.top_limiter = true;
        btn.bottom_limiter = true;
        ScreenActive(false);
        StartCoroutine(top_fade.FadeOut(2f, 1f));
        AudioController.StopMusic(2f);
        yield return StartCoroutine(bottom_fade.FadeOut(2f, 1f));
        AudioController.Play("train_01");
        st08_station[0].SetActive(true);
        yield return new WaitForSeconds(2f);
        st08_station[0].GetComponent<TweenAlpha>().PlayReverse();
        st08_station[1].SetActive(true);
        yield return new WaitForSeconds(2.5f);
        st08_station_door.SetActive(true);
        AudioController.Play("steam_01");
        yield return new WaitForSeconds(2f);
        AudioController.Play("walk_01");
        end_girl.SetActive(true);
        yield return new WaitForSeconds(2f);
        // The bottom limiter is released before the instant fade-in, so the Clear text can be
        // advanced.
        btn.bottom_limiter = false;
        yield return StartCoroutine(bottom_fade.FadeIn(0.01f, 0f));
        UpscreenShow("TextUp", "upscreen");
        TextShow("Clear", 0);
    }

    IEnumerator MoveEnding()
    {
        UpscreenClose();      //　アップ　窓　終了
        ScreenActive(false);      //　行動　不許可
        ui.tool.bottom.obj.SetActive(false);

        // The top banner is hidden unless the stored use_terminal value is "ios_tablet"; both
        // lower banners are always hidden.
        if (PlayerPrefs.GetString("use_terminal", string.Empty) != "ios_tablet")
        {
            AdManager.Instance.BannerHide("上段バナー");        //　上部　バナー　非表示
        }
        AdManager.Instance.BannerHide("下段バナー");
        AdManager.Instance.BannerHide("下段バナーUP");        //　下部　バナー　非表示

        // ServerSend is started but not awaited, so the save and the scene move do not wait for
        // it.
        StartCoroutine(ui.clear.ServerSend());	        //　ＰＶ数　送信
        ui.clear.StageSave();        //　クリア　記録　保存

        ads_limiter = true;

        AudioController.StopMusic(2f);      //　ステージ音楽　終了

        //　シーン　ＥＮＤ移動
        yield return StartCoroutine(SceneMove("Ending", ui.top_fade.FadeIn(2f, 0f)));
    }
}
