// Stand-in for the ad services (banners, rectangles, interstitials and the rewarded movie). Nothing
// is shown: each keeps what it was asked to show, for the host and the tests to read. Ads are on, no
// removal was bought, and no movie is loaded unless a test sets IsMovie; a shown movie ends with its
// FINISH event a frame later. The ad objects live on across scene loads.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace AdExtension {
	public static class Singleton<T> where T : MonoBehaviour {
		public static T Instance {
			get {
				T found = (T)UnityEngine.Object.FindObjectOfType( typeof( T ) );
				if( found == null ) {
					GameObject go = new GameObject( typeof( T ).Name );
					found = go.AddComponent<T>();
					UnityEngine.Object.DontDestroyOnLoad( go );
				}
				return found;
			}
		}
	}
}

public enum MovieState { START, FINISH, CLOSE, FAILED }

public delegate void MovieEventHandler( string movietype, MovieState state, object log );

public static class AdUtility {
	public static bool IsAd => true;
}

public class AdManager : MonoBehaviour {
	public static AdManager Instance => AdExtension.Singleton<AdManager>.Instance;

	public bool initialized { get; private set; }
	// The banners and rectangles shown, by name.
	public HashSet<string> shown { get; } = new HashSet<string>();

	public void Init() { initialized = true; }
	public void BannerShow( string name ) { shown.Add( name ); }
	public void BannerHide( string name ) { shown.Remove( name ); }
	public void RectanShow( string name ) { shown.Add( name ); }
	public void RectangleHide( string name ) { shown.Remove( name ); }
}

public class AdInterstitial : MonoBehaviour {
	public static AdInterstitial Instance => AdExtension.Singleton<AdInterstitial>.Instance;

	public static bool IsMovie { get; set; }
	// Holds the next interstitial off (set before the player leaves for another app).
	public static bool IsExclusion { get; set; }
	public static event MovieEventHandler OnMovieEvent;

	// What was shown, in order: "interstitial", "stage_select", "movie".
	public List<string> shown { get; } = new List<string>();

	public void InterstitialShow() {
		if( IsExclusion ) {
			IsExclusion = false;
			return;
		}
		shown.Add( "interstitial" );
	}

	public void StageSelectAdShow() { shown.Add( "stage_select" ); }

	public void MovieShow() {
		shown.Add( "movie" );
		StartCoroutine( MovieEnd() );
	}

	public void MovieDispose() { IsMovie = false; }

	IEnumerator MovieEnd() {
		yield return null;
		IsMovie = false;
		OnMovieEvent?.Invoke( "movie", MovieState.FINISH, null );
	}
}
