/*
 * Runs one stage as a GameManager subclass. Gimmic maps the name of each tapped 3D object to a
 * step in an item chain: money to vending machine, the two gacha machines to capsule, box, paper
 * and then a second paper that shows a draggable map. Progress lives in first_bender, gacha_prize,
 * use_paper and the inherited intro_flg and clear_flg, which later taps and the back button read
 * to decide what to do next. Clearing starts when StageUpdate sees the map dragged into a small
 * target area, and BackBtnAction then moves clear_flg from 1 to 2 to the final StageClear.
 */
using UnityEngine;
using System.Collections;

public class Manager02 : GameManager {

	UI_Fade top_fade;
	UI_Fade bottom_fade;

	public GameObject st02_bender_top;
	public GameObject st02_bender_sign;
	public GameObject st02_bender_handle;
	public GameObject[] st02_bender_lamp;

	public GameObject st02_drink;
	public GameObject[] st02_gacha_coin;
	public GameObject[] st02_gacha_handle;
	public GameObject[] st02_gacha_capsule_01;
	public GameObject[] st02_gacha_capsule_02;
	public SpriteController st02_prize;
	public TweenAlpha st02_paper;
	public TweenAlpha st02_paper_02;
	public Transform st02_map;
	public GameObject[] st02_coins;

	private int first_bender = 0;
	/// <summary>
	/// Plays counted per gacha machine; index 0 is the first machine and index 1 the second,
	/// matching the num passed to GachaGacha.
	/// </summary>
	private int[] gacha_prize = new int[2];
	/// <summary>
	/// Set to 1 while the map from item_paper_02 is on screen, so BackBtnAction knows to give the
	/// item back when the upscreen closes.
	/// </summary>
	private int use_paper = 0;

	public GameObject[] st02_box_open;
	public GameObject[] st01_money;

	public GameObject st02_coin;

	public St02_Input st02_input;
	public GameObject st02_input_obj;

	/// <summary>
	/// The pending delayed ToggleCheck, kept so each new input press can stop it and restart the
	/// delay.
	/// </summary>
	IEnumerator invoke_check;

	protected override void Awake(){
		base.Awake();

		// The fade components on the top and bottom tool bars start at 0 and are faded in by
		// Start.
		top_fade = ui.tool.top.obj.GetComponent<UI_Fade> ();
		bottom_fade = ui.tool.bottom.obj.GetComponent<UI_Fade> ();
		top_fade.Init (0);
		bottom_fade.Init (0);
	}

	protected override IEnumerator Start(){
		yield return StartCoroutine (base.Start ());

		AudioController.PlayMusic ("stage");
		yield return StartCoroutine (ui.top_fade.FadeOut (2f));

		// Money picked up earlier is stored in PlayerPrefs, so on reload the two money objects are
		// hidden and the item is granted again. UseMoney sets the flag back to "false" once the
		// money is spent.
		if (PlayerPrefs.GetString ("get_money", "false") == "true") {
			st01_money [0].SetActive (false);
			st01_money [1].SetActive (false);
			ItemGet ("item_money_01", false);
		}

		ui.tool.top.obj.SetActive (true);
		ui.tool.bottom.obj.SetActive (true);
		StartCoroutine (top_fade.FadeIn (1f));
		yield return StartCoroutine (bottom_fade.FadeIn (1f));



		AdsBanner (true);

		ScreenActive (true);
		ui.tool.move.obj.SetActive (true);
		ScreenActive (true);
		UpscreenShow ("TextUp", "upscreen");
		TextShow ("Intro", -1);
	}

	protected override void StageUpdate(){
		base.StageUpdate ();

		var x = st02_map.localPosition.x;
		var y = st02_map.localPosition.y;

		// Target window on the map's local position: x from 0.85 to 0.86 and y from -0.43 to
		// -0.39. The clear_flg == 0 test makes this fire only once. Pausing the drag stops the map
		// from leaving the window while the clear sequence runs.
		if( x >= 0.85f && x <= 0.86f && y >= -0.43f && y <= -0.39f && clear_flg == 0){
			clear_flg = 1;
			st02_map.gameObject.GetComponent<DragMoveObject> ().pause_flg = true;
			StartCoroutine (ClearEvent ());
		}

	}

