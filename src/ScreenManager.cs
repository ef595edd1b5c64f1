using UnityEngine;

/// <summary>
/// The stage's screens: one is shown at a time, each with its location name. The blocker lies over
/// them and keeps taps off while it is active.
/// </summary>
public class ScreenManager : MonoBehaviour {

	public GameObject[] screens;
	public string[] location_names;
	public GameObject blocker;

	public int now_screen { get; set; }

	// ステージごとのオブジェクト
	public GameObject[] sc00_aircon_open;
	public GameObject sc01_signwhite;
	public GameObject sc01_unit;
	public GameObject[] sc02_signal;
	public GameObject sc03_hat_02;
	public GameObject sc04_gate_open;
	public GameObject[] sc04_signal;
	public GameObject sc05_garbage_move;
	public GameObject sc05_shutter;
	public GameObject sc10_dark;
	public GameObject sc10_wall;

	// 初期化
	public void InitScreen() {
		for( int i = 0; i < screens.Length; i++ ) {
			screens[i].SetActive( false );
		}
		blocker.SetActive( false );
	}

	// スクリーンの移動( 指定のスクリーンだけを表示 )
	public void ScreenMove( int num ) {
		for( int i = 0; i < screens.Length; i++ ) {
			screens[i].SetActive( i == num );
		}
		now_screen = num;
	}

	// 現在地の名前
	public string GetLocationName() {
		return location_names[now_screen] ?? string.Empty;
	}
}
