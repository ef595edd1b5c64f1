using UnityEngine;

/// <summary>
/// Shows one sprite of its list on the UI2DSprite beside it.
/// </summary>
public class UI_SpriteController : MonoBehaviour {
	public Sprite[] sprites;

	public void ChangeNum( int num ) {
		GetComponent<UI2DSprite>().sprite2D = sprites[num];
	}
}
