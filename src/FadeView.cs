/*
 * Fades a view in and out through one alpha value applied to all its sprites. Display and hide
 * build FadeTransition tweens toward 1 or 0 over fadeTime, and each completion handler then sets
 * alpha to the exact end value.
 */
using UnityEngine;

public class FadeView : View, IFadable
{
	[SerializeField]
	private SpriteRoot[] sprites;
	
	[SerializeField]
	private float fadeTime = 0.1f;
	
	private float alpha = 1.0f;
	
	protected override Transition GetInternalDisplayTransition()
	{
		return FadeTransition.Instantiate(this, 1.0f, fadeTime, iTween.EaseType.easeInOutQuad);
	}
	
	protected override Transition GetInternalHideTransition()
	{
		return FadeTransition.Instantiate(this, 0, fadeTime, iTween.EaseType.easeInOutQuad);
	}
	
	protected override void DisplayTransitionComplete()
	{
		base.DisplayTransitionComplete();
		
		SetAlpha(1.0f);
	}
	
	protected override void HideTransitionComplete()
	{
		base.HideTransitionComplete();
		
		SetAlpha(0);
	}	
	
	/// <summary>
	/// Stores the value for GetAlpha and tints every sprite pure white at that alpha, so any RGB
	/// tint on the sprites is replaced.
	/// </summary>
	public virtual void SetAlpha(float alpha)	
	{
		this.alpha = alpha;
		for (int i = 0, n = sprites.Length; i < n; ++i)
		{
			sprites[i].Color = new Color(1.0f, 1.0f, 1.0f, alpha);
		}
	}
	
	public virtual float GetAlpha()
	{
		return alpha;
	}
}
