/*
 * Tests for stage clear, the joint panel, scene moves, stage select, Title and Opening, run
 * through the Play base. Start loads a scene with a setup script and Do runs press, tap and wait
 * commands. The assertions then read the game manager gm, PlayerPrefs, audio, ads, server posts
 * and the scene name. Clear is the shared lead-in. It brings a stage to its clear panel, and the
 * joint tests go on from there by pressing clear and then a joint button, after which the scene
 * has changed.
 */
using System.IO;
using UnityEngine;
using Xunit;

// Stage clear, the joint panel, scene moves, stage select, Title and Opening.
public class SceneTests : Play {
	/// <summary>
	/// Shows the Sc00_Shelf upscreen before StageClear runs, so the tests can see StageClear close
	/// it. The 10 second settle lets the clear panel's fade in finish before any assertion.
	/// </summary>
	void Clear( string scene ) {
		Start( scene, "upscreen Sc00_Shelf" );
		gm.UpscreenShow( "Sc00_Shelf" );
		gm.StartCoroutine( gm.StageClear() );
		Engine.Settle( 10f );
	}

	[Fact]
	public void StageClear_SavesPostsAndShowsTheClearPanel() {
		// Stage music is started so the test can see StageClear stop it, which leaves
		// AudioController's music as "".
		AudioController.PlayMusic( "stage" );
		Clear( "Stage03" );
		Assert.Equal( ( "", "" ), ( AudioController.Instance.music, gm.up_screen.now_up ) );
		Assert.True( gm.screen.blocker.activeSelf && !gm.ui.tool.bottom.obj.activeSelf );
		Assert.False( Shown( gm.ui.tool.move.btn_center ) || Shown( gm.ui.tool.action.obj ) );
		Assert.False( Ad( "上段バナー" ) || Ad( "下段バナー" ) || Ad( "下段バナーUP" ) );
		// The clear is posted to the test server folder, whose posts.txt must hold the line
		// clearstage=3 for Stage03.
		Assert.Contains( "clearstage=3", File.ReadAllLines( Path.Combine( server, "posts.txt" ) ) );
		Assert.Equal( ( "Clear", 3 ), ( PlayerPrefs.GetString( "ClearStage3" ), PlayerPrefs.GetInt( "LastStage" ) ) );
		Assert.True( Shown( gm.ui.clear.obj ) && Shown( gm.ui.clear.btn_clear ) && Sounded( "stage_clear" ) );
		Assert.True( gm.ui.clear.btn_clear.GetComponent<Collider2D>().enabled );
	}

	[Fact]
	public void Joint_ShowsAfterTheClearPanelFades() {
		Clear( "Stage03" );
		Assert.Equal( "03", gm.ui.menu.st_num_01.text );
		Do( "press clear" );
		Assert.False( Shown( gm.ui.clear.obj ) );
		// A false system_limiter means the joint panel's buttons are unlocked again once the panel
		// shows.
		Assert.True( Shown( gm.ui.joint.obj ) && Ad( "レクタングル" ) && !gm.btn.system_limiter );
		Assert.Equal( "03", gm.ui.joint.st_num_01.text );
	}

	/// <summary>
	/// Stage08's next goes to Result rather than to another stage; the other rows start from
	/// Stage03.
	/// </summary>
	[Theory]
	[InlineData( "Stage03", "next", "Stage04" )]
	[InlineData( "Stage03", "retry", "Stage03" )]
	[InlineData( "Stage08", "next", "Result" )]
	[InlineData( "Stage03", "select", "Select" )]
	[InlineData( "Stage03", "title", "Title" )]
	public void JointButtons_MoveOnAfterTheFade( string scene, string button, string next ) {
		Clear( scene );
		Do( "press clear" );
		Do( "press " + button );
		Assert.Equal( next, Engine.SceneName );
	}

