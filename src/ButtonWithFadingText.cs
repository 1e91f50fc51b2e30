/*
 * Fades a SpriteText's alpha to 1 or 0. ShowText and HideText go through FadeTo, which either sets
 * the alpha at once or records the start alpha and time; Update then lerps the alpha each frame
 * until progress reaches 1. With no text, every call does nothing.
 */
using UnityEngine;

/// <summary>
/// A button's label that fades in and out over FadeDuration seconds of real time, so it also fades
/// while the game is paused.
/// </summary>
public class ButtonWithFadingText : MonoBehaviour
{
	public SpriteText text;

	[SerializeField]
	private float fadeDuration = 0.2f;

	private bool isFading;
	private float fromAlpha;
	private float toAlpha;
	private float fadeStart;

	public float FadeDuration
	{
		get { return fadeDuration; }
		set { fadeDuration = value; }
	}

	public string Text
	{
		get { return text != null ? text.Text : string.Empty; }
		set
		{
			if (text != null)
			{
				text.Text = value;
			}
		}
	}

	public void ShowText()
	{
		ShowText(false);
	}

	public void HideText()
	{
		HideText(false);
	}

	public virtual void ShowText(bool showImmediately)
	{
		FadeTo(1.0f, showImmediately);
	}

	public virtual void HideText(bool hideImmediately)
	{
		FadeTo(0.0f, hideImmediately);
	}

	private void FadeTo(float alpha, bool immediately)
	{
		if (text == null)
		{
			return;
		}
		// A zero or negative duration sets the alpha at once, which also keeps Update from
		// dividing by it.
		if (immediately || fadeDuration <= 0)
		{
			isFading = false;
			SetAlpha(alpha);
			return;
		}
		isFading = true;
		// Starting from the current alpha lets a hide that cuts into a show carry on from where
		// the show left off.
		fromAlpha = text.Color.a;
		toAlpha = alpha;
		fadeStart = Time.realtimeSinceStartup;
	}

	private void Update()
	{
		if (!isFading || text == null)
		{
			return;
		}
		// With duration 0.2, a hide from alpha 1 read 0.1 s later gives progress 0.5 and alpha
		// 0.5.
		float progress = Mathf.Clamp01((Time.realtimeSinceStartup - fadeStart) / fadeDuration);
		SetAlpha(Mathf.Lerp(fromAlpha, toAlpha, progress));
		if (progress >= 1.0f)
		{
			isFading = false;
		}
	}

	private void SetAlpha(float alpha)
	{
		Color color = text.Color;
		color.a = alpha;
		text.Color = color;
	}
}
