/*
 * Runs one puzzle stage. Gimmic routes taps on 3D scene objects, chosen by object name, to
 * handlers that hide props, grant or consume items and start short timed coroutines. TapBtnAction,
 * BackBtnAction and LocationEvent respond to text buttons, back presses and screen changes. The
 * field get_scissors, the base class's item_state and whether the screws are visible decide which
 * branch the driver handlers take. The clear sequence is ordered: ClearEvent sets clear_flg to 1,
 * the text gimmicks event_01 and event_02 play the letter effects, and back presses then move
 * clear_flg to 2 and finally start StageClear.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Manager03 : GameManager
{
    //プライベート変数
    UI_Fade top_fade;
    UI_Fade bottom_fade;

    public TweenAlpha clear_effect;
    public TweenAlpha st03_up_letter;

    public GameObject st03_btnright;

    public GameObject[] st03_bicycle;
    public GameObject[] st03_up_magagine;

    /// <summary>
    /// Set to 1 when the scissors are picked up and not reset anywhere in this class. UseDriver01
    /// reads it to choose what a tap on the ice base does.
    /// </summary>
    int get_scissors = 0;

    public GameObject[] st03_toolbox_open;
    public GameObject st03_toolbox;
    public GameObject st03_magazine;
    public GameObject st03_scissors;
    public GameObject st03_driver;

    /// <summary>
    /// Keypad for the toolbox lock. InputEvent01 flashes one of st03_input_btns_01 and passes its
    /// index to st03_input_01. OpenLockToolbox hides the keypad once the code is right.
    /// </summary>
    public GameObject st03_input_obj_01;
    public St04_Input st03_input_01;
    public GameObject[] st03_input_btns_01;
    /// <summary>
    /// Second input panel. A tap on Sc02_Lock_Open shows it, and InputClear02 and FaildEvent02 hide
    /// it again.
    /// </summary>
    public GameObject st03_input_obj_02;


    protected override void Awake()
    {
        base.Awake();

        //コンポーネントの取得
        top_fade = ui.tool.top.obj.GetComponent<UI_Fade>();
        bottom_fade = ui.tool.bottom.obj.GetComponent<UI_Fade>();

        top_fade.Init(0.0f);//画面を黒にしておく
        bottom_fade.Init(0.0f);
    }

    protected override IEnumerator Start()
    {
        yield return StartCoroutine(base.Start());//Managerクラスのコルーチンが終わるの待ち

        AudioController.PlayMusic("stage");

        //**フェイドイン
        yield return StartCoroutine(ui.top_fade.FadeOut(2.0f, 1.0f));
        //フェイド黒だし解除
        ui.tool.top.obj.SetActive(true);
        ui.tool.bottom.obj.SetActive(true);
        StartCoroutine(top_fade.FadeIn(1.0f, 0.0f));
        yield return StartCoroutine(bottom_fade.FadeIn(1.0f, 0.0f));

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

        string name_3d = string.Empty;
        string name_2d = string.Empty;

        // Only the 3D object's name selects an action, so any name not listed does nothing. Cases
        // that open a new view call TextClose first so the old message does not stay on screen.
        if (obj3d != null)
        {
            name_3d = obj3d.name;

            switch (name_3d)
            {
                // The open-state object closes the box and the closed-state object opens it,
                // because St03_Toolbox_Open toggles which of the two is active.
                case "St03_Toolbox_Open":
                    St03_Toolbox_Open(false);
                    break;
                case "St03_Toolbox_Close":
                    TextClose();
                    St03_Toolbox_Open(true);
                    break;

                case "St03_Bicycle_01":
                    MoveBicycle(0);
                    break;
                case "St03_Bicycle_02":
                    MoveBicycle(1);
                    break;

                case "St03_Toolbox":
                    GetToolbox();
                    break;

                case "Sc05_Garbage_Move":
                    MoveGarbage();
                    break;

                case "St03_Magazine":
                    GetMagazine();
                    break;

                case "St03_Driver":
                    GetDriver();
                    break;

                case "Sc01_Up_IceBase":
                    UseDriver01();
                    break;

                case "St03_Scissors":
                    GetScissors();
                    break;

                case "St03_Magazine_01":
                    UseScissors();
                    break;

                case "St03_Magazine_02":
                    TextClose();
                    OpenMagazine();
                    break;

                case "St03_Magazine_03":
                    GetReceipt();
                    break;

                case "Sc02_Up_Lock":
                    UseDriver02();
                    break;

                case "St03_Hint":
                    TextClose();
                    break;

                // Event mode is entered before the second panel is shown. It is left again in
                // OpenLockPost or FaildEvent02.
                case "Sc02_Lock_Open":
                    EventMode(true);
                    st03_input_obj_02.SetActive(true);
                    break;

                case "St03_Letter":
                    StartCoroutine(ClearEvent());
                    break;

                case "St03_Input_01":
                    TextClose();
                    break;

                case "Sc01_Up_Unit":
                    // This only shows text if the driver is already held; otherwise the tap does
                    // nothing.
                    if (item.item_state.Contains("item_driver_01"))
                    {
                        TextShow("Stage", 6);
                    }
                    break;
            }
        }

        // There are no 2D cases yet, so 2D taps do nothing beyond the base handling.
        if (obj2d != null)
        {
            name_2d = obj2d.name;

            switch (name_2d)
            {

                default:
                    break;
            }
        }
    }

    public override void TapBtnAction()
    {
        base.TapBtnAction();

        // The gimmick tag of the current text drives the middle clear steps: event_01 plays the
        // effect and event_02 reverses it and shows the letter.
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

    public override void BackBtnAction()
    {
        base.BackBtnAction();

        if (intro_flg == 0)
        {
            intro_flg = 1;
        }
        // The first back press after ClearEvent moves clear_flg from 1 to 2 and starts
        // ClearEvent4; a later press with clear_flg at 2 starts StageClear. Because this is an
        // else-if, one press never does both.
        if (clear_flg == 1)
        {
            clear_flg = 2;

            StartCoroutine(ClearEvent4());
        }
        else if (clear_flg == 2)
        {
            StartCoroutine(StageClear());
        }
        
        // Back also closes an open toolbox without the sound. Index 0 is the open-state object.
        if (st03_toolbox_open[0].activeSelf)
        {
            St03_Toolbox_Open(false, false);
        }
    }

    public override void LocationEvent(int screen_num)
    {
        base.LocationEvent(screen_num);

        switch (screen_num)
        {
            case 5:
                // On screen 5, if the extra right button is still shown, the left arrow's sprite
                // and collider are turned back on and the extra button is hidden. The activeSelf
                // check makes this happen only once.
                if (st03_btnright.activeSelf)
                {
                    ui.tool.move.btn_left.GetComponent<UI2DSprite>().enabled = true;
                    ui.tool.move.btn_left.GetComponent<Collider2D>().enabled = true;
                    st03_btnright.SetActive(false);
                }
                break;
        }
    }

    ///ギミックイベント///
    //工具ボックスゲット
    public void GetToolbox()
    {
        // The 3D prop is hidden so it cannot be collected twice. The close-up then shows the item
        // and its description text.
        st03_toolbox.SetActive(false);//3D工具ボックス非表示

        //工具ボックスゲット
        ItemGet("item_toolbox_01");

        //32.工具ボックスの解説
        UpscreenClose();
        UpscreenShow("item_toolbox_01", "item");
        TextShow("Item", 0);
    }

    //カバンゲット
    public void GetMagazine()
    {
        st03_magazine.SetActive(false);//3Dカバン削除

        //カバンゲット
        ItemGet("item_magazine_01");

        //33.カバンの解説
        UpscreenClose();
        UpscreenShow("item_magazine_01", "item");
        TextShow("Item", 2);
    }

    //ドライバーゲット
    public void GetDriver()
    {
        //ドライバーゲット
        st03_driver.SetActive(false);//ドライバー削除
        // The driver comes out of the toolbox, so the toolbox item is consumed when the driver is
        // granted.
        ItemUse("item_toolbox_01");//工具ボックス削除
        ItemGet("item_driver_01");

        //34.ドライバーの解説
        UpscreenClose();
        UpscreenShow("item_driver_01", "item");
        TextShow("Item", 4);
    }

    //ハサミゲット
    public void GetScissors()
    {
        get_scissors = 1;
        st03_scissors.SetActive(false);//3Dハサミ削除
        ItemGet("item_scissors_01");

        //35.ハサミの解説
        UpscreenClose();
        UpscreenShow("item_scissors_01", "item");
        TextShow("Item", 6);
    }

    //レシートゲット
    public void GetReceipt()
    {
        // The receipt takes the magazine's place in the item list.
        ItemUse("item_magazine_01");
        ItemGet("item_receipt_01");

        UpscreenClose();
        UpscreenShow("item_receipt_01", "item");//36.レシートの解説
        TextShow("Item", 8);
    }

    //ドライバー使用(1)
    public void UseDriver01()
    {
        // The ice base tap has three outcomes. If the second screw is gone and the scissors were
        // never taken, it only shows the close-up with a sound. If the driver is held and the
        // screw is present, the screws are removed. Otherwise, once the scissors were taken, it
        // just closes the text.
        if (up_screen.sc01_screw[1].activeSelf == false
            && get_scissors == 0)
        {
            TextClose();
            UpscreenShow("St03_IceBase", "soundoff");
            AudioController.Play("put_02");
            return;
        }

        if (item.item_state.Contains("item_driver_01")
            && up_screen.sc01_screw[1].activeSelf)//アイテム保有&&ボルトがあるか確認
        {
            //44.ボルトを外すイベント
            StartCoroutine(ScrewRemove01());
        }
        else if (get_scissors == 1)
        {
            TextClose();
        }
    }

    //ドライバー使用(2)
    public void UseDriver02()
    {
        // Needs both the driver and the screw still showing, so ScrewRemove02 runs at most once.
        if (item.item_state.Contains("item_driver_01")
            && up_screen.sc02_screw.activeSelf)//アイテム保有確認
        {
            //45.ボルトを外すイベント
            StartCoroutine(ScrewRemove02());
        }
        else if (up_screen.sc02_screw.activeSelf == false)
        {
            TextClose();
        }
    }

    //ハサミ使用
    public void UseScissors()
    {
        // The scissors are consumed before the cut animation starts. Without them, the tap only
        // shows a hint text.
        if (item.item_state.Contains("item_scissors_01"))//アイテム保有確認
        {
            ItemUse("item_scissors_01");
            //38.ハサミでチラシをきるイベント
            StartCoroutine(CutMagazine());
        }
        else
        {
            TextShow("Stage", 8);
        }
    }

    ///入力イベント///
    //41-1.入力ボタンスクリプト
    public void InputAction01(int num)
    {
        StartCoroutine(InputEvent01(num));
    }

    //42.入力クリア
    public void InputClear01()
    {
        StartCoroutine(OpenLockToolbox());
    }

    //43.入力失敗
    public void InputFaild01()
    {
        StartCoroutine(FaildEvent());
    }

    ///ギミックイベント///
    //40.ボタンクリックイベント
    IEnumerator InputEvent01(int num)
    {
        AudioController.Play("input_02");
        // All key colliders are disabled during the 0.1 s flash so no second key is pressed
        // mid-flash. They are re-enabled before the digit is sent. num must be a valid index into
        // st03_input_btns_01.
        for (int i = 0; i < st03_input_btns_01.Length; i++)
        {
            st03_input_btns_01[i].GetComponent<Collider>().enabled = false;
        }
        st03_input_btns_01[num].GetComponent<SpriteRenderer>().enabled = true;
        yield return new WaitForSeconds(0.1f);
        st03_input_btns_01[num].GetComponent<SpriteRenderer>().enabled = false;
        for (int i = 0; i < st03_input_btns_01.Length; i++)
        {
            st03_input_btns_01[i].GetComponent<Collider>().enabled = true;
        }

        st03_input_01.TenkeyInput(num);
    }

    //43.失敗
    IEnumerator FaildEvent()
    {
        // Holds event mode for 1 second before the failure text appears.
        EventMode(true);

        yield return new WaitForSeconds(1.0f);

        EventMode(false);
        TextShow("Common_01", 4);
    }

    //42.入力クリア
    public void InputClear02()
    {
        st03_input_obj_02.SetActive(false);
        StartCoroutine(OpenLockPost());
    }

    //43.入力失敗
    public void InputFaild02()
    {
        StartCoroutine(FaildEvent02());
    }

    //43.失敗
    IEnumerator FaildEvent02()
    {
        EventMode(true);

        // Hides the panel before the 1 second pause, so the wrong entry disappears right away.
        st03_input_obj_02.SetActive(false);
        yield return new WaitForSeconds(1.0f);

        EventMode(false);
        TextShow("Common_01", 4);
    }

    //工具ボックスを開く・閉じる
    public void St03_Toolbox_Open(bool open, bool sound = true)
    {
        if(sound == true)
        {
            AudioController.Play("open_06");
        }
        // The open and closed objects are always set to opposite states, so exactly one of them is
        // active.
        st03_toolbox_open[0].SetActive(open);
        st03_toolbox_open[1].SetActive(!open);
    }

    //ロードバイクを動かす
    public void MoveBicycle(int num)
    {
        AudioController.Play("put_03");

        st03_bicycle[num].SetActive(false);
        up_screen.sc05_bicycle[num].SetActive(true);

        // Moving bicycle 0 makes bicycle 1 tappable, and moving bicycle 1 makes the toolbox
        // tappable. Together this forces the order bicycle 0, then bicycle 1, then toolbox.
        if (num == 0)
        {
            st03_bicycle[1].GetComponent<Collider>().enabled = true;
        }
        else if (num == 1)
        {
            st03_toolbox.GetComponent<Collider>().enabled = true;
        }
    }

    //ゴミを動かす
    public void MoveGarbage()
    {
        AudioController.Play("put_01");

        // The garbage is shown moved in both views, and the upper collider is turned off so it
        // cannot be moved again. The magazine is revealed underneath.
        screen.sc05_garbage_move.GetComponent<SpriteRenderer>().enabled = true;
        up_screen.sc05_garbage_move.GetComponent<SpriteRenderer>().enabled = true;
        up_screen.sc05_garbage_move.GetComponent<Collider>().enabled = false;

        st03_magazine.SetActive(true);
    }

    //チラシを開けるイベント
    public void OpenMagazine()
    {
        AudioController.Play("paper_02");

        // The magazine steps through index 0 (whole), 1 (cut, set by CutMagazine) and 2 (opened,
        // set here).
        st03_up_magagine[1].SetActive(false);
        st03_up_magagine[2].SetActive(true);
    }

    //43.入力正解
    IEnumerator OpenLockToolbox()
    {
        EventMode(true);

        AudioController.Play("unlock_01");
        yield return new WaitForSeconds(1.0f);

        st03_input_obj_01.SetActive(false);
        // The closed toolbox becomes tappable only after the correct code. Tapping it then runs
        // St03_Toolbox_Open(true).
        st03_toolbox_open[1].GetComponent<Collider>().enabled = true;

        EventMode(false);
        UpscreenClose();
        UpscreenShow("item_toolbox_01", "upscreen");
        TextShow("Common_01", 2);
    }

    //44.ボルトを外すイベント
    IEnumerator ScrewRemove01()
    {
        EventMode(true);
        //ドライバー使用
        AudioController.Play("driver_01");
        yield return new WaitForSeconds(1.0f);
        //ボルト削除
        up_screen.sc01_screw[0].SetActive(false);
        up_screen.sc01_screw[1].SetActive(false);
        yield return new WaitForSeconds(1.0f);

        EventMode(false);
        TextShow("Stage", 0);
    }

    //45.ボルトを外すイベント
    IEnumerator ScrewRemove02()
    {
        EventMode(true);

        //ドライバー使用
        AudioController.Play("driver_01");
        yield return new WaitForSeconds(1.0f);
        //ボルト削除
        up_screen.sc02_screw.SetActive(false);
        yield return new WaitForSeconds(1.0f);

        EventMode(false);

        // Once the screw is gone, the lock view switches to its openable state. Its sprite is
        // shown so Sc02_Lock_Open can be tapped.
        up_screen.sc02_lock_open[0].SetActive(true);
        up_screen.sc02_lock_open[1].SetActive(false);
        up_screen.sc02_lock.GetComponent<SpriteRenderer>().enabled = true;
        TextShow("Stage", 4);
    }

    //42.入力正解
    IEnumerator OpenLockPost()
    {
        st03_input_obj_02.SetActive(false);
        EventMode(true);

        AudioController.Play("unlock_01");
        yield return new WaitForSeconds(1.0f);

        EventMode(false);
        up_screen.sc02_lock.SetActive(false);
        // After the lock is removed, the opened post's collider is enabled so its contents can be
        // reached.
        up_screen.sc02_post_open[1].GetComponent<Collider>().enabled = true;

        UpscreenClose();
        UpscreenShow("Sc02_Post", "upscreen");
        TextShow("Common_01", 2);
    }

    //41-2.チラシを切るイベント
    IEnumerator CutMagazine()
    {
        EventMode(true);

        AudioController.Play("scissors_01");
        yield return new WaitForSeconds(1.0f);

        EventMode(false);
        st03_up_magagine[0].SetActive(false);
        st03_up_magagine[1].SetActive(true);
        TextShow("Stage", 2);
    }

    //41.クリアイベント
    IEnumerator ClearEvent()
    {
        // Setting clear_flg to 1 makes the next back press start ClearEvent4. Both tool bars fade
        // to dark over 1.5 s. The bottom bar is then restored almost at once and its limiter
        // released, while the top bar stays dark.
        clear_flg = 1;
        btn.top_limiter = true;
        btn.bottom_limiter = true;
        ScreenActive(false);
        StartCoroutine(top_fade.FadeOut(1.5f, 1.0f));
        yield return StartCoroutine(bottom_fade.FadeOut(1.5f, 1.0f));
        yield return StartCoroutine(bottom_fade.FadeIn(0.01f, 0.0f));
        btn.bottom_limiter = false;
        UpscreenClose();
        UpscreenShow("item_letter_01", "upscreen");
        TextShow("Clear", 0);
    }

    //クリアイベント
    IEnumerator ClearEvent2()
    {
        EventMode(true);

        // Plays the clear effect forward; ClearEvent3 reverses it while bringing in the letter.
        clear_effect.PlayForward();

        yield return new WaitForSeconds(2.0f);

        EventMode(false);
        TextShow("Clear", 6);
    }

    //クリアイベント
    IEnumerator ClearEvent3()
    {
        EventMode(true);

        AudioController.Play("stage_clear");
        clear_effect.PlayReverse();
        st03_up_letter.PlayForward();

        yield return new WaitForSeconds(2.0f);

        EventMode(false);
        TextShow("Clear", 10);
    }

    //クリアイベント
    IEnumerator ClearEvent4()
    {
        EventMode(true);

        // Fades the middle layer over 2 seconds while the music stops. After a further 1 second
        // pause, the joint text is shown.
        ChangeWindowMode(1);
        AudioController.StopMusic(2.0f);
        yield return StartCoroutine(ui.mid_fade.FadeIn(2.0f, 0.0f));

        yield return new WaitForSeconds(1.0f);

        EventMode(false);

        UpscreenShow("TextUp", "upscreen");
        TextShow("Joint", 0);
    }

    //デバッグ用テスト
    [ContextMenu("Test")]
    public void Test()
    {
        UpscreenShow("item_letter_01", "upscreen");
        StartCoroutine(ClearEvent());
    }
}
