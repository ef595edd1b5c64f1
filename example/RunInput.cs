// The run's input: what a scene would hold that the scripts don't make themselves (text events,
// item texts, location names, close-ups, the objects a run taps, field values, event wiring and
// the buttons of its locks), read from a plain text file and laid into each scene as it loads.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Events;

public class RunInput {
	const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

	// Lines by scene; those before any "scene" line go to every scene.
	readonly List<(string scene, string line)> lines = new List<(string, string)>();
	readonly Dictionary<string, (GameObject panel, string method, string arg)> buttons = new Dictionary<string, (GameObject, string, string)>();
	int placed;

	public RunInput( string text ) {
		string scene = null;
		foreach( string raw in text.Split( '\n' ) ) {
			string line = raw.Trim();
			if( line.StartsWith( "scene " ) ) {
				scene = line.Substring( 6 ).Trim();
			} else if( line != "" && !line.StartsWith( "#" ) ) {
				lines.Add( ( scene, line ) );
			}
		}
	}

	// The buttons of this scene's locks and panels, by name: the panel they lie on, the method
	// they call and its argument.
	public IReadOnlyDictionary<string, (GameObject panel, string method, string arg)> Buttons => buttons;

	// pref KEY VALUE, wherever it stands: what the device or earlier play holds, set before the
	// first scene wakes (a whole number as an int, else a string).
	public void SetPrefs() {
		foreach( var (scene, line) in lines.Where( l => l.line.StartsWith( "pref " ) ) ) {
			string[] w = line.Split( ' ', 3, StringSplitOptions.RemoveEmptyEntries );
			if( int.TryParse( w[2], out int n ) ) {
				PlayerPrefs.SetInt( w[1], n );
			} else {
				PlayerPrefs.SetString( w[1], w[2] );
			}
		}
	}

	public void Apply( GameManager gm ) {
		buttons.Clear();
		TextEvent text = null;
		foreach( var (scene, line) in lines.Where( l => l.scene == null || l.scene == Engine.SceneName ) ) {
			if( line.StartsWith( ">" ) ) {
				text.parameters.Add( Line( line.Substring( 1 ).Trim() ) );
				continue;
			}
			string[] w = line.Split( ' ', StringSplitOptions.RemoveEmptyEntries );
			// The line from its word k on.
			string Rest( int k ) => line.Split( ' ', k + 1, StringSplitOptions.RemoveEmptyEntries ) is var p && p.Length > k ? p[k] : "";
			switch( w[0] ) {
				case "text":
					text = new TextEvent { event_name = w[1] };
					gm.stage_text.Add( text );
					break;
				case "line":
					TextEvent e = gm.stage_text.Find( t => t.event_name == w[1] );
					if( e == null ) {
						gm.stage_text.Add( e = new TextEvent { event_name = w[1] } );
					}
					int n = int.Parse( w[2] );
					while( e.parameters.Count < n + 2 ) {
						e.parameters.Add( new TextParameter() );
					}
					e.parameters[n] = Line( Rest( 3 ) );
					e.parameters[n + 1] = Line( "---" );
					break;
				case "item":
					gm.item.item_setting.data.Add( new ItemData { sprite_name = w[1], text = Rest( 2 ) } );
					break;
				case "screen":
					gm.screen.location_names[int.Parse( w[1] )] = Rest( 2 );
					break;
				case "upscreen":
					GameObject up = new GameObject( w[1] );
					up.transform.parent = gm.up_screen.transform;
					up.SetActive( false );
					gm.up_screen.objects.Add( up );
					break;
				case "object":
					Place( gm, w );
					break;
				case "set":
					SetPath( gm, w[1], old => Rest( 2 ) );
					break;
				case "size":
					SetPath( gm, w[1], v => { Array old = (Array)v; Array a = Array.CreateInstance( old.GetType().GetElementType(), int.Parse( w[2] ) ); Array.Copy( old, a, Math.Min( old.Length, a.Length ) ); return a; } );
					break;
				case "wire":
					( (UnityEvent)Resolve( gm, w[1] ) ).AddListener( () => Call( gm, w[2], null ) );
					break;
				case "hide":
					Obj( Resolve( gm, w[1] ) ).SetActive( false );
					break;
				case "add":
					GameObject target = Obj( Resolve( gm, w[1] ) );
					SceneLoader.Fill( target.AddComponent( TypeNamed( w[2] ) ), target );
					break;
				case "pref":
					break;
				case "button":
					buttons[w[1]] = ( w[2] == "-" ? null : Obj( Resolve( gm, w[2] ) ), w[3], w.Length > 4 ? w[4] : null );
					break;
				default:
					throw new FormatException( "unknown line: " + line );
			}
		}
	}

	// "> [Situation] {gimmick} text", or "> ---" for the End entry that follows a last line.
	static TextParameter Line( string s ) {
		TextParameter p = new TextParameter();
		if( s == "---" ) {
			p.character = SelectCharacter.End;
			return p;
		}
		if( s.StartsWith( "[" ) ) {
			p.situation = Enum.Parse<SelectSituation>( s.Substring( 1, s.IndexOf( ']' ) - 1 ) );
			s = s.Substring( s.IndexOf( ']' ) + 1 ).Trim();
		}
		if( s.StartsWith( "{" ) ) {
			p.gimmic = s.Substring( 1, s.IndexOf( '}' ) - 1 );
			s = s.Substring( s.IndexOf( '}' ) + 1 ).Trim();
		}
		p.text = s;
		return p;
	}

