// Stand-in for the Unity engine's player loop: the scene's objects, Awake, Start, Update,
// FixedUpdate and OnDestroy, the routines, simulated time, the pointer and scene loading. The
// console host (example/) and the tests drive it; it is not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

namespace UnityEngine {
	public static class Engine {
		public const float frame_time = 1f / 60f;
		internal static double now;
		static int frame;
		internal static string scene_name = "";
		internal static string pending_scene;
		static bool building, fresh;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Coroutine> routines = new List<Coroutine>();
		static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();

		public static string SceneName => scene_name;
		public static IEnumerable<GameObject> Objects => objects.Where( o => o );
		// True while a routine of the scene is still to run.
		public static bool Busy => routines.Count > 0;

		internal static void Register( GameObject go ) { objects.Add( go ); }

		internal static void Added( Component c ) {
			if( !building && c is Behaviour b && c.gameObject.activeInHierarchy ) {
				Awake( b );
			}
		}

		internal static void KeepOnLoad( Object target ) {
			GameObject go = target as GameObject ?? ( target as Component )?.gameObject;
			go.kept = true;
		}

		internal static Object FindObjectOfType( Type type ) =>
			Objects.SelectMany( o => o.components ).FirstOrDefault( c => type.IsInstanceOfType( c ) );

		internal static T[] Components<T>() => Objects.Where( o => o.activeInHierarchy ).SelectMany( o => o.components ).OfType<T>().ToArray();

		// Ends every object and routine, the kept ones too, and starts the clock again.
		public static void Reset() {
			foreach( GameObject go in objects ) {
				Destroy( go );
			}
			objects.Clear();
			routines.Clear();
			now = 0;
			frame = 0;
			scene_name = "";
			pending_scene = null;
			Input.down = Input.held = false;
		}

		// Ends the old scene's objects and routines (not the kept ones) and builds the named one.
		public static void LoadScene( string name ) {
			pending_scene = null;
			foreach( GameObject go in objects.Where( o => !o.kept ) ) {
				Destroy( go );
			}
			objects.RemoveAll( o => o.destroyed );
			routines.RemoveAll( r => !r.owner );
			scene_name = name;
			fresh = building = true;
			try {
				SceneLoader.Build( name );
			} finally {
				building = false;
			}
			foreach( Behaviour b in Behaviours() ) {
				Awake( b );
			}
		}

		// As in Unity, OnDestroy runs for the behaviours that woke.
		static void Destroy( GameObject go ) {
			foreach( Behaviour b in go.components.OfType<Behaviour>().Where( b => b.awoken ) ) {
				Call( b, "OnDestroy" );
			}
			go.destroyed = true;
			foreach( Component c in go.components ) {
				c.destroyed = true;
			}
		}

		static IEnumerable<Behaviour> Behaviours() =>
			objects.ToArray().Where( o => o && o.activeInHierarchy ).SelectMany( o => o.components.ToArray() ).OfType<Behaviour>().Where( b => b );

		static void Awake( Behaviour b ) {
			if( !b.awoken ) {
				b.awoken = true;
				Call( b, "Awake" );
			}
		}

		// One frame: Start for the new behaviours, FixedUpdate, Update, the routines that are due,
		// then the scene that was asked for is loaded.
		public static void Frame() {
			now += frame_time;
			frame++;
			fresh = false;
			foreach( Behaviour b in Behaviours() ) {
				Awake( b );
				if( b.enabled && !b.started ) {
					b.started = true;
					if( Call( b, "Start" ) is IEnumerator routine && b is MonoBehaviour mb ) {
						StartCoroutine( mb, routine );
					}
				}
			}
			foreach( Behaviour b in Behaviours().Where( b => b.enabled ) ) {
				Call( b, "FixedUpdate" );
			}
			foreach( Behaviour b in Behaviours().Where( b => b.enabled ) ) {
				Call( b, "Update" );
			}
			foreach( Coroutine co in routines.ToArray() ) {
				if( !co.done && co.waiting_for == null && frame >= co.resume_frame && now + 1e-6 >= co.resume_at ) {
					Step( co );
				}
			}
			Input.down = false;
			if( pending_scene != null ) {
				LoadScene( pending_scene );
			}
		}

