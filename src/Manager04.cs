/*
 * Runs this stage's puzzle. Gimmic routes each tapped 3D object, by its name, to a handler.
 * Handlers check item_state, grant or consume items, and start short coroutines, many of which
 * bracket a timed animation with EventMode(true) and EventMode(false) before showing text. The
 * use_battery field records where the single battery sits, and it gates both UseLight and
 * UseController. Start launches CrossingLoop, which blinks the two crossing signals until
 * ClearEvent stops it. After ClearEvent sets clear_flg to 1, later back presses advance to
 * ClearEvent2 and then StageClear.
 */
using UnityEngine;
using System.Collections;

public class Manager04 : GameManager
{
    /// <summary>
    /// Fades taken from the top and bottom tool bars in Awake; Start fades them in and ClearEvent
    /// fades them out.
    /// </summary>
    private UI_Fade top_fade;
    private UI_Fade bottom_fade;

    public GameObject st04_unit;
    public GameObject st04_up_unit;
    public GameObject[] st04_screw;
    public GameObject[] st04_screw_dummy;
    public GameObject st04_use_light;
    public GameObject sc03_hint;

    public SpriteController st04_up_light;
    public GameObject st04_halo;

    /// <summary>
    /// Where the battery is: 1 in the light (the starting value), 2 in the controller, and 0 after
    /// it has been taken out. UseLight needs 1 and UseController needs 2.
    /// </summary>
    private int use_battery = 1;

    /// <summary>
    /// Handle of the running CrossingLoop, kept so ClearEvent can stop it; loop_flg also ends the
    /// loop's while condition.
    /// </summary>
    private IEnumerator cross_loop = null;
    private bool loop_flg = true;

    public GameObject[] st04_light_open;
    public GameObject[] st04_controller_open;
    public GameObject st04_driver_top;
    public GameObject st04_light;
    public GameObject[] st04_battery;
    public GameObject st04_controller;
    public GameObject st04_key;

    public GameObject st04_input_obj;
    public St04_Input st04_input;
    public GameObject[] st04_input_btns;

    protected override void Awake()
    {
        base.Awake();
        // Caches both tool-bar fades and initialises them with 0.0f, so Start can later bring them
        // in with FadeIn.
        top_fade = ui.tool.top.obj.GetComponent<UI_Fade>();
        bottom_fade = ui.tool.bottom.obj.GetComponent<UI_Fade>();
        top_fade.Init(0.0f);
        bottom_fade.Init(0.0f);
    }

    protected override IEnumerator Start()
    {
        // Base setup must finish before the stage intro. The intro fades the top UI out, starts
        // the signal loop, hands out item_driver_01, and after one second swaps the upper-screen
        // and screen signal objects from index 0 to 1.
        yield return StartCoroutine(base.Start());
        AudioController.PlayMusic("stage");
        yield return StartCoroutine(ui.top_fade.FadeOut(2.0f, 1.0f));
        cross_loop = CrossingLoop();
        StartCoroutine(cross_loop);
        ui.tool.top.obj.SetActive(true);
        ui.tool.bottom.obj.SetActive(true);
        ItemGet("item_driver_01", false);
        UpscreenShow("Sc02_Signal", "upscreen");
        yield return new WaitForSeconds(1.0f);
        up_screen.sc02_signal[0].SetActive(false);
        up_screen.sc02_signal[1].SetActive(true);
        screen.sc02_signal[0].SetActive(false);
        screen.sc02_signal[1].SetActive(true);
        yield return new WaitForSeconds(1.0f);
        // Both tool bars fade in together, but only the bottom fade is awaited before the
        // remaining setup and the intro text.
        StartCoroutine(top_fade.FadeIn(0.01f, 0));
        yield return StartCoroutine(bottom_fade.FadeIn(0.01f, 0));
        AdsBanner(true);
        ScreenActive(true);
        ui.tool.move.obj.SetActive(true);
        UpscreenClose();
        UpscreenShow("TextUp", "upscreen");
        TextShow("Intro", -1);
    }

    protected override void StageUpdate()
    {
        base.StageUpdate();
    }

