// Stand-in for the EZ GUI / SpriteManager 2 SpriteText: text, colour and character size, centred on its object.
using UnityEngine;

public class SpriteText : MonoBehaviour
{
	public Color color = Color.white;
	public float characterSize = 1f;
	[SerializeField]
	private string text = string.Empty;

	public string Text
	{
		get { return text; }
		set { text = value ?? string.Empty; }
	}

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public float TotalWidth
	{
		get
		{
			int widest = 0;
			foreach (string line in text.Split('\n'))
			{
				if (line.Length > widest)
				{
					widest = line.Length;
				}
			}
			// Longest line's character count times characterSize; EZ GUI measures glyph widths
			// from the font instead.
			return widest * characterSize;
		}
	}

	public Vector3 TopLeft
	{
		get { return new Vector3(-TotalWidth / 2f, text.Split('\n').Length * characterSize / 2f, 0f); }
	}

	public void SetColor(Color c)
	{
		color = c;
	}

	public void SetCharacterSize(float size)
	{
		characterSize = size;
	}

	public void SetFont(TextAsset newFont, Material fontMaterial)
	{
		Renderer r = renderer;
		if (r != null && fontMaterial != null)
		{
			r.material = fontMaterial;
		}
	}
}
