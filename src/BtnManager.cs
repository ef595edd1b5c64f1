using UnityEngine;

/// <summary>
/// The handlers that the buttons call. Each refuses while its limiter is set: top_limiter for the
/// top bar, bottom_limiter for the bottom bar, system_limiter for the clear, joint and menu panels.
/// </summary>
public class BtnManager : MonoBehaviour {

	public bool top_limiter { get; set; }
	public bool bottom_limiter { get; set; }
	public bool system_limiter { get; set; }

	private GameManager gm {
		get { return GameManager.Instance; }
	}

	// 全ボタンのリミッター
	public void AllBtnLimiter( bool limit ) {
		top_limiter = limit;
		bottom_limiter = limit;
		system_limiter = limit;
	}

	// ---------------------------------
	// 上部ツールバー
	// ---------------------------------
	public void BtnMenu() {
		if( !top_limiter ) {
			gm.MenuShow();
		}
	}

	public void BtnHint() {
		if( !top_limiter ) {
			gm.HintMenuShow();
		}
	}

	// ---------------------------------
	// 下部ツールバー
	// ---------------------------------
	// テキスト送り( 新しい行のギミックはその行を出したタップで発動 )
	public void BtnTap() {
		if( !bottom_limiter ) {
			AudioController.Play( "btn_tap" );
			gm.TextChange();
			gm.TapBtnAction();
		}
	}

	// 戻る( テキスト表示中はテキストだけ、それ以外は上部スクリーンを戻してから )
	public void BtnBack() {
		if( !bottom_limiter ) {
			AudioController.Play( "btn_close" );
			if( gm.ui.text.now_event == null ) {
				gm.UpscreenBack();
			}
			gm.BackBtnAction();
		}
	}

	// left, right, center
	public void BtnMove( string move ) {
		if( !bottom_limiter ) {
			gm.LocationMove( move );
		}
	}

	public void BtnItem( int item_num ) {
		if( !bottom_limiter && gm.item.item_sprite[item_num].GetComponent<Collider2D>().enabled ) {
			gm.ItemSelect( item_num );
		}
	}

	// ---------------------------------
	// クリア・ジョイント・メニュー
	// ---------------------------------
	public void BtnClear() {
		if( !system_limiter ) {
			system_limiter = true;
			gm.StartCoroutine( gm.ShowJoint() );
		}
	}

	public void BtnMenuClose() {
		if( !system_limiter ) {
			gm.MenuClose();
		}
	}

	// シーン移動( Next, Retry, Select, Title, Start, Omake )
	public void BtnScene( string scene_name ) {
		if( !system_limiter ) {
			gm.StartCoroutine( gm.SceneMove( scene_name, gm.ui.top_fade.FadeIn( 2f ) ) );
		}
	}
}
