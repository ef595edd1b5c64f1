// Stand-in for the NGUI user-interface kit: the widgets, tweens and layout parts that the game's
// scripts call, with only the members they use. Nothing is drawn; the values are kept, and the
// tweens run frame by frame in the engine stand-in's time.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public float alpha = 1f;
	public Color color = Color.white;
	public Pivot pivot = Pivot.Center;
	public Vector2 localSize;
}

public class UILabel : UIWidget {
	public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

	public string text = string.Empty;
	public Overflow overflowMethod;

	public void ResizeCollider() { }
}

public class UI2DSprite : UIWidget {
	public class AnchorPoint {
		public int absolute;
	}

	public Sprite sprite2D;
	public AnchorPoint topAnchor = new AnchorPoint();
	public AnchorPoint bottomAnchor = new AnchorPoint();
}

public class UISpriteData {
	public string name;
}

public class UISprite : UIWidget {
	public string spriteName = string.Empty;

	public UISpriteData GetAtlasSprite() => new UISpriteData { name = spriteName };
}

public class UIGrid : MonoBehaviour {
	public float cellHeight;
}

public class UIScrollView : MonoBehaviour {
	public void ResetPosition() { }
}

// A tween runs from its start to its end over duration seconds, forward or back, one frame at a time.
public abstract class UITweener : MonoBehaviour {
	public float duration = 1f;
	float factor;
	int direction;

	public void PlayForward() { direction = 1; }
	public void PlayReverse() { direction = -1; }
	public void ResetToBeginning() { factor = 0f; Apply( 0f ); }

	void Update() {
		if( direction != 0 ) {
			factor = Mathf.Clamp01( factor + direction * Time.deltaTime / duration );
			Apply( factor );
			if( factor == 0f || factor == 1f ) {
				direction = 0;
			}
		}
	}

	protected abstract void Apply( float f );
}

public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;

	protected override void Apply( float f ) {
		UIWidget widget = GetComponent<UIWidget>();
		if( widget != null ) {
			widget.alpha = from + ( to - from ) * f;
		}
	}
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void Apply( float f ) { transform.localPosition = from + ( to - from ) * f; }
}
