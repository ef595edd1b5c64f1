using System.Collections;
using UnityEngine;

/// <summary>
/// The dialogue window: shows a line letter by letter, or at once when skipped, and keeps the
/// line's gimmick for the tap that showed it.
/// </summary>
public class UI_Text : MonoBehaviour {

	public UILabel text_labels;

	// 一文字ごとの待ち時間
	public float scroll_time = 0.05f;

	public bool text_completed { get; set; }
	public string text_gimmic { get; set; } = string.Empty;
	public TextEvent now_event { get; set; }

	// The scroll runs on whoever starts it, so it is stopped by its number: StopScroll and each new
	// scroll move the number on, and a scroll whose number has passed ends itself.
	private int scroll_num;

	// 字送り表示
	public IEnumerator TextScrollShow( UILabel label, TextEvent text_event, int text_num ) {
		return Scroll( label, text_event.parameters[text_num], ++scroll_num );
	}

	private IEnumerator Scroll( UILabel label, TextParameter line, int num ) {
		text_completed = false;
		text_gimmic = line.gimmic;
		label.text = string.Empty;

		foreach( char c in line.text ) {
			label.text += c;
			yield return new WaitForSeconds( scroll_time );
			if( num != scroll_num ) {
				yield break;
			}
		}
		text_completed = true;
	}

	// 字送りを飛ばして全文表示
	public void TextSkipShow( UILabel label, TextEvent text_event, int text_num ) {
		StopScroll();
		TextParameter line = text_event.parameters[text_num];
		text_gimmic = line.gimmic;
		label.text = line.text;
		text_completed = true;
	}

	// 字送り停止
	public void StopScroll() {
		scroll_num++;
	}
}
