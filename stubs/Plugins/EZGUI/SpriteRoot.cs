// Stand-in for the sprite classes of the EZ GUI / SpriteManager 2 plug-in: colour, size and named animations of a sprite.
using System;
using UnityEngine;

[Serializable]
public class UVAnimation
{
	public string name;
	public int frameCount = 1;
	public float framerate = 10f;
	public int loopCycles;

	public float GetLength()
	{
		return framerate > 0f ? frameCount / framerate : 0f;
	}

	public float GetDuration()
	{
		return loopCycles < 0 ? -1f : GetLength() * (loopCycles + 1);
	}
}

public class SpriteRoot : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 offset;
	public bool autoResize;
	public float width;
	public float height;

	public Color Color
	{
		get { return color; }
		set { SetColor(value); }
	}

	public void SetColor(Color c)
	{
		color = c;
		Renderer r = renderer;
		if (r != null)
		{
			r.material.color = c;
		}
	}

	/// <summary>
	/// Only stores the numbers, unlike SpriteManager 2, which also rebuilds the sprite's mesh to
	/// the new size.
	/// </summary>
	public void SetSize(float width, float height)
	{
		this.width = width;
		this.height = height;
	}
}

public class AutoSpriteBase : SpriteRoot
{
	public UVAnimation[] animations = new UVAnimation[0];
	private UVAnimation curAnim;

	public void PlayAnim(int index)
	{
		curAnim = index >= 0 && index < animations.Length && animations[index] != null ? animations[index] : new UVAnimation { name = index.ToString() };
	}

	public void PlayAnim(string name)
	{
		foreach (UVAnimation anim in animations)
		{
			if (anim != null && anim.name == name)
			{
				curAnim = anim;
				return;
			}
		}
		curAnim = new UVAnimation { name = name };
	}

	public void StopAnim()
	{
		curAnim = null;
	}

	public UVAnimation GetCurAnim()
	{
		return curAnim;
	}
}

public class PackedSprite : AutoSpriteBase
{
}
