/*
 * Shows the stage number as two digits, so stage 7 reads 07 and stage 123 reads 23.
 */
using UnityEngine;

public class UI_Joint : MonoBehaviour {

	public GameObject obj;
	public UILabel st_num_01;

	public void Init() {
		int st_num_10 = (GameManager.Instance.stage_num / 10) % 10;
		int st_num_01 = GameManager.Instance.stage_num % 10;
		this.st_num_01.text = string.Empty + st_num_10 + st_num_01;
	}
}
