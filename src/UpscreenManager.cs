using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The close-ups over the screens. Show opens one over the one that is open, which becomes prev_up;
/// Change swaps what is open, Back returns to prev_up and Close shuts them all.
/// </summary>
public class UpscreenManager : MonoBehaviour {

	public List<GameObject> objects;
	public GameObject blocker;

	public string now_up { get; set; } = string.Empty;
	public string prev_up { get; set; } = string.Empty;

	// ステージごとのオブジェクト
	public GameObject[] sc00_aircon_open;
	public GameObject[] sc00_drawer;
	public GameObject[] sc01_screw;
	public GameObject sc01_signwhite;
	public GameObject sc01_unit;
	public GameObject sc01_unit_fan;
	public GameObject[] sc01_unit_open;
	public GameObject sc02_bender_sign;
	public GameObject sc02_lock;
	public GameObject[] sc02_lock_open;
	public GameObject[] sc02_post_open;
	public GameObject sc02_screw;
	public GameObject[] sc02_signal;
	public GameObject[] sc03_hat_02;
	public GameObject[] sc03_hat_open;
	public GameObject[] sc04_box_open;
	public GameObject sc04_lock;
	public GameObject[] sc05_bicycle;
	public GameObject sc05_garbage_move;
	public GameObject[] sc06_arrow;
	public TweenPosition sc06_pole;
	public Vector3[] sc06_pole_move;
	public GameObject[] sc09_garbage_open;
	public GameObject[] sc10_change_switch_01;
	public GameObject[] sc10_change_switch_02;
	public SpriteController sc10_desk_02;
	public GameObject sc10_switch_01;
	public GameObject sc10_switch_02;
	public GameObject[] sc10_volt;

	// 初期化
	public void InitUpscreen() {
		Close();
		blocker.SetActive( false );
	}

	// 上部スクリーンを開く( 開いていたものは prev_up に )
	public void Show( string up_name ) {
		prev_up = now_up;
		Open( up_name );
	}

	// 開いているものと入れ替える
	public void Change( string up_name ) {
		Open( up_name );
	}

	// 一つ前に戻る
	public void Back() {
		string back = prev_up;
		prev_up = string.Empty;
		Open( back );
	}

	// すべて閉じる
	public void Close() {
		now_up = string.Empty;
		prev_up = string.Empty;
		Open( string.Empty );
	}

	private void Open( string up_name ) {
		now_up = up_name;
		for( int i = 0; i < objects.Count; i++ ) {
			objects[i].SetActive( objects[i].name == up_name );
		}
	}
}
