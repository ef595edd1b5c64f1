/*
 * Keeps the left, right and center portrait slots and the speaker each one last showed, so that a
 * face change also reaches the portraits already on screen. CharacterFace stores a face for each
 * speaker and updates the active slots that show that speaker. CharacterShow picks a slot from the
 * position and gives it the stored face. CharacterHide turns slots off without forgetting their
 * speaker.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The portraits beside the dialogue window, at left, right and center.
/// </summary>
public class UI_Character : MonoBehaviour {

	public UI2DSprite chara_left;
	public UI2DSprite chara_right;
	public UI2DSprite chara_center;

	/// <summary>
	/// The last face set for each speaker; for a speaker never given one, TryGetValue leaves null,
	/// so the slot shows no sprite.
	/// </summary>
	private readonly Dictionary<SelectCharacter, Sprite> faces = new Dictionary<SelectCharacter, Sprite>();
	/// <summary>
	/// Each slot's speaker stays here after it is hidden, which is why CharacterFace also checks
	/// that the slot is active.
	/// </summary>
	private readonly Dictionary<UI2DSprite, SelectCharacter> showing = new Dictionary<UI2DSprite, SelectCharacter>();

	public string CharacterName( SelectCharacter chara ) {
		return chara == SelectCharacter.None ? string.Empty : chara.ToString();
	}

	// 話者ごとの文字色( 色を持つ話者はいない )
	public Color GetCharacterColor( SelectCharacter chara ) {
		return Color.white;
	}

	// 表情の変更
	public void CharacterFace( SelectCharacter chara, Sprite face ) {
		faces[chara] = face;
		foreach( KeyValuePair<UI2DSprite, SelectCharacter> shown in showing ) {
			if( shown.Value == chara && shown.Key.gameObject.activeSelf ) {
				shown.Key.sprite2D = face;
			}
		}
	}

	// 立絵表示( None と TextOnly は出さない )
	public void CharacterShow( SelectCharacter chara, string position ) {
		UI2DSprite sprite = null;

		// Only the exact strings "Left", "Right" and "Center" pick a slot; any other position
		// leaves sprite null, and nothing is shown or recorded.
		switch( position ) {
			case "Left":
				sprite = chara_left;
				break;

			case "Right":
				sprite = chara_right;
				break;

			case "Center":
				sprite = chara_center;
				break;
		}

		if( sprite != null ) {
			faces.TryGetValue( chara, out Sprite face );
			sprite.sprite2D = face;
			sprite.gameObject.SetActive( true );
			showing[sprite] = chara;
		}
	}

	// 立絵非表示
	public void CharacterHide( string position ) {
		// "all" matches every branch, so all three slots are hidden.
		if( position == "all" || position == "left" ) {
			chara_left.gameObject.SetActive( false );
		}
		if( position == "all" || position == "right" ) {
			chara_right.gameObject.SetActive( false );
		}
		if( position == "all" || position == "center" ) {
			chara_center.gameObject.SetActive( false );
		}
	}
}
