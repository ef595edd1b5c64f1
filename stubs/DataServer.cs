// Stand-in for the maker's data server: a folder on this machine, named by the setting
// ACT_SERVER_DIR (data/server when it is not set), of plain text files.
//   values.txt            one key=value a line: the values that ActData gives
//   stageNN/NAME.txt      a document that the download fetches for stage NN (stage-01 for the title)
//   posts.txt             every post received, one name=value a line
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

namespace Act {
	public static class ActData {
		public static string folder = Environment.GetEnvironmentVariable( "ACT_SERVER_DIR" ) ?? Path.Combine( "data", "server" );

		public static string GetString( string key ) {
			string file = Path.Combine( folder, "values.txt" );
			string line = File.Exists( file ) ? File.ReadLines( file ).FirstOrDefault( l => l.StartsWith( key + "=" ) ) : null;
			return line == null ? string.Empty : line.Substring( key.Length + 1 );
		}

		public static int GetInt( string key ) => int.TryParse( GetString( key ), out int value ) ? value : 0;
	}

	// The download of a stage's documents. A document is kept under its name less its number, so
	// hint01 and hint02 are both read as "hint". Each Init replaces what an earlier one fetched.
	public class ActDownload : MonoBehaviour {
		readonly Dictionary<string, string> data = new Dictionary<string, string>();

		public IEnumerator Init( int stage, string[] names ) {
			data.Clear();
			yield return null;
			foreach( string name in names ) {
				string file = Path.Combine( ActData.folder, "stage" + stage.ToString( "00" ), name + ".txt" );
				data[name.TrimEnd( "0123456789".ToCharArray() )] = File.Exists( file ) ? File.ReadAllText( file ) : string.Empty;
			}
		}

		public string GetData( string key ) => data.TryGetValue( key, out string value ) ? value : string.Empty;
	}
}

namespace ActTransmission {
	public class PostData {
		public readonly string name;
		public readonly int value;

		public PostData( string name, int value ) {
			this.name = name;
			this.value = value;
		}
	}

	public static class DataTransmission {
		public static IEnumerator LogToServer( PostData[] posts ) {
			yield return null;
			Directory.CreateDirectory( Act.ActData.folder );
			File.AppendAllLines( Path.Combine( Act.ActData.folder, "posts.txt" ), posts.Select( p => p.name + "=" + p.value ) );
		}
	}
}