	[Fact]
	public void SceneMove_LocksEveryButtonFirst() {
		Clear( "Stage03" );
		Do( "press clear" );
		// Next sets all three limiters at once, so the Title press that follows is ignored and the
		// scene still ends at Stage04.
		gm.btn.BtnScene( "Next" );
		Assert.True( gm.btn.top_limiter && gm.btn.bottom_limiter && gm.btn.system_limiter );
		gm.btn.BtnScene( "Title" );
		Engine.Settle( 10f );
		Assert.Equal( "Stage04", Engine.SceneName );
	}

	[Fact]
	public void Select_OpensStagesAfterClearedOnesAndLoadsOne() {
		Start( "Select" );
		// host.Do reports a press on a hidden button instead of failing. Stage2 stays hidden until
		// ClearStage1 is saved as Clear.
		Assert.Contains( "(stage2 is not shown)", host.Do( "press stage2" ) );
		PlayerPrefs.SetString( "ClearStage1", "Clear" );
		Start( "Select" );
		SelectManager sm = (SelectManager)gm;
		Assert.Contains( "stage_select", AdInterstitial.Instance.shown );
		// btn_num[1] is stage 2's label, white once stage 1 is cleared.
		Assert.Equal( Color.white, sm.btn_num[1].GetComponent<UILabel>().color );
		Assert.Contains( "(stage3 is not shown)", host.Do( "press stage3" ) );
		host.Do( "press stage2" );
		Assert.Equal( "Stage02", Engine.SceneName );
	}

	[Fact]
	public void Select_LocksItsButtonsAndShowsTheAdAtItsRate() {
		// A show rate of 0 keeps the stage select interstitial from showing.
		PlayerPrefs.SetInt( "stselect_showrate", 0 );
		PlayerPrefs.SetString( "ClearStage1", "Clear" );
		Start( "Select" );
		SelectManager sm = (SelectManager)gm;
		Assert.DoesNotContain( "stage_select", AdInterstitial.Instance.shown );
		// Choosing a stage disables the colliders of home and of the other stage buttons, so
		// nothing can be pressed during the move.
		sm.BtnStage( sm.btn_stages[1] );
		Assert.False( sm.btn_home.GetComponent<Collider2D>().enabled || sm.btn_stages[0].GetComponent<Collider2D>().enabled );
	}

	[Theory]
	[InlineData( "press start", "Opening" )]
	[InlineData( "press select\npress stage1", "Stage01" )]
	[InlineData( "press omake", "Mini" )]
	public void Title_StartsToItsFirstScreenAndMovesOn( string presses, string next ) {
		// The Title scene reports stage_num -1 and screen 0.
		Start( "Title", "screen 0 Title" );
		Assert.Equal( ( -1, 0, "Title" ), ( gm.stage_num, gm.screen.now_screen, gm.ui.tool.top.location_label.text ) );
		Assert.False( Shown( gm.ui.menu.obj ) || Shown( gm.ui.hint.obj ) || Shown( gm.ui.joint.obj ) );
		Do( presses );
		Assert.Equal( next, Engine.SceneName );
	}

	[Fact]
	public void Opening_ShowsItsTextThenTheMovieAndLoadsStage01() {
		Start( "Opening", "scene Opening\nline Opening 0 Where am I?\nupscreen TextUp\nset opening_movie.clip.length 5" );
		Assert.Equal( ( "TextUp", "Where am I?" ), ( gm.up_screen.now_up, Text ) );
		Assert.False( Shown( gm.ui.menu.obj ) || Shown( gm.ui.hint.obj ) || Shown( gm.ui.clear.obj ) || Shown( gm.ui.joint.obj ) );
		OpeningManager opening = (OpeningManager)gm;
		// A one second settle after each command lets the test see the movie still playing; the
		// setup gave the clip 5 seconds, which wait 10 passes.
		host.settle = 1f;
		Do( "press back" );
		Assert.True( opening.opening_movie.isPlaying );
		Assert.True( Sounded( "warp_01" ) );
		Do( "wait 10" );
		Assert.Equal( "Stage01", Engine.SceneName );
	}
}
