/*
 * Tests the hint panel by seeding a temporary data-server folder with two hint texts, an answer
 * text and a values file, then starting Stage00 and driving it through host commands. Assertions
 * read the panel through the game manager's UI, check which ad slots and screen blockers are up,
 * and use the Hint0 preference to tell whether the answer is unlocked. The movie tests set
 * AdInterstitial.IsMovie before the ad is triggered, and the hint_mode value written to values.txt
 * decides whether the unlock waits a frame for the movie.
 */
using System.IO;
using UnityEngine;
using Xunit;

// The hint panel: texts from the data server, tabs, and the answer behind the movie ad.
public class HintTests : Play {
	UI_Hint hint => gm.ui.hint;
	/// <summary>
	/// The Play constructor clears PlayerPrefs, so every test begins with this false.
	/// </summary>
	bool Unlocked => PlayerPrefs.GetString( "Hint0" ) == "unlock";

	/// <summary>
	/// The files are written before Start, so they are in place when the stage downloads them.
	/// hint01, hint02 and answer fill tabs 0, 1 and 2 in that order, as the first test checks.
	/// </summary>
	void StartWithHints( string values = "hint_mode=0" ) {
		Directory.CreateDirectory( Path.Combine( server, "stage00" ) );
		File.WriteAllText( Path.Combine( server, "stage00", "hint01.txt" ), "Look at the shelf." );
		File.WriteAllText( Path.Combine( server, "stage00", "hint02.txt" ), "The drawer opens." );
		File.WriteAllText( Path.Combine( server, "stage00", "answer.txt" ), "Tap the clock." );
		File.WriteAllText( Path.Combine( server, "values.txt" ), values );
		Start( "Stage00" );
	}

	[Fact]
	public void HintTexts_AreDownloadedIntoTheirTabs() {
		StartWithHints();
		Assert.Equal( new[]{ "Look at the shelf.", "The drawer opens.", "Tap the clock." },
			new[]{ hint.hint_label[0].text, hint.hint_label[1].text, hint.hint_label[2].text } );
	}

	[Fact]
	public void Panel_OpensWithItsRectangleLocksTheScreensAndCloses() {
		StartWithHints();
		Do( "press hint" );
		Assert.True( Shown( hint.obj ) && Ad( "上段レクタングル" ) && !Ad( "下段バナー" ) );
		Assert.True( gm.screen.blocker.activeSelf && gm.up_screen.blocker.activeSelf );
		// Opening the panel shows tab 0 only, with no movie window.
		Assert.True( Shown( hint.hint_view[0] ) && !Shown( hint.hint_view[1] ) && !Shown( hint.hint_view[2] ) && !Shown( hint.movie_window ) );
		Do( "press tab0" );
		Assert.True( Shown( hint.hint_view[0] ) && !Shown( hint.movie_window ) );
		Do( "press tab2" );
		// While the answer is locked, tab 2 shows the movie window instead of the answer view.
		Assert.True( Shown( hint.movie_window ) && !Shown( hint.hint_view[2] ) );
		Do( "press cancel" );
		Assert.True( Shown( hint.hint_view[0] ) && !Shown( hint.movie_window ) );
		Do( "press hint-close" );
		Assert.False( Shown( hint.obj ) || Ad( "上段レクタングル" ) || gm.screen.blocker.activeSelf || gm.up_screen.blocker.activeSelf );
		Assert.True( Ad( "下段バナー" ) );
	}

	[Fact]
	public void Answer_OpensAfterTheMovieEnds() {
		StartWithHints();
		// The first scene's panel is gone with the retry; only the new one takes the movie's end.
		Do( "press menu\npress retry\npress hint\npress tab1" );
		// Set only after the retry, so the new scene's panel is the one whose ad plays a movie.
		AdInterstitial.IsMovie = true;
		host.Do( "press ads" );
		Assert.Contains( "movie", AdInterstitial.Instance.shown );
		Assert.True( AdInterstitial.IsExclusion );
		Assert.True( Unlocked && Shown( hint.hint_view[1] ) && !Shown( hint.movie_window ) );
		// The audio is running again once the movie has ended.
		Assert.False( AudioController.Instance.paused );
		Do( "press tab2" );
		Assert.True( Shown( hint.hint_view[2] ) );
	}

	[Fact]
	public void Answer_WaitsForTheMovieOnlyInHintMode0() {
		StartWithHints();
		Do( "press hint\npress tab2" );
		AdInterstitial.IsMovie = true;
		// Calls HintAds directly, so the test can check the state in the frame before the movie
		// ends.
		hint.HintAds();
		Assert.False( Unlocked );
		Assert.True( AudioController.Instance.paused );
		Engine.Frame();
		Assert.True( Unlocked && Shown( hint.hint_view[2] ) );

		// Rewrites values.txt and restarts the stage without clearing PlayerPrefs. The next line
		// expects the answer locked again, even though the first half unlocked it.
		StartWithHints( "hint_mode=1" );
		Assert.False( Unlocked );
		Do( "press hint\npress tab2" );
		AdInterstitial.IsMovie = true;
		hint.HintAds();
		Assert.True( Unlocked );
	}

	[Fact]
	public void Answer_OpensAtOnceWithNoMovieLoaded() {
		StartWithHints();
		// IsMovie is still false from the Play constructor, so no movie is loaded and the answer
		// opens at once.
		Do( "press hint\npress tab2\npress ads" );
		Assert.DoesNotContain( "movie", AdInterstitial.Instance.shown );
		Assert.True( Unlocked && Shown( hint.hint_view[2] ) );
	}
}