    protected override void Gimmic(Transform obj3d = null, Transform obj2d = null)
    {
        // Base handling runs first, then the tapped 3D object's name selects one stage handler;
        // names not listed have no effect here.
        base.Gimmic(obj3d, obj2d);

        string name_3d = string.Empty;
        string name_2d = string.Empty;

        if (obj3d != null)
        {
            name_3d = obj3d.name;
            switch (name_3d)
            {
                //--------
                // 操作関連
                //--------
                case "Sc04_Light_Open":
                    // Sc04_Light_Open passes false, which shows st04_light_open[1]; the close case
                    // passes true to show index 0 and also closes the text window. The controller
                    // pair works the same way.
                    St04_Light_Open(false);
                    break;
                case "Sc04_Light_Close":
                    TextClose();
                    St04_Light_Open(true);
                    break;

                case "St04_Controller_Open":
                    St04_Controller_Open(false);
                    break;
                case "St04_Controller_Close":
                    TextClose();
                    St04_Controller_Open(true);
                    break;

                //--------
                // アイテム入手
                //--------
                case "St04_Driver_Top":
                    GetDriverTop();
                    break;
                case "St04_Light":
                    GetLight();
                    break;
                case "Sc01_Up_Grass":
                    UseLight();
                    break;
                case "St04_Controller":
                    GetController();
                    break;
                case "St04_Light_Back":
                    TextClose();
                    break;
                case "St04_Controller_Back":
                    TextClose();
                    break;
                case "St04_Battery_01":
                    // The same battery slot both takes a battery and gives one back; UseBattery01
                    // decides which.
                    UseBattery01();
                    break;
                case "St04_Battery_02":
                    UseBattery02();
                    break;

                case "Sc00_Aircon_Open":
                    UseController();
                    break;

                //--------
                // ドライバー発見
                //--------
                case "Up_DriverTop_01":
                    // Tapping either driver piece on the upper screen combines them; each handler
                    // consumes both parts.
                    UseDriver();
                    break;
                case "Up_Driver_01":
                    UseDriverTop();
                    break;

                case "Sc01_Up_Unit":
                    UseDriver01();
                    break;

                case "St04_Key":
                    GetKey();
                    break;
                case "St04_Screw_01":
                    // Each screw passes its index into both st04_screw and st04_screw_dummy.
                    UseDriver02(0);
                    break;

                case "St04_Screw_02":
                    UseDriver02(1);
                    break;

                //--------
                // 鍵
                //--------
                case "Sc04_Lock":
                    UseKey();
                    break;

                case "St04_Input":
                    TextClose();
                    break;
            }
        }

        if (obj2d != null)
        {
            name_2d = obj2d.name;
        }
    }

    public override void TapBtnAction()
    {
        base.TapBtnAction();
    }

    public override void BackBtnAction()
    {
        base.BackBtnAction();
        // Each back press advances one flag. intro_flg goes from 0 to 1 first. Otherwise clear_flg
        // 1 starts ClearEvent2 and becomes 2, and clear_flg 2 starts StageClear.
        if (intro_flg == 0)
        {
            intro_flg = 1;
        }
        else if (clear_flg == 1)
        {
            clear_flg = 2;
            StartCoroutine(ClearEvent2());
        }
        else if(clear_flg == 2)
        {
            StartCoroutine(StageClear());
        }

        // Independently of the flags, any open light or controller panel and the light overlay are
        // closed; the panels close with sound off.
        if (st04_light_open[0].activeSelf) St04_Light_Open(false, false);
        if (st04_controller_open[0].activeSelf) St04_Controller_Open(false, false);
        if (st04_use_light.activeSelf) st04_use_light.SetActive(false);
    }

    public override void LocationEvent(int screen_num)
    {
        base.LocationEvent(screen_num);
    }

    //--------
    // 入手アイテム変更
    //--------
    public void GetDriverTop()
    {
        // Picking up the driver top also enables the collider on sc03_hint and disables the one on
        // up_screen.sc03_hat_open[1].
        st04_driver_top.SetActive(false);
        sc03_hint.GetComponent<Collider>().enabled = true;
        up_screen.sc03_hat_open[1].GetComponent<Collider>().enabled = false;
        ItemGet("item_drivertop_01", true);
        UpscreenClose();
        UpscreenShow("item_drivertop_01", "item");
        TextShow("Item", 0);
    }

    public void GetLight()
    {
        st04_light.SetActive(false);
        ItemGet("item_light_01", true);
        UpscreenClose();
        UpscreenShow("item_light_01", "item");
        TextShow("Item", 2);
    }

