// Stand-in for the Unity engine (UnityEngine and its sub-namespaces): only the types and members that
// the game's scripts call, written from those calls. Engine.cs runs them as the engine would: the
// frame loop, the routines, simulated time and scene loading.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine.UI { }
namespace UnityEngine.Advertisements { }

namespace UnityEngine {
	public class Object {
		string object_name;
		internal bool destroyed;

		public virtual string name { get => object_name; set => object_name = value; }

		// As in Unity, a destroyed object compares equal to null and tests false.
		public static implicit operator bool( Object o ) => !( o is null ) && !o.destroyed;
		public static bool operator ==( Object a, Object b ) {
			bool a_null = !a, b_null = !b;
			return a_null || b_null ? a_null && b_null : ReferenceEquals( a, b );
		}
		public static bool operator !=( Object a, Object b ) => !( a == b );
		public override bool Equals( object o ) => o is Object other && this == other;
		public override int GetHashCode() => base.GetHashCode();
		public override string ToString() => name;

		/// <summary>
		/// Unlike Unity, where this looks only at active objects, it also finds a component on an
		/// inactive object; only destroyed objects are skipped.
		/// </summary>
		public static Object FindObjectOfType( Type type ) => Engine.FindObjectOfType( type );
		// As in Unity, the components on active objects only.
		public static T[] FindObjectsOfType<T>() where T : Component => Engine.Components<T>();
		public static void DontDestroyOnLoad( Object target ) => Engine.KeepOnLoad( target );
	}

	// As in Unity, thrown when a destroyed object is used.
	public class MissingReferenceException : Exception {
		public MissingReferenceException( string message ) : base( message ) { }
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		// A placeholder stands for an object of a scene that is not here: it gives any component asked of it.
		internal bool placeholder;
		internal bool kept;
		bool active = true;

		public Transform transform { get; }

		public GameObject( string name = "GameObject" ) {
			this.name = name;
			transform = new Transform();
			Attach( transform );
			Engine.Register( this );
		}

		public GameObject gameObject => this;
		public bool activeSelf => active;
		public bool activeInHierarchy => active && ( transform.parent == null || transform.parent.gameObject.activeInHierarchy );
		public void SetActive( bool value ) {
			if( destroyed ) {
				throw new MissingReferenceException( "The object " + name + " has been destroyed." );
			}
			active = value;
		}

		public T GetComponent<T>() where T : Component => (T)GetComponent( typeof( T ) );

