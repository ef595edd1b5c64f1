/*
 * Runs a hint panel with three tabs, each holding a label inside a scroll view. Tab 0 can always
 * be read, while the other tabs show a movie prompt until the stage's Hint key in PlayerPrefs
 * reads unlock. HintAds either plays a movie ad or unlocks at once, and the ad event handler
 * unlocks when the movie finishes or closes. AnswerActive unlocks and reveals the view under
 * whichever of tabs 1 or 2 is selected. HintLabelMolding then refits the label height and scroll
 * position after a short delay.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using AdExtension;

public class UI_Hint : MonoBehaviour {

	public GameObject obj;
	public GameObject hint_frame;
	public GameObject[] hint_view;
	public GameObject[] hint_tab;
	public UILabel[] hint_label;
	public GameObject movie_window;
	/// <summary>
	/// Holds one flag per tab, so TabChange starts the layout pass only the first time each tab's
	/// view is shown.
	/// </summary>
	public bool[] OnceMolding = new bool[3];

	// 初期化処理
	public void Init() {
		ResetHintFlag ();
		AdInterstitial.Instance.MovieDispose();
		// Removing the handler before adding it keeps repeated Init calls from subscribing it more
		// than once.
		AdInterstitial.OnMovieEvent -= MovieAdsEvents;
		AdInterstitial.OnMovieEvent += MovieAdsEvents;
	}

	// パネル破棄時に広告イベントを解除
	void OnDestroy() {
		AdInterstitial.OnMovieEvent -= MovieAdsEvents;
	}

	// ヒントに表示する文章設定
	public void SetHintText(string hint_text, string answer_text, string hint_text2) {
		hint_label [0].text = hint_text;
		hint_label [0].overflowMethod = UILabel.Overflow.ResizeHeight;
		hint_label [0].ResizeCollider ();
		hint_view [0].GetComponent<UIScrollView> ().ResetPosition ();

		hint_label [1].text = hint_text2;
		hint_label [1].overflowMethod = UILabel.Overflow.ResizeHeight;
		hint_label [1].ResizeCollider ();
		hint_view [1].GetComponent<UIScrollView> ().ResetPosition ();

		hint_label [2].text = answer_text;
		hint_label [2].overflowMethod = UILabel.Overflow.ResizeHeight;
		hint_label [2].ResizeCollider ();
		hint_view [2].GetComponent<UIScrollView> ().ResetPosition ();
	}

	// タブ切り替え
	public void TabChange(int tab_num) {
		// Indexes hint_view by the count of hint_tab, so both arrays need at least as many entries
		// as hint_tab.
		for (int i = 0; i < hint_tab.Length; i++) {
			hint_tab [i].SetActive (false);
			hint_view [i].SetActive (false);
		}
		hint_tab[tab_num].SetActive(true);
		movie_window.SetActive (false);
		if (tab_num == 0 || PlayerPrefs.GetString ("Hint" + GameManager.Instance.stage_num, "lock") == "unlock") {
			hint_view[tab_num].SetActive(true);
			if (!OnceMolding [tab_num]) {
				OnceMolding [tab_num] = true;
				StartCoroutine (HintLabelMolding());	
			}
		} else {
			movie_window.SetActive (true);
		}
	}

	// 広告処理
	public void HintAds() {
		if (AdInterstitial.IsMovie) {
			if (Act.ActData.GetInt ("hint_mode") == 0) {
				MovieAds ();
				if (AudioController.Instance != null) {
					AudioController.PauseAll (1f);
				}
			} else {
				// In any hint_mode other than 0, the answer is unlocked right away instead of
				// waiting for the movie to end.
				MovieAds ();
				AnswerActive ();
				if (AudioController.Instance != null) {
					AudioController.PauseAll (1f);
				}
			}
		} else {
			AnswerActive ();
		}
	}

	// 広告キャンセル
	public void HintAdsCansel() {
		movie_window.SetActive (false);
		TabChange (0);
	}

	// ラベル表示調整
	public IEnumerator HintLabelMolding() {
		// The short waits let the label resize before its collider is refitted and the scroll view
		// is repositioned.
		yield return new WaitForSeconds (0.01f);
		if (hint_tab [0].activeSelf) {
			hint_label [0].overflowMethod = UILabel.Overflow.ResizeHeight;
			hint_label [0].ResizeCollider ();
			yield return new WaitForSeconds (0.01f);
			hint_view [0].GetComponent<UIScrollView> ().ResetPosition ();
		} else if (hint_tab [1].activeSelf) {
			hint_label [1].overflowMethod = UILabel.Overflow.ResizeHeight;
			hint_label [1].ResizeCollider ();
			yield return new WaitForSeconds (0.01f);
			hint_view [1].GetComponent<UIScrollView> ().ResetPosition ();
		} else if (hint_tab [2].activeSelf) {
			hint_label [2].overflowMethod = UILabel.Overflow.ResizeHeight;
			hint_label [2].ResizeCollider ();
			yield return new WaitForSeconds (0.01f);
			hint_view [2].GetComponent<UIScrollView> ().ResetPosition ();
		}
	}

	// 動画広告
	void MovieAds() {
		if (AdInterstitial.Instance != null) {
			if (AdInterstitial.IsMovie) {
				AdInterstitial.Instance.MovieShow ();
				AdInterstitial.IsExclusion = true;
			} else {
				AnswerActive ();
				if (AudioController.Instance != null) {
					AudioController.UnpauseAll (0f);
				}
			}
		}
	}

	// 動画広告を見終わったとき
	void MovieAdsEvents(string movietype, MovieState state, object log) {
		// Finishing and closing the movie both unlock the answer and restore the audio.
		if (state == MovieState.FINISH) {
			AnswerActive ();
			if (AudioController.Instance != null) {
				AudioController.UnpauseAll (1f);
			}
		} else if (state == MovieState.CLOSE) {
			AnswerActive ();
			if (AudioController.Instance != null) {
				AudioController.UnpauseAll (1f);
			}
		}
	}

	// アンサータブに切り替え
	void AnswerActive() {
		PlayerPrefs.SetString ("Hint" + GameManager.Instance.stage_num, "unlock");
		for (int i = 0; i < hint_tab.Length; i++) {
			hint_view [i].SetActive (false);
		}
		movie_window.SetActive (false);
		// Tab 0 is not checked here, so when tab 0 is selected every view stays hidden.
		if (hint_tab [1].activeSelf) {
			hint_view [1].SetActive (true);
		} else if (hint_tab [2].activeSelf) {
			hint_view [2].SetActive (true);
		}
		StartCoroutine (HintLabelMolding ());
	}

	// ヒント表示状態リセット
	void ResetHintFlag() {
		for (int i = 0; i < 8; ++i) {
			PlayerPrefs.SetString ("Hint" + GameManager.Instance.stage_num, "lock");
		}
	}
}
