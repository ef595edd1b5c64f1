/*
 * Runs one stage scene of a screen-based exploration game by routing clicks, screen moves,
 * upper-screen close-ups, dialogue text, items, menus, ads and scene changes through the UI,
 * screen, upper-screen and item managers it holds. A click in Update is resolved to a 2D or 3D
 * object and passed to Gimmic, which matches its name in CommonGimmic. That match may move the
 * view (LocationMove or LocationFade), open an upper screen (UpscreenShow) or start dialogue
 * (TextShow → TextRun). Blocker objects on the screen and upper screen, the button mode on ui.tool
 * and the ad slots are shared state that these paths switch on and off in pairs. Start must finish
 * initialising the managers before the first LocationMove, and the hint text loads before
 * InitStage runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Stage scenes subclass this and override StageUpdate, LocationEvent, Gimmic and the button
/// actions.
/// </summary>
public class GameManager : SingletonMonoBehaviour<GameManager> {
	// メインカメラ
	public GameObject main_camera;
	// UIカメラ
	public GameObject ui_camera;
	// 上部スクリーンのカメラ
	public GameObject up_camera;

	// UI管理用オブジェクト
	public UIManager ui;

	// ボタン管理用オブジェクト
	public BtnManager btn;

	// スクリーン管理用オブジェクト
	public ScreenManager screen;

	// 上部スクリーン管理用オブジェクト
	public UpscreenManager up_screen;

	// アイテム管理用オブジェクト
	public ItemManager item;

	// テキストボタン
	public List<TextEvent> stage_text;

	// ステージ番号
	public int stage_num { get; set; }

	// テキストポインター
	public int text_pointer { get; set; }

	// 汎用リミッター
	public bool gimmic_limiter { get; set; }

	// 広告用リミッター
	public bool ads_limiter { get; set; }

	// イントロスキップフラグ
	public int intro_flg { get; set; }

	// クリアフラグ
	public int clear_flg { get; set; }

	// 壁抜け用のフラグ
	public bool wall_flg { get; set; }

	// 開始時に移動するスクリーン
	public int start_location;

	// 壁抜け回数
	[HideInInspector] public float wall_cnt;

	/// <summary>
	/// Parses the stage number from the scene name, so "Stage03" gives 3 from Substring(5). Any
	/// scene without "Stage" in its name gets -1, which turns off StageUpdate and the BGM switching
	/// in LocationFade. The black screen is set here so it is up before Start runs.
	/// </summary>
	protected virtual void Awake() {
		// ステージ番号を取得
		if( SceneManager.GetActiveScene().name.Contains( "Stage" ) ) {
			stage_num = int.Parse( SceneManager.GetActiveScene().name.Substring( 5 ) );
		} else {
			stage_num = -1;
		}
		ui.SetBlackScreen();
	}

	/// <summary>
	/// The managers are initialised before the blocker is raised and before the first move, because
	/// LocationMove reads screen.now_screen and updates ui.tool.
	/// </summary>
	protected virtual IEnumerator Start() {

		// 初期化
		ui.InitUI();
		// Items and the screen and upper-screen managers are initialised in this order, after the
		// UI.
		item.InitItem();
		screen.InitScreen();
		up_screen.InitUpscreen();

		// Raises the screen blocker for the start of the stage.
		screen.blocker.SetActive( true );

		// 開始時のスクリーンに移動
		LocationMove( "" + start_location );

		// 1秒待つ
		yield return new WaitForSeconds( 1f );

		// Google Ads
		StartCoroutine( AdsInit() );

		// ヒント文書の初期化を行う
		yield return StartCoroutine( HintTextInit( stage_num ) );

		// ステージごとの初期設定を実行
		InitStage();
	}

	// ステージごとの初期化を行う
	protected void InitStage() {
	}

	// GoogleAds初期化
	protected IEnumerator AdsInit() {

		// Ad setup is skipped when no AdManager instance exists.
		if( AdManager.Instance != null ) {
			// AdsInit is started without being awaited, so hint loading does not wait for ads.
			AdManager.Instance.Init();
		}
		// Yields one frame so AdsInit can run as a coroutine.
		yield return null;
	}

	// ヒント文書の初期化を行う
	protected IEnumerator HintTextInit( int num ) {

		// ヒント
		yield return ui.text_dl.Init( num, new string[]{ "hint01" } );
		// Each Init is followed at once by its GetData, so every value is read right after its own
		// load on the shared text_dl.
		hint_dl = ui.text_dl.GetData( "hint" );

		// アンサー
		yield return ui.text_dl.Init( num, new string[]{ "answer" } );
		// The answer text is read straight after the second load.
		answer_dl = ui.text_dl.GetData( "answer" );

		// ヒント2
		yield return ui.text_dl.Init( num, new string[]{ "hint02" } );
		// The third load also reads the "hint" key, after the "hint02" load.
		hint2_dl = ui.text_dl.GetData( "hint" );

		// All three strings are handed to the hint window together once every load has finished.
		ui.hint.SetHintText( hint_dl, answer_dl, hint2_dl );
	}

	// 文字列の取得
	public string hint_dl { get; set; }

	/// <summary>
	/// Filled by HintTextInit.
	/// </summary>
	public string answer_dl { get; set; }

	/// <summary>
	/// Filled by HintTextInit from the third load.
	/// </summary>
	public string hint2_dl { get; set; }

	/// <summary>
	/// On a left click, a 2D collider under the pointer, found through the UI camera, wins over any
	/// 3D object hit by a ray from Camera.main.
	/// </summary>
	void Update() {

		// クリックした場所にgimmicを発動( 3D )
		if( Input.GetMouseButtonDown( 0 ) ) {

			// The 3D ray is built from the main camera.
			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );

			// Rayが衝突したコライダーの情報を抽出する変数
			RaycastHit hit;

			// The 2D point test uses the UI camera, not the main camera.
			Camera ui_cam = ui_camera.GetComponent<Camera>();
			// The click is turned into a world point on the UI camera for the 2D test.
			Vector3 click_pos = ui_cam.ScreenToWorldPoint( Input.mousePosition );
			// OverlapPoint returns a collider at that point, if any.
			Collider2D hit_2d = Physics2D.OverlapPoint( click_pos );

			// 2Dオブジェクトを優先的に当たり判定を取る
			if( hit_2d ) {
				// A 2D hit is passed as obj2d, so the 3D branch in Gimmic does not run for it.
				Gimmic( obj2d: hit_2d.transform );

				// 3Dオブジェクトの当たり判定
			} else if( Physics.Raycast( ray, out hit, Mathf.Infinity ) ) {
				// Only reached when no 2D collider was under the click.
				Gimmic( hit.transform );
			}
		}

		// StageUpdate runs only in scenes whose name gave a stage number.
		if( stage_num != -1 ) {
			// ステージごとの更新を行う
			StageUpdate();
		}
	}

	// ステージごとのUpdateを行う
	protected virtual void StageUpdate() {
	}

	// ギミック群
	protected virtual void Gimmic( Transform obj3d = null, Transform obj2d = null ) {

		// Holds the name of a clicked 3D object.
		string obj_name = string.Empty;
		// Holds the name of a clicked 2D object.
		string obj2_name = string.Empty;

		// While GimmicLimiter is active, clicks are dropped, so one press cannot trigger two
		// gimmicks.
		if( gimmic_limiter ) {
			// Returns before any object is handled.
			return;
		}

		// 3Dオブジェクトが入っていた場合
		if( obj3d != null ) {
			// Objects are matched by GameObject name, so renaming a scene object breaks its
			// gimmick.
			obj_name = obj3d.name;

			// 上部スクリーンのギミック発動
			for( int i = 0; i < up_screen.objects.Count; i++ ) {
				// A 3D object with the same name as an upper-screen object opens that upper screen
				// with the "upscreen" sound.
				if( up_screen.objects[i].transform.name == obj_name ) {
					// Plays the upper-screen sound for a matched object.
					AudioController.Play( "upscreen" );
					// Opens the matching upper screen.
					UpscreenShow( obj_name );
				}
			}

			// 各ステージのBG操作に関わるギミック
			CommonGimmic( obj_name );

			// limiterを始動
			StartCoroutine( GimmicLimiter() );
		}

		// 2Dオブジェクトが入っていた場合
		if( obj2d != null ) {
			// Only the 2D object's name is recorded.
			obj2_name = obj2d.name;
		}
	}

	// 上部スクリーンのギミックをここに
	public void CommonGimmic( string obj_name ) {
		// Maps a clicked object name to an action. Text calls pass a TextEvent name and the
		// parameter index to start at. Several cases depend on stage_num: for example, Sc02_Move
		// on stage 3 opens the Sc02_Signal upper screen, while on stage 4 and later it fades to
		// location 3.
		switch( obj_name ) {

			// ステージ移動関係
			case "Sc01_Move":
				// Fades to location 0, which LocationFade plays at half BGM volume.
				StartCoroutine( LocationFade( 0 ) );	// 右側面(正面)へ
				break;

			// Gated on stage_num below 4.
			case "Sc02_Move":
				// Before stage 4 the way is shown as a signal close-up instead of a move.
				if( stage_num < 4 ) {
					UpscreenShow( "Sc02_Signal" );
				} else {
					// Stage 4 and later fade to location 3.
					StartCoroutine( LocationFade( 3 ) );	// カフェ内へ
				}
				break;

			// Gated on stage_num below 5.
			case "Sc04_Move":
				// Before stage 5 the way shows a text-only upper screen and dialogue from index 6.
				if( stage_num < 5 ) {
					UpscreenShow( "TextUp" );
					// Starts Common_01 dialogue at parameter index 6.
					TextShow( "Common_01", 6 );
				} else {
					// Stage 5 and later fade to location 6.
					StartCoroutine( LocationFade( 6 ) );	// 奥通路へ
				}
				break;

			// Gated on stage_num below 6.
			case "Sc05_Move":
				// Before stage 6 the text-only screen and Common_01 from index 0 are shown.
				if( stage_num < 6 ) {
					UpscreenShow( "TextUp" );
					// Starts Common_01 dialogue at parameter index 0.
					TextShow( "Common_01", 0 );
				} else {
					// Stage 6 and later fade to location 10.
					StartCoroutine( LocationFade( 10 ) );	// 駐車場通路へ
				}
				break;

			// Fades to location 7.
			case "Sc06_Move":
				// Fades to location 7 with no stage check.
				StartCoroutine( LocationFade( 7 ) );	// 石碑側面へ
				break;

			// スクリーン1 =====================================================================
			case "Sc00_Drawer_Open":
				// The "Open" object passes false, which shows element 1 and hides element 0 of
				// sc00_drawer.
				Sc00_Drawer_Open( false );
				break;

			// Closing also ends any running dialogue before switching the drawer sprites back.
			case "Sc00_Drawer_Close":
				// Closes dialogue before the sprite swap.
				TextClose();
				// Passing true shows element 0 again.
				Sc00_Drawer_Open( true );
				break;

			// スクリーン2 =====================================================================
			case "Sc02_Post_Open":
				// Shows element 1 of sc02_post_open.
				Sc02_Post_Open( false );
				break;

			// Closing ends dialogue and restores element 0.
			case "Sc02_Post_Close":
				// Closes dialogue before the sprite swap.
				TextClose();
				// Passing true shows element 0 again.
				Sc02_Post_Open( true );
				break;

			// スクリーン3 =====================================================================
			case "Sc03_Hat_Open":
				// Shows element 1 of sc03_hat_open.
				Sc03_Hat_Open( false );
				break;

			// Closing ends dialogue and restores element 0.
			case "Sc03_Hat_Close":
				// Closes dialogue before the sprite swap.
				TextClose();
				// Passing true shows element 0 again.
				Sc03_Hat_Open( true );
				break;

			// スクリーン4 =====================================================================
			case "Sc04_Box_Open":
				// Breaks at once with no action.
				break;

			// Closing ends dialogue and restores element 0 of sc04_box_open.
			case "Sc04_Box_Close":
				// Closes dialogue before the sprite swap.
				TextClose();
				// Passing true shows element 0 again.
				Sc04_Box_Open( true );
				break;

			// スクリーン9 =====================================================================
			case "Sc09_Garbage_Open":
				// Shows element 1 of sc09_garbage_open.
				Sc09_Garbage_Open( false );
				break;

			// Closing ends dialogue and restores element 0.
			case "Sc09_Garbage_Close":
				// Closes dialogue before the sprite swap.
				TextClose();
				// Passing true shows element 0 again.
				Sc09_Garbage_Open( true );
				break;

			// スクリーン10 =====================================================================
			case "Sc10_Switch_On":
				// Both switch objects close dialogue first.
				TextClose();
				// "On" passes false, which in Sc10_Switch shows the dark overlay and hides the
				// wall.
				Sc10_Switch( false );
				break;

			// Also closes dialogue first.
			case "Sc10_Switch_Off":
				// "Off" passes true, which hides the dark overlay and shows the wall.
				TextClose();
				Sc10_Switch( true );
				break;

			// 上部スクリーン 共通にしてみる =====================================================================
			// スクリーン1
			case "Sc00_Poster":
				// Starts Common_02 at index 0.
				TextShow( "Common_02", 0 );
				break;

			// Starts Common_02 at index 2.
			case "Sc00_Up_Mill":
				// Shows Common_02 from parameter index 2.
				TextShow( "Common_02", 2 );
				break;

			// スクリーン2
			case "Sc01_Up_Unit":
				// Starts Common_02 at index 4.
				TextShow( "Common_02", 4 );
				break;

			// Gated on stage_num below 4.
			case "Sc01_Up_IceBase":
				// From stage 4 on, this object gives no text.
				if( stage_num < 4 ) {
					TextShow( "Common_02", 4 );
				}
				// Nothing happens from stage 4 on.
				break;

			// Starts Common_02 at index 16.
			case "Sc01_Up_Grass":
				// Shows Common_02 from parameter index 16.
				TextShow( "Common_02", 16 );
				break;

			// スクリーン3
			case "Sc02_Signal":
				// Starts Common_02 at index 6.
				TextShow( "Common_02", 6 );
				break;

			// Gated on stage_num below 3.
			case "Sc02_Up_Bender":
				// Text only before stage 3.
				if( stage_num < 3 ) {
					TextShow( "Common_02", 8 );
				}
				break;

			// Starts Common_02 at index 4.
			case "Sc02_Up_Lock":
				// Shares index 4 with Sc01_Up_Unit.
				TextShow( "Common_02", 4 );
				break;

			// Starts Common_02 at index 26.
			case "Sc02_Up_ManHole":
				// Shows Common_02 from parameter index 26.
				TextShow( "Common_02", 26 );
				break;

			// スクリーン4
			case "Sc03_Up_Hint":
				// Text only before stage 7.
				if( stage_num < 7 ) {
					// Shows Common_02 from parameter index 20.
					TextShow( "Common_02", 20 );
				}
				break;

			// スクリーン5
			case "Sc04_Up_Side":
				// Text only before stage 5.
				if( stage_num < 5 ) {
					// Shows Common_02 from parameter index 10.
					TextShow( "Common_02", 10 );
				}
				break;

			case "Sc04_Up_Map":
				// Text only before stage 3.
				if( stage_num < 3 ) {
					// Shows Common_02 from parameter index 12.
					TextShow( "Common_02", 12 );
				}
				break;

			// スクリーン6
			// ステージ00だけ
			case "Sc00_PinkCandle":
				// Starts Common_02 at index 14.
				TextShow( "Common_02", 14 );
				break;

			// Starts Common_01 at index 0.
			case "Sc04_Lock":
				// Uses the same Common_01 line as the blocked moves.
				TextShow( "Common_01", 0 );
				break;

			// スクリーン7
			case "Sc05_Up_Shutter":
				// Starts Common_01 at index 0.
				TextShow( "Common_01", 0 );
				break;

			// スクリーン8
			case "Mask_Pole":
				// The pole object ends dialogue and starts the pole animation, which locks input
				// through EventMode while it plays.
				TextClose();
				// Runs the pole animation without a reset.
				StartCoroutine( Sc06_Move_Pole() );
				break;

			case "Sc07_Up_Bench":
				// Starts Common_02 at index 18.
				TextShow( "Common_02", 18 );
				break;

			// スクリーン9
			case "St07_Up_Memo":
				// Starts Common_02 at index 24.
				TextShow( "Common_02", 24 );
				break;

			// スクリーン10
			case "Sc07_Windmill":
				// Starts Common_02 at index 28.
				TextShow( "Common_02", 28 );
				break;

			// スクリーン11
			// ステージ01～05
			case "Sc10_Up_Wall":
				// Shows Common_02 from parameter index 22.
				TextShow( "Common_02", 22 );
				break;
		}
	}

	// 汎用リミッター
	private IEnumerator GimmicLimiter() {

		// limiterを開けて0.05秒待つ
		gimmic_limiter = true;
		// Clicks within the next 0.05 seconds return early in Gimmic.
		yield return new WaitForSeconds( 0.05f );
		// Clears the flag after the wait.
		gimmic_limiter = false;
	}

	// スクリーンの移動を行う
	public void LocationMove( string move ) {

		// 現在のスクリーン番号
		int now_screen = screen.now_screen;

		// moveに基づいて移動を行う
		switch( move ) {

			// 左方向への移動
			case "left":
				// now_screen is the current screen index; only the listed screens have a left
				// neighbour, and any other screen does nothing. For example, screen 1 goes to
				// screen 2.
				switch( now_screen ) {

					// スクリーン0
					case 1:
						// The move sound is stopped first so that rapid presses restart it.
						if( AudioController.IsPlaying( "btn_move" ) ) {
							AudioController.Stop( "btn_move" );
						}
						// Plays the move sound.
						AudioController.Play( "btn_move" );
						// Moves from screen 1 to screen 2.
						screen.ScreenMove( 2 );
						break;

					// スクリーン3
					case 4:
						// The move sound is restarted the same way.
						if( AudioController.IsPlaying( "btn_move" ) ) {
							AudioController.Stop( "btn_move" );
						}
						// Plays the move sound.
						AudioController.Play( "btn_move" );
						// Moves from screen 4 to screen 1.
						screen.ScreenMove( 1 );
						break;

					// スクリーン4
					case 5:
						// The move sound is restarted the same way.
						if( AudioController.IsPlaying( "btn_move" ) ) {
							AudioController.Stop( "btn_move" );
						}
						// Plays the move sound.
						AudioController.Play( "btn_move" );
						// Moves from screen 5 to screen 4.
						screen.ScreenMove( 4 );
						break;

					// スクリーン7
					case 8:
						// The move sound is restarted the same way.
						if( AudioController.IsPlaying( "btn_move" ) ) {
							AudioController.Stop( "btn_move" );
						}
						// Plays the move sound.
						AudioController.Play( "btn_move" );
						// Moves from screen 8 to screen 5.
						screen.ScreenMove( 5 );
						break;

					// スクリーン8
					case 9:
						// Fade moves run as a separate coroutine, so the label update below first
						// sees the old screen and LocationFade updates it again after the fade.
						StartCoroutine( LocationFade( 8 ) );	// 石碑側面から石碑前へ
						break;
				}
				// Ends the left branch.
				break;

			// 右方向への移動
			case "right":
				// Right moves invert most left moves: 1 to 4, 2 to 1, 4 to 5 and 5 to 8.
				switch( now_screen ) {

					// スクリーン0
					case 1:
						// The move sound is restarted the same way.
						if( AudioController.IsPlaying( "btn_move" ) ) {
							AudioController.Stop( "btn_move" );
						}
						// Plays the move sound.
						AudioController.Play( "btn_move" );
						// Moves from screen 1 to screen 4.
						screen.ScreenMove( 4 );
						break;

					// スクリーン2
					case 2:
						// The move sound is restarted the same way.
						if( AudioController.IsPlaying( "btn_move" ) ) {
							AudioController.Stop( "btn_move" );
						}
						// Plays the move sound.
						AudioController.Play( "btn_move" );
						// Moves from screen 2 to screen 1.
						screen.ScreenMove( 1 );
						break;

					// スクリーン5
					case 4:
						// The move sound is restarted the same way.
						if( AudioController.IsPlaying( "btn_move" ) ) {
							AudioController.Stop( "btn_move" );
						}
						// Plays the move sound.
						AudioController.Play( "btn_move" );
						// Moves from screen 4 to screen 5.
						screen.ScreenMove( 5 );
						break;

					// スクリーン7
					case 5:
						// The move sound is restarted the same way.
						if( AudioController.IsPlaying( "btn_move" ) ) {
							AudioController.Stop( "btn_move" );
						}
						// Plays the move sound.
						AudioController.Play( "btn_move" );
						// Moves from screen 5 to screen 8.
						screen.ScreenMove( 8 );
						break;

					// スクリーン8
					case 8:
						// Screen 8 fades to location 9.
						StartCoroutine( LocationFade( 9 ) );	// 石碑前から石碑側面へ
						break;
				}
				// Ends the right branch.
				break;

			// 中央に移動
			case "center":
				// Every centre move is a fade to another location.
				switch( now_screen ) {

					// スクリーン0
					case 0:
						// Screen 0 fades to location 1.
						StartCoroutine( LocationFade( 1 ) );	// オフィスからカフェへ
						break;

					// スクリーン3
					case 3:
						// Screen 3 fades to location 2.
						StartCoroutine( LocationFade( 2 ) );	// カフェ内から路地奥へ
						break;

					// スクリーン6
					case 6:
						// Screen 6 fades to location 4.
						StartCoroutine( LocationFade( 4 ) );	// 路地奥から前へ
						break;

					// スクリーン7
					case 7:
						// Screen 7 fades to location 6.
						StartCoroutine( LocationFade( 6 ) );	// 駐車場通路からビーチ通路へ
						break;

					// スクリーン10
					case 10:
						// Screen 10 fades to location 5.
						StartCoroutine( LocationFade( 5 ) );	// ビーチ通路から駐車場通路へ
						break;
				}
				// Ends the centre branch.
				break;

			// スクリーンを直接数字打ちで操作
			default:
				// Any other string must be a decimal screen number, as Start passes "" +
				// start_location. int.Parse would throw on anything else.
				int change_screen = int.Parse( move );
				// Jumps straight to that screen with no sound.
				screen.ScreenMove( change_screen );
				break;
		}

		// ロケーション変更後のスクリーンナンバー
		now_screen = screen.now_screen;

		// 表示位置の変更
		ui.tool.ChangeLocationLabel( screen.GetLocationName() );
		// The move buttons are set for the new screen.
		ui.tool.ChangeBtnMove( screen.now_screen );

		// ロケーションに基づいてイベント発火
		LocationEvent( now_screen );
	}

	// フェード付きのスクリーン移動を行う
	public IEnumerator LocationFade( int move, float time = 0.6f, bool bgm = true ) {

		// Stopping the sound and waiting a frame before Play restarts the move sound cleanly.
		AudioController.Stop( "btn_move" );
		// Waits one frame between the stop and the play.
		yield return null;
		// Plays the move sound again.
		AudioController.Play( "btn_move" );

		// stage_numが0以上かつ引数のbgmがtrueなら
		if( stage_num >= 0 && bgm ) {

			// BGMは残してね
			AudioController.StopMusic();
		}

		// Locations 0 and 11 restart the stage music at half volume and all others at full volume.
		// In every case music is only touched in stage scenes and when bgm is true.
		if( move == 0 || move == 11 ) {
			// Music is only restarted in stage scenes with bgm set.
			if( stage_num >= 0 && bgm ) {

			// Half volume for locations 0 and 11.
			AudioController.SetCategoryVolume( "BGM", 0.5f );
				// Restarts the stage music.
				AudioController.PlayMusic( "stage" );
			}
		} else {
			// Full volume for every other location.
			if( stage_num >= 0 && bgm ) {
			// Full volume is restored.
			AudioController.SetCategoryVolume( "BGM", 1f );
				// Restarts the stage music.
				AudioController.PlayMusic( "stage" );
			}
		}

		// UIを殺して丁寧に
		ui.tool.top.obj.SetActive( false );
		// Both toolbars are hidden for the whole fade so no button can be pressed mid-move.
		ui.tool.bottom.obj.SetActive( false );

		// フェードイン
		yield return StartCoroutine( ui.top_fade.FadeIn( time ) );

		// ロケーション移動
		screen.ScreenMove( move );

		// 後処理のため、0.1秒早く処理
		int now_location = screen.now_screen;

		// fadeの時間分待機
		yield return new WaitForSeconds( time - 0.1f );

		// フェードアウト
		yield return StartCoroutine( ui.top_fade.FadeOut( time ) );

		// UIを復帰させて丁寧に
		ui.tool.top.obj.SetActive( true );
		// The toolbars come back only after the fade has finished.
		ui.tool.bottom.obj.SetActive( true );

		// 表示位置の変更
		ui.tool.ChangeLocationLabel( screen.GetLocationName() );
		// Button state is set from the new screen.
		ui.tool.ChangeBtnMove( screen.now_screen );

		// ロケーションに基づいてイベント発火
		LocationEvent( now_location );
	}

	// スクリーンの移動に発火するイベント
	public virtual void LocationEvent( int screen_num ) {
	}

	// ステージクリアの処理
	public IEnumerator StageClear() {

		// The music fades out over one second.
		AudioController.StopMusic( 1f );

		// 上部スクリーンを殺して丁寧に
		UpscreenClose();
		// Raises both blockers so the scene can no longer be touched.
		ScreenActive( false );
		// Hides the bottom toolbar.
		ui.tool.bottom.obj.SetActive( false );
		// The upper banner slot is skipped when use_terminal is "ios_tablet", as in every banner
		// call here.
		if( PlayerPrefs.GetString( "use_terminal", "" ) != "ios_tablet" ) {
			// Hides the upper banner.
			AdManager.Instance.BannerHide( "上段バナー" );
		}
		// Hides the lower banner.
		AdManager.Instance.BannerHide( "下段バナー" );
		// Hides the raised variant of the lower banner.
		AdManager.Instance.BannerHide( "下段バナーUP" );

		// Sending runs in parallel, while saving and the clear screen follow.
		StartCoroutine( ui.clear.ServerSend() );
		// Saves the stage progress.
		ui.clear.StageSave();

		// Clears ads_limiter so later banner and rectangle calls take effect again.
		ads_limiter = false;

		// クリア画面表示
		yield return StartCoroutine( ui.clear.ClearShow() );
	}

	// ---------------------------------
	// 上部スクリーン
	// ---------------------------------
	// 上部スクリーンの管理

	// ---------------------------------
	// 上部スクリーン開く
	public void UpscreenShow( string upscreen_name, string situation = "upscreen" ) {

		// Raises the blocker when a screen manager is present.
		if( screen != null ) {
			// The main screen is blocked while a close-up is open, so clicks cannot reach objects
			// behind it.
			screen.blocker.SetActive( true );
		}

		// Switches the buttons to action mode.
		ui.tool.ChangeBtnMode( "action" );
		// Shows only the back action.
		ui.tool.ChangeBtnAction( "back" );
		// Shows the requested upper screen.
		up_screen.Show( upscreen_name );
		// The situation string picks the opening sound: "upscreen" plays it, while "item" and
		// "soundoff" stay silent.
		UpscreenSituation( situation );

		// Banner changes are skipped while ads_limiter is set.
		if( !ads_limiter ) {
			// Swaps to the raised lower banner.
			AdsUpBanner( true );
		}
	}

	// ---------------------------------
	// 上部スクリーン変更
	public void UpscreenChange( string upscreen_name, string situation = "upscreen" ) {
		// Only a fully closed upper screen goes through UpscreenShow. Otherwise the view is
		// swapped in place, and the blocker, buttons, sound and banners stay as they are.
		if( up_screen.now_up == string.Empty ) {
			// Opens it fully.
			UpscreenShow( upscreen_name, situation );
		} else {
			// Swaps the view in place.
			up_screen.Change( upscreen_name );
		}
	}

	// 上部スクリーン戻る
	public void UpscreenBack() {

		// With no previous upper screen, Back closes the close-up entirely.
		if( up_screen.prev_up == string.Empty ) {
			// Closes the upper screen fully.
			UpscreenClose();
		} else {
			// Returns to the previous upper screen.
			up_screen.Back();
		}
	}

	// 上部スクリーン閉じる
	public void UpscreenClose() {

		// Lowers the blocker when a screen manager is present.
		if( screen != null ) {
			// Reverses UpscreenShow: the blocker comes off and the move buttons return.
			screen.blocker.SetActive( false );
		}

		// Restores all actions.
		ui.tool.ChangeBtnAction( "all" );
		// Switches the buttons back to move mode.
		ui.tool.ChangeBtnMode( "move" );
		// Closes the upper screen.
		up_screen.Close();
		// Closing always ends dialogue too.
		TextClose();
		// Banner changes are skipped while ads_limiter is set.
		if( !ads_limiter ) {
			// Brings back the normal lower banner.
			AdsUpBanner( false );
		}
	}

	// 上部スクリーンに応じて音を鳴らす
	private void UpscreenSituation( string situation ) {

		// Plays a sound chosen by the situation string.
		switch( situation ) {

			// Only this case makes a sound.
			case "upscreen":
				// Plays the opening sound for "upscreen".
				AudioController.Play( "upscreen" );
				break;

			// あいてむ
			case "item":
				// Opened silently.
				break;

			// SoundOff
			case "soundoff":
				// Opened silently.
				break;
		}
	}

	// ---------------------------------
	// テキストの表示
	// ---------------------------------
	// テキストの管理をここに

	// テキスト表示
	public void TextShow( string text_name, int text_num = -1 ) {

		// 字送り開始位置の決定
		if( text_num == -1 ) {
			// text_num -1 (the default) starts at parameter 0.
			text_pointer = 0;
		} else {
			// Otherwise starts at the given parameter index.
			text_pointer = text_num;
		}

		// Shows the text frame.
		ui.tool.bottom.text_frame.SetActive( true );
		// Shows the character frame.
		ui.tool.bottom.chara_frame.SetActive( true );
		// Switches the action buttons to tap.
		ui.tool.ChangeBtnAction( "tap" );

		// Blocks the upper screen when one is present.
		if( up_screen != null ) {
			// The upper screen is blocked while text plays; TextRun lifts this on the last line.
			up_screen.blocker.SetActive( true );
		}

		// スクロール
		for( int i = 0; i < stage_text.Count; i++ ) {
			// The first TextEvent whose event_name matches is used. With no match, the frames are
			// shown but no text runs.
			if( stage_text[i].event_name == text_name ) {
				// Runs the matched event from text_pointer in scroll mode.
				StartCoroutine( TextRun( stage_text[i], text_pointer, "scroll" ) );
				// Stops at the first match.
				break;
			}
		}
	}

	// 字送り変更
	public void TextChange() {

		// Reads the event that is playing now.
		TextEvent text_event = ui.text.now_event;

		// A tap on finished text moves to the next parameter, while a tap during scrolling
		// completes the current line at the same index.
		if( ui.text.text_completed ) {
			// Moves to the next line.
			text_pointer++;
			// Scrolls the next line in.
			StartCoroutine( TextRun( text_event, text_pointer, "scroll" ) );

		} else if( !ui.text.text_completed ) {
			// Shows the current line in full at once.
			StartCoroutine( TextRun( text_event, text_pointer, "skip" ) );
		}

	}

	// テキストを閉じる
	public void TextClose() {

		// テキストポインターを0に
		text_pointer = 0;

		// Hides the text frame.
		ui.tool.bottom.text_frame.SetActive( false );
		// Hides the character frame.
		ui.tool.bottom.chara_frame.SetActive( false );
		// Clears now_event so TextChange has no running event.
		ui.text.now_event = null;
		// Hides every character portrait.
		ui.chara.CharacterHide( "all" );
	}

	/// <summary>
	/// Decides how a finished text is dismissed from the name of the current upper screen.
	/// </summary>
	public void CommonText( string obj_name ) {
		// Branches on that name.
		switch( obj_name ) {

			// "TextUp" is an upper screen opened only to hold text, so dismissing the text closes
			// the whole upper screen.
			case "TextUp":
				// Closes the upper screen and its text.
				UpscreenClose();
				break;

			default:
				// Any other screen keeps its close-up and only closes the text.
				TextClose();
				break;
		}
	}

	// ---------------------------------
	// テキスト字送り実行
	// ---------------------------------
	private IEnumerator TextRun( TextEvent text_event, int text_num, string mode ) {

		// Gets the label that shows the text.
		UILabel label = ui.text.text_labels;

		// Reads the character for this line.
		SelectCharacter chara = text_event.parameters[text_num].character;
		// Reads the text position for this line.
		int pos = text_event.parameters[text_num].text_position;
		// Reads the situation for this line.
		SelectSituation situ = text_event.parameters[text_num].situation;
		// Reads the text colour for this line.
		Color text_color = text_event.parameters[text_num].text_color;
		// Reads the entry after text_num, so every line needs a following parameter. An End
		// character there marks the current line as the last one.
		bool endmode = text_event.parameters[text_num + 1].character == SelectCharacter.End;
		// Gets the colour set for the speaking character.
		Color chara_color = ui.chara.GetCharacterColor( chara );

		// 立絵表示
		TextCharacter( chara, situ );
		// Records this event so TextChange can advance it.
		ui.text.now_event = text_event;

		// テキストの色
		label.color = text_color;
		// A character colour other than white replaces the line's own text colour.
		if( chara_color != Color.white ) {
			// Applies the character colour.
			label.color = chara_color;
		}

		// 立絵変更
		if( text_event.parameters[text_num].face != null ) {
			// Reads the face sprite.
			Sprite face = text_event.parameters[text_num].face;
			// Applies the face to the character.
			ui.chara.CharacterFace( chara, face );
		}

		// アイテムボタンを使わせないモードに
		if( endmode ) {
			// Item buttons are only usable on the last line, and are off while earlier lines play.
			item.ItemBtnActive( true );
		} else {
			// Item buttons are blocked on earlier lines.
			item.ItemBtnActive( false );
		}

		// Pivotをセット
		switch( pos ) {
			// 0 is a left pivot, 1 centre and 2 right; other values keep the current pivot.
			case 0:
				label.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Left;
				break;

			// Centre pivot.
			case 1:
				label.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Center;
				break;

			// Right pivot.
			case 2:
				label.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Right;
				break;
		}

		// 実行
		if( mode == "scroll" ) {

			// 字送り
			yield return StartCoroutine( ui.text.TextScrollShow( label, text_event, text_num ) );

		} else if( mode == "skip" ) {

			// 字送りキャンセル
			ui.text.TextSkipShow( label, text_event, text_num );
		}

		// アイテムボタンを戻す
		if( endmode ) {

			// On the last line the upper-screen blocker is lifted and the back button replaces
			// tap. This runs after the scroll has finished, or at once in skip mode.
			if( up_screen != null ) {
				// Unblocks the upper screen.
				up_screen.blocker.SetActive( false );
			}

			// Switches to the back action.
			ui.tool.ChangeBtnAction( "back" );
		}
	}

	// キャラクター立絵管理
	private void TextCharacter( SelectCharacter select_chara, SelectSituation select_situ ) {

		// Holds the character's name.
		string chara_name = string.Empty;

		// Looks up the name.
		chara_name = ui.chara.CharacterName( select_chara );

		// キャラ立絵の変化
		switch( select_situ ) {
			// None shows the character without hiding anyone.
			case SelectSituation.None:
				ui.chara.CharacterShow( select_chara, "None" );
				break;

			// Single_* situations clear every portrait first.
			case SelectSituation.Single_Left:
				// Hides every portrait.
				ui.chara.CharacterHide( "all" );
				// Shows the character on the left.
				ui.chara.CharacterShow( select_chara, "Left" );
				break;

			// Hides every portrait, then shows the character on the right.
			case SelectSituation.Single_Right:
				// Hides every portrait.
				ui.chara.CharacterHide( "all" );
				// Shows the character on the right.
				ui.chara.CharacterShow( select_chara, "Right" );
				break;

			// Hides every portrait, then shows the character in the centre.
			case SelectSituation.Single_Center:
				// Hides every portrait.
				ui.chara.CharacterHide( "all" );
				// Shows the character in the centre.
				ui.chara.CharacterShow( select_chara, "Center" );
				break;

			// Multi_* situations replace only the portrait in that slot, so other speakers stay on
			// screen.
			case SelectSituation.Multi_Left:
				// Hides only the left slot.
				ui.chara.CharacterHide( "left" );
				// Shows the character on the left.
				ui.chara.CharacterShow( select_chara, "Left" );
				break;

			// Replaces only the right slot.
			case SelectSituation.Multi_Right:
				// Hides only the right slot.
				ui.chara.CharacterHide( "right" );
				// Shows the character on the right.
				ui.chara.CharacterShow( select_chara, "Right" );
				break;

			// Replaces only the centre slot.
			case SelectSituation.Multi_Center:
				// Hides only the centre slot.
				ui.chara.CharacterHide( "center" );
				// Shows the character in the centre.
				ui.chara.CharacterShow( select_chara, "Center" );
				break;

			// Hides every portrait, then shows the character in text-only form.
			case SelectSituation.TextOnly:
				// Hides every portrait.
				ui.chara.CharacterHide( "all" );
				// Shows the character in text-only form.
				ui.chara.CharacterShow( select_chara, "TextOnly" );
				break;
		}
	}

	// ---------------------------------
	// ボタンのアクション
	// ---------------------------------

	public virtual void TapBtnAction() {

		// 終了したのちに再度実行しても発動しない
		if( ui.text.text_completed ) {
			// Clearing the gimmick key once text has finished keeps a later tap from firing it
			// again.
			ui.text.text_gimmic = string.Empty;
		}

		// テキストのギミック判定
		switch( ui.text.text_gimmic ) {

			// Swaps the current upper screen for TextUp.
			case "text_only":
				// Changes to the text-only upper screen.
				UpscreenChange( "TextUp" );
				break;

			case "item_block":
				// Blocks the item buttons.
				item.ItemBtnActive( false );
				break;
		}
	}

	/// <summary>
	/// Back first dismisses finished text, then puts each open prop back to its default state
	/// without sound.
	/// </summary>
	public virtual void BackBtnAction() {

		// 上部スクリーンのtextをClose
		if( ui.text.text_completed ) {
			// Dismisses the text according to the current upper screen.
			CommonText( up_screen.now_up );
		}

		// 上部スクリーンに応じたBackの設定を行う
		if( up_screen.sc00_drawer[0].activeSelf ) {
			// Resets the drawer without sound.
			Sc00_Drawer_Open( false, false );
		}

		// Resets the post the same way.
		if( up_screen.sc02_post_open[0].activeSelf ) {
			// Resets the post without sound.
			Sc02_Post_Open( false, false );
		}

		// Resets the hat the same way.
		if( up_screen.sc03_hat_open[0].activeSelf ) {
			// Resets the hat without sound.
			Sc03_Hat_Open( false, false );
		}

		// Resets the box the same way.
		if( up_screen.sc04_box_open[0].activeSelf ) {
			// Resets the box without sound.
			Sc04_Box_Open( false, false );
		}

		// Any pole height other than exactly 4.35 snaps the pole back to sc06_pole_move[0].
		if( up_screen.sc06_pole.transform.localPosition.y != 4.35f ) {
			// Snaps the pole back without animation.
			StartCoroutine( Sc06_Move_Pole( true ) );
		}

		// Resets the garbage prop the same way.
		if( up_screen.sc09_garbage_open[0].activeSelf ) {
			// Resets the garbage prop without sound.
			Sc09_Garbage_Open( false, false );
		}
	}

	// アイテムゲット
	public void ItemGet( string item_name, bool use = true ) {

		// use false adds the item silently.
		if( use ) {
			// Plays the item-get sound.
			AudioController.Play( "item_get" );
		}
		// use is passed on to ItemEnable.
		item.ItemEnable( item_name, use );
	}

	// アイテムの使用
	public void ItemSelect( int item_num ) {

		// The state change must come first, because item_state is read from it just below.
		item.ChangeItemState( item_num );

		// Plays the item button sound.
		AudioController.Play( "btn_item" );

		// Reads the state set by ChangeItemState.
		string item_state = item.item_state;

		// アイテムの使用確認
		if( item_state.Contains( "_up" ) ) {

			// An item state containing "_up" opens a close-up named after the item's current
			// sprite.
			string item_now = item.item_sprite[item_num].GetAtlasSprite().name;

			// 上部スクリーンを表示状態判定
			if( up_screen.now_up.Contains( "item" ) ) {

					// When an item close-up is already open, it steps back before the new one is
					// shown.
					UpscreenBack();
					// Opens the item close-up without sound.
					UpscreenShow( item_now, "soundoff" );

			} else {
				// Otherwise the current upper screen and text are closed first.
				UpscreenClose();
				// Opens the item close-up without sound.
				UpscreenShow( item_now, "soundoff" );
			}

			// テキストを表示させる
			UILabel label = ui.text.text_labels;
			// Gets the item settings data.
			ItemDataList data = item.item_setting.data;
			// Holds the description text.
			string box_name = string.Empty;

			// 表示するデータを取ってくる
			for( int i = 0; i < data.Count; i++ ) {
				// Uses the text of the first entry whose sprite_name matches the box state; with
				// no match the label stays empty.
				if( data[i].sprite_name == item.box_state[item_num] ) {
					// Takes that entry's text.
					box_name = data[i].text;
					// Stops at the first match.
					break;
				}
			}

			// Stops any scroll in progress so it cannot overwrite the description.
			ui.text.StopScroll();
			// Unblocks the upper screen.
			up_screen.blocker.SetActive( false );
			// The description is set directly, in white, left-aligned and without scrolling.
			label.color = Color.white;
			label.text = string.Empty;
			// Sets the description text.
			label.text = box_name;
			// Left-aligns the label.
			label.GetComponent<UIWidget>().pivot = UIWidget.Pivot.Left;

			// Shows the text frame.
			ui.tool.bottom.text_frame.SetActive( true );
			// Shows the character frame.
			ui.tool.bottom.chara_frame.SetActive( true );
			// Switches to the back action.
			ui.tool.ChangeBtnAction( "back" );
		}
	}

	// アイテムの無効化
	public void ItemUse( string item_name ) {
		// Disables the named item.
		item.ItemDisable( item_name );
	}

	// ---------------------------------
	// シーンチェンジ
	// ---------------------------------
	public IEnumerator SceneMove( string scene_name, IEnumerator fade = null ) {

		// All buttons are locked first so no input lands during the change.
		btn.AllBtnLimiter( true );
		// Hides both rectangle ads when an AdManager instance exists.
		if( AdManager.Instance != null ) {
			// Hides the rectangle slot.
			AdManager.Instance.RectangleHide("レクタングル");
			// Hides the upper rectangle slot.
			AdManager.Instance.RectangleHide("上段レクタングル");
		}

		// nullのとき、フェード動作を飛ばす
		if( fade != null ) {
			// The scene loads only after the optional fade has finished.
			yield return StartCoroutine( fade );
		}

		// stageのシーンの場合は直接飛ばす(右上の.に)
		if( scene_name.Contains( "Stage" ) ) {
			// Any name containing "Stage" loads as given.
			SceneManager.LoadScene( scene_name );
		} else {

			// Names not handled below load nothing.
			switch( scene_name ) {

				// パターン2　入力したシーン名に転移する
				case "Title":
					// Loads the title scene.
					SceneManager.LoadScene( scene_name );
					break;

				case "Select":
					// Loads the select scene.
					SceneManager.LoadScene( scene_name );
					break;

				case "Next":
					// 6-0に移動した場合はリザルトに飛ばす
					if( stage_num == 8 ) {
						// Loads the Result scene.
						SceneManager.LoadScene( "Result" );
					} else {
						// Loads the next stage.
						Next_Retry( "next" );
					}
					break;

				case "Retry":
					// Reloads the current stage.
					Next_Retry( "retry" );
					break;

				case "Result":
					// Loads the Result scene.
					SceneManager.LoadScene( scene_name );
					break;

				case "Ending":
					// Loads the Ending scene.
					SceneManager.LoadScene( scene_name );
					break;

				case "Start":
					// "Start" loads the Opening scene.
					SceneManager.LoadScene( "Opening" );
					break;

				case "Stage01":
					// Loads Stage01 by name.
					SceneManager.LoadScene( scene_name );
					break;
				
				case "Omake":
					// "Omake" loads the Mini scene.
					SceneManager.LoadScene( "Mini" );
					break;
			}
		}
	}

	// Next_Retry
	private void Next_Retry( string mode ) {

		// Holds the tens digit.
		int num10 = 0;
		// Holds the ones digit.
		int num1 = 0;

		if( mode == "next" ) {
			// Builds a two-digit scene name. For example, next from stage 7 gives 8, so num10 0
			// and num1 8 make "Stage08"; % 10 keeps only the last two digits.
			num10 = ( stage_num + 1 ) / 10 % 10;
			// Takes the ones digit of the next stage.
			num1 = ( stage_num + 1 ) % 10;
		} else if( mode == "retry" ) {
			// Retry reuses the current number, so stage 12 reloads "Stage12".
			num10 = ( stage_num ) / 10 % 10;
			// Takes the ones digit of the current stage.
			num1 = ( stage_num ) % 10;
		}

		// Loads the stage scene from the two digits.
		SceneManager.LoadScene( "Stage" + num10 + "" + num1 );
	}

	// ---------------------------------
	// OnApplicationPause
	// ---------------------------------
	void OnApplicationPause( bool Pause ) {

		// 広告表示中は配置しない
		// スマホの場合
		if( AdUtility.IsAd ) {

			// trueはバックグラウンドになったときに入る
			if( !Pause ) {

				// Audio resume and the interstitial only apply in stages above 0.
				if( stage_num > 0 ) {
					//戻った時の処理
					if( AudioController.Instance != null ) {
						// Resumes all audio.
						AudioController.UnpauseAll();
					}

					// The interstitial is skipped while ads_limiter is set.
					if( !ads_limiter ) {
						// インタースティシャル広告の表示
						AdExtension.Singleton<AdInterstitial>.Instance.InterstitialShow();
					}
				}
			} else {
				//止めた時の処理 /電話や広告など
				if( AudioController.Instance != null ) {
					// Going to the background pauses all audio when an AudioController instance
					// exists.
					AudioController.PauseAll();
				}
			}
		}
	}

	// ---------------------------------
	// メニュー
	// ---------------------------------

	// メニュー表示
	public void MenuShow() {

		// The menu swaps banners for a rectangle ad unless ads_limiter is set.
		if( !ads_limiter ) {
			// Hides the banners.
			AdsBanner( false );
			// Shows the rectangle ad.
			AdsRectangle( true );
		}

		// Raises the screen blocker.
		screen.blocker.SetActive( true );
		// Both blockers are raised so nothing behind the menu can be clicked.
		up_screen.blocker.SetActive( true );
		// Opens the menu.
		ui.menu.MenuChange( true );
	}

	// メニュー閉じる
	public void MenuClose() {

		// Reverses the ad swap unless ads_limiter is set.
		if( !ads_limiter ) {
			// Shows the banners.
			AdsBanner( true );
			// Hides the rectangle ad.
			AdsRectangle( false );
		}

		// Unblocks the upper screen.
		up_screen.blocker.SetActive( false );

		// 上部スクリーンが閉じていたらスクリーン押し専用のblockerも解除したります
		if( up_screen.now_up == "" ) {
			// The screen blocker stays up while a close-up is open, since UpscreenShow relies on
			// it.
			screen.blocker.SetActive( false );
		}

		// Closes the menu.
		ui.menu.MenuChange( false );
	}

	// ---------------------------------
	// ジョイント
	// ---------------------------------

	// ジョイント表示
	public IEnumerator ShowJoint() {

		// With clear_mode 0, the clear screen is hidden before the joint screen appears.
		if( PlayerPrefs.GetInt( "clear_mode", 0 ) == 0 ) {
			// Waits for the clear screen to hide.
			yield return StartCoroutine( ui.clear.ClearHide_A() );
		}

		// Clears system_limiter on the button manager.
		btn.system_limiter = false;

		// Shows the joint screen.
		ui.joint.obj.SetActive( true );

		// Swaps banners for a rectangle ad unless ads_limiter is set.
		if( !ads_limiter ) {
			// Hides the banners.
			AdsBanner( false );
			// Shows the rectangle ad.
			AdsRectangle( true );
		}
	}

	// ---------------------------------
	// ヒント
	// ---------------------------------

	// ヒント表示
	public void HintMenuShow() {

		// Swaps banners for the hint rectangle unless ads_limiter is set.
		if( !ads_limiter ) {
			// Hides the banners.
			AdsBanner( false );
			// Shows the hint rectangle ad.
			AdsHint( true );
		}

		// Raises the screen blocker.
		screen.blocker.SetActive( true );
		// Raises the upper-screen blocker.
		up_screen.blocker.SetActive( true );

		// Shows the hint window.
		ui.hint.obj.SetActive( true );

		// レイアウトが崩れているので一度だけ位置変更を実行
		if( !ui.hint.OnceMolding[0] ) {
			// The flag is set before the coroutine starts, so later opens skip the relayout.
			ui.hint.OnceMolding[0] = true;
			// Runs the layout fix once.
			StartCoroutine( ui.hint.HintLabelMolding() );
		}

		// ウィンドウ表示中は裏のスクリーンを触れないように
		ScreenActive( false );
	}

	// ヒント閉じる
	public void HintMenuClose() {

		// Reverses the ad swap unless ads_limiter is set.
		if( !ads_limiter ) {
			// Shows the banners.
			AdsBanner( true );
			// Hides the hint rectangle ad.
			AdsHint( false );
		}

		// Unblocks the upper screen.
		up_screen.blocker.SetActive( false );

		// 上部スクリーンが閉じていたらスクリーン押し専用のblockerも解除したります
		if( up_screen.now_up == "" ) {
			// The screen blocker is released only when no close-up is open, as in MenuClose.
			screen.blocker.SetActive( false );
		}

		// Hides the hint window.
		ui.hint.obj.SetActive( false );
	}

	// ヒントタブの変更
	public void HintTabChange( int tab_num ) {
		// Switches the hint tab.
		ui.hint.TabChange( tab_num );
	}

	// ---------------------------------
	// 各ステージ用
	// ---------------------------------

	// スクリーンのblocker管理
	public void ScreenActive( bool enable ) {
		// The flag is inverted: enable true lowers both blockers, false raises them.
		screen.blocker.SetActive( !enable );
		// Sets the upper-screen blocker the same way.
		up_screen.blocker.SetActive( !enable );
	}

	// イベントモード( 一定時間操作不可 )
	public void EventMode( bool enabled ) {

		// Banner changes are skipped while ads_limiter is set.
		if( !ads_limiter ) {

			// Entering event mode hides all three banner slots, while leaving it shows only the
			// upper and normal lower banners.
			if( enabled ) {
				if( PlayerPrefs.GetString( "use_terminal", "" ) != "ios_tablet" ) {
					// Hides the upper banner.
					AdManager.Instance.BannerHide( "上段バナー" );
				}
				// Hides the lower banner.
				AdManager.Instance.BannerHide( "下段バナー" );
				// Hides the raised lower banner.
				AdManager.Instance.BannerHide( "下段バナーUP" );
			} else {
				if( PlayerPrefs.GetString( "use_terminal", "" ) != "ios_tablet" ) {
					// Shows the upper banner.
					AdManager.Instance.BannerShow( "上段バナー" );
				}
				// Shows the lower banner.
				AdManager.Instance.BannerShow( "下段バナー" );
			}
		}

		// Hides the top toolbar while enabled.
		ui.tool.top.obj.SetActive( !enabled );
		// Hides the bottom toolbar while enabled.
		ui.tool.bottom.obj.SetActive( !enabled );

		// Event mode raises both blockers; leaving it lowers them.
		ScreenActive( !enabled );
	}

	// ------------------------------------
	// アドモブ表示
	// ------------------------------------

	// 下段表示
	public void AdsBanner( bool show ) {

		// True shows the upper and lower banners; false hides them along with the raised lower
		// variant.
		if( show ) {
			// The upper banner is skipped on "ios_tablet".
			if( PlayerPrefs.GetString( "use_terminal", "" ) != "ios_tablet" ) {
				// Shows the upper banner.
				AdManager.Instance.BannerShow( "上段バナー" );
			}
			// Shows the lower banner.
			AdManager.Instance.BannerShow( "下段バナー" );
		} else {
			if( PlayerPrefs.GetString( "use_terminal", "" ) != "ios_tablet" ) {
				// Hides the upper banner.
				AdManager.Instance.BannerHide( "上段バナー" );
			}
			// Hides the lower banner.
			AdManager.Instance.BannerHide( "下段バナー" );
			// Hides the raised lower banner.
			AdManager.Instance.BannerHide( "下段バナーUP" );
		}
	}

	// 上部スクリーン表示時
	public void AdsUpBanner( bool show ) {
		// Only one of the two lower banner slots is shown at a time: the raised one while a
		// close-up is open.
		if( show ) {
			// Hides the normal lower banner.
			AdManager.Instance.BannerHide( "下段バナー" );
			// Shows the raised lower banner.
			AdManager.Instance.BannerShow( "下段バナーUP" );
		} else {
			// Hides the raised lower banner.
			AdManager.Instance.BannerHide( "下段バナーUP" );
			// Shows the normal lower banner.
			AdManager.Instance.BannerShow( "下段バナー" );
		}
	}

	// レイアウト用
	public void AdsRectangle( bool show ) {
		// Shows or hides the rectangle ad.
		if( show ) {
			// Shows the rectangle ad.
			AdManager.Instance.RectanShow( "レクタングル" );
		} else {
			// Hides the rectangle ad.
			AdManager.Instance.RectangleHide( "レクタングル" );
		}
	}

	// ヒント用
	public void AdsHint( bool show ) {
		// Shows or hides the upper rectangle ad.
		if( show ) {
			// Shows the upper rectangle ad.
			AdManager.Instance.RectanShow( "上段レクタングル" );
		} else {
			// Hides the upper rectangle ad.
			AdManager.Instance.RectangleHide( "上段レクタングル" );
		}
	}

	// ---------------------------------
	// ギミック用共通メソッド
	// ---------------------------------
	// 上部スクリーンのギミックをここに

	// ------------------------
	// ステージ00( 連絡通路 )
	// ------------------------
	// Sc00_Drawer_Open
	public void Sc00_Drawer_Open( bool open, bool sound = true ) {

		// Callers pass sound false for silent resets.
		if( sound ) {
			// Plays the drawer sound.
			AudioController.Play( "drawer_01" );
		}

		// The two elements are always set opposite each other: open true shows element 0 and hides
		// element 1.
		up_screen.sc00_drawer[0].SetActive( open );
		// Sets element 1 opposite to element 0.
		up_screen.sc00_drawer[1].SetActive( !open );
	}

	// Sc02_Post_Open
	public void Sc02_Post_Open( bool open, bool sound = true ) {

		// Callers pass sound false for silent resets.
		if( sound ) {
			// Plays the opening sound.
			AudioController.Play( "open_01" );
		}

		// Element 0 is shown when open is true.
		up_screen.sc02_post_open[0].SetActive( open );
		// Element 1 is set opposite.
		up_screen.sc02_post_open[1].SetActive( !open );
	}

	// Sc03_Hat_Open
	public void Sc03_Hat_Open( bool open, bool sound = true ) {

		// Callers pass sound false for silent resets.
		if( sound ) {
			// Plays the put sound.
			AudioController.Play( "put_01" );
		}

		// Element 0 is shown when open is true.
		up_screen.sc03_hat_open[0].SetActive( open );
		// Element 1 is set opposite.
		up_screen.sc03_hat_open[1].SetActive( !open );
	}

	// Sc04_Box_Open
	public void Sc04_Box_Open( bool open, bool sound = true ) {

		// Callers pass sound false for silent resets.
		if( sound ) {
			// Plays the opening sound.
			AudioController.Play( "open_02" );
		}

		// Element 0 is shown when open is true.
		up_screen.sc04_box_open[0].SetActive( open );
		// Element 1 is set opposite.
		up_screen.sc04_box_open[1].SetActive( !open );
	}

	// Sc06_Move_Pole
	public IEnumerator Sc06_Move_Pole( bool reset = false ) {

		// The animated path locks input through EventMode for the one-second tween; the reset path
		// snaps the pole with no animation.
		if( !reset ) {
			// Locks input for the animation.
			EventMode( true );
			// Hides the first arrow.
			up_screen.sc06_arrow[0].SetActive( false );
			// Both arrows are hidden during the move.
			up_screen.sc06_arrow[1].SetActive( false );
			// Reads the current pole position.
			Vector3 now_pos = up_screen.sc06_pole.transform.localPosition;
			// The tween starts from wherever the pole is now.
			up_screen.sc06_pole.from = now_pos;

			// The target follows from the sign of the current height: above 0 goes to move[1],
			// exactly 0 to move[2] and below 0 to move[0].
			if( now_pos.y > 0 ) {
				// Above 0 targets move[1].
				up_screen.sc06_pole.to = up_screen.sc06_pole_move[1];
			} else if( now_pos.y == 0 ) {
				// Exactly 0 targets move[2].
				up_screen.sc06_pole.to = up_screen.sc06_pole_move[2];
			} else if( now_pos.y < 0 ) {
				// Below 0 targets move[0].
				up_screen.sc06_pole.to = up_screen.sc06_pole_move[0];
			}

			// Plays the ladder sound.
			AudioController.Play( "ludder_01" );
			// Rewinds the tween.
			up_screen.sc06_pole.ResetToBeginning();
			// Plays it forward to the target.
			up_screen.sc06_pole.PlayForward();

			// Waits for the move to finish.
			yield return new WaitForSeconds( 1f );

			// Unlocks input after one second.
			EventMode( false );

			if( now_pos.y > 0 ) {
				// Arrow 0 reappears when the starting height was non-zero.
				up_screen.sc06_arrow[0].SetActive( true );
			} else if( now_pos.y == 0 ) {
				// Arrow 1 reappears when the starting height was 0.
				up_screen.sc06_arrow[1].SetActive( true );
			} else if( now_pos.y < 0 ) {
				// Arrow 0 reappears when the starting height was non-zero.
				up_screen.sc06_arrow[0].SetActive( true );
			}

		} else {
			Debug.Log("Test");
			// The reset puts the pole at move[0] and shows only arrow 0.
			up_screen.sc06_pole.transform.localPosition = up_screen.sc06_pole_move[0];
			// Shows arrow 0.
			up_screen.sc06_arrow[0].SetActive( true );
			// Hides arrow 1.
			up_screen.sc06_arrow[1].SetActive( false );
			// Yields once.
			yield return null;
		}
	}

	// Sc09_Garbege_Open
	public void Sc09_Garbage_Open( bool open, bool sound = true ) {

		// Callers pass sound false for silent resets.
		if( sound ) {
			// Plays the opening sound.
			AudioController.Play( "open_03" );
		}
		// Element 0 is shown when open is true.
		up_screen.sc09_garbage_open[0].SetActive( open );
		// Element 1 is set opposite.
		up_screen.sc09_garbage_open[1].SetActive( !open );
	}

	// Sc10_Switch
	public void Sc10_Switch( bool toggle, bool sound = true ) {

		// Callers pass sound false for silent resets.
		if( sound ) {
			// Plays the switch sound.
			AudioController.Play( "switch_01" );
		}

		// Every pair is set opposite. True shows the element-0 sprites, switch_01 and the wall,
		// and hides the dark overlay.
		up_screen.sc10_change_switch_01[0].SetActive( toggle );
		// Sets element 1 of the first switch pair opposite.
		up_screen.sc10_change_switch_01[1].SetActive( !toggle );

		// Sets element 0 of the second switch pair.
		up_screen.sc10_change_switch_02[0].SetActive( toggle );
		// Sets element 1 of the second switch pair opposite.
		up_screen.sc10_change_switch_02[1].SetActive( !toggle );

		// Shows switch_01 when toggle is true.
		up_screen.sc10_switch_01.SetActive( toggle );
		// Shows switch_02 when toggle is false.
		up_screen.sc10_switch_02.SetActive( !toggle );

		// Shows the dark overlay when toggle is false.
		screen.sc10_dark.SetActive( !toggle );
		// Shows the wall when toggle is true.
		screen.sc10_wall.SetActive( toggle );

		// The desk picture follows the switch: 0 when toggle is true, 1 when false.
		if( toggle ) {
			// Sets the desk to 0.
			up_screen.sc10_desk_02.ChangeNum( 0 );
		} else {
			// Sets the desk to 1.
			up_screen.sc10_desk_02.ChangeNum( 1 );
		}
	}

	// windowの色を切り替える
	public void ChangeWindowMode( int mode ) {
		// mode indexes event_tap and event_anchor, so it must be valid for both arrays. All three
		// action buttons get the same sprite.
		ui.tool.action.btn_tap.GetComponent<UI2DSprite>().sprite2D = ui.event_tap[mode];
		// Applies the same sprite to the back button.
		ui.tool.action.btn_back.GetComponent<UI2DSprite>().sprite2D = ui.event_tap[mode];
		// Applies the same sprite to the close button.
		ui.tool.action.btn_close.GetComponent<UI2DSprite>().sprite2D = ui.event_tap[mode];
		// The text frame takes its sprite from event_anchor.
		ui.tool.bottom.text_frame.GetComponent<UI2DSprite>().sprite2D = ui.event_anchor[mode];
	}
}