		public Component GetComponent( Type type ) {
			foreach( Component c in components ) {
				if( type.IsInstanceOfType( c ) ) {
					return c;
				}
			}
			if( !placeholder ) {
				return null;
			}
			Component made = AddComponent( type );
			SceneLoader.Fill( made, this );
			return made;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent( typeof( T ) );

		public Component AddComponent( Type type ) {
			foreach( RequireComponent req in type.GetCustomAttributes( typeof( RequireComponent ), true ) ) {
				if( GetComponent( req.type ) == null ) {
					AddComponent( req.type );
				}
			}
			Component c = (Component)Activator.CreateInstance( type );
			Attach( c );
			Engine.Added( c );
			return c;
		}

		void Attach( Component c ) {
			c.gameObject = this;
			components.Add( c );
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public T GetComponent<T>() where T : Component => gameObject.GetComponent<T>();
	}

	public class Transform : Component {
		public Vector3 localPosition;
		public Vector3 localEulerAngles;
		/// <summary>
		/// Setting parent here only swaps the reference and leaves localPosition as it was, unlike
		/// Unity, where the parent setter keeps the world position and changes localPosition.
		/// </summary>
		public Transform parent { get; set; }

		/// <summary>
		/// The world position is only the sum of the local positions up the parent chain, unlike
		/// Unity, which also applies each parent's rotation and scale.
		/// </summary>
		public Vector3 position => parent == null ? localPosition : parent.position + localPosition;
	}

	public class Behaviour : Component {
		internal bool awoken, started;
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {

		public Coroutine StartCoroutine( IEnumerator routine ) => Engine.StartCoroutine( this, routine );
		public void StopCoroutine( IEnumerator routine ) => Engine.StopCoroutine( this, routine );
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float seconds;
		public WaitForSeconds( float seconds ) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal Coroutine waiting_for;
		internal double resume_at;
		internal int resume_frame;
		internal bool done;
	}

	// A collider's box lies round its object's position; a zero size (a placeholder's) holds no point.
	public abstract class ColliderShape : Behaviour {
		public Vector3 size;

		internal bool Holds( float x, float y ) {
			Vector3 c = transform.position;
			return size.x > 0 && size.y > 0 && Math.Abs( x - c.x ) <= size.x / 2 && Math.Abs( y - c.y ) <= size.y / 2;
		}
	}

	public class Collider : ColliderShape { }

	public class Collider2D : ColliderShape { }

	public class Sprite : Object { }

	public class SpriteRenderer : Behaviour {
		public Sprite sprite;
		public Color color = Color.white;
	}

	// Screen points are world points: a ray runs from the camera straight into the screen.
	public class Camera : Behaviour {
		static Camera main_camera;
		/// <summary>
		/// Camera.main is never null here, because a bare camera on no object is made on first use,
		/// unlike Unity, which gives null when no camera is tagged MainCamera.
		/// </summary>
		public static Camera main => main_camera ?? ( main_camera = new Camera() );

		public Ray ScreenPointToRay( Vector3 pos ) => new Ray( new Vector3( pos.x, pos.y, float.NegativeInfinity ), new Vector3( 0, 0, 1 ) );
		public Vector3 ScreenToWorldPoint( Vector3 pos ) => pos;
	}

	public struct Ray {
		public Vector3 origin, direction;
		public Ray( Vector3 origin, Vector3 direction ) { this.origin = origin; this.direction = direction; }
	}

	public struct RaycastHit {
		public Transform transform;
	}

	public static class Physics {
		/// <summary>
		/// The ray's direction and max_distance are ignored: the hit is the collider nearest by z
		/// whose box holds the ray's x and y, unlike Unity, which traces along the ray up to that
		/// distance.
		/// </summary>
		public static bool Raycast( Ray ray, out RaycastHit hit, float max_distance ) {
			Collider c = Engine.HitAt<Collider>( ray.origin.x, ray.origin.y );
			hit = new RaycastHit { transform = c == null ? null : c.transform };
			return c != null;
		}
	}

	public static class Physics2D {
		public static Collider2D OverlapPoint( Vector2 point ) => Engine.HitAt<Collider2D>( point.x, point.y );
	}

	public static class Input {
		internal static bool down, held;
		public static Vector3 mousePosition;

		public static bool GetMouseButtonDown( int button ) => button == 0 && down;
		public static bool GetMouseButton( int button ) => button == 0 && held;
	}

	public static class Time {
		/// <summary>
		/// Every frame lasts a fixed 1/60 second here, unlike Unity, where deltaTime is the
		/// measured time of the last frame.
		/// </summary>
		public static float deltaTime => Engine.frame_time;
	}

	public static class Mathf {
		public const float Infinity = float.PositiveInfinity;
		public static float Clamp01( float value ) => Math.Clamp( value, 0f, 1f );
	}

	public static class Random {
		internal static System.Random rng = new System.Random();
		public static int Range( int min, int max ) => rng.Next( min, max );
		public static float Range( float min, float max ) => min + (float)rng.NextDouble() * ( max - min );
	}

	public static class Debug {
		public static void Log( object message ) { Console.Error.WriteLine( message ); }
	}

	public static class Application {
		/// <summary>
		/// The URL is only printed to standard output, unlike Unity, which opens it in a browser.
		/// </summary>
		public static void OpenURL( string url ) { Console.WriteLine( "open " + url ); }
	}

	public static class WWW {
		public static string EscapeURL( string s ) => System.Net.WebUtility.UrlEncode( s );
	}

	// Kept in memory for the run, across scene loads.
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

		static T Get<T>( string key, T value ) => prefs.TryGetValue( key, out object v ) && v is T t ? t : value;
		public static string GetString( string key, string value = "" ) => Get( key, value );
		public static int GetInt( string key, int value = 0 ) => Get( key, value );
		public static float GetFloat( string key, float value = 0f ) => Get( key, value );
		public static void SetString( string key, string value ) { prefs[key] = value; }
		public static void SetInt( string key, int value ) { prefs[key] = value; }
		public static bool HasKey( string key ) => prefs.ContainsKey( key );
		public static void DeleteAll() { prefs.Clear(); }
	}

	public struct Vector2 {
		public float x, y;
		public Vector2( float x, float y ) { this.x = x; this.y = y; }
		public static implicit operator Vector2( Vector3 v ) => new Vector2( v.x, v.y );
	}

	public struct Vector3 {
		public float x, y, z;
		public Vector3( float x, float y, float z = 0f ) { this.x = x; this.y = y; this.z = z; }
		public static Vector3 operator +( Vector3 a, Vector3 b ) => new Vector3( a.x + b.x, a.y + b.y, a.z + b.z );
		public static Vector3 operator -( Vector3 a, Vector3 b ) => new Vector3( a.x - b.x, a.y - b.y, a.z - b.z );
		public static Vector3 operator *( Vector3 a, float d ) => new Vector3( a.x * d, a.y * d, a.z * d );
		public override string ToString() => $"({x}, {y}, {z})";
	}

	public struct Color : IEquatable<Color> {
		public float r, g, b, a;
		public Color( float r, float g, float b, float a = 1f ) { this.r = r; this.g = g; this.b = b; this.a = a; }
		public static Color white => new Color( 1f, 1f, 1f, 1f );
		public bool Equals( Color c ) => r == c.r && g == c.g && b == c.b && a == c.a;
		public override bool Equals( object o ) => o is Color c && Equals( c );
		public override int GetHashCode() => HashCode.Combine( r, g, b, a );
		public static bool operator ==( Color x, Color y ) => x.Equals( y );
		public static bool operator !=( Color x, Color y ) => !x.Equals( y );
		public override string ToString() => $"RGBA({r}, {g}, {b}, {a})";
	}

	[AttributeUsage( AttributeTargets.Field )]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage( AttributeTargets.Field )]
	public sealed class HideInInspector : Attribute { }

