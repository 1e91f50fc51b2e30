/*
 * Views for the credits roll. Each name view fills its title and member text from localisation
 * keys built from its index, then rises at scrollSpeed until it is 20% above the top of the HUD
 * camera's screen, and then destroys itself. The icon subclass moves along its local forward axis
 * instead, and when it passes three sprite heights above the screen it stops and enqueues
 * "FinishedCredits" once. CreditsView wires a quit button that changes the background, waits half
 * a second and quits if the hero is alive.
 */
using UnityEngine;
using System.Collections;

public class CreditsNameView : MonoBehaviour
{
	[SerializeField]
	private SpriteText title;
	
	[SerializeField]
	private SpriteText teamMember;

	private int index;
	
	protected float scrollSpeed;
	
	public float ScrollSpeed
	{
		get
		{
		    return scrollSpeed;
		}
		set
		{
		    scrollSpeed = value;
		}
	}
	
	public int Index
	{
	    get
		{
		    return index;
		}
		set
		{
		    index = value;
		}
	}
	
	private void Start ()
	{
		// The keys are "credits_title" or "credits_name" followed by the index, for example
		// "credits_title3". Index must be set before Start runs, as Credits does right after
		// Instantiate.
		title.Text = LocalisationManager.Instance.GetLocalisedText("credits_title" + index);
        teamMember.Text = LocalisationManager.Instance.GetLocalisedText("credits_name" + index);
	}
	
	protected virtual void Update ()
	{
		// On a 1000-pixel-high screen, the view is destroyed once its screen y reaches 1200.
		if (GameController.Instance.HudCamera.WorldToScreenPoint(transform.position).y >= Screen.height*1.20f)
		{
			Destroy(gameObject);
		}
		else
		{
			transform.Translate(Vector3.up * scrollSpeed * Time.deltaTime);
		}
	}
}

public class CreditsUnit9Icon : CreditsNameView
{
    [SerializeField]
	private PackedSprite spriteIcon;

	private float offScreenPosition;
	
	private bool isMoving;

	private void Start ()
	{
		// A 1000-pixel screen and a sprite height of 20 put the stopping point at 1060.
		offScreenPosition = Screen.height + spriteIcon.height * 3.0f;
		isMoving = true;
	}
	
	protected override void Update ()
	{
		// The flag makes the event fire only once; after that, Update does nothing.
		if (isMoving == true)
		{
			if (GameController.Instance.HudCamera.WorldToScreenPoint(transform.position).y >= offScreenPosition)
			{
				isMoving = false;
				EventManager.Instance.Enqueue("FinishedCredits");
			}
			else
			{
				transform.Translate(Vector3.forward * scrollSpeed * Time.deltaTime);
			}
		}
	}
}

public class CreditsView : View
{	
	[SerializeField]
	private UIButton quitButton;

	protected override void Start()
	{
		base.Start();
		quitButton.SetValueChangedDelegate(HandleQuitButtonPressed);
	}

	public void HandleQuitButtonPressed(IUIObject obj)
	{
		StartCoroutine(QuitCredits());
	}

    private IEnumerator QuitCredits()
    {
        ViewManager.Instance.ChangeSolidBackgroundAlpha(1.0f, 0.5f);
        yield return new WaitForSeconds(0.5f);
        if (GameController.Instance.Hero.IsAlive == true)
        {
            SoundManager.Instance.PlayButtonSelected();
            GameController.Instance.DestroyActors();
            GameController.Instance.Quit();
        }
    }
	
	protected override void HideTransitionBegan ()
	{
		base.HideTransitionBegan();
		quitButton.gameObject.SetActive(false);
	}
	
	protected override void DisplayTransitionComplete ()
	{
		base.DisplayTransitionComplete();
		quitButton.gameObject.SetActive(true);
		ViewManager.Instance.SetBackgroundMaterial();
		ViewManager.Instance.ChangeBackgroundColour();
	}
}
