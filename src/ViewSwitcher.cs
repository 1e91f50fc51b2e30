/*
 * Tracks the current view and builds transitions that hide it and display another, either in
 * parallel or in sequence. The current view changes only when the built transition begins, through
 * its data payload, so a transition that is built but never started leaves it unchanged.
 */
using System;

public class ViewSwitcher
{
	private View currentView;
	
	public View CurrentView
	{
		get
		{
			return currentView;
		}
	}
	
	public ViewSwitcher( View initialView )
	{
		currentView = initialView;
	}
	
	public Transition GetViewSwitchTransition( View nextView )
	{	
		return GetViewSwitchTransition( nextView, false );
	}
	
	public Transition GetViewSwitchTransition( View nextView, bool serialTransition )
	{
		// Asking for the view that is already current just displays it again, without hiding it.
		if( currentView && currentView == nextView )
		{
			UnityEngine.Debug.Log( "SAME VIEW" );
			return currentView.GetDisplayTransition();
		}

		Transition displayTransition = nextView ? nextView.GetDisplayTransition() : null;
		Transition hideTransition = currentView ? currentView.GetHideTransition() : null;

		Transition t;
		if( serialTransition )
		{
			t = Transition.S(hideTransition, displayTransition );
		}
		else
		{
			t = Transition.P( hideTransition, displayTransition );
		}
		
		t.Data = nextView;
		t.TransitionBeganWithData += TransitionBeganWithData;
		
		return t;
	}
	
	private void TransitionBeganWithData( Object o )
	{
		currentView = (View)o;
	}
}