	// object NAME on screen N | on up NAME | on PATH [as PATH] [at X Y]: a tappable box, each in a
	// place of its own unless it is given one.
	void Place( GameManager gm, string[] w ) {
		int as_at = Array.IndexOf( w, "as" ), at = Array.IndexOf( w, "at" );
		GameObject go = as_at > 0 ? Obj( Resolve( gm, w[as_at + 1] ) ) : new GameObject();
		go.name = w[1];
		go.transform.parent = w[3] == "screen" ? gm.screen.screens[int.Parse( w[4] )].transform
			: w[3] == "up" ? gm.up_screen.objects.Find( o => o.name == w[4] ).transform
			: Obj( Resolve( gm, w[3] ) ).transform;
		placed++;
		go.transform.localPosition = at > 0 ? (Vector3)Parse( typeof( Vector3 ), w[at + 1] + "," + w[at + 2] + ",0" ) : new Vector3( 10f * placed, 0f, 0f );
		( go.GetComponent<Collider>() ?? go.AddComponent<Collider>() ).size = new Vector3( 1f, 1f, 0f );
	}

	static Type TypeNamed( string name ) => typeof( GameManager ).Assembly.GetTypes().FirstOrDefault( t => t.Name == name );

	static GameObject Obj( object o ) => o as GameObject ?? ( (Component)o ).gameObject;

	static object Parse( Type type, string s ) {
		float F( int i ) => float.Parse( s.Split( ',' )[i], CultureInfo.InvariantCulture );
		if( type == typeof( int ) ) return int.Parse( s );
		if( type == typeof( float ) ) return F( 0 );
		if( type == typeof( double ) ) return (double)F( 0 );
		if( type == typeof( bool ) ) return bool.Parse( s );
		if( type == typeof( Vector3 ) ) return new Vector3( F( 0 ), F( 1 ), F( 2 ) );
		if( type != null && type.IsEnum ) return Enum.Parse( type, s );
		return s;
	}

	// A path runs from the scene's manager through fields and properties ("ui.text.scroll_time"),
	// indexes ("st01_money[0]") and, on an object, a component by its type's name; its first step
	// may also name an object of the scene.
	public static object Resolve( GameManager gm, string path ) {
		object at = gm;
		string[] steps = path.Split( '.' );
		for( int i = 0; i < steps.Length; i++ ) {
			at = Step( at, steps[i], i == 0 );
		}
		return at;
	}

	static void SetPath( GameManager gm, string path, Func<object, object> make ) {
		int dot = path.LastIndexOf( '.' );
		object owner = dot < 0 ? gm : Resolve( gm, path.Substring( 0, dot ) );
		string last = path.Substring( dot + 1 );
		int bracket = last.IndexOf( '[' );
		if( bracket >= 0 ) {
			IList list = (IList)Step( owner, last.Substring( 0, bracket ), false );
			int index = int.Parse( last.Substring( bracket + 1, last.Length - bracket - 2 ) );
			Type element = list.GetType().GetElementType() ?? list.GetType().GetGenericArguments()[0];
			object item = make( list[index] );
			list[index] = item is string text && element != typeof( string ) ? Parse( element, text ) : item;
			return;
		}
		Member( owner.GetType(), last, out FieldInfo f, out PropertyInfo p );
		object value = make( f != null ? f.GetValue( owner ) : p.GetValue( owner ) );
		Type type = f?.FieldType ?? p.PropertyType;
		if( value is string text2 && type != typeof( string ) ) {
			value = Parse( type, text2 );
		}
		if( f != null ) f.SetValue( owner, value ); else p.SetValue( owner, value );
	}

	static object Step( object at, string step, bool first ) {
		int bracket = step.IndexOf( '[' );
		string name = bracket < 0 ? step : step.Substring( 0, bracket );
		object next;
		if( Member( at.GetType(), name, out FieldInfo f, out PropertyInfo p ) ) {
			next = f != null ? f.GetValue( at ) : p.GetValue( at );
		} else if( at is GameObject go && TypeNamed( name ) is Type type ) {
			next = go.GetComponent( type );
		} else if( first ) {
			next = Engine.Objects.First( o => o.name == name );
		} else {
			throw new ArgumentException( "no " + name + " in " + at );
		}
		if( bracket >= 0 ) {
			next = ( (IList)next )[int.Parse( step.Substring( bracket + 1, step.Length - bracket - 2 ) )];
		}
		return next;
	}

	static bool Member( Type type, string name, out FieldInfo f, out PropertyInfo p ) {
		f = null;
		p = null;
		for( Type t = type; t != null && f == null && p == null; t = t.BaseType ) {
			f = t.GetField( name, Any | BindingFlags.DeclaredOnly );
			p = f == null ? t.GetProperty( name, Any | BindingFlags.DeclaredOnly ) : null;
		}
		return f != null || p != null;
	}

	// Calls METHOD or PATH.METHOD from the scene's manager, with an argument of its parameter's type.
	public static void Call( GameManager gm, string path, string arg ) {
		int dot = path.LastIndexOf( '.' );
		object target = dot < 0 ? gm : Resolve( gm, path.Substring( 0, dot ) );
		string name = path.Substring( dot + 1 );
		MethodInfo m = target.GetType().GetMethods( Any ).First( x => x.Name == name && x.GetParameters().Length == ( arg == null ? 0 : 1 ) );
		Type type = m.GetParameters().FirstOrDefault()?.ParameterType;
		object[] args = arg == null ? null : new object[]{ type == typeof( GameObject ) ? Resolve( gm, arg ) : Parse( type, arg ) };
		try {
			object result = m.Invoke( target, args );
			if( result is IEnumerator routine ) {
				gm.StartCoroutine( routine );
			}
		} catch( TargetInvocationException e ) {
			System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
		}
	}
}
