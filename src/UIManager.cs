using UnityEngine;

/// <summary>
/// Holds the scene's UI parts: toolbars, panels, the dialogue window, the portraits, the hint
/// download and the covers.
/// </summary>
public class UIManager : MonoBehaviour {

	public UI_Toolbar tool;
	public UI_Menu menu;
	public UI_Hint hint;
	public UI_Clear clear;
	public UI_Joint joint;
	public UI_Text text;
	public UI_Character chara;
	public Act.ActDownload text_dl;

	// 全面の黒幕と中間の幕
	public UI_Fade top_fade;
	public UI_Fade mid_fade;

	// ウィンドウモードごとのスプライト
	public Sprite[] event_tap;
	public Sprite[] event_anchor;

	// 画面を黒で覆う
	public void SetBlackScreen() {
		top_fade.Init( 1f );
	}

	// 各パネルを初期化して開始時の状態に
	public void InitUI() {
		tool.Init();
		menu.Init();
		hint.Init();
		clear.Init();
		joint.Init();

		menu.MenuChange( false );
		hint.obj.SetActive( false );
		clear.obj.SetActive( false );
		clear.btn_clear.SetActive( false );
		clear.btn_clear.GetComponent<Collider2D>().enabled = false;
		joint.obj.SetActive( false );
		chara.CharacterHide( "all" );
		mid_fade.Init( 0f );
	}
}
