// Stand-in for the engine's scene files, which are not here. A scene is built from its manager's
// type: one object carrying the manager, and every serialized reference that a scene would hold
// filled with a blank placeholder named after its field, down through the components so made. The
// run's own data (texts, items, tapped objects, lock answers and wiring) is added by its caller.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine {
	public static class SceneLoader {
		// Long enough for every index that the scripts use (screens 0 to 13).
		public const int array_length = 14;

		// The scene's layout: blockers lie over what they block, the close-ups over the screens.
		static readonly Dictionary<string, float> depth = new Dictionary<string, float> { ["blocker"] = -1f, ["up_screen"] = -2f };

		// Title runs GameManager itself; StageNN runs ManagerNN; any other scene its NameManager.
		public static Type ManagerType( string scene ) {
			string type_name = scene == "Title" ? "GameManager" : scene.StartsWith( "Stage" ) ? "Manager" + scene.Substring( 5 ) : scene + "Manager";
			return AppDomain.CurrentDomain.GetAssemblies().Select( a => a.GetType( type_name ) )
				.FirstOrDefault( t => t != null && typeof( MonoBehaviour ).IsAssignableFrom( t ) );
		}

		// Called with the scene's manager once the scene is built, before anything in it wakes: the
		// caller lays the run's own data into it there.
		public static event Action<MonoBehaviour> built;

		internal static void Build( string scene ) {
			if( AudioController.Instance == null ) {
				GameObject audio = new GameObject( "AudioController" );
				audio.AddComponent<AudioController>();
				Object.DontDestroyOnLoad( audio );
			}
			Type type = ManagerType( scene );
			if( type != null ) {
				GameObject go = new GameObject( type.Name ) { placeholder = true };
				MonoBehaviour manager = (MonoBehaviour)go.AddComponent( type );
				Fill( manager, go );
				if( manager is GameManager gm ) {
					Lay( gm );
				}
				built?.Invoke( manager );
			}
		}

		// As a scene holds them: the move and action buttons and the item boxes on the bottom bar,
		// the bars, the button groups and the menu, hint, clear and joint panels closed, the hint
		// panel on its first tab; on the stage select, the buttons of stages 1 to 8 named after
		// their scenes, those past stage 1 locked.
		static void Lay( GameManager gm ) {
			UI_Toolbar tool = gm.ui.tool;
			Transform bar = tool.bottom.obj.transform;
			tool.move.obj.transform.parent = bar;
			tool.action.obj.transform.parent = bar;
			foreach( UISprite box in gm.item.item_sprite ) {
				box.transform.parent = bar;
			}
			foreach( GameObject panel in new[]{ tool.top.obj, tool.bottom.obj, tool.move.obj, tool.action.obj, gm.ui.menu.obj, gm.ui.hint.obj, gm.ui.clear.obj, gm.ui.joint.obj, gm.ui.hint.movie_window } ) {
				panel.SetActive( false );
			}
			if( gm is SelectManager select ) {
				for( int i = 0; i < 8; i++ ) {
					select.btn_stages[i].name = "BtnStage" + ( i + 1 ).ToString( "00" );
					select.btn_stages[i].GetComponent<Collider2D>().enabled = i == 0;
				}
			}
			for( int i = 1; i < gm.ui.hint.hint_tab.Length; i++ ) {
				gm.ui.hint.hint_tab[i].SetActive( false );
				gm.ui.hint.hint_view[i].SetActive( false );
			}
		}

		// Fills the serialized fields of a component, or of a [Serializable] value, that are still empty.
		// A UI part (UI_Hint, UI_Menu ...) stays open over its panel, obj, which holds its other objects.
		public static void Fill( object target, GameObject owner, int level = 0 ) {
			if( target is Component && target.GetType().GetField( "obj" ) is FieldInfo panel && panel.FieldType == typeof( GameObject ) && !( (Object)panel.GetValue( target ) ) ) {
				owner = Placeholder( "obj", owner );
				panel.SetValue( target, owner );
			}
			for( Type t = target.GetType(); t != null && t != typeof( MonoBehaviour ) && t != typeof( object ); t = t.BaseType ) {
				foreach( FieldInfo f in t.GetFields( BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly ) ) {
					bool serialized = ( f.IsPublic || f.IsDefined( typeof( SerializeField ) ) ) && !f.IsInitOnly;
					object value = f.GetValue( target );
					bool group = f.FieldType.IsValueType && f.FieldType.IsDefined( typeof( SerializableAttribute ), false );
					if( serialized && ( value == null || value is Object o && !o || group ) && level < 8 ) {
						value = Make( f.FieldType, f.Name, owner, level );
						if( value != null ) {
							f.SetValue( target, value );
						}
					}
				}
			}
		}

		static object Make( Type type, string name, GameObject owner, int level ) {
			if( type == typeof( GameObject ) ) {
				return name == "obj" ? owner : Placeholder( name, owner );
			}
			if( typeof( Component ).IsAssignableFrom( type ) ) {
				GameObject go = Placeholder( name, owner );
				if( type == typeof( Transform ) ) {
					return go.transform;
				}
				Component c = go.AddComponent( type );
				Fill( c, go, level + 1 );
				return c;
			}
			if( typeof( Object ).IsAssignableFrom( type ) ) {
				Object asset = (Object)Activator.CreateInstance( type );
				asset.name = name;
				return asset;
			}
			if( type.IsArray ) {
				Type element = type.GetElementType();
				Array array = Array.CreateInstance( element, array_length );
				for( int i = 0; i < array_length; i++ ) {
					object value = Make( element, name + "[" + i + "]", owner, level );
					if( value != null ) {
						array.SetValue( value, i );
					}
				}
				return array;
			}
			if( typeof( IList ).IsAssignableFrom( type ) ) {
				return Activator.CreateInstance( type );
			}
			if( type.IsDefined( typeof( SerializableAttribute ), false ) && !type.IsPrimitive && !type.IsEnum && type != typeof( string ) ) {
				object value = Activator.CreateInstance( type );
				GameObject group = type.IsValueType ? Placeholder( name, owner ) : owner;
				Fill( value, group, level + 1 );
				return value;
			}
			return null;
		}

		static GameObject Placeholder( string name, GameObject owner ) {
			GameObject go = new GameObject( name ) { placeholder = true };
			go.transform.parent = owner.transform;
			if( depth.TryGetValue( name, out float z ) ) {
				go.transform.localPosition = new Vector3( 0, 0, z );
			}
			if( name == "blocker" ) {
				go.AddComponent<Collider>().size = new Vector3( float.MaxValue, float.MaxValue );
			}
			return go;
		}
	}
}
