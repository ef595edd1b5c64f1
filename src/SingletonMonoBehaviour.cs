using UnityEngine;

/// <summary>
/// Instance is the scene's one T, looked up again once the one it had is gone with its scene.
/// </summary>
public class SingletonMonoBehaviour<T> : MonoBehaviour where T : MonoBehaviour {
	private static T instance;

	public static T Instance {
		get {
			if( instance == null ) {
				instance = (T)FindObjectOfType( typeof( T ) );
			}
			return instance;
		}
	}
}
