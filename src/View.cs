/*
 * Base for screen views: holds a display state and turns child renderers on or off as the view is
 * shown or hidden. A change happens either at once through Display and Hide, or through a
 * Transition from GetDisplayTransition or GetHideTransition whose began and complete events drive
 * the same handlers. Subclasses add animation by overriding the GetInternal methods and extending
 * the handlers. Renderers are gathered in Start, so showing or hiding before Start changes the
 * state but toggles no renderers.
 */
using UnityEngine;
using System.Collections.Generic;

public class View : MonoBehaviour
{
	public enum DisplayState
	{
		Displaying,
		Displayed,
		Hiding,
		Hidden
	}
	
	public DisplayState CurrentDisplayState { get { return currentDisplayState; } }
    public bool IsDisplaying { get { return currentDisplayState == DisplayState.Displayed || currentDisplayState == DisplayState.Displaying; } }

    [SerializeField]
	bool isTracked;
	[SerializeField]
	bool hideOnInit = true;
	[SerializeField]
	bool keepActive;

	/// <summary>
	/// Starts as Displayed, so a view with hideOnInit off counts as showing from the outset.
	/// </summary>
	DisplayState currentDisplayState = DisplayState.Displayed;

	bool inited;
	Renderer[] renderers;
    protected Dictionary<string,string> viewAnalyticsParams = new Dictionary<string,string>();
	
	protected virtual void Awake()
	{
		inited = true;
	}

	
	protected virtual void Start()
	{
		// Gathered once here, so renderers added under the view later are not toggled.
		renderers = GetComponentsInChildren<Renderer>();
		if( hideOnInit )
		{
			Hide();
		}
	}
	
	/**
	 * Display 
	 */
	public Transition GetDisplayTransition()
	{
		// inited is set in Awake, so this logs when a transition is requested before the view's
		// Awake has run.
		if ( !inited ) {
			Debug.LogError( "VIEW NOT INITED: " + name );
		}
        Transition newT = null;
        newT = GetInternalDisplayTransition();
        if ( newT != null )
        {
            newT.TransitionBegan += DisplayTransitionBegan;
            newT.TransitionComplete += DisplayTransitionComplete;
            
        }
        else
        {
            // When the subclass returns null, a fallback empty transition carries the display
            // handlers.
            newT = Transition.Null();
            newT.TransitionBegan += DisplayTransitionBegan;
            newT.TransitionComplete += DisplayTransitionComplete;
        }
            
        return newT; 
	}
	
	protected virtual Transition GetInternalDisplayTransition()
	{
		Transition t = Transition.Null();
		t.name = name;
		return t;
	}

	/// <summary>
	/// Runs both handlers back to back, giving an instant display with no animation.
	/// </summary>
	public void Display()
	{
		DisplayTransitionBegan();
		DisplayTransitionComplete();
	}
	
	protected virtual void DisplayTransitionBegan()
	{
		// Clearing hideOnInit keeps Start from hiding a view that was already shown before Start
		// ran.
		hideOnInit = false;
		currentDisplayState = DisplayState.Displaying;
		if( renderers != null )
		{
			for( int i = 0, l = renderers.Length; i < l; i ++ )
			{
				if( renderers[ i ] != null )
				{
					renderers[ i ].enabled = true;
				}
			}
		}
	}
	
	protected virtual void DisplayTransitionComplete()
	{
		currentDisplayState = DisplayState.Displayed;
	}
	

	/**
	 * Hide 
	 */
	public Transition GetHideTransition()
	{
		Transition newT = null;
        newT = GetInternalHideTransition();
        if ( newT != null )
        {
            newT.TransitionBegan += HideTransitionBegan;
            newT.TransitionComplete += HideTransitionComplete;
            
        }
        else
        {
            newT = Transition.Null();
            newT.TransitionBegan += HideTransitionBegan;
            newT.TransitionComplete += HideTransitionComplete;
        }
        return newT;
	}
	
	protected virtual Transition GetInternalHideTransition()
	{
		Transition t = Transition.Null();
		t.name = name;
		return t;
	}
	
	public void Hide()
	{
		HideTransitionBegan();
		HideTransitionComplete();
	}
	
	protected virtual void HideTransitionBegan()
	{
		hideOnInit = false;
		currentDisplayState = DisplayState.Hiding;
	}
	
	protected virtual void HideTransitionComplete()
	{
		// With keepActive the renderers stay on, and hiding only changes the state.
		if( renderers != null && !keepActive )
		{
			for( int i = 0, l = renderers.Length; i < l; i ++ )
			{
				if( renderers[ i ] != null )
				{
					renderers[ i ].enabled = false;
				}
			}
		}
		currentDisplayState = DisplayState.Hidden;
    }

    protected virtual void ProcessViewAnalytics( string buttonId )
    {
        // Dictionary.Add throws on a duplicate key, so each button id can be recorded only once
        // until the dictionary is cleared.
        viewAnalyticsParams.Add( buttonId + " Button Pressed", string.Empty );
    }
}