	protected override void Gimmic(Transform obj3d = null, Transform obj2d = null){
		base.Gimmic (obj3d, obj2d);

		var name_3d = string.Empty;
		var name_2d = string.Empty;

		if (obj3d != null) {
			name_3d = obj3d.name;

			switch (name_3d) {
			case "St02_Box_Open":
				St02_Box_Open (false);
				break;
			case "St02_Box_Close":
				TextClose ();
				St02_Box_Open (true);
				break;
			case "St01_Money":
				GetMoney ();
				break;
			case "Sc02_Bender":
				// The first tap on the machine shows a stage text; later taps do nothing here.
				if (first_bender == 0) {
					first_bender = 1;
					TextShow ("Stage", 0);
				}
				break;
			case "Sc02_Up_Bender":
				UseMoney ();
				break;
			case "St02_Bender_Handle":
				// BenderReturn turns off the handle's collider at its start, so this case cannot
				// run again while the sequence plays.
				StartCoroutine (BenderReturn ());
				break;
			case "Sc02_Gacha_Start_01":
				UseCoin01 ();
				break;
			case "Sc02_Gacha_Start_02":
				UseCoin02 ();
				break;
			case "St02_Up_Capsule":
				RandomPrize ();
				break;
			case "Up_Capsule_01":
				// The name "Up_Capsule_01" leads to GetBox, not to a capsule pickup.
				GetBox ();
				break;
			case "St02_Paper":
				GetPaper ();
				break;
			case "St02_Hint":
				TextShow ("Stage", 12);
				break;
			case "Sc00_PinkCandle":
				UsePaper ();
				break;
			case "Sc04_Up_Map":
				UsePaper2 ();
				break;
			case "St02_Input":
				TextClose ();
				break;
			}
		}

		if (obj2d != null) {
			name_2d = obj2d.name;
		}
	}

	public override void TapBtnAction ()
	{
		base.TapBtnAction ();

		switch (ui.text.text_gimmic) {
		case "get_coin":
			GetCoin ();
			break;
		}
	}

	public override void BackBtnAction ()
	{
		base.BackBtnAction ();

		// Only one branch runs per press. The first back press after the intro sets intro_flg to
		// 1, which lets LocationEvent on screen 2 start BenderOn. After clearing, the first press
		// plays ClearEvent2 and the next calls StageClear.
		if (intro_flg == 0) {
			intro_flg = 1;
		} else if (clear_flg == 1) {
			clear_flg = 2;
			StartCoroutine (ClearEvent2());
		} else if (clear_flg == 2) {
			StartCoroutine (StageClear ());
		}

		if (st02_box_open [0].activeSelf) {
			St02_Box_Open (false, false);
		}

		// An empty now_up means the upscreen has closed. The map item is returned and the map
		// hidden, so the player can show it again later with UsePaper2.
		if (up_screen.now_up == string.Empty && use_paper == 1) {
			use_paper = 0;
			ItemGet ("item_paper_02",false);
			st02_map.gameObject.SetActive (false);
		}
	}

	public override void LocationEvent (int screen_num)
	{
		base.LocationEvent (screen_num);

		switch (screen_num) {
		case 2:
			// Runs once: intro_flg moves from 1 to 2, so coming back to screen 2 does not replay
			// BenderOn.
			if (intro_flg == 1) {
				intro_flg = 2;
				StartCoroutine (BenderOn ());
			}
			break;
		}
	}

	//ボタンからの特殊アクションを処理
	public void GetMoney(){
		st01_money [0].SetActive (false);
		st01_money [1].SetActive (false);
		// Saved so Start can restore the item after a reload.
		PlayerPrefs.SetString ("get_money", "true");
		ItemGet ("item_money_01");
		UpscreenClose ();
		UpscreenShow ("item_money_01", "item");
		TextShow ("Item", 8);
	}

	public void GetCoin(){
		ItemGet ("item_coin_01");
		UpscreenChange ("item_coin_01", "upscreen");
	}

