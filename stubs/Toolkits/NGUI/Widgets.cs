// Stands in for NGUI's widgets and panels: UIRect, UIWidget, UILabel, UIBasicSprite, UISprite,
// UIAtlas (+ UISpriteData), UIPanel and UIRoot. Nothing is drawn; they keep what the scripts set
// and read back (text, sprite names, colour and alpha, sizes, depth). A widget is centred on its
// object; a label's printed size is worked out from its text and font size. Art is not here, so a
// sprite with no atlas set gets a blank one, which holds no sprite names until it is given some.
using System.Collections.Generic;
using UnityEngine;

public class UIRect : MonoBehaviour
{
	float _alpha = 1f;

	public virtual float alpha
	{
		get { return _alpha; }
		set { _alpha = value; }
	}

	// Bottom-left, top-left, top-right, bottom-right, in world space.
	public virtual Vector3[] worldCorners
	{
		get
		{
			var p = transform.position;
			return new[] { p, p, p, p };
		}
	}
}

public class UIWidget : UIRect
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;

	public override float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public Vector2 localSize
	{
		get { return new Vector2(width, height); }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	public override Vector3[] worldCorners
	{
		get
		{
			float x = width * 0.5f, y = height * 0.5f;
			var m = transform.localToWorldMatrix;
			return new[]
			{
				m.MultiplyPoint(new Vector3(-x, -y, 0f)),
				m.MultiplyPoint(new Vector3(-x, y, 0f)),
				m.MultiplyPoint(new Vector3(x, y, 0f)),
				m.MultiplyPoint(new Vector3(x, -y, 0f)),
			};
		}
	}
}

public class UILabel : UIWidget
{
	string _text = "";

	public int fontSize = 16;
	public Font trueTypeFont;

	public string text
	{
		get { return _text; }
		set { _text = value ?? ""; }
	}

	// One line per line of the text, fontSize high; a wide (CJK) character is fontSize wide and
	// any other half that.
	public Vector2 printedSize
	{
		get
		{
			var lines = _text.Split('\n');
			float widest = 0f;
			foreach (var line in lines)
			{
				float w = 0f;
				foreach (char c in line)
					w += c >= 0x1100 ? fontSize : fontSize * 0.5f;
				widest = Mathf.Max(widest, w);
			}
			return new Vector2(widest, _text.Length == 0 ? 0f : lines.Length * fontSize);
		}
	}
}

public class UIBasicSprite : UIWidget
{
	float _fillAmount = 1f;

	public float fillAmount
	{
		get { return _fillAmount; }
		set { _fillAmount = Mathf.Clamp01(value); }
	}
}

public class UISprite : UIBasicSprite
{
	UIAtlas _atlas;

	public string spriteName = "";

	public UIAtlas atlas
	{
		get
		{
			if (_atlas == null)
				_atlas = Resources.Load<GameObject>("Atlas").GetComponent<UIAtlas>();
			return _atlas;
		}
		set { _atlas = value; }
	}
}

// What an atlas answers for one of its sprites.
public class UISpriteData
{
	public string name;
}

public class UIAtlas : MonoBehaviour
{
	// The names of the sprites the atlas holds (a stand-in internal: the art would give them).
	public List<string> spriteNames = new List<string>();

	public UISpriteData GetSprite(string name)
	{
		return spriteNames.Contains(name) ? new UISpriteData { name = name } : null;
	}
}

public class UIPanel : UIRect
{
	public int depth;
}

public class UIRoot : MonoBehaviour
{
	public int minimumHeight = 320;

	// The root keeps the screen's own pixels, so its height is the screen's.
	public int activeHeight
	{
		get { return Screen.height; }
	}
}