		public static void Run( float seconds ) {
			for( double end = now + seconds - 1e-6; now < end; ) {
				Frame();
			}
		}

		// Runs a frame, then more until no routine is left or the time is up.
		public static void Settle( float seconds ) {
			double end = now + seconds - 1e-6;
			do {
				Frame();
			} while( now < end && ( Busy || fresh ) );
		}

		public static void SendPause( bool pause ) {
			foreach( Behaviour b in Behaviours() ) {
				Call( b, "OnApplicationPause", pause );
			}
		}

		// The pointer: pressed at a point, moved while held, released.
		public static void PointerDown( Vector3 pos ) {
			Input.mousePosition = pos;
			Input.down = Input.held = true;
		}

		public static void PointerMove( Vector3 pos ) { Input.mousePosition = pos; }

		public static void PointerUp() { Input.held = false; }

		// The nearest object, active in the hierarchy, whose enabled collider's box holds the point.
		internal static T HitAt<T>( float x, float y ) where T : ColliderShape =>
			Objects.Where( o => o.activeInHierarchy ).SelectMany( o => o.components ).OfType<T>()
				.Where( c => c.enabled && c.Holds( x, y ) )
				.OrderBy( c => c.transform.position.z ).FirstOrDefault();

		internal static Coroutine StartCoroutine( MonoBehaviour owner, IEnumerator routine ) {
			Coroutine co = new Coroutine { owner = owner, routine = routine };
			routines.Add( co );
			Step( co );
			return co;
		}

		// Stops the routine that this behaviour started with that enumerator (as in Unity, a routine
		// that another behaviour runs is left alone), what it waits for, and what waits for it.
		internal static void StopCoroutine( MonoBehaviour owner, IEnumerator routine ) {
			for( Coroutine co = routines.Find( r => r.owner == owner && r.routine == routine ); co != null; co = co.waiting_for ) {
				co.done = true;
			}
			for( bool again = true; again; ) {
				again = false;
				foreach( Coroutine r in routines.Where( r => !r.done && r.waiting_for != null && r.waiting_for.done ) ) {
					r.done = again = true;
				}
			}
			routines.RemoveAll( r => r.done );
		}

		// Runs a routine up to its next yield; a routine that ends wakes those that waited for it.
		static void Step( Coroutine co ) {
			while( !co.done ) {
				if( !co.routine.MoveNext() ) {
					co.done = true;
					routines.Remove( co );
					foreach( Coroutine parent in routines.Where( r => r.waiting_for == co ).ToArray() ) {
						parent.waiting_for = null;
						Step( parent );
					}
					return;
				}
				object current = co.routine.Current;
				Coroutine child = current as Coroutine ?? ( current is IEnumerator e ? StartCoroutine( co.owner, e ) : null );
				if( child != null ) {
					if( child.done ) {
						continue;
					}
					co.waiting_for = child;
					return;
				}
				co.resume_frame = frame + 1;
				co.resume_at = current is WaitForSeconds w ? now + w.seconds : 0;
				return;
			}
		}

		// Calls a message method (Awake, Start, Update ...) that the behaviour's class declares.
		static object Call( Behaviour b, string name, params object[] args ) {
			Type type = b.GetType();
			if( !methods.TryGetValue( ( type, name ), out MethodInfo method ) ) {
				for( Type t = type; t != null && method == null; t = t.BaseType ) {
					method = t.GetMethod( name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly );
				}
				methods[( type, name )] = method;
			}
			try {
				return method?.Invoke( b, args );
			} catch( TargetInvocationException e ) {
				ExceptionDispatchInfo.Capture( e.InnerException ).Throw();
				throw;
			}
		}
	}
}
