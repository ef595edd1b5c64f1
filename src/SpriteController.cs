using UnityEngine;

/// <summary>
/// Shows one sprite of its list on the SpriteRenderer beside it.
/// </summary>
public class SpriteController : MonoBehaviour {
	public Sprite[] sprites;

	public void ChangeNum( int num ) {
		GetComponent<SpriteRenderer>().sprite = sprites[num];
	}
}
