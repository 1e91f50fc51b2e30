/*
 * Shows and hides a view by moving it between its local position at Awake and that position plus
 * hiddenOffset. Base and move transitions run in the same serial order as in ScaleView, and the
 * completion handlers set the position to its end point.
 */
using UnityEngine;

public class SlideView : View
{
	[SerializeField]
	Vector3 hiddenOffset;

    protected Vector3 displayedPosition;
    protected Vector3 hiddenPosition;
	
	[SerializeField]
	iTween.EaseType easeType = iTween.EaseType.spring;
	
	[SerializeField]
	float time = 0.25f;
	
	protected override void Awake()
	{
		base.Awake();
		// Captured at Awake, so the position set in the editor is the displayed one: displayed
		// (0,0,0) with offset (0,-10,0) hides at (0,-10,0).
		displayedPosition = transform.localPosition;
		hiddenPosition = displayedPosition + hiddenOffset;
	}
	
	protected override Transition GetInternalDisplayTransition()
	{
		return Transition.S( base.GetInternalDisplayTransition(), Transition.T( iTween.MoveTo, gameObject, iTween.Hash( "position", displayedPosition, "time", time, "easeType", easeType, "ignoretimescale", true, "islocal", true ) ) ) ;
	}
	
	protected override Transition GetInternalHideTransition()
	{
		return Transition.S( Transition.T( iTween.MoveTo, gameObject, iTween.Hash( "position", hiddenPosition, "time", time, "easeType", easeType, "ignoretimescale", true, "islocal", true ) ), base.GetInternalHideTransition() );
	}
	
	protected override void DisplayTransitionComplete()
	{
		base.DisplayTransitionComplete();

		transform.localPosition = displayedPosition;
	}
	
	protected override void HideTransitionComplete()
	{
		base.HideTransitionComplete();

		transform.localPosition = hiddenPosition;
	}
}
