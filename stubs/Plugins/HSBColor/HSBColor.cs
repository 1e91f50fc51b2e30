// Stand-in for the HSBColor helper: hue, saturation and brightness of a Color, and back.
using UnityEngine;

public struct HSBColor
{
	public float h;
	public float s;
	public float b;
	public float a;

	public HSBColor(Color col)
	{
		float max = Mathf.Max(col.r, Mathf.Max(col.g, col.b));
		float min = Mathf.Min(col.r, Mathf.Min(col.g, col.b));
		float delta = max - min;
		h = 0f;
		if (delta > 0f)
		{
			if (max == col.r)
			{
				h = (col.g - col.b) / delta;
			}
			else if (max == col.g)
			{
				h = (col.b - col.r) / delta + 2f;
			}
			else
			{
				h = (col.r - col.g) / delta + 4f;
			}
			h /= 6f;
			if (h < 0f)
			{
				h += 1f;
			}
		}
		s = max > 0f ? delta / max : 0f;
		b = max;
		a = col.a;
	}

	public Color ToColor()
	{
		if (s <= 0f)
		{
			return new Color(b, b, b, a);
		}
		float sector = (h - Mathf.Floor(h)) * 6f;
		int i = (int)sector % 6;
		float f = sector - (int)sector;
		float p = b * (1f - s);
		float q = b * (1f - s * f);
		float t = b * (1f - s * (1f - f));
		switch (i)
		{
			case 0: return new Color(b, t, p, a);
			case 1: return new Color(q, b, p, a);
			case 2: return new Color(p, b, t, a);
			case 3: return new Color(p, q, b, a);
			case 4: return new Color(t, p, b, a);
			default: return new Color(b, p, q, a);
		}
	}
}
