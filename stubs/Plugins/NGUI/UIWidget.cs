// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite) and UIAtlas: their text, colour, alpha, sprite and fill as plain state.
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}
}

public class UILabel : UIWidget {
	public string text = "";
}

public class UISprite : UIWidget {
	public UIAtlas atlas;
	public string spriteName;
	float mFillAmount = 1f;

	public float fillAmount {
		get { return mFillAmount; }
		set { mFillAmount = Mathf.Clamp01(value); }
	}

	// as NGUI: the widget stands on whole pixels (its size would come from the atlas' art, which there is none of)
	public void MakePixelPerfect() {
		var p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}
}

// the sprites' art is not here: an atlas is only what a sprite refers to
public class UIAtlas : MonoBehaviour {
}