	public void GetCapsule(){
		// Hides the winning capsule on both machines. The coin item is only used up here, so it
		// stays in the inventory through the plays that do not win.
		st02_gacha_capsule_02 [0].SetActive (false);
		st02_gacha_capsule_02 [1].SetActive (false);
		ItemUse ("item_coin_01");
		ItemGet ("item_capsule_01");
		UpscreenClose ();
		UpscreenShow ("item_capsule_01", "item");
		TextShow ("Item", 0);
		ui.tool.action.obj.SetActive (true);
	}

	public void GetBox(){
		ItemUse ("item_capsule_01");
		ItemGet ("item_box_01");
		UpscreenClose ();
		UpscreenShow ("item_box_01", "item");
		TextShow ("Item", 2);
	}

	public void GetPaper(){
		ItemUse ("item_box_01");
		ItemGet ("item_paper_01");
		UpscreenClose ();
		UpscreenShow ("item_paper_01", "item");
		TextShow ("Item", 4);
	}

	public void GetPaper2(){
		ItemUse ("item_paper_01");
		ItemGet ("item_paper_02");
		UpscreenClose ();
		UpscreenShow ("item_paper_02", "item");
		TextShow ("Item", 6);
	}

	public void UseMoney(){
		// Branches follow the machine's progress. With money, it is spent and BenderMoney lights
		// the sign. With the sign lit, BenderButton runs. After BenderReturn has shown the
		// upscreen sign, the tap does nothing. Otherwise a hint text is shown.
		if (item.item_state.Contains ("item_money_01")) {
			ItemUse ("item_money_01");
			PlayerPrefs.SetString ("get_money", "false");
			StartCoroutine (BenderMoney ());
		} else if (st02_bender_sign.activeSelf) {
			StartCoroutine (BenderButton ());
		} else if (up_screen.sc02_bender_sign.activeSelf) {
		} else {
			TextShow ("Stage", 2);
		}
	}

	public void UseCoin01(){
		if (item.item_state.Contains ("item_coin_01")) {
			// Hides the first coin object that is still active, as a visible count of plays; if
			// none is active, the play still starts.
			for (int i = 0; i < st02_coins.Length; i++) {
				if (st02_coins [i].activeSelf) {
					st02_coins [i].SetActive (false);
					break;
				}
			}
			StartCoroutine (GachaGacha (0));
		} else {
			UpscreenShow ("Sc02_Menu", "upscreen");
		}
	}

	public void UseCoin02(){
		if (item.item_state.Contains ("item_coin_01")) {
			for (int i = 0; i < st02_coins.Length; i++) {
				if (st02_coins [i].activeSelf) {
					st02_coins [i].SetActive (false);
					break;
				}
			}
			StartCoroutine (GachaGacha (1));
		} else {
			UpscreenShow ("Sc02_Menu", "upscreen");
		}
	}

	public void UsePaper(){
		if (item.item_state.Contains ("item_paper_01")) {
			StartCoroutine (FirePaper ());
		} else {
			TextShow ("Common_02", 14);
		}
	}

	public void UsePaper2(){
		if (item.item_state.Contains ("item_paper_02")) {
			// Set before the item is used, so BackBtnAction returns item_paper_02 once this
			// upscreen is closed.
			use_paper = 1;
			TextClose ();
			ItemUse ("item_paper_02");
			AudioController.Play ("paper_01");
			st02_map.gameObject.SetActive (true);
		} else {
			TextShow ("Common_02", 12);
		}
	}

	public void InputAction01(int num){
		AudioController.Play ("input_01");

		// Stopping the previous check means a burst of presses gives only one ToggleCheck, 0.5
		// seconds after the last press.
		if (invoke_check != null) {
			StopCoroutine (invoke_check);
		}
		invoke_check = null;
		invoke_check = CheckInvoke ();

		// Both limiters stay on until InputClear01 or InputFaild01 releases them.
		btn.top_limiter = true;
		btn.bottom_limiter = true;
		st02_input.ToggleInput (num);
		StartCoroutine (invoke_check);
	}

