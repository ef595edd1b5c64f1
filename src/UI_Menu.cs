/*
 * Shows the stage number as two digits in the menu label, for example 07 for stage 7. MenuChange
 * shows or hides the menu panel.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class UI_Menu : MonoBehaviour {

	public GameObject obj;
	public GameObject close;
	public UILabel st_num_01;

	// 初期化
	public void Init () {
		int st_num_10 = (GameManager.Instance.stage_num / 10) % 10;
		int st_num_01 = GameManager.Instance.stage_num % 10;
		this.st_num_01.text = string.Empty + st_num_10 + st_num_01;
	}

	// メニューの表示非表示
	public void MenuChange(bool enable) {
		obj.SetActive(enable);
	}
}
