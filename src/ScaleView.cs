/*
 * Shows and hides a view by tweening its local scale between displayScale and hideScale. On
 * display the base transition runs before the scale-up; on hide the scale-down runs before the
 * base transition. The completion handlers then set the scale to its end value directly, whatever
 * the tween reached.
 */
using UnityEngine;

public class ScaleView : View
{
	[SerializeField]
	iTween.EaseType displayEaseType = iTween.EaseType.spring;
	[SerializeField]
	iTween.EaseType hideEaseType = iTween.EaseType.spring;
	
	[SerializeField]
	float displayTime = 1;
	[SerializeField]
	float hideTime = 1;
	
	[SerializeField]
	Vector3 displayScale = Vector3.one;
	[SerializeField]
	Vector3 hideScale = Vector3.zero;

    protected Vector3 displayedPosition;
    protected Vector3 hiddenPosition;
	
	protected override Transition GetInternalDisplayTransition()
	{
		// ignoretimescale lets the tween keep running while the game's time scale is zero, such as
		// during a pause.
		return Transition.S( base.GetInternalDisplayTransition(), Transition.T( iTween.ScaleTo, gameObject, iTween.Hash( "scale", displayScale, "time", displayTime, "easeType", displayEaseType, "ignoretimescale", true, "islocal", true ) ) ) ;
	}
	
	protected override Transition GetInternalHideTransition()
	{
		return Transition.S( Transition.T( iTween.ScaleTo, gameObject, iTween.Hash( "scale", hideScale, "time", hideTime, "easeType", hideEaseType, "ignoretimescale", true, "islocal", true ) ), base.GetInternalHideTransition() );
	}
	
	protected override void DisplayTransitionComplete()
	{
		base.DisplayTransitionComplete();
		
		transform.localScale = displayScale;
	}
	
	protected override void HideTransitionComplete()
	{
		base.HideTransitionComplete();
		
		transform.localScale = hideScale;
	}
}