	public void InputClear01(){
		btn.top_limiter = false;
		btn.bottom_limiter = false;
		StartCoroutine (OpenLockBox ());
	}

	public void InputFaild01(){
		btn.top_limiter = false;
		btn.bottom_limiter = false;
	}

	IEnumerator CheckInvoke(){
		yield return new WaitForSeconds (0.5f);
		st02_input.ToggleCheck ();
	}

	//イベント系
	public void RandomPrize(){
		// Random.Range with integers excludes the upper bound, so num is 0 to 5.
		var num = Random.Range (0, 6);
		st02_prize.ChangeNum (num);

		st02_gacha_capsule_01 [0].SetActive (false);
		st02_gacha_capsule_01 [1].SetActive (false);
		AudioController.Play ("open_05");
		EventMode (false);
		UpscreenClose ();
		UpscreenShow ("St02_Prize", "upscreen");
		TextShow ("Stage", 10);
	}

	public void St02_Box_Open(bool open,bool sound = true){
		if (sound) {
			AudioController.Play ("open_04");
		}
		// Index 0 is the open state and index 1 the closed one; exactly one is active after each
		// call.
		st02_box_open [0].SetActive (open);
		st02_box_open [1].SetActive (!open);
	}



	IEnumerator BenderOn(){
		EventMode (true);
		yield return new WaitForSeconds (1);
		st02_bender_top.SetActive (true);
		yield return new WaitForSeconds (0.1f);
		st02_bender_top.SetActive (false);
		yield return new WaitForSeconds (0.4f);
		st02_bender_top.SetActive (true);
		yield return new WaitForSeconds (0.1f);
		st02_bender_top.SetActive (false);
		// Flashes the top part on and off twice before leaving it on, about 2.3 seconds with the
		// final wait.
		yield return new WaitForSeconds (0.6f);
		st02_bender_top.SetActive (true);

		yield return new WaitForSeconds (1);
		EventMode (false);
		UpscreenShow ("TextUp", "upscreen");
		TextShow ("Stage", 14);
	}

	IEnumerator BenderMoney(){
		EventMode (true);
		AudioController.Play ("bender_01");
		yield return new WaitForSeconds (1.5f);
		EventMode (false);
		st02_bender_sign.SetActive (true);
		st02_bender_lamp [0].SetActive (true);
		AudioController.Play ("bender_02");
		TextShow ("Stage", 4);
	}

	IEnumerator BenderButton(){
		EventMode (true);
		st02_bender_sign.SetActive (false);
		AudioController.Play ("bender_03");
		yield return new WaitForSeconds (1);
		EventMode (false);
		st02_bender_handle.GetComponent<Collider> ().enabled = true;
		st02_bender_lamp [0].SetActive (false);
		st02_bender_lamp [1].SetActive (true);
		st02_drink.SetActive (true);
		TextShow ("Stage", 6);
	}

	IEnumerator BenderReturn(){
		EventMode (true);
		st02_bender_handle.GetComponent<Collider> ().enabled = false;
		st02_bender_handle.GetComponent<SpriteRenderer> ().enabled = true;

		yield return new WaitForSeconds (0.5f);
		UpscreenShow ("St02_Bender_Under", "upscreen");
		AudioController.Play ("bender_04");
		yield return new WaitForSeconds (2);
		st02_coin.SetActive (true);

		yield return new WaitForSeconds (1);
		UpscreenClose ();
		UpscreenShow ("St02_Drink", "upscreen");
		AudioController.Play ("drink_01");
		yield return new WaitForSeconds (2);
		EventMode (false);

		st02_coin.SetActive (false);
		st02_drink.SetActive (false);
		st02_bender_handle.SetActive (false);
		st02_bender_lamp [1].SetActive (false);

		// Showing this sign makes UseMoney fall into its empty branch, so the machine cannot be
		// used again.
		up_screen.sc02_bender_sign.SetActive (true);
		UpscreenClose ();
		UpscreenShow ("TextUp", "upscreen");
		TextShow ("Event_01", 0);
	}

