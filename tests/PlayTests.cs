/*
 * Drives Stage00 with a scripted input that defines three screens, talk lines, an item, close-ups,
 * tappable objects and a get button. The tests check how the game manager ties together moving,
 * close-ups, dialogue, items and the menu. They act either through host commands or by calling
 * GameManager methods directly, stepping the engine clock with Engine.Frame and Engine.Run.
 * Location labels, ad slot names, blocker flags and started sounds are the state they observe.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

// Moving, close-ups and dialogue, items and the menu, as every stage joins them (Stage00 here).
public class PlayTests : Play {
	/// <summary>
	/// Talk 0 and Talk 1 form a two-line exchange. The {item_block} on the second line is what the
	/// item tests expect to keep item slots unusable. The Common 4 line and the get button give the
	/// dummy item.
	/// </summary>
	const string input = @"
screen 0 Office
screen 1 Cafe
screen 2 Alley
line Talk 0 Hello there.
line Talk 1 {item_block} How are you?
line Talk 4 Look.
line Talk 5 {text_only} Here.
line Common 4 You got a dummy.
upscreen TextUp
upscreen Sc00_Shelf
upscreen Sc00_Drawer
upscreen item_dummy_01
object Sc00_Shelf on screen 0
object Sc00_Drawer on up Sc00_Shelf
item item_dummy_01 A dummy item.
button get - GetTest";

	/// <summary>
	/// Location fades change this BGM volume, and the tests compare it against 1 and 0.5.
	/// </summary>
	static float Volume => AudioController.Instance.GetCategoryVolume( "BGM" );

	[Fact]
	public void Moving_FollowsTheTableWithFadesLabelsAndButtons() {
		Start( "Stage00", input );
		Assert.Equal( "Office", gm.ui.tool.top.location_label.text );
		// From screen 0, center leads to screen 1; from there left leads to 2, where only the
		// right button stays.
		Do( "press center" );
		Assert.Equal( 1, gm.screen.now_screen );
		Assert.Equal( "Cafe", gm.ui.tool.top.location_label.text );
		Assert.True( Shown( gm.ui.tool.move.btn_left ) && Shown( gm.ui.tool.move.btn_right ) && !Shown( gm.ui.tool.move.btn_center ) );
		Assert.Equal( ( "stage", 1f, 0f ), ( AudioController.Instance.music, Volume, gm.ui.top_fade.GetComponent<UIWidget>().alpha ) );
		Assert.True( Sounded( "btn_move" ) );
		Do( "press left" );
		Assert.Equal( ( 2, "Alley" ), ( gm.screen.now_screen, gm.ui.tool.top.location_label.text ) );
		Assert.True( Shown( gm.ui.tool.move.btn_right ) && !Shown( gm.ui.tool.move.btn_left ) );
	}

	[Fact]
	public void Moving_OutsideTheTableStaysAndFadesToScreen0PlayHalfVolume() {
		Start( "Stage00", input );
		// There is no left entry for screen 0, so the move changes nothing.
		gm.LocationMove( "left" );
		Assert.Equal( 0, gm.screen.now_screen );
		// Both toolbars hide on the first frame, the fade is partway at 0.3 seconds, and by 2.3
		// seconds the screen is 2 at volume 1.
		gm.StartCoroutine( gm.LocationFade( 2 ) );
		Engine.Frame();
		Assert.False( gm.ui.tool.top.obj.activeSelf || gm.ui.tool.bottom.obj.activeSelf );
		Engine.Run( 0.3f );
		Assert.InRange( gm.ui.top_fade.GetComponent<UIWidget>().alpha, 0.1f, 0.9f );
		Engine.Run( 2f );
		Assert.Equal( ( 2, 1f ), ( gm.screen.now_screen, Volume ) );
		Assert.True( gm.ui.tool.top.obj.activeSelf && gm.ui.tool.bottom.obj.activeSelf );
		// Fading to screen 0 halves the volume. A fade to screen 1 with false as the third
		// argument expects it to stay at 0.5, although the earlier move to screen 1 gave 1.
		gm.StartCoroutine( gm.LocationFade( 0 ) );
		Engine.Run( 2f );
		Assert.Equal( 0.5f, Volume );
		gm.StartCoroutine( gm.LocationFade( 1, 0.6f, false ) );
		Engine.Run( 2f );
		Assert.Equal( 0.5f, Volume );
	}

	[Fact]
	public void CloseUps_OpenChangeStepBackAndClose() {
		Start( "Stage00", input );
		Do( "tap Sc00_Shelf" );
		Assert.Equal( "Sc00_Shelf", gm.up_screen.now_up );
		Assert.True( gm.screen.blocker.activeSelf && Shown( gm.ui.tool.action.btn_back ) && Sounded( "upscreen" ) );
		Assert.True( Ad( "下段バナーUP" ) && !Ad( "下段バナー" ) );
		Do( "tap Sc00_Drawer" );
		Assert.Equal( ( "Sc00_Drawer", "Sc00_Shelf" ), ( gm.up_screen.now_up, gm.up_screen.prev_up ) );
		// UpscreenChange replaces now_up but keeps prev_up, so back returns to the shelf, not to
		// the drawer.
		gm.UpscreenChange( "TextUp" );
		Assert.Equal( ( "TextUp", "Sc00_Shelf" ), ( gm.up_screen.now_up, gm.up_screen.prev_up ) );
		Do( "press back" );
		Assert.Equal( "Sc00_Shelf", gm.up_screen.now_up );
		Do( "press back" );
		Assert.Equal( "", gm.up_screen.now_up );
		Assert.False( gm.screen.blocker.activeSelf );
		Assert.True( Shown( gm.ui.tool.move.btn_center ) && Ad( "下段バナー" ) && !Ad( "下段バナーUP" ) );
	}

	[Fact]
	public void Dialogue_ScrollsSkipsAdvancesAndCloses() {
		Start( "Stage00", input );
		// With no settle time the text scroll can be caught midway: after 0.12 seconds, 1 to 11 of
		// the 12 characters of "Hello there." are shown.
		host.settle = 0f;
		gm.UpscreenShow( "TextUp" );
		gm.TextShow( "Talk", 0 );
		Engine.Run( 0.12f );
		Assert.InRange( gm.ui.text.text_labels.text.Length, 1, 11 );
		Assert.True( gm.up_screen.blocker.activeSelf && Shown( gm.ui.tool.action.btn_tap ) );
		// The first tap completes the scrolling line; the next tap advances text_pointer to the
		// second line.
		Do( "press tap" );
		Engine.Run( 1f );
		Assert.Equal( ( "Hello there.", 0 ), ( Text, gm.text_pointer ) );
		Do( "press tap" );
		Engine.Run( 2f );
		Assert.Equal( ( "How are you?", 1 ), ( Text, gm.text_pointer ) );
		// On the last line the close-up blocker lifts and back becomes the way out.
		Assert.False( gm.up_screen.blocker.activeSelf );
		Assert.True( Shown( gm.ui.tool.action.btn_back ) );
		Do( "press back" );
		Assert.Equal( "", Text );
		Assert.Equal( "", gm.up_screen.now_up );
	}

	[Fact]
	public void Dialogue_GimmicksPortraitsColourAndWindowMode() {
		Start( "Stage00", input );
		// Takes the item first, so there is an item slot whose collider the dialogue can disable.
		Do( "press get\npress back" );
		gm.TextShow( "Talk", 0 );
		Do( "press tap\npress tap" );
		Assert.False( gm.item.item_sprite[0].GetComponent<Collider2D>().enabled );
		gm.TextShow( "Talk", 4 );
		Engine.Run( 1f );
		Do( "press tap" );
		Assert.Equal( "TextUp", gm.up_screen.now_up );
		Assert.Equal( "Here.", Text );

		Color red = new Color( 1f, 0f, 0f );
		// A hand-built event: a left portrait line in red at text_position 2, a text-only line,
		// and an End entry that closes the event.
		gm.stage_text.Add( new TextEvent { event_name = "Faces", parameters = new List<TextParameter> {
			new TextParameter { text = "Left.", situation = SelectSituation.Single_Left, text_color = red, face = new Sprite(), text_position = 2 },
			new TextParameter { text = "Only.", situation = SelectSituation.TextOnly },
			new TextParameter { character = SelectCharacter.End } } } );
		gm.TextShow( "Faces" );
		Engine.Run( 1f );
		Assert.True( Shown( gm.ui.chara.chara_left.gameObject ) );
		Assert.Same( gm.stage_text[^1].parameters[0].face, gm.ui.chara.chara_left.sprite2D );
		// text_position 2 maps to a right pivot on the label.
		Assert.Equal( ( red, UIWidget.Pivot.Right ), ( gm.ui.text.text_labels.color, gm.ui.text.text_labels.pivot ) );
		Do( "press tap" );
		Assert.False( Shown( gm.ui.chara.chara_left.gameObject ) );
		// Advancing to the text-only line hides the portrait and sets the label colour back to
		// white.
		Assert.Equal( Color.white, gm.ui.text.text_labels.color );

		// Window mode 1 takes index 1 of both the event_tap and event_anchor sprite arrays.
		gm.ChangeWindowMode( 1 );
		Assert.Same( gm.ui.event_tap[1], gm.ui.tool.action.btn_back.GetComponent<UI2DSprite>().sprite2D );
		Assert.Same( gm.ui.event_anchor[1], gm.ui.tool.bottom.text_frame.GetComponent<UI2DSprite>().sprite2D );
	}

	[Fact]
	public void Items_GetSelectZoomAndUse() {
		Start( "Stage00", input );
		// Passing false takes the item without the item_get sound.
		gm.ItemGet( "item_other", false );
		Assert.False( Sounded( "item_get" ) );
		Do( "press get\npress back\npress back" );
		Assert.Equal( new[]{ "item_other", "item_dummy_01" }, Items );
		Assert.True( Sounded( "item_get" ) );
		// The first press only selects the item. A second press opens its close-up with its
		// description, without the close-up blocker.
		Do( "press item1" );
		Assert.Equal( ( "item_dummy_01", "" ), ( gm.item.item_state, gm.up_screen.now_up ) );
		Assert.True( Sounded( "btn_item" ) );
		Do( "press item1" );
		Assert.Equal( ( "item_dummy_01_up", "item_dummy_01" ), ( gm.item.item_state, gm.up_screen.now_up ) );
		Assert.Equal( "A dummy item.", Text );
		Assert.False( gm.up_screen.blocker.activeSelf );
		// Using the item empties its slot and the selection. A new item then fills the slot after
		// item_other, so order is kept.
		gm.ItemUse( "item_dummy_01" );
		Assert.Equal( new[]{ "item_other" }, Items );
		Assert.Equal( "", gm.item.item_state );
		gm.ItemGet( "item_third" );
		Assert.Equal( new[]{ "item_other", "item_third" }, Items );
	}

	[Fact]
	public void Items_BlockedWhileATextOfSeveralLinesRuns() {
		Start( "Stage00", input );
		gm.ItemGet( "item_other" );
		gm.UpscreenShow( "TextUp" );
		gm.TextShow( "Talk", 0 );
		Engine.Run( 1f );
		// host.Do is called directly because Do would fail the test on the "(" reply that is
		// expected here.
		Assert.Contains( "(item0 is not shown)", host.Do( "press item0" ) );
		Do( "press tap" );
		Assert.Equal( "How are you?", Text );
		Assert.Contains( "(item0 is not shown)", host.Do( "press item0" ) );
	}

	[Fact]
	public void Menu_OpensWithTheRectangleAndCloses() {
		Start( "Stage00", input );
		Do( "press menu" );
		// The menu's rectangle ad replaces both banners, and both screens are blocked.
		Assert.True( Shown( gm.ui.menu.obj ) && Ad( "レクタングル" ) && !Ad( "下段バナー" ) && !Ad( "上段バナー" ) );
		Assert.True( gm.screen.blocker.activeSelf && gm.up_screen.blocker.activeSelf );
		Do( "press close" );
		Assert.False( Shown( gm.ui.menu.obj ) || Ad( "レクタングル" ) || gm.screen.blocker.activeSelf || gm.up_screen.blocker.activeSelf );
		Assert.True( Ad( "下段バナー" ) && Ad( "上段バナー" ) );
		// When the menu is closed over a close-up, the close-up keeps its screen blocker, while
		// the upper blocker is lifted.
		Do( "tap Sc00_Shelf\npress menu\npress close" );
		Assert.True( gm.screen.blocker.activeSelf );
		Assert.False( gm.up_screen.blocker.activeSelf );
	}
}
