/*
 * Shows a mission banner. On "MissionComplete" it puts the mission's description on one line,
 * places the star at the top-left of the text, stretches the box to fit and displays. Display
 * slides the view 32 units toward negative z, plays the star and glitter, holds for two seconds
 * and slides back, then sets the star to inactive. On "Quit" it removes its handlers, which relies
 * on the manager's deferred removal.
 */
using UnityEngine;

public class EventFeedbackView : View
{
    [SerializeField]
	private SpriteText messageText;

    private float displayPosition;
	
	private float cachedBoxSize = 1.0f;

    [SerializeField]
    private ScaleSprite spriteScale;

	[SerializeField]
	private PackedSprite eventFeedBackBox;
	
	[SerializeField]
	private PackedSprite star;

	[SerializeField]
	private ParticleSystem glitter;
	
	protected override void Start ()
	{
	    base.Start();
		// The cached width is the baseline for scaling: text 80 wide on a box 40 wide gives an x
		// factor of 80/40 + 0.5 = 2.5.
		cachedBoxSize = eventFeedBackBox.width;

        EventManager.Instance.AddHandler("MissionComplete", HandleMissionComplete);
		EventManager.Instance.AddHandler("Quit", HandleQuitLevel);

        // Worked out once from the starting z, so later banners slide to the same target.
        displayPosition = transform.position.z - 32.0f;
	}

    private void HandleMissionComplete(string eventId, params object[] args)
	{
		// Display text
		if (((Mission)args[0]).IsCompleted == false)
		{
			if (messageText)
			{
				messageText.Text = ((Mission)args[0]).MissionDescriptionWithoutValue.Replace("\n", " ");
			}
			
			if(star != null)
			{
				star.transform.localPosition = messageText.TopLeft + new Vector3(-3.0f,-2.5f, -0.1f);
			}
			
				spriteScale.XScalingFactor = (messageText.TotalWidth / cachedBoxSize) + 0.5f;
			
            Display();
		}
	}

    protected override void DisplayTransitionBegan ()
	{
		base.DisplayTransitionBegan();
        if (gameObject != null)
        {
            Transition move = Transition.T(iTween.MoveTo,
                                               gameObject,
                                               iTween.Hash("z", displayPosition,
                                                           "time", 1.0f));

            move.TransitionComplete += () =>
            {
                star.autoResize = true;
                star.PlayAnim("Active");
                glitter.Play();
            };

            Transition moveBack = Transition.T(iTween.MoveTo,
                                                     gameObject,
                                                     iTween.Hash("z", displayPosition + 32.0f,
                                                                 "time", 1.0f));

            // Move in, wait 2 s, then move back; the star is set to inactive only after the whole
            // sequence ends.
            Transition sequence = Transition.S(move, Transition.W(2.0f), moveBack);
            sequence.TransitionComplete += () =>
            {
                star.PlayAnim("Inactive");
            };
            sequence.BeginTransition();
        }
	}

	private void HandleQuitLevel(string eventId, params object[] args)
	{
	    RemoveHandlers();
	}

	private void RemoveHandlers()
	{
        EventManager.Instance.RemoveHandler("MissionComplete", HandleMissionComplete);
		EventManager.Instance.RemoveHandler("Quit", HandleQuitLevel);
	}
}
