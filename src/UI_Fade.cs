using System.Collections;
using UnityEngine;

/// <summary>
/// A cover faded over time: FadeIn takes its widget's alpha to 1, FadeOut to 0.
/// </summary>
public class UI_Fade : MonoBehaviour {

	// アルファを即時設定
	public void Init( float alpha ) {
		GetComponent<UIWidget>().alpha = alpha;
	}

	// フェードイン
	public IEnumerator FadeIn( float time, float from = 0f ) {
		return Fade( from, 1f, time );
	}

	// フェードアウト
	public IEnumerator FadeOut( float time, float from = 1f ) {
		return Fade( from, 0f, time );
	}

	private IEnumerator Fade( float from, float to, float time ) {
		UIWidget widget = GetComponent<UIWidget>();
		widget.alpha = from;

		for( float t = 0f; t < time; t += Time.deltaTime ) {
			widget.alpha = from + ( to - from ) * t / time;
			yield return null;
		}
		widget.alpha = to;
	}
}