    public void GetBattery()
    {
        ItemGet("item_battery_01", true);
        UpscreenClose();
        UpscreenShow("item_battery_01", "item");
        TextShow("Item", 4);
    }

    public void GetBattery2()
    {
        // Taking the battery out of the controller swaps item_controller_02 back to
        // item_controller_01 before granting the battery; GetController02 performs the reverse
        // swap.
        ItemUse("item_controller_02");
        ItemGet("item_controller_01", false);
        ItemGet("item_battery_01", true);
        UpscreenClose();
        UpscreenShow("item_battery_01", "item");
        TextShow("Item", 4);
    }

    public void GetController()
    {
        st04_controller.SetActive(false);
        ItemGet("item_controller_01", true);
        UpscreenClose();
        UpscreenShow("item_controller_01", "item");
        TextShow("Item", 6);
    }

    public void GetController02()
    {
        ItemUse("item_controller_01");
        ItemGet("item_controller_02", true);
        UpscreenClose();
        UpscreenShow("item_controller_02", "item");
        TextShow("Item", 8);
    }

    public void GetDriver()
    {
        ItemGet("item_driver_02", true);
        UpscreenClose();
        UpscreenShow("item_driver_02", "item");
        TextShow("Item", 10);
    }

    public void GetKey()
    {
        st04_key.SetActive(false);
        ItemGet("item_key_01", true);
        UpscreenClose();
        UpscreenShow("item_key_01", "item");
        TextShow("Item", 12);
    }

    //--------
    // アイテム使用関連
    //--------
    public void UseLight()
    {
        // The overlay shows only while the battery is in the light (use_battery 1). Holding the
        // light without power gives Stage text 0, and without the light item nothing happens.
        if (item.item_state.Contains("item_light_01") && use_battery == 1)
        {
            st04_use_light.SetActive(true);
            TextShow("Stage", 6);
        }
        else if (item.item_state.Contains("item_light_01"))
        {
            TextShow("Stage", 0);
        }
    }

    public void UseBattery01()
    {
        // Holding the battery item takes precedence, so it is inserted. Otherwise, if the slot
        // sprite shows a battery, it is removed back to the inventory; if neither, Stage text 2
        // shows.
        if (item.item_state.Contains("item_battery_01"))
        {
            ItemUse("item_battery_01");
            StartCoroutine(SetBattery01());
        }
        else if(st04_battery[0].GetComponent<SpriteRenderer>().enabled)
        {
            RemoveBattry01();
        }
        else
        {
            TextShow("Stage", 2);
        }
    }

    public void UseBattery02()
    {
        if (item.item_state.Contains("item_battery_01"))
        {
            ItemUse("item_battery_01");
            StartCoroutine(SetBattery02());
        }
        else if (st04_battery[1].GetComponent<SpriteRenderer>().enabled)
        {
            RemoveBattry02();
        }
        else
        {
            TextShow("Stage", 2);
        }
    }

    public void UseController()
    {
        // The air conditioner stops only with item_controller_02 and use_battery 2. Holding
        // item_controller_01 gives Stage text 0, and any other case gives Stage text 8.
        if (item.item_state.Contains("item_controller_02") && use_battery == 2)
        {
            ItemUse("item_controller_02");
            StartCoroutine(StopAircon());
        }
        else if (item.item_state.Contains("item_controller_01"))
        {
            TextShow("Stage", 0);
        }
        else
        {
            TextShow("Stage", 8);
        }
    }

    /// <summary>
    /// UseDriverTop and UseDriver differ only in which part they check for. Each consumes
    /// item_driver_01 and item_drivertop_01 and grants item_driver_02 through GetDriver.
    /// </summary>
    public void UseDriverTop()
    {
        if (item.item_state.Contains("item_drivertop_01"))
        {
            ItemUse("item_driver_01");
            ItemUse("item_drivertop_01");
            GetDriver();
        }
    }

    public void UseDriver()
    {
        if (item.item_state.Contains("item_driver_01"))
        {
            ItemUse("item_driver_01");
            ItemUse("item_drivertop_01");
            GetDriver();
        }
    }

