// Stand-in for the audio toolkit's AudioController: the static calls that the game's scripts make.
// It plays nothing; it keeps what is playing (the sounds by name, the music, the category volumes,
// paused or not), so IsPlaying answers from it. It lives on across scene loads.
using System.Collections.Generic;
using UnityEngine;

public class AudioController : SingletonMonoBehaviour<AudioController> {
	readonly HashSet<string> sounds = new HashSet<string>();
	readonly Dictionary<string, float> volumes = new Dictionary<string, float>();

	public string music { get; private set; } = string.Empty;
	public bool paused { get; private set; }
	// Every sound started, in order, for the host to show.
	public List<string> started { get; } = new List<string>();

	public float GetCategoryVolume( string category ) => volumes.TryGetValue( category, out float v ) ? v : 1f;

	public static void Play( string name ) {
		Instance.sounds.Add( name );
		Instance.started.Add( name );
	}

	public static void Stop( string name ) { Instance.sounds.Remove( name ); }
	public static void Stop( string name, float fade_out ) { Stop( name ); }
	public static bool IsPlaying( string name ) => Instance.sounds.Contains( name ) || Instance.music == name;

	public static void PlayMusic( string name ) {
		Instance.music = name;
		Instance.started.Add( name );
	}

	public static void StopMusic() { Instance.music = string.Empty; }
	public static void StopMusic( float fade_out ) { StopMusic(); }
	public static void SetCategoryVolume( string category, float volume ) { Instance.volumes[category] = volume; }
	public static void PauseAll() { Instance.paused = true; }
	public static void PauseAll( float fade_out ) { PauseAll(); }
	public static void UnpauseAll() { Instance.paused = false; }
	public static void UnpauseAll( float fade_in ) { UnpauseAll(); }
}