	[AttributeUsage( AttributeTargets.Method )]
	public sealed class ContextMenu : Attribute {
		public ContextMenu( string item_name ) { }
	}

	[AttributeUsage( AttributeTargets.Class, AllowMultiple = true )]
	public sealed class RequireComponent : Attribute {
		public readonly Type type;
		public RequireComponent( Type type ) { this.type = type; }
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public string name { get; internal set; }
	}

	public static class SceneManager {
		public static Scene GetActiveScene() => new Scene { name = Engine.scene_name };
		public static void LoadScene( string scene_name ) { Engine.pending_scene = scene_name; }
	}
}

namespace UnityEngine.Events {
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent {
		event UnityAction calls;
		public void AddListener( UnityAction call ) { calls += call; }
		public void Invoke() { calls?.Invoke(); }
	}
}

namespace UnityEngine.Video {
	public class VideoClip : Object {
		public double length;
	}

	// Plays frame by frame in simulated time and stops at the clip's end; its time is kept within the clip.
	public class VideoPlayer : Behaviour {
		double play_time;
		public VideoClip clip;
		public bool isPlaying { get; private set; }
		// Whether Play was ever called, for the host to show.
		public bool played { get; private set; }

		public double time {
			get => play_time;
			set => play_time = Math.Clamp( value, 0, clip == null ? 0 : clip.length );
		}

		public void Play() { isPlaying = played = true; }
		public void Pause() { isPlaying = false; }
		public void Stop() { isPlaying = false; time = 0; }

		void Update() {
			if( isPlaying ) {
				time += Time.deltaTime;
				isPlaying = time < clip.length;
			}
		}
	}
}
