// The console host: does the engine's part for the game. It builds a scene and runs its frames,
// passes in taps, drags and the presses of the buttons that are shown, follows scene loads, lays the
// run's input into each scene, and tells what a player would see after each command.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.Video;

public class Host {
	/// <summary>
	/// The host whose input the scene-build hook lays in; Start sets it, so only the most recently
	/// started host gets its input applied.
	/// </summary>
	static Host current;
	readonly RunInput input;
	/// <summary>
	/// Counts of sounds started and interstitials shown that State has already reported, so each
	/// State lists only new ones; Start resets both.
	/// </summary>
	int heard, ads_seen;

	// How long the frames run after a command while the scene's routines go on.
	public float settle = 10f;

	/// <summary>
	/// Registered once for every host; a scene built before any Start finds current null, and no
	/// input is applied.
	/// </summary>
	static Host() {
		SceneLoader.built += manager => current?.input.Apply( (GameManager)manager );
	}

	public Host( string input_text ) {
		input = new RunInput( input_text );
	}

	static GameManager gm => GameManager.Instance;

	public string Start( string scene ) {
		// The order matters: current must be set and the prefs written before LoadScene, so the
		// built scene gets this run's input and its wake code reads the prefs.
		current = this;
		Engine.Reset();
		heard = ads_seen = 0;
		input.SetPrefs();
		Engine.LoadScene( scene );
		Engine.Settle( settle );
		return State();
	}

	public string Do( string command ) {
		// A command with too few words throws from the indexing, and the caller reports the error.
		string[] w = command.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
		string said = null;
		switch( w[0] ) {
			case "tap":
				said = Tap( w[1] );
				break;
			case "press":
				said = Press( w[1], w.Length > 2 ? w[2] : null );
				break;
			case "drag":
				said = Drag( w[1], Number( w[2] ), Number( w[3] ) );
				break;
			case "wait":
				// Runs exactly that long with no extra settle, then reports.
				Engine.Run( Number( w[1] ) );
				return State();
			case "pause":
				Engine.SendPause( true );
				break;
			case "resume":
				Engine.SendPause( false );
				break;
			case "settle":
				// Changes only the time used after later commands; no frames run here.
				settle = Number( w[1] );
				return State();
			default:
				return "commands: tap NAME | press BUTTON [ARG] | drag NAME DX DY | wait SECONDS | settle SECONDS | pause | resume | quit";
		}
		// Lets routines started by the command play out for settle seconds before the state is
		// read.
		Engine.Settle( settle );
		return ( said == null ? "" : said + "\n" ) + State();
	}

	/// <summary>
	/// Invariant culture, so "0.5" parses the same on any locale.
	/// </summary>
	static float Number( string s ) => float.Parse( s, CultureInfo.InvariantCulture );

	static GameObject Tappable( string name ) =>
		Engine.Objects.FirstOrDefault( o => o.name == name && o.activeInHierarchy && o.GetComponent<Collider>() is Collider c && c && c.enabled && c.size.x > 0 );

	// A pointer press on the object; what it hits is the nearest box there, a blocker maybe.
	static string Tap( string name ) {
		GameObject target = Tappable( name );
		if( target == null ) {
			return "(" + name + " is not there to tap)";
		}
		Engine.PointerDown( target.transform.position );
		// One frame between down and up, so the press and the release land on separate frames.
		Engine.Frame();
		Engine.PointerUp();
		Engine.Frame();
		return null;
	}

	static string Drag( string name, float dx, float dy ) {
		GameObject target = Tappable( name );
		if( target == null ) {
			return "(" + name + " is not there to drag)";
		}
		Vector3 from = target.transform.position;
		Engine.PointerDown( from );
		Engine.Frame();
		// Ten even steps, each followed by a frame: a drag of dx 5 passes 0.5, 1.0 … 5.0, so
		// per-frame movement readers see a steady motion.
		for( int i = 1; i <= 10; i++ ) {
			Engine.PointerMove( from + new Vector3( dx, dy ) * ( i / 10f ) );
			Engine.Frame();
		}
		Engine.PointerUp();
		Engine.Frame();
		return null;
	}