    public void UseDriver01()
    {
        // The assembled driver is checked before item_driver_01, so holding it selects Stage text
        // 12 over 14; with neither item nothing happens.
        if (item.item_state.Contains("item_driver_02"))
        {
            TextShow("Stage", 12);
        }
        else if (item.item_state.Contains("item_driver_01"))
        {
            TextShow("Stage", 14);
        }
    }

    public void UseDriver02(int num)
    {
        // Only item_driver_02 unscrews. item_driver_01 alone shows Stage text 14, and no driver
        // shows Common_02 text 4.
        if (item.item_state.Contains("item_driver_02"))
        {
            StartCoroutine(RemoveScrew(num));
        }
        else if (item.item_state.Contains("item_driver_01"))
        {
            TextShow("Stage", 14);  
        }
        else
        {
            TextShow("Common_02", 4);
        }
    }

    public void UseKey()
    {
        // Without item_key_01, tapping the lock does nothing.
        if (item.item_state.Contains("item_key_01"))
        {
            ItemUse("item_key_01");
            StartCoroutine(OpenLockBox());
        }
    }

    //--------
    // キーパット入力
    //--------
    public void InputAction01(int num)
    {
        // Keypad entry points: InputAction01 takes the pressed button index, while InputClear01
        // and InputFaild01 start the success and failure coroutines.
        StartCoroutine(InputEvent01(num));
    }

    public void InputClear01()
    {
        StartCoroutine(ClearEvent());
    }

    public void InputFaild01()
    {
        StartCoroutine(FaildEvent());
    }

    //--------
    // コルーチン
    //--------
    private IEnumerator InputEvent01(int num)
    {
        AudioController.Play("input_02");
        // All keypad colliders stay off during the 0.1 s flash of the pressed button, so no second
        // press lands mid-flash. The index reaches St04_Input only after they are re-enabled.
        for (int i = 0; i < st04_input_btns.Length; i++)
        {
            st04_input_btns[i].GetComponent<Collider>().enabled = false;
        }
        st04_input_btns[num].GetComponent<SpriteRenderer>().enabled = true;
        yield return new WaitForSeconds(0.1f);
        st04_input_btns[num].GetComponent<SpriteRenderer>().enabled = false;
        for (int i = 0; i < st04_input_btns.Length; i++)
        {
            st04_input_btns[i].GetComponent<Collider>().enabled = true;
        }
        st04_input.TenkeyInput(num);
    }

    private IEnumerator FaildEvent()
    {
        // Holds event mode for one second before showing the failure text.
        EventMode(true);
        yield return new WaitForSeconds(1.0f);
        EventMode(false);
        TextShow("Common_01", 4);
    }

    //--------
    // イベント
    //--------
    public void St04_Light_Open(bool open, bool sound = true)
    {
        // The two panel objects are always set opposite: open true shows index 0, false shows
        // index 1. BackBtnAction and RemoveBattry01 pass sound false to close silently.
        if (sound)
        {
            AudioController.Play("open_05");
        }
        st04_light_open[0].SetActive(open);
        st04_light_open[1].SetActive(!open);
    }

    public void St04_Controller_Open(bool open, bool sound = true)
    {
        if (sound)
        {
            AudioController.Play("open_07");
        }
        st04_controller_open[0].SetActive(open);
        st04_controller_open[1].SetActive(!open);
    }

    public void RemoveBattry01()
    {
        // Unpowers the light. use_battery drops to 0, the slot sprite is hidden, st04_up_light is
        // switched with ChangeNum(0), the halo hides, and the battery returns to the inventory.
        use_battery = 0;
        st04_battery[0].GetComponent<SpriteRenderer>().enabled = false;
        st04_up_light.ChangeNum(0);
        st04_halo.SetActive(false);
        GetBattery();
        St04_Light_Open(false, false);
    }

    public void RemoveBattry02()
    {
        // Same as RemoveBattry01 but for the controller slot; GetBattery2 also swaps the
        // controller item back.
        use_battery = 0;
        st04_battery[1].GetComponent<SpriteRenderer>().enabled = false;
        GetBattery2();
        St04_Controller_Open(false, false);
    }