	IEnumerator GachaGacha(int num){
		EventMode (true);
		// Counted before the animation, so the result check below already sees this play.
		gacha_prize [num]++;

		yield return new WaitForSeconds (0.5f);
		AudioController.Play ("gacha_01");
		st02_gacha_coin [num].SetActive (true);

		yield return new WaitForSeconds (0.5f);
		st02_gacha_coin [num].SetActive (false);
		yield return new WaitForSeconds (0.5f);
		st02_gacha_handle [num].SetActive (true);
		AudioController.Play ("gacha_02");
		yield return new WaitForSeconds (1);
		st02_gacha_handle [num].SetActive (false);
		// Both counters are tested whichever machine ran. Counts of {3, 0} or {x, 2} win, and once
		// a counter goes past its target it never matches again. For example, a third play on
		// machine 0 gives {3, 0} and the capsule; a fourth gives {4, 0} and no capsule.
		if (gacha_prize [0] == 3) {
			st02_gacha_capsule_02 [num].SetActive (true);
			yield return new WaitForSeconds (1.5f);
			EventMode (false);
			GetCapsule ();
		} else if (gacha_prize [1] == 2) {
			st02_gacha_capsule_02 [num].SetActive (true);
			yield return new WaitForSeconds (1.5f);
			EventMode (false);
			GetCapsule ();
		} else {
			// A losing play leaves the ordinary capsule on screen and does not call
			// EventMode(false); RandomPrize calls it when that capsule is tapped.
			st02_gacha_capsule_01 [num].SetActive (true);
			yield return new WaitForSeconds (1.5f);

			ScreenActive (true);
			ui.tool.bottom.obj.SetActive (true);
			UpscreenClose ();
			UpscreenShow ("St02_Capsule", "upscreen");
			TextShow ("Stage", 8);
			ui.tool.action.obj.SetActive (false);
		}
	}

	IEnumerator OpenLockBox(){
		EventMode (true);
		AudioController.Play ("unlock_01");
		yield return new WaitForSeconds (1f);
		st02_input_obj.SetActive (false);

		// Index 1 of st02_box_open is the closed box; turning its collider on makes it tappable,
		// so Gimmic can open it.
		st02_box_open [1].GetComponent<Collider> ().enabled = true;

		EventMode (false);

		UpscreenClose ();
		UpscreenShow ("item_box_01", "upscreen");
		TextShow ("Common_01", 2);
	}

	IEnumerator FirePaper(){
		UpscreenClose ();
		UpscreenShow ("item_paper_01", "upscreen");
		yield return new WaitForSeconds(0.5f);

		EventMode (true);
		st02_paper.PlayForward ();
		st02_paper_02.PlayForward ();

		yield return new WaitForSeconds (2);
		EventMode (false);
		GetPaper2();
	}

	//全てのイベント終了後にクリアイベント
	IEnumerator ClearEvent(){
		// Setting clear_flg again lets the Test menu entry reach the clear state without the map
		// check.
		clear_flg = 1;
		btn.top_limiter = true;
		btn.bottom_limiter = true;
		ScreenActive (false);
		StartCoroutine (top_fade.FadeOut (1.5f));
		yield return StartCoroutine (bottom_fade.FadeOut (1.5f));
		// The bottom bar fades back in almost at once and its limiter is lifted, so the back
		// button that advances clear_flg can be used while the top stays dark.
		yield return StartCoroutine (bottom_fade.FadeIn (0.01f));
		btn.bottom_limiter = false;
		TextShow ("Clear", 0);
	}

	IEnumerator ClearEvent2(){
		EventMode (true);
		ChangeWindowMode (1);
		AudioController.StopMusic (2f);
		yield return StartCoroutine (ui.mid_fade.FadeIn (2f));
		yield return new WaitForSeconds (1f);
		EventMode (false);
		UpscreenShow ("TextUp", "upscreen");
		TextShow ("Joint", 0);
	}

	[ContextMenu("Test")]
	public void Test(){
		UpscreenShow ("Sc04_Map", "upscreen");
		StartCoroutine (ClearEvent ());
	}
}
