/*
 * Plays recorded routes through the Play base and checks the save data and panels they leave. Each
 * route is a setup script in routes/<scene>.input plus command lines in routes/<scene>.play.
 * Stages 1 to 7 must end on the clear panel, Stage08 in the Ending scene, and Ending on its result
 * panel. Stage00 is built from an inline script instead.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

public class StageTests : Play {
	// Plays the stage's route from tests/routes: its run input, then its commands, each followed by seen.
	void Route( string scene, Action<string> seen = null ) {
		// The routes folder is taken relative to the working directory of the test run.
		Start( scene, File.ReadAllText( Path.Combine( "routes", scene + ".input" ) ) );
		foreach( string command in File.ReadAllLines( Path.Combine( "routes", scene + ".play" ) ) ) {
			Do( command );
			seen?.Invoke( command );
		}
	}

	[Theory]
	[InlineData( "Stage01", 1 )]
	[InlineData( "Stage02", 2 )]
	[InlineData( "Stage03", 3 )]
	[InlineData( "Stage04", 4 )]
	[InlineData( "Stage05", 5 )]
	[InlineData( "Stage06", 6 )]
	[InlineData( "Stage07", 7 )]
	public void Stage_PlaysFromItsStartToItsClear( string scene, int num ) {
		bool box_opened = false;
		// box_opened stays true once any tap on Sc04_Box_Close leaves sc04_box_open[0] active;
		// only Stage04 may do this.
		Route( scene, c => box_opened |= c == "tap Sc04_Box_Close" && gm.up_screen.sc04_box_open[0].activeSelf );
		Assert.Equal( "Clear", PlayerPrefs.GetString( "ClearStage" + num ) );
		Assert.Equal( num, PlayerPrefs.GetInt( "LastStage" ) );
		Assert.True( gm.ui.clear.btn_clear.activeSelf );
		Assert.Equal( num == 4, box_opened );
	}

	[Fact]
	public void Stage08_PlaysToTheEnding() {
		Route( "Stage08" );
		Assert.Equal( "Clear", PlayerPrefs.GetString( "ClearStage8" ) );
		Assert.Equal( "Ending", Engine.SceneName );
	}

	[Fact]
	public void Ending_PlaysToTheResultPanel() {
		// The terminal is set before the route starts; the test then expects event_tap[1] on the
		// tap button.
		PlayerPrefs.SetString( "use_terminal", "smartphone" );
		Route( "Ending" );
		EndingManager ending = (EndingManager)gm;
		Assert.Equal( "true", PlayerPrefs.GetString( "ending_flg" ) );
		Assert.Equal( "true", PlayerPrefs.GetString( "CheckEnding" ) );
		Assert.Same( gm.ui.event_tap[1], gm.ui.tool.action.btn_tap.GetComponent<UI2DSprite>().sprite2D );
		Assert.True( ending.result_thanks.activeSelf && ending.result_review.activeSelf && ending.result_sns.activeSelf && ending.btn_home.activeSelf );
		Do( "press close-review" );
		Assert.False( ending.result_review.activeSelf || ending.result_thanks.activeSelf || ending.result_sns.activeSelf );
		Do( "press close-result" );
		Assert.False( ending.result_obj.activeSelf );
	}

	[Fact]
	public void Stage00_GetUseAndClear() {
		// The Common text entries are separated by --- lines. The get and use buttons call GetTest
		// and UseTest.
		Start( "Stage00", @"
text Common
> Nothing happens.
> ---
> -
> ---
> You got a dummy.
> ---
> Used it.
> ---
upscreen item_dummy_01
object Sc00_Clear on screen 0
item item_dummy_01 A dummy item.
button get - GetTest
button use - UseTest" );
		Do( "press get" );
		Assert.Equal( new[]{ "item_dummy_01" }, Items );
		Assert.Equal( "item_dummy_01", gm.up_screen.now_up );
		Assert.Equal( "You got a dummy.", Text );
		// Using with no item selected gives the first text, and the item is kept.
		Do( "press back\npress use" );
		Assert.Equal( "Nothing happens.", Text );
		// Selecting item0 first makes use consume it.
		Do( "press back\npress item0\npress use" );
		Assert.Empty( Items );
		Assert.Equal( "Used it.", Text );
		// The three backs close each open view, leaving no upscreen.
		Do( "press back\npress back\npress back" );
		Assert.Equal( "", gm.up_screen.now_up );
		Do( "tap Sc00_Clear" );
		Assert.Equal( "Clear", PlayerPrefs.GetString( "ClearStage0" ) );
		Assert.True( gm.ui.clear.btn_clear.activeSelf );
	}
}
