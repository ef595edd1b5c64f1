/*
 * Covers pieces outside the stage flow: the result scene's timed reveal, the review helper's
 * outgoing links, the video controller's time stepping, pausing and resuming the app, and toolbar
 * anchors per terminal type. Each test starts a scene through Play, then either runs the engine
 * clock or calls the component directly. Review's links are captured by redirecting Console
 * output, where each opened link appears as an "open" line.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.Video;
using Xunit;

// Result, review links, the video controller, app pause and resume, and the toolbar layout.
public class PartsTests : Play {
	[Fact]
	public void Result_ShowsThanksThenReviewSnsAndHome() {
		// The hide commands make every result part start hidden, and settle 0 keeps the reveal
		// timing measured from the start.
		Start( "Result", "scene Result\nhide result_obj\nhide result_thanks\nhide result_review\nhide result_sns\nhide btn_home", 0f );
		ResultManager r = (ResultManager)gm;
		Assert.Equal( "true", PlayerPrefs.GetString( "ending_flg" ) );
		Assert.False( gm.ui.tool.top.obj.activeSelf );
		// By 4.5 seconds the background music and the thanks panel are up; two seconds later the
		// review, share and home parts follow.
		Do( "wait 4.5" );
		Assert.Equal( "bgs", AudioController.Instance.music );
		Assert.True( r.result_obj.activeSelf && r.result_thanks.activeSelf && !r.result_review.activeSelf );
		Do( "wait 2" );
		Assert.True( r.result_review.activeSelf && r.result_sns.activeSelf && r.btn_home.activeSelf );
		Assert.Equal( "true", PlayerPrefs.GetString( "CheckEnding" ) );
		r.ReviewClose();
		Assert.False( r.result_review.activeSelf || r.result_thanks.activeSelf || r.result_sns.activeSelf );
		r.ResultClose();
		Assert.False( r.result_obj.activeSelf );
	}

	[Fact]
	public void Review_OpensEachPageAndHoldsTheInterstitialOff() {
		// Written before Start so the review link is downloaded with the stage's values.
		File.WriteAllText( Path.Combine( server, "values.txt" ), "reviewurl=https://store.example/review" );
		Start( "Mini" );
		Review review = new GameObject( "review" ).AddComponent<Review>();
		Engine.Frame();
		StringWriter opened = new StringWriter();
		TextWriter console = Console.Out;
		Console.SetOut( opened );
		// Console is restored in finally, so a failed assertion does not leave later output
		// captured.
		try {
			review.PreReview();
			Assert.Equal( 1, PlayerPrefs.GetInt( "ReviewFin" ) );
			Assert.True( AdInterstitial.IsExclusion );
			// While IsExclusion is set, the interstitial call records nothing.
			AdInterstitial.Instance.InterstitialShow();
			Assert.Empty( AdInterstitial.Instance.shown );
			// A second PreReview opens the same link again, even though ReviewFin is already 1.
			review.PreReview();
			review.PreReport();
			review.PreAsobi();
			review.PreTwitter();
		} finally {
			Console.SetOut( console );
		}
		// Empty entries are removed, so urls[0..4] follow the call order: review, review, report,
		// the apps page, the share page.
		string[] urls = opened.ToString().Split( Environment.NewLine, StringSplitOptions.RemoveEmptyEntries );
		Assert.Equal( "open https://store.example/review", urls[0] );
		Assert.Equal( urls[0], urls[1] );
		// The mail link's subject is percent-encoded, it ends with the platform version tag, and
		// it contains no plus sign, so spaces are not form-encoded.
		Assert.StartsWith( "open mailto:support@studio.example?subject=%E8", urls[2] );
		Assert.EndsWith( "verandroid_100", urls[2] );
		Assert.DoesNotContain( "+", urls[2] );
		Assert.Equal( "open http://links.example/apps", urls[3] );
		Assert.StartsWith( "open https://twitter.com/", urls[4] );
	}

	[Fact]
	public void Video_PlaysStepsBothWaysAndStopsAtEitherEnd() {
		Start( "Mini" );
		VideoController video = new GameObject( "video" ).AddComponent<VideoController>();
		SceneLoader.Fill( video, video.gameObject );
		VideoPlayer player = (VideoPlayer)typeof( VideoController ).GetField( "unity_video", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( video );
		string Mode() => (string)typeof( VideoController ).GetField( "play_mode", BindingFlags.Instance | BindingFlags.NonPublic ).GetValue( video );
		// A 2-second clip: one second of Play reaches about 1, and two more seconds stop it at
		// exactly 2.
		player.clip.length = 2;
		Engine.Frame();
		Assert.Equal( 0, player.time );
		video.Play();
		Engine.Frame();
		Assert.Equal( "play", Mode() );
		Engine.Run( 1f );
		Assert.InRange( player.time, 0.9, 1.1 );
		Engine.Run( 2f );
		Assert.Equal( ( 2.0, "stop" ), ( player.time, Mode() ) );
		// Reversing from 2 at speed 2 reaches about 1 after 0.5 seconds. Pause then holds that
		// time.
		video.PlayReverse( 2f );
		Engine.Run( 0.5f );
		Assert.InRange( player.time, 0.9, 1.1 );
		video.Pause();
		Engine.Run( 0.5f );
		Assert.InRange( player.time, 0.9, 1.1 );
		// At speed 1 forward, 0.5 seconds moves from about 1 to about 1.5. Stop then sets the time
		// to 0.
		video.PlayForward( 1f );
		Engine.Run( 0.5f );
		Assert.InRange( player.time, 1.4, 1.6 );
		video.Stop();
		Assert.Equal( ( 0.0, "stop" ), ( player.time, Mode() ) );
		// From 0, Back runs the time up to about 1 after a second, and is stopped at 0 two seconds
		// later.
		video.Back();
		Engine.Run( 1f );
		Assert.InRange( player.time, 0.9, 1.1 );
		Engine.Run( 2f );
		Assert.Equal( ( 0.0, "stop" ), ( player.time, Mode() ) );
	}

	[Fact]
	public void Pause_PausesTheAudioAndResumeShowsTheInterstitial() {
		Start( "Stage01" );
		Do( "pause" );
		Assert.True( AudioController.Instance.paused );
		Do( "resume" );
		Assert.False( AudioController.Instance.paused );
		Assert.Equal( new[]{ "interstitial" }, AdInterstitial.Instance.shown );
		// With ads_limiter set, resuming adds no interstitial, so the list still holds one entry.
		gm.ads_limiter = true;
		Do( "pause\nresume" );
		Assert.Single( AdInterstitial.Instance.shown );
		// On Stage00, resuming leaves the audio paused and shows no interstitial.
		Start( "Stage00" );
		Do( "pause\nresume" );
		Assert.True( AudioController.Instance.paused );
		Assert.Empty( AdInterstitial.Instance.shown );
	}

	[Fact]
	public void Toolbar_LaidOutPerTerminal() {
		// Top offset 40, bottom 30, and 50 for the bottom on iOS tablets.
		File.WriteAllText( Path.Combine( server, "values.txt" ), "tool_top=40\ntool_bottom=30\ntool_bottom_ipad=50" );
		int[] Anchors() {
			UI_Toolbar tool = gm.ui.tool;
			UI2DSprite t = tool.top.obj.GetComponent<UI2DSprite>(), b = tool.bottom.obj.GetComponent<UI2DSprite>();
			return new[]{ t.topAnchor.absolute, t.bottomAnchor.absolute, b.topAnchor.absolute, b.bottomAnchor.absolute };
		}
		PlayerPrefs.SetString( "use_terminal", "ios_tablet" );
		Start( "Title" );
		// On iOS tablets the bottom bar uses tool_bottom_ipad: its upper anchor is 320 + 50 = 370
		// and its lower anchor is 50. The top bar is not shifted.
		Assert.Equal( new[]{ 0, -192, 370, 50 }, Anchors() );
		Start( "Stage00" );
		// Outside Title, the top bar's lower anchor is 0 instead of -192.
		Assert.Equal( new[]{ 0, 0, 370, 50 }, Anchors() );
		PlayerPrefs.SetString( "use_terminal", "and_tablet" );
		gm.ui.tool.ToolderSetting();
		// For Android tablets the top bar shifts by -40 (0→-40, -192→-232), and the bottom takes
		// 30 (320 + 30 = 350, 30).
		Assert.Equal( new[]{ -40, -232, 350, 30 }, Anchors() );
		PlayerPrefs.SetString( "use_terminal", "smartphone" );
		Start( "Title" );
		// Switching to smartphone before Start keeps the previous anchors until RePosition sets 0,
		// -256, 256, 0.
		Assert.Equal( new[]{ -40, -232, 350, 30 }, Anchors() );
		gm.ui.tool.RePosition();
		Assert.Equal( new[]{ 0, -256, 256, 0 }, Anchors() );
	}
}