    //--------
    // コルーチン
    //--------
    private IEnumerator SetBattery01()
    {
        EventMode(true);
        // use_battery and the slot sprite change immediately; the up-screen light and halo switch
        // on only after the one-second wait.
        use_battery = 1;
        st04_battery[0].GetComponent<SpriteRenderer>().enabled = true;
        AudioController.Play("set_01");
        yield return new WaitForSeconds(1.0f);
        st04_up_light.ChangeNum(1);
        st04_halo.SetActive(true);
        St04_Light_Open(false);
        EventMode(false);
        TextShow("Stage", 4);
    }

    private IEnumerator SetBattery02()
    {
        EventMode(true);
        // Setting use_battery to 2 is what UseController requires; the coroutine ends by swapping
        // in item_controller_02 via GetController02.
        use_battery = 2;
        st04_battery[1].GetComponent<SpriteRenderer>().enabled = true;
        AudioController.Play("set_01");
        yield return new WaitForSeconds(1.0f);
        St04_Controller_Open(false);
        EventMode(false);
        GetController02();
    }

    private IEnumerator StopAircon()
    {
        EventMode(true);
        AudioController.Play("switch_02");
        yield return new WaitForSeconds(1.0f);
        // After the switch sound, the fan hides, both aircon views swap from index 0 to 1, the
        // up-screen unit stops taking taps and st04_unit appears.
        up_screen.sc01_unit_fan.SetActive(false);
        screen.sc00_aircon_open[0].SetActive(false);
        screen.sc00_aircon_open[1].SetActive(true);
        up_screen.sc00_aircon_open[0].SetActive(false);
        up_screen.sc00_aircon_open[1].SetActive(true);
        st04_up_unit.GetComponent<Collider>().enabled = false;
        st04_unit.SetActive(true);
        EventMode(false);
        TextShow("Stage", 10);
    }

    private IEnumerator RemoveScrew(int num)
    {
        // Counts removed screws after hiding this one, and the unit opens when the count reaches
        // 2. Example: the first screw gives 1 and Stage text 16; the second gives 2, then another
        // one-second wait, the opened unit and Stage text 18.
        int screw_num = 0;
        EventMode(true);
        AudioController.Play("driver_01");
        yield return new WaitForSeconds(1.0f);
        st04_screw[num].SetActive(false);
        st04_screw_dummy[num].SetActive(true);
        for(int i = 0; i < st04_screw.Length; i++)
        {
            if (!st04_screw[i].activeSelf)
            {
                screw_num++;
            }
        }
        if(screw_num == 2)
        {
            yield return new WaitForSeconds(1.0f);
            screen.sc01_unit.SetActive(true);
            up_screen.sc01_unit.GetComponent<SpriteRenderer>().enabled = false;
            up_screen.sc01_unit_open[0].SetActive(true);
            up_screen.sc01_unit_open[1].SetActive(false);
            st04_screw_dummy[0].SetActive(false);
            st04_screw_dummy[1].SetActive(false);
            AudioController.Play("put_02");
            EventMode(false);
            TextShow("Stage", 18);
        }
        else
        {
            EventMode(false);
            TextShow("Stage", 16);
        }
    }

    private IEnumerator OpenLockBox()
    {
        EventMode(true);
        AudioController.Play("unlock_01");
        yield return new WaitForSeconds(1.0f);
        EventMode(false);
        // Hiding the lock and enabling the collider on sc04_box_open[1] lets the box be tapped
        // next.
        up_screen.sc04_lock.SetActive(false);
        up_screen.sc04_box_open[1].GetComponent<Collider>().enabled = true;
        TextShow("Common_01", 2);
    }

