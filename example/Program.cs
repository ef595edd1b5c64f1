// dotnet run --project example -- [SCENE] [INPUT]: starts SCENE (Title when none is given) with the
// run's input from the file INPUT, then reads one command a line from standard input.
using System;
using System.IO;

public static class Program {
	public static void Main( string[] args ) {
		Host host = new Host( args.Length > 1 ? File.ReadAllText( args[1] ) : "" );
		Console.WriteLine( host.Start( args.Length > 0 ? args[0] : "Title" ) );
		for( string line; ( line = Console.ReadLine() ) != null && line.Trim() != "quit"; ) {
			if( line.Trim() != "" ) {
				Console.WriteLine( "> " + line.Trim() );
				try {
					Console.WriteLine( host.Do( line ) );
				} catch( Exception e ) {
					Console.WriteLine( "error: " + e.Message );
				}
			}
		}
	}
}
