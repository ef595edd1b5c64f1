/*
 * Drives the stage-clear panel. Init hides the dark base and the clear button by setting their
 * alpha to zero. ClearShow fades the base in and then reveals the button, and ClearHide_A fades
 * the button out before deactivating the whole panel. StageSave records the cleared stage in
 * PlayerPrefs, and ServerSend logs the clear to the server.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using AdExtension;

public class UI_Clear : MonoBehaviour {

	public GameObject obj;
	public GameObject bases;
	public GameObject btn_clear;

	public void Init() {
		// BaseAlpha
		bases.GetComponent<UI2DSprite>().color = new Color (0f, 0f, 0f, 0f);

		// Alpha
		btn_clear.GetComponent<UI2DSprite> ().color = new Color (1f, 1f, 1f, 0f);
	}

	public IEnumerator ClearShow(float time = -1f) {
		TweenAlpha clear_base = bases.GetComponent<TweenAlpha>();
		TweenAlpha clear_tween = btn_clear.GetComponent<TweenAlpha>();

		// 表示
		obj.SetActive(true);
		clear_base.PlayForward();
		AudioController.Play("stage_clear");
		yield return new WaitForSeconds(clear_base.duration);

		// Clear 表示
		btn_clear.SetActive(true);
		// Waits the base tween's duration a second time, not the button's, before the button can
		// be clicked.
		yield return new WaitForSeconds(clear_base.duration);
		btn_clear.GetComponent<Collider2D>().enabled = true;
	}

	public IEnumerator ClearHide_A(float time = -1f) {
		float min = PlayerPrefs.GetFloat ("fade_min", 1.4f);
		float max = PlayerPrefs.GetFloat ("fade_max", 2f);

		// フェードアウト待機時間設定
		if (time == -1f) {
			// With the default PlayerPrefs values this picks a fade lasting between 1.4 and 2
			// seconds.
			time = Random.Range (min, max);
			btn_clear.GetComponent<TweenAlpha> ().duration = time;
		} else {
			btn_clear.GetComponent<TweenAlpha> ().duration = time;
		}

		// 透明アニメーション
		btn_clear.GetComponent<TweenAlpha> ().from = 1f;
		btn_clear.GetComponent<TweenAlpha> ().to = 0f;
		// Resetting makes the fade start again from full opacity, even if the tween has already
		// run.
		btn_clear.GetComponent<TweenAlpha> ().ResetToBeginning ();
		btn_clear.GetComponent<TweenAlpha> ().PlayForward ();
		yield return new WaitForSeconds (time);
		obj.SetActive (false);
	}

	// ステージ達成状況を保存
	public void StageSave() {
		// For stage 5 the key is ClearStage5.
		string key = "ClearStage" + GameManager.Instance.stage_num;
		PlayerPrefs.SetString (key, "Clear");
		PlayerPrefs.SetInt ("LastStage", GameManager.Instance.stage_num);
	}

	// 統計データ送信
	public IEnumerator ServerSend() {
		// Post作成
		ActTransmission.PostData clearstage = new ActTransmission.PostData("clearstage", GameManager.Instance.stage_num);
		yield return StartCoroutine(ActTransmission.DataTransmission.LogToServer (new ActTransmission.PostData[] { clearstage }));

		yield return null;
	}
}
