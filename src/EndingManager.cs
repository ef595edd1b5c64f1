/*
 * Runs a scripted ending as a state machine on the inherited clear_flg, which back-button presses,
 * location events and tap-button text gimmicks move forward. Start sets up the screens, fades in
 * and shows the first text. Each later step is a coroutine that sets EventMode(true), plays
 * tweens, sounds and fades, then usually sets EventMode(false) and shows the next text block. The
 * two loop flags control the blinking lamp and train coroutines, which run alongside the main
 * coroutines until their flag is cleared. Scene swaps happen between a mid_fade FadeIn and a
 * FadeOut.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Video;

public class EndingManager : GameManager {
    /// <summary>
    /// Keeps CrossingLoop and TrainLoop running. TrainMove clears it when the movie starts. The
    /// flag is checked only at the top of each cycle, so the lamp loop can take up to 0.98 s to
    /// stop and the train loop up to 0.2 s.
    /// </summary>
    private bool loop_flg = true;
    /// <summary>
    /// Plays the same role as loop_flg for CrossingLoop2 and TrainLoop2, which MoveCrossing starts.
    /// </summary>
    private bool loop_flg2 = true;
    /// <summary>
    /// Cached in Awake from the top and bottom tool bars.
    /// </summary>
    private UI_Fade top_fade;
    private UI_Fade bottom_fade;
    /// <summary>
    /// The array lengths are fixed by the indices used: gate_01, gate_02, lamp_01, train and girl
    /// need two elements each, ending_scene needs five (0 to 4), and ending_scene_train needs
    /// three.
    /// </summary>
    public GameObject[]     gate_01;
    public GameObject[]     gate_02;
    public GameObject[]     lamp_01;
    public GameObject[]     train;
    public GameObject[]     girl;
    public VideoPlayer      ending_movie;
    public GameObject[]     ending_scene;
    public GameObject       ending_scene_man_01;
    public GameObject       ending_scene_mouth_02;
    public GameObject       ending_scene_mouth_03;
    public GameObject[]     ending_scene_lamp_04;
    public GameObject       ending_scene_face_05;
    public GameObject       ending_scene_mouth_05;
    public GameObject[]     ending_scene_train;
    public GameObject       ending_scene_gate;
    public GameObject       ending_logo;
    public GameObject       result_obj;
    public GameObject       result_thanks;
    public GameObject       btn_home;
    public GameObject       result_review;
    public GameObject       result_sns;

    /// <summary>
    /// Runs the base setup first, then caches both fade components and calls Init(0) on them before
    /// Start runs.
    /// </summary>
    protected override void Awake() {
        base.Awake();
        top_fade = ui.tool.top.obj.GetComponent<UI_Fade>();
        bottom_fade = ui.tool.bottom.obj.GetComponent<UI_Fade>();
        top_fade.Init(0);
        bottom_fade.Init(0);
    }
    protected override IEnumerator Start() {
        // Records in PlayerPrefs that the ending was reached. Window mode 1 is used on every
        // terminal except "ios_tablet". When no terminal is stored, "smartphone" is used.
        PlayerPrefs.SetString("ending_flg", "true");

        if(PlayerPrefs.GetString("use_terminal", "smartphone") != "ios_tablet"){
            ChangeWindowMode(1);
        }

        item.InitItem();
        screen.InitScreen();
        up_screen.InitUpscreen();
        screen.blocker.SetActive(true);

        // --- startlocation ---
        LocationMove(""+start_location);

        // Timeline: wait 1 s, run the top FadeOut over 2 s, hide both tool bars, wait 1 s, then
        // run the bottom FadeIn almost at once before the first text and music start.
        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(ui.top_fade.FadeOut(2f, 1f));
        ui.tool.top.obj.SetActive(false);
        ui.tool.bottom.obj.SetActive(false);

        yield return new WaitForSeconds(1f);
        bottom_fade.gameObject.SetActive(true);
        ads_limiter = true;
        yield return StartCoroutine(bottom_fade.FadeIn(0.01f, 0));

        Ending_01();
        AudioController.PlayMusic("ending_01");
    }
    protected override void StageUpdate() {
        base.StageUpdate();
    }
    /// <summary>
    /// Reacts only to a 3D object named "Sc00_Clear", which starts StageClear. Every 2D name falls
    /// through without action.
    /// </summary>
    protected override void Gimmic(Transform obj3d = null, Transform obj2d = null) {
        base.Gimmic(obj3d, obj2d);
        string name_3d = string.Empty;
        string name_2d = string.Empty;
        if(obj3d != null) {
            name_3d = obj3d.name;
            switch(name_3d) {
                case "Sc00_Clear":
                    StartCoroutine(StageClear());
                    break;
                default:
                    break;
            }
        }
        if(obj2d != null) {
            name_2d = obj2d.name;
            switch(name_2d){
                default:
                    break;
            }
        }
    }
    public override void TapBtnAction() {
        base.TapBtnAction();

        // While clear_flg is 3, 4 or 5 the tap sound is left alone. In every other state "btn_tap"
        // is stopped.
        if(clear_flg > 2 && clear_flg < 6) {
            // --- bgm_setting ---
        } else {
            AudioController.Stop("btn_tap");
        }

        // Routes on the gimmic name of the current text. Each hospital case shows one ending_scene
        // child and hides the one expected to be visible. For example, hospital_01 shows 1 and
        // hides 0, and hospital_03 reverses that. This means the texts must arrive in their
        // scripted order for the right scene to stay visible.
        switch(ui.text.text_gimmic) {
            // --- train_move ---
            case "train_move":
                StartCoroutine(TrainMove());
                break;
            // --- hospital_01 ---
            case "hospital_01":
                ending_scene[1].SetActive(true);
                ending_scene[0].SetActive(false);
                break;
            // --- hospital_02 ---
            case "hospital_02":
                ending_scene_mouth_02.SetActive(false);
                AudioController.PlayMusic("ending_02");
                break;
            // --- hospital_03 ---
            case "hospital_03":
                ending_scene[0].SetActive(true);
                ending_scene[1].SetActive(false);
                break;
            // --- hospital_04 ---
            case "hospital_04":
                ending_scene[2].SetActive(true);
                ending_scene[0].SetActive(false);
                break;
            // --- hospital_05 ---
            case "hospital_05":
                ending_scene[0].SetActive(true);
                ending_scene[2].SetActive(false);
                break;
            // --- hospital_06 ---
            case "hospital_06":
                ending_scene[2].SetActive(true);
                ending_scene[1].SetActive(false);
                break;
            // --- hospital_07 ---
            case "hospital_07":
                ending_scene_mouth_03.SetActive(false);
                break;
            // --- hospital_08 ---
            case "hospital_08":
                StartCoroutine(RemoveMan());
                break;
            // --- hospital_09 ---
            case "hospital_09":
                StartCoroutine(HospitalFadeOut());
                break;
            default:
                break;
        }
    }
    public override void BackBtnAction() {
        base.BackBtnAction();

        // Uses the same rule as TapBtnAction, with "btn_close" as the sound.
        if(clear_flg > 2 && clear_flg < 6) {
            // --- bgm_setting ---
        } else {
            AudioController.Stop("btn_close");
        }
        // Back presses advance the state only from 0, 1, 5 and 6. States 2 to 4 wait for location
        // events, and state 7 ignores the button.
        if(clear_flg == 0) {
            // --- door_closed ---
            clear_flg = 1;
            StartCoroutine(MoveGirl());
        } else if(clear_flg == 1) {
            // --- gate_closed ---
            clear_flg = 2;
            StartCoroutine(CloseGate());
        } else if(clear_flg == 5) {
            // --- hospital_end ---
            clear_flg = 6;
            StartCoroutine(HospitalEvent());
        } else if(clear_flg == 6) {
            // --- scene_end ---
            clear_flg = 7;
            StartCoroutine(MoveCrossing());
        }
    }
    public override void LocationEvent(int screen_num) {
        base.LocationEvent(screen_num);
        // Each screen advances only from the exact previous state, so screens 4, 8 and 9 must be
        // reached in that order. Visiting screen 8 while clear_flg is 2 does nothing, and
        // revisiting a screen never repeats its text.
        switch(screen_num) {
            case 4:
                if (clear_flg == 2) {
                    clear_flg = 3;
                    UpscreenShow("TextUp", "upscreen");
                    TextShow("Ending_02", 2);
                }
                break;
            case 8:
                if (clear_flg == 3) {
                    clear_flg = 4;
                    UpscreenShow("TextUp", "upscreen");
                    TextShow("Ending_02", 4);
                }
                break;
            case 9:
                if(clear_flg == 4) {
                    clear_flg = 5;
                    UpscreenShow("TextUp", "upscreen");
                    TextShow("Ending_02", 6);
                }
                break;
            default:
                break;
        }
    }
    private void Ending_01() {
        UpscreenShow("TextUp", "soundoff");
        TextShow("Ending_01", 0);
    }
    /// <summary>
    /// Called at the end of TrainMove. It ends event mode before showing the first Ending_02 block.
    /// </summary>
    private void Ending_02() {
        EventMode(false);
        UpscreenShow("TextUp", "upscreen");
        TextShow("Ending_02", 0);
    }
    private void ResultEnd() {
    }
    /// <summary>
    /// Hides only the result panel. The child objects keep their own active state.
    /// </summary>
    public void ResultClose() {
        result_obj.SetActive(false);
    }
    /// <summary>
    /// Plays a sound and hides the review, thanks and SNS objects. btn_home is left as it is.
    /// </summary>
    public void ReviewClose() {
        AudioController.Play("btn_title");
        result_review.SetActive(false);
        result_thanks.SetActive(false);
        result_sns.SetActive(false);
    }
    /// <summary>
    /// Starts the alpha tweens on both girl objects and keeps input in event mode for 2 s before
    /// showing Ending_01 text 10.
    /// </summary>
    private IEnumerator MoveGirl() {
        EventMode(true);
        AudioController.Play("walk_01");
        girl[0].GetComponent<TweenAlpha>().PlayForward();
        girl[1].GetComponent<TweenAlpha>().PlayForward();
        yield return new WaitForSeconds(2);

        EventMode(false);
        UpscreenShow("TextUp", "soundoff");
        TextShow("Ending_01", 10);
    }
    /// <summary>
    /// Lamp 0 is turned on first. CrossingLoop starts 0.49 s later, so its first step switches that
    /// lamp back off in rhythm. Three seconds later all four gate tweens start and text 20 appears,
    /// while the blinking continues.
    /// </summary>
    private IEnumerator CloseGate() {
        EventMode(true);

        AudioController.Play("crossing_01");
        lamp_01[0].GetComponent<TweenAlpha>().PlayForward();
        yield return new WaitForSeconds(0.490f);
        StartCoroutine(CrossingLoop());

        // --- wait ---
        yield return new WaitForSeconds(3f);

        gate_01[0].GetComponent<TweenAlpha>().PlayForward();
        gate_01[1].GetComponent<TweenAlpha>().PlayForward();
        gate_02[0].GetComponent<TweenAlpha>().PlayForward();
        gate_02[1].GetComponent<TweenAlpha>().PlayForward();

        // --- end ---
        EventMode(false);
        UpscreenShow("TextUp", "soundoff");
        TextShow("Ending_01", 20);
    }
    /// <summary>
    /// Alternates the two lamps in a 0.98 s cycle, 0.49 s per lamp.
    /// </summary>
    private IEnumerator CrossingLoop() {
        while(loop_flg) {
            lamp_01[0].GetComponent<TweenAlpha>().PlayReverse();
            lamp_01[1].GetComponent<TweenAlpha>().PlayForward();
            yield return new WaitForSeconds(0.490f);
            lamp_01[0].GetComponent<TweenAlpha>().PlayForward();
            lamp_01[1].GetComponent<TweenAlpha>().PlayReverse();
            yield return new WaitForSeconds(0.490f);
        }
    }
    /// <summary>
    /// Timeline: 1.5 s after the sound, the train appears and blinks. After 3 s, the sounds fade
    /// over 4 s while mid_fade FadeIn runs for 4 s. The loops are then stopped, the screen is
    /// replaced by the movie, and the screen is restored about 11 s later at location 2 in window
    /// mode 0. The whole sequence takes roughly 22.5 s before Ending_02.
    /// </summary>
    private IEnumerator TrainMove() {
        ui.tool.action.obj.SetActive(false);
        AudioController.Play("train_02");
        yield return new WaitForSeconds(1.5f);

        EventMode(true);
        train[0].SetActive(true);
        StartCoroutine(TrainLoop());

        yield return new WaitForSeconds(3f);

        // --- sound_off ---
        AudioController.Stop("train_02", 4f);
        AudioController.Stop("crossing_01", 4f);
        yield return StartCoroutine(ui.mid_fade.FadeIn(4f, 0));

        // --- start ---
        loop_flg = false;
        screen.gameObject.SetActive(false);
        ending_movie.gameObject.SetActive(true);
        ending_movie.Play();

        yield return new WaitForSeconds(1f);
        // Not awaited: the 3 s wait starts while this 0.5 s FadeOut is still running.
        StartCoroutine(ui.mid_fade.FadeOut(0.5f, 1));

        yield return new WaitForSeconds(3f);
        yield return StartCoroutine(ui.mid_fade.FadeIn(2f, 0));

        // --- start_reset ---
        AudioController.StopMusic(2f);
        yield return new WaitForSeconds(5);
        ending_movie.gameObject.SetActive(false);
        screen.gameObject.SetActive(true);

        LocationMove("2");
        ChangeWindowMode(0);
        yield return new WaitForSeconds(1f);

        // --- BGM ON ---
        AudioController.PlayMusic("ending_stage");
        yield return StartCoroutine(ui.mid_fade.FadeOut(2f, 1));

        Ending_02();
    }
    /// <summary>
    /// Toggles train[1] every 0.1 s, so it blinks five times a second until loop_flg is cleared.
    /// </summary>
    private IEnumerator TrainLoop() {
        while (loop_flg) {
            train[1].SetActive(false);
            yield return new WaitForSeconds(0.100f);
            train[1].SetActive(true);
            yield return new WaitForSeconds(0.100f);
        }
    }
    /// <summary>
    /// Fades the music and mid_fade over 2 s, moves to location 12 in window mode 1, and waits 3 s
    /// before fading back in and showing the first Ending_03 block.
    /// </summary>
    private IEnumerator HospitalEvent() {
        EventMode(true);

        AudioController.StopMusic(2f);
        yield return StartCoroutine(ui.mid_fade.FadeIn(2f, 0));

        LocationMove("12");
        ChangeWindowMode(1);
        yield return new WaitForSeconds(3f);

        yield return StartCoroutine(ui.mid_fade.FadeOut(2f, 1));
        EventMode(false);
        UpscreenShow("TextUp", "soundoff");
        TextShow("Ending_03", 0);
    }
    /// <summary>
    /// After 1 s the man's alpha tween starts. Input is released 2 s later together with Ending_03
    /// text 54.
    /// </summary>
    private IEnumerator RemoveMan() {
        EventMode(true);

        yield return new WaitForSeconds(1);
        ending_scene_man_01.GetComponent<TweenAlpha>().PlayForward();

        yield return new WaitForSeconds(2f);
        EventMode(false);
        UpscreenShow("TextUp", "soundoff");
        TextShow("Ending_03", 54);
    }
    /// <summary>
    /// Leaves mid_fade faded in after showing text 58. MoveCrossing's FadeOut is what clears it.
    /// </summary>
    private IEnumerator HospitalFadeOut() {
        EventMode(true);

        yield return StartCoroutine(ui.mid_fade.FadeIn(2f, 0));
        yield return new WaitForSeconds(2f);
        EventMode(false);

        UpscreenShow("TextUp", "soundoff");
        TextShow("Ending_03", 58);
    }
    /// <summary>
    /// The final sequence. It never calls EventMode(false), so input stays in event mode through
    /// the logo and the results. Timed waits add up to about 29.4 s before location 13 and
    /// ResultShow.
    /// </summary>
    private IEnumerator MoveCrossing() {
        EventMode(true);
        StartCoroutine(CrossingLoop2());
        ending_scene[0].SetActive(false);
        ending_scene[3].SetActive(true);

        yield return new WaitForSeconds(2f);
        yield return StartCoroutine(ui.mid_fade.FadeOut(3f, 1));
        yield return new WaitForSeconds(2f);

        // The train blinker starts together with the first train frame. After 0.4 s the scene
        // switches from child 3 to child 4.
        StartCoroutine(TrainLoop2());
        ending_scene_train[0].SetActive(true);
        yield return new WaitForSeconds(0.4f);
        ending_scene[4].SetActive(true);
        ending_scene[3].SetActive(false);

        yield return new WaitForSeconds(2f);
        ending_scene_train[0].SetActive(false);

        yield return new WaitForSeconds(1f);
        ending_scene_gate.GetComponent<TweenAlpha>().PlayForward();
        ending_scene_gate.GetComponent<TweenPosition>().PlayForward();

        yield return new WaitForSeconds(3f);
        ending_scene_face_05.GetComponent<TweenAlpha>().PlayForward();

        yield return new WaitForSeconds(2f);
        ending_scene_mouth_05.GetComponent<TweenAlpha>().PlayForward();

        yield return new WaitForSeconds(2f);
        // A 0.01 s FadeIn acts as a near-instant cut before the logo appears.
        yield return StartCoroutine(ui.mid_fade.FadeIn(0.01f, 0));

        yield return new WaitForSeconds(2f);
        ending_logo.GetComponent<TweenAlpha>().PlayForward();

        yield return new WaitForSeconds(4f);
        ending_logo.GetComponent<TweenAlpha>().PlayReverse();

        yield return new WaitForSeconds(6f);
        LocationMove("13");
        StartCoroutine(ResultShow());
    }
    /// <summary>
    /// Uses the same 0.98 s alternation as CrossingLoop, applied to the ending_scene_lamp_04 pair.
    /// </summary>
    private IEnumerator CrossingLoop2() {
        while (loop_flg2) {
            ending_scene_lamp_04[0].GetComponent<TweenAlpha>().PlayReverse();
            ending_scene_lamp_04[1].GetComponent<TweenAlpha>().PlayForward();
            yield return new WaitForSeconds(0.490f);
            ending_scene_lamp_04[0].GetComponent<TweenAlpha>().PlayForward();
            ending_scene_lamp_04[1].GetComponent<TweenAlpha>().PlayReverse();
            yield return new WaitForSeconds(0.490f);
        }
    }
    /// <summary>
    /// Uses the same 0.1 s blink as TrainLoop, applied to ending_scene_train[2].
    /// </summary>
    private IEnumerator TrainLoop2() {
        while (loop_flg2) {
            ending_scene_train[2].SetActive(false);
            yield return new WaitForSeconds(0.100f);
            ending_scene_train[2].SetActive(true);
            yield return new WaitForSeconds(0.100f);
        }
    }
    /// <summary>
    /// Stores "CheckEnding" before anything is shown. The panel is activated, then revealed by a 2
    /// s FadeOut. Thanks appears next, and 2 s later the review, SNS and home button appear.
    /// </summary>
    private IEnumerator ResultShow() {
        PlayerPrefs.SetString("CheckEnding", "true");

        result_obj.SetActive(true);

        yield return new WaitForSeconds(1f);
        yield return StartCoroutine(ui.mid_fade.FadeOut(2f, 1));

        result_thanks.SetActive(true);

        yield return new WaitForSeconds(2f);

        result_review.SetActive(true);
        result_sns.SetActive(true);
        btn_home.SetActive(true);
    }
}