    private IEnumerator ClearEvent()
    {
        // The loop is stopped both by clearing loop_flg and by StopCoroutine. The signal tweens
        // are reset so the scripted blink starts from their beginning.
        loop_flg = false;
        StopCoroutine(cross_loop);
        cross_loop = null;
        screen.sc04_signal[0].GetComponent<TweenAlpha>().ResetToBeginning();
        screen.sc04_signal[1].GetComponent<TweenAlpha>().ResetToBeginning();
        // clear_flg 1 lets BackBtnAction continue to ClearEvent2. Both button limiters are set and
        // the screen is deactivated for the sequence.
        clear_flg = 1;
        btn.top_limiter = true;
        btn.bottom_limiter = true;
        ScreenActive(false);
        StartCoroutine(top_fade.FadeOut(1.5f, 1.0f));
        yield return StartCoroutine(bottom_fade.FadeOut(1.5f, 1.0f));
        UpscreenClose();
        EventMode(true);
        yield return new WaitForSeconds(0.5f);
        AudioController.Play("crossing_02");
        // Scripted blink in 0.49 s steps: signal 0 on, then the two signals swap three times, then
        // signal 1 off, followed by the gate tween.
        screen.sc04_signal[0].GetComponent<TweenAlpha>().PlayForward();
        yield return new WaitForSeconds(0.49f);
        screen.sc04_signal[0].GetComponent<TweenAlpha>().PlayReverse();
        screen.sc04_signal[1].GetComponent<TweenAlpha>().PlayForward();
        yield return new WaitForSeconds(0.49f);
        screen.sc04_signal[0].GetComponent<TweenAlpha>().PlayForward();
        screen.sc04_signal[1].GetComponent<TweenAlpha>().PlayReverse();
        yield return new WaitForSeconds(0.49f);
        screen.sc04_signal[0].GetComponent<TweenAlpha>().PlayReverse();
        screen.sc04_signal[1].GetComponent<TweenAlpha>().PlayForward();
        yield return new WaitForSeconds(0.49f);
        screen.sc04_signal[1].GetComponent<TweenAlpha>().PlayReverse();
        yield return new WaitForSeconds(0.49f);
        screen.sc04_gate_open.GetComponent<TweenAlpha>().PlayForward();
        yield return new WaitForSeconds(2.0f);
        EventMode(false);
        yield return StartCoroutine(bottom_fade.FadeIn(0.01f, 0));
        // Only the bottom bar fades back in and has its limiter lifted; the top limiter stays set.
        btn.bottom_limiter = false;
        UpscreenShow("TextUp", "upscreen");
        TextShow("Clear", 0);
    }

    private IEnumerator CrossingLoop()
    {
        // One cycle is ten 0.8 s steps plus a 2.0 s pause, 10 s in all. Signal 0 blinks twice and
        // signal 1 once, then each blinks once more. loop_flg is checked only at the top of a
        // cycle.
        while (loop_flg)
        {
            screen.sc04_signal[0].GetComponent<TweenAlpha>().PlayForward();
            yield return new WaitForSeconds(0.8f);
            screen.sc04_signal[0].GetComponent<TweenAlpha>().PlayReverse();
            yield return new WaitForSeconds(0.8f);
            screen.sc04_signal[0].GetComponent<TweenAlpha>().PlayForward();
            yield return new WaitForSeconds(0.8f);
            screen.sc04_signal[0].GetComponent<TweenAlpha>().PlayReverse();
            yield return new WaitForSeconds(0.8f);

            screen.sc04_signal[1].GetComponent<TweenAlpha>().PlayForward();
            yield return new WaitForSeconds(0.8f);
            screen.sc04_signal[1].GetComponent<TweenAlpha>().PlayReverse();
            yield return new WaitForSeconds(0.8f);

            screen.sc04_signal[0].GetComponent<TweenAlpha>().PlayForward();
            yield return new WaitForSeconds(0.8f);
            screen.sc04_signal[0].GetComponent<TweenAlpha>().PlayReverse();
            yield return new WaitForSeconds(0.8f);
            screen.sc04_signal[1].GetComponent<TweenAlpha>().PlayForward();
            yield return new WaitForSeconds(0.8f);
            screen.sc04_signal[1].GetComponent<TweenAlpha>().PlayReverse();
            yield return new WaitForSeconds(0.8f);

            yield return new WaitForSeconds(2.0f);
        }
    }

    private IEnumerator ClearEvent2()
    {
        // Switches to window mode 1, fades the music out over 2.0 s and fades in the middle
        // overlay before the Joint text.
        EventMode(true);
        ChangeWindowMode(1);
        AudioController.StopMusic(2.0f);
        yield return StartCoroutine(ui.mid_fade.FadeIn(2.0f, 0));
        yield return new WaitForSeconds(1.0f);
        EventMode(false);
        UpscreenShow("TextUp", "upscreen");
        TextShow("Joint", 0);
    }

    //--------
    // テスト用メソッド
    //--------
    [ContextMenu("Test")]
    public void Test()
    {
        // Started from the Unity inspector's context menu; runs the clear sequence without solving
        // the keypad.
        UpscreenShow("item_letter_01", "upscreen");
        StartCoroutine(ClearEvent());
    }
}
