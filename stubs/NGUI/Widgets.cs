// Stands in for NGUI's widgets (UIRect, UIWidget, UISprite, UITexture, UILabel, UIPanel, UIAtlas, UIFont, UIDrawCall).
using System.Collections.Generic;
using UnityEngine;

public abstract class UIRect : MonoBehaviour {
	public abstract float alpha { get; set; }
}

public class UIWidget : UIRect {
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Color color = Color.white;
	public int depth;
	public int width = 100;
	public int height = 100;
	public Pivot pivot = Pivot.Center;

	public override float alpha { get { return color.a; } set { Color c = color; c.a = value; color = c; } }
	public Vector2 localSize { get { return new Vector2(width, height); } }

	public UIPanel panel { get { return NGUITools.FindInParents<UIPanel>(gameObject); } }

	// Snaps the widget to whole pixels; subclasses also take their natural size.
	public virtual void MakePixelPerfect() {
		Vector3 p = transform.localPosition;
		// Only the position is rounded here, while NGUI's UIWidget also resets the local scale to
		// one on each axis, keeping its sign.
		transform.localPosition = new Vector3(System.MathF.Round(p.x), System.MathF.Round(p.y), System.MathF.Round(p.z));
	}
}

public class UIBasicSprite : UIWidget {
	public float fillAmount = 1f;
}

public class UISpriteData {
	public string name;
	public int width;
	public int height;
}

public class UIAtlas : MonoBehaviour {
	public List<UISpriteData> spriteList = new List<UISpriteData>();

	public UISpriteData GetSprite(string name) {
		return spriteList.Find(s => s.name == name);
	}
}

public class UIFont : MonoBehaviour {
}

public class UISprite : UIBasicSprite {
	public UIAtlas atlas;
	public string spriteName;

	public override void MakePixelPerfect() {
		base.MakePixelPerfect();
		UISpriteData sd = atlas != null ? atlas.GetSprite(spriteName) : null;
		if (sd != null) { width = sd.width; height = sd.height; }
	}
}

public class UITexture : UIBasicSprite {
	public Texture mainTexture;
	public Material material;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);

	public Shader shader { get { return material != null ? material.shader : null; } }

	public override void MakePixelPerfect() {
		base.MakePixelPerfect();
		if (mainTexture != null) { width = mainTexture.width; height = mainTexture.height; }
	}
}

public class UILabel : UIWidget {
	public enum Effect { None, Shadow, Outline }

	string mText = "";
	public UIFont bitmapFont;
	public Font trueTypeFont;
	public int fontSize = 16;
	public int maxLineCount;
	public bool multiLine = true;
	public Effect effectStyle;
	public bool autoResizeBoxCollider;

	public string text {
		get { return mText; }
		set { mText = value ?? ""; MarkAsChanged(); }
	}

	public override void MakePixelPerfect() {
		base.MakePixelPerfect();
		FitText();
	}

	public void MarkAsChanged() {
		if (autoResizeBoxCollider) ResizeCollider();
	}

	public void ResizeCollider() {
		BoxCollider box = GetComponent<BoxCollider>();
		if (box == null) return;
		FitText();
		box.size = new Vector3(width, height, 0f);
	}

	// Sizes the label to its text: half the font size per narrow character, a full one per wide
	// character, one font size per line; colour tags like [ff0000] and [-] take no room.
	void FitText() {
		string[] lines = System.Text.RegularExpressions.Regex.Replace(mText, @"\[([0-9a-fA-F]{6}|-)\]", "").Split('\n');
		int w = 0;
		foreach (string line in lines) {
			int lw = 0;
			// NGUI's UILabel measures each glyph of its font, whereas this stub only estimates the
			// width from character codes.
			foreach (char ch in line) lw += ch < 128 ? fontSize / 2 : fontSize;
			w = System.Math.Max(w, lw);
		}
		width = w;
		height = lines.Length * fontSize;
	}
}

public class UIPanel : UIRect {
	float mAlpha = 1f;
	public Vector4 clipRange;

	public override float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}

public class UIDrawCall : MonoBehaviour {
	public enum Clipping { None, AlphaClip, SoftClip }
}
