// Stand-in for NGUI's widgets (UIWidget, UILabel, UISprite) and UIAtlas: their text, colour, alpha, sprite and fill as plain state.
using System.Collections.Generic;
using UnityEngine;

public class UIWidget : MonoBehaviour {
	public Color color = Color.white;

	public float alpha {
		get { return color.a; }
		set { color.a = value; }
	}

	public virtual void MakePixelPerfect() { }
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

	// as NGUI: the widget's scale becomes the sprite's size in pixels, its position whole pixels
	public override void MakePixelPerfect() {
		var sprite = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sprite == null) return;
		transform.localScale = new Vector3(sprite.width, sprite.height, 1f);
		var p = transform.localPosition;
		transform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), p.z);
	}
}

public class UIAtlas : MonoBehaviour {
	[System.Serializable]
	public class Sprite {
		public string name;
		public int width, height;
	}

	public List<Sprite> spriteList = new List<Sprite>();

	public Sprite GetSprite(string name) {
		return string.IsNullOrEmpty(name) ? null : spriteList.Find(s => s.name == name);
	}
}
