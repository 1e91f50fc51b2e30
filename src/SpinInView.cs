/*
 * Runs a full 360-degree turn about z alongside the inherited slide-in, so the view spins as it
 * arrives; hiding is unchanged.
 */
using UnityEngine;

public class SpinInView : SlideView
{
	protected override Transition GetInternalDisplayTransition()
	{
		return Transition.P(
			base.GetInternalDisplayTransition(),
			Transition.T( iTween.RotateAdd, gameObject, iTween.Hash( 
			"amount", new Vector3( 0, 0, -360 ),
			"time", 0.5f, 
			"easetype", iTween.EaseType.easeInOutQuad ) ) );
	}
}
