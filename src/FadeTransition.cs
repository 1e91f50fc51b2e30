using System;
using UnityEngine;

/// <summary>
/// Fades an IFadable from the alpha it has when the transition begins to a target alpha, through an
/// iTween.ValueTo on the target's object that ignores the time scale like the other view tweens.
/// </summary>
public class FadeTransition : Transition
{
	private IFadable target;
	private float alpha;
	private float time;
	private iTween.EaseType easeType;

	public static Transition Instantiate(IFadable target, float alpha, float time, iTween.EaseType easeType)
	{
		FadeTransition t = new FadeTransition();
		t.target = target;
		t.alpha = alpha;
		t.time = time;
		t.easeType = easeType;
		return t;
	}

	protected override void Run()
	{
		Component owner = target as Component;
		if ((object)owner == null)
		{
			target.SetAlpha(alpha);
			Complete();
			return;
		}
		RunTween(iTween.ValueTo, owner ? owner.gameObject : null, iTween.Hash("from", target.GetAlpha(), "to", alpha, "time", time, "easetype", easeType, "ignoretimescale", true, "onupdate", (Action<object>)(x => target.SetAlpha((float)x))));
	}
}