	// The game's own buttons: a name, the object that shows it, and what a press calls.
	static IEnumerable<(string name, GameObject shown, Action<string> press)> Buttons() {
		// With no manager in the scene there are no buttons, and State shows none.
		if( gm == null ) {
			yield break;
		}
		UI_Toolbar tool = gm.ui.tool;
		BtnManager btn = gm.btn;
		// Retry, select and title lie on the joint panel when it is up, otherwise on the menu.
		GameObject panel = gm.ui.joint.obj.activeInHierarchy ? gm.ui.joint.obj : gm.ui.menu.obj;
		// Only on Title does the manager's own object stand for start, omake and select; elsewhere
		// null keeps start and omake from being shown.
		GameObject title = Engine.SceneName == "Title" ? gm.gameObject : null;
		yield return ( "tap", tool.action.btn_tap, a => btn.BtnTap() );
		yield return ( "back", tool.action.btn_back, a => btn.BtnBack() );
		// Two entries share the name back; Press takes the first one that is shown, and State's
		// Distinct lists the name once.
		yield return ( "back", tool.action.btn_close, a => btn.BtnBack() );
		yield return ( "left", tool.move.btn_left, a => btn.BtnMove( "left" ) );
		yield return ( "right", tool.move.btn_right, a => btn.BtnMove( "right" ) );
		yield return ( "center", tool.move.btn_center, a => btn.BtnMove( "center" ) );
		yield return ( "menu", tool.top.menu, a => btn.BtnMenu() );
		yield return ( "hint", tool.top.hint, a => btn.BtnHint() );
		for( int i = 0; i < gm.item.item_sprite.Length; i++ ) {
			// A copy per pass, so each lambda keeps its own index instead of the loop's last one.
			int n = i;
			yield return ( "item" + i, gm.item.item_sprite[i].gameObject, a => btn.BtnItem( n ) );
		}
		yield return ( "clear", gm.ui.clear.btn_clear, a => btn.BtnClear() );
		yield return ( "next", gm.ui.joint.obj, a => btn.BtnScene( "Next" ) );
		yield return ( "retry", panel, a => btn.BtnScene( "Retry" ) );
		yield return ( "select", title ?? panel, a => btn.BtnScene( "Select" ) );
		yield return ( "title", panel, a => btn.BtnScene( "Title" ) );
		yield return ( "close", gm.ui.menu.close, a => btn.BtnMenuClose() );
		yield return ( "start", title, a => btn.BtnScene( "Start" ) );
		yield return ( "omake", title, a => btn.BtnScene( "Omake" ) );
		yield return ( "hint-close", gm.ui.hint.obj, a => gm.HintMenuClose() );
		for( int i = 0; i < 3; i++ ) {
			int n = i;
			yield return ( "tab" + i, gm.ui.hint.obj, a => gm.HintTabChange( n ) );
		}
		yield return ( "ads", gm.ui.hint.movie_window, a => gm.ui.hint.HintAds() );
		yield return ( "cancel", gm.ui.hint.movie_window, a => gm.ui.hint.HintAdsCansel() );
		if( gm is SelectManager select ) {
			yield return ( "home", select.btn_home, a => btn.BtnScene( "Title" ) );
			for( int i = 0; i < 8; i++ ) {
				GameObject stage = select.btn_stages[i];
				yield return ( "stage" + ( i + 1 ), stage, a => select.BtnStage( stage ) );
			}
		}
		foreach( var b in current.input.Buttons ) {
			// A panel given as "-" is null and falls back to the manager's object; an argument
			// typed with press overrides the stored one.
			yield return ( b.Key, b.Value.panel ?? gm.gameObject, a => RunInput.Call( gm, b.Value.method, a ?? b.Value.arg ) );
		}
	}

	// Shown: active in the hierarchy, and taking taps if it has a collider.
	static bool Shown( GameObject go ) => go != null && go.activeInHierarchy && ( go.GetComponent<Collider2D>() is var c && ( c == null || c.enabled ) );

	static string Press( string name, string arg ) {
		// With no match the tuple default has a null press, which gives the not-shown reply.
		var button = Buttons().FirstOrDefault( b => b.name == name && Shown( b.shown ) );
		if( button.press == null ) {
			return "(" + name + " is not shown)";
		}
		button.press( arg );
		// One frame after the handler, before Do's settle.
		Engine.Frame();
		return null;
	}

	public string State() {
		List<string> lines = new List<string> { "scene    " + Engine.SceneName };
		if( gm != null ) {
			ItemManager item = gm.item;
			lines.Add( "location " + gm.ui.tool.top.location_label.text );
			lines.Add( "close-up " + gm.up_screen.now_up );
			lines.Add( "text     " + ( gm.ui.tool.bottom.text_frame.activeInHierarchy ? gm.ui.text.text_labels.text : "" ) );
			// Empty boxes are dropped, and a box whose name begins the selected item is bracketed:
			// with item_state "key_up", box "key" shows as [key].
			lines.Add( "items    " + string.Join( " ", ( item.box_state ?? new string[0] ).Where( s => s != "" )
				.Select( s => item.item_state.StartsWith( s ) ? "[" + s + "]" : s ) ) );
			lines.Add( "buttons  " + string.Join( " ", Buttons().Where( b => Shown( b.shown ) ).Select( b => b.name ).Distinct() ) );
			UI_Hint hint = gm.ui.hint;
			if( hint.obj.activeInHierarchy ) {
				// The first active hint view gives the tab; with none active, -1 gives an empty
				// line.
				int tab = Array.FindIndex( hint.hint_view, v => v.activeInHierarchy );
				lines.Add( "hint     " + ( tab < 0 ? "" : hint.hint_label[tab].text.TrimEnd() ) );
			}
			UI2DSprite top = gm.ui.tool.top.obj.GetComponent<UI2DSprite>(), bottom = gm.ui.tool.bottom.obj.GetComponent<UI2DSprite>();
			lines.Add( $"layout   top {top.topAnchor.absolute} {top.bottomAnchor.absolute}, bottom {bottom.topAnchor.absolute} {bottom.bottomAnchor.absolute}" );
		}
		List<string> interstitials = AdInterstitial.Instance.shown;
		// Banner ads are listed in full each time, while interstitials show only those since the
		// last State.
		lines.Add( "ads      " + string.Join( " ", AdManager.Instance.shown.Concat( interstitials.Skip( ads_seen ) ) ) );
		ads_seen = interstitials.Count;
		lines.Add( "movie    " + string.Join( ", ", UnityEngine.Object.FindObjectsOfType<VideoPlayer>().Where( v => v.played )
			.Select( v => v.name + " " + v.time.ToString( "0.00", CultureInfo.InvariantCulture ) + ( v.isPlaying ? " playing" : " paused" ) ) ) );
		List<string> started = AudioController.Instance.started;
		lines.Add( "music    " + AudioController.Instance.music + ( AudioController.Instance.paused ? " (paused)" : "" ) );
		lines.Add( "sounds   " + string.Join( " ", started.Skip( heard ) ) );
		heard = started.Count;
		return string.Join( "\n", lines );
	}
}
