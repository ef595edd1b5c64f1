using System.Collections.Generic;
using UnityEngine;

// 話者( 立絵を持つ話者はいない ) End はイベントの区切り
public enum SelectCharacter {
	None,
	End
}

// 立絵の出し方
public enum SelectSituation {
	None,
	Single_Left,
	Single_Right,
	Single_Center,
	Multi_Left,
	Multi_Right,
	Multi_Center,
	TextOnly
}

/// <summary>
/// A named run of text lines. TextShow starts it at an index; the entry after a last line has the
/// character End.
/// </summary>
[System.Serializable]
public class TextEvent {
	public string event_name;
	public List<TextParameter> parameters = new List<TextParameter>();
}

// 一行分の設定
[System.Serializable]
public class TextParameter {
	public SelectCharacter character;
	public int text_position;
	public SelectSituation situation;
	public Color text_color = Color.white;
	public Sprite face;
	public string text = string.Empty;
	public string gimmic = string.Empty;
}
