using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior( DisableTestParallelization = true )]

// Each test plays a scene through the console host with its own run input, on a fresh engine,
// fresh PlayerPrefs and a data-server folder of its own.
public abstract class Play : IDisposable {
	protected Host host;
	protected readonly string server = Directory.CreateTempSubdirectory( "server" ).FullName;

	protected Play() {
		PlayerPrefs.DeleteAll();
		AdInterstitial.IsMovie = false;
		AdInterstitial.IsExclusion = false;
		Act.ActData.folder = server;
	}

	public void Dispose() { Directory.Delete( server, true ); }

	protected static GameManager gm => GameManager.Instance;

	protected string Start( string scene, string input = "", float settle = 10f ) {
		host = new Host( input ) { settle = settle };
		return host.Start( scene );
	}

	// Runs the commands, one a line; a button that is not shown or an object that is not there
	// to tap fails the test.
	protected string Do( string commands ) {
		string said = "";
		foreach( string c in commands.Split( '\n' ).Select( l => l.Trim() ).Where( l => l != "" ) ) {
			said = host.Do( c );
			Assert.False( said.StartsWith( "(" ), c + ": " + said );
		}
		return said;
	}

	protected static string Text => gm.ui.tool.bottom.text_frame.activeInHierarchy ? gm.ui.text.text_labels.text : "";
	protected static bool Shown( GameObject go ) => go.activeInHierarchy;
	protected static string[] Items => gm.item.box_state.Where( s => s != "" ).ToArray();
	protected static bool Sounded( string name ) => AudioController.Instance.started.Contains( name );
	protected static bool Ad( string name ) => AdManager.Instance.shown.Contains( name );
}
