/*
 * Runs the tutorial level as a state machine driven from Update and from EventManager events.
 * InitialiseTutorial starts the CountPlanets step, which counts changes of the hero's orbit focus.
 * Orbit fills a ring as the hero orbits, and Direction leads the hero to planets to the right,
 * then up, then to the left before the real target planet is generated. Each step records the
 * seconds since the step before into tutorialStepsParams, which LevelComplete sends to analytics
 * before flying a rocket across the screen and loading the next level. Every change to messageText
 * is passed on to the tutorial view.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

public class Tutorial : Level
{
	private enum TUTORIAL_STATE { CountPlanets, Orbit, Direction, None}
	private enum DIRECTION { Right, Up, Left}
	
	/// <summary>
	/// Assigning Data raises DataChanged, which HandleMessageTextDataChanged forwards to the
	/// tutorial view.
	/// </summary>
	private ModelData<string> messageText = new ModelData<string>();
	private int planetsAttracted = 0;
	private int previousPlanetsAttracted = 0;
	private int planetsAttractedToComplete = 3;
	private Planet currentFocus;
	private Planet lastFocusedPlanet;
	private TUTORIAL_STATE currentState= TUTORIAL_STATE.None;
	private bool tutorialStarted = false;
	
	/// <summary>
	/// Passed to the view with every message; it turns true once the orbit ring is complete.
	/// </summary>
	private bool orbitIcon = false;
	private GameObject targetPlanet;
	/// <summary>
	/// Step name to elapsed seconds as text; GameOver clears it so the Add calls do not meet
	/// existing keys on a later run.
	/// </summary>
	private Dictionary<string, string> tutorialStepsParams = new Dictionary<string, string>();
	[SerializeField] private DisplayArrow arrowPrefab;
	private DisplayArrow arrow;
	
	[SerializeField] private GameObject rocketPrefab;
	private DIRECTION navigationDir= DIRECTION.Right;
	
	[SerializeField] private WelvavelCircleMesh circleMeshPrefab;
	private WelvavelCircleMesh circleMesh;
	
	private bool targetPlanetHit = false;
	
	private float timeOfLastStep;
	private float timeOfFirstStep;
	
	public override void Start()
	{
		base.Start();
		MonoSingleton<EventManager>.Instance.AddHandler("InitialiseTutorial", HandleInitialiseTutorial);
		MonoSingleton<EventManager>.Instance.AddHandler("LevelComplete", HandleLevelComplete);
		MonoSingleton<EventManager>.Instance.AddHandler("HitTargetPlanet", HandleHitTargetPlanet);
		messageText.DataChanged += HandleMessageTextDataChanged;
	}
	
	private void HandleInitialiseTutorial(string eventId, object[] args) 
	{

		messageText.Data = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("tutorial_Message1");
		planetsAttracted = 0;
		tutorialStarted = true;
		
		MonoSingleton<GameController>.Instance.Hero.IsOrbiting = true;
		MonoSingleton<GameController>.Instance.Hero.DetachFromPlanet();
		MonoSingleton<GameController>.Instance.Hero.IsControllable = true;
		
		MonoSingleton<GameController>.Instance.Hero.CheckForClosestPlanet = true;
		
		SetupArrow();
		
		currentState = TUTORIAL_STATE.CountPlanets;
		
		if(tutorialStepsParams.ContainsKey("Tap Planets"))
		{
			tutorialStepsParams.Remove("Tap Planets");
		}
		
		// Removes any earlier "Tap Planets" entry first, because Dictionary.Add throws on a
		// duplicate key if the tutorial is initialised again. The later steps use Add without this
		// check, as GameOver clears the entries.
		tutorialStepsParams.Add("Tap Planets", (MonoSingleton<GameController>.Instance.TimePlayed - timeOfLastStep).ToString());
		timeOfLastStep = MonoSingleton<GameController>.Instance.TimePlayed;
		
		timeOfFirstStep = MonoSingleton<GameController>.Instance.TimePlayed;
		
		// The movie counts as skipped when the tutorial starts within 80% of its length: for a 10
		// s movie started at time 5, a first step at 12 gives 7 < 8.
		if((timeOfFirstStep - MonoSingleton<GameController>.Instance.MovieStarted) < MonoSingleton<GameController>.Instance.MovieLength * 0.8f)
		{
			MonoSingleton<AnalyticsManager>.Instance.TrackEvent("Movie Skipped", false);
		}
		
	}
	
	private void HandleLevelComplete(string eventId, object[] args)
	{
		// The tutorial ending runs only while the level manager reports the tutorial level.
		if(MonoSingleton<LevelManager>.Instance.IsTutorial)
		{
			MonoSingleton<GameController>.Instance.Universe.TargetPlanet.DisableGlow();
			iTween.StopByName(MonoSingleton<GameController>.Instance.Universe.TargetPlanet.gameObject, "bouncetarget");
			messageText.Data = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("tutorial_Message10");
			// Measured from the first step, so this is the time of the whole tutorial.
			tutorialStepsParams.Add("Tutorial Completed", (MonoSingleton<GameController>.Instance.TimePlayed - timeOfFirstStep).ToString());
			MonoSingleton<AnalyticsManager>.Instance.TrackEventWithParams("Tutorial", tutorialStepsParams, true);
			StartCoroutine(MoveRocketAcrossScreen());
		}
	}
	
	private void HandleHitTargetPlanet(string eventId, object[] args)
	{
		targetPlanetHit = true;
		
	}
	
	private IEnumerator MoveRocketAcrossScreen()
	{
		
		yield return new WaitForSeconds(0.5f);
		
		// One and a half screen widths from the left edge places the rocket off screen to the
		// right, at mid height.
		Vector3 worldPos = MonoSingleton<GameController>.Instance.GameCamera.ScreenToWorldPoint(new Vector3(Screen.width + Screen.width/2f, Screen.height/2f,0));
		worldPos.y = 1;
		
		GameObject rocket = (GameObject)Instantiate(rocketPrefab, worldPos, Quaternion.identity);
		rocket.GetComponent<PursuerAI>().Quarry = MonoSingleton<GameController>.Instance.Hero.gameObject.GetComponent<Vehicle>();
		// With its collider off, the rocket chases the hero without touching anything.
		rocket.collider.enabled = false;
		
		yield return new WaitForSeconds(4);
		MonoSingleton<ViewManager>.Instance.ChangeSolidBackgroundAlpha(1, 0.5f);
		yield return new WaitForSeconds(1);
		
		MonoSingleton<GameController>.Instance.NextLevel();
	}
	
	private void HandleMessageTextDataChanged(string data)
	{
		// If the view does not exist yet the text is dropped, not queued.
		if(MonoSingleton<ViewManager>.IsInitialized)
		{
			MonoSingleton<ViewManager>.Instance.TutorialView.SetText(data, orbitIcon);
		}
	}
	
	private void SetupArrow()
	{
		// The arrow first points at the hero; AssignTargetPlanet later points it at the chosen
		// planet.
		arrow = (DisplayArrow)Instantiate(arrowPrefab);
		if(MonoSingleton<ViewManager>.IsInitialized)
		{
			arrow.transform.parent = MonoSingleton<ViewManager>.Instance.TutorialView.transform;
		}
		arrow.ArrowType = DisplayArrow.ARROWTYPE.Target;
		if(MonoSingleton<GameController>.Instance.Hero)
		{
			arrow.Pursuer = MonoSingleton<GameController>.Instance.Hero.gameObject;
		}
	}
	
	private void CountPlanetsTapped()
	{
		// Only counts 1, 2 and planetsAttractedToComplete change the text; other counts fall
		// through and do nothing.
		if(planetsAttracted == 1)
		{
			messageText.Data = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("tutorial_Message2");
		}
		else if(planetsAttracted == 2)
		{
			messageText.Data = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("tutorial_Message3");
			
		}
		else if(planetsAttracted == planetsAttractedToComplete)
		{
			messageText.Data = string.Empty;
			// State None stops Update from counting again while the orbit step starts.
			currentState = TUTORIAL_STATE.None;
			StartCoroutine("StartOrbitingTutorial");
		}
	}
	
	private IEnumerator StartOrbitingTutorial()
	{
		
		SetupCircleMesh();
		
		messageText.Data = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("tutorial_Message4");
		yield return new WaitForSeconds(0.1f);
		// Orbit begins only after this wait, and its time is recorded from here.
		currentState = TUTORIAL_STATE.Orbit;
		
		tutorialStepsParams.Add("Orbit Planets", (MonoSingleton<GameController>.Instance.TimePlayed - timeOfLastStep).ToString());
		timeOfLastStep = MonoSingleton<GameController>.Instance.TimePlayed;
		
	}
	
	private void SetupCircleMesh()
	{
		circleMesh = (WelvavelCircleMesh)Instantiate(circleMeshPrefab, Vector3.zero, Quaternion.identity);
		circleMesh.gameObject.SetActive(false);
	}
	
	private void Orbiting()
	{
		// The ring waits for one more focus change after the third, since planetsAttracted must
		// exceed 3.
		if(planetsAttracted > planetsAttractedToComplete && MonoSingleton<GameController>.Instance.Hero != null && MonoSingleton<GameController>.Instance.Hero.OrbitFocus != null)
		{
			// A new focus moves the ring one unit below that planet, sized to 2.5 times its
			// radius; degrees is not advanced on that frame.
			if(lastFocusedPlanet != MonoSingleton<GameController>.Instance.Hero.OrbitFocus)
			{
				lastFocusedPlanet = MonoSingleton<GameController>.Instance.Hero.OrbitFocus;
				Vector3 circlePosition = (lastFocusedPlanet).transform.position;
				circlePosition.y--;
				circleMesh.outerRadius = (2.5f * lastFocusedPlanet.Radius);
				circleMesh.transform.localPosition = circlePosition;
			}
			else if(circleMesh.degrees >= 360)
			{
				// orbitIcon is set before the text changes so this message is shown with the icon.
				orbitIcon = true;
				Destroy(circleMesh.gameObject);
				messageText.Data = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("tutorial_Message5");
				currentState = TUTORIAL_STATE.None;
				// State None halts Update's calls here during the 2.5 s pause before navigation
				// begins.
				Invoke("StartNavigationTutorial", 2.5f);
				
			}
			else
			{
				circleMesh.gameObject.SetActive(true);
				// The fill grows by speed times frame time, not by the angle travelled: at speed
				// 20 it gains 20 per second and fills in 18 s. Update resets it to 0 whenever the
				// hero stops orbiting.
				circleMesh.degrees += (Time.deltaTime * (MonoSingleton<GameController>.Instance.Hero.gameObject).rigidbody.velocity.magnitude);
				circleMesh.UpdateMesh();
			}
		}
		
	}
	 
	private void StartNavigationTutorial()
	{
		navigationDir = DIRECTION.Right;
		messageText.Data = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("tutorial_Message6", navigationDir.ToString().ToLower());
		currentState = TUTORIAL_STATE.Direction;
		
		tutorialStepsParams.Add("Navigate Planets", (MonoSingleton<GameController>.Instance.TimePlayed - timeOfLastStep).ToString());
		timeOfLastStep = MonoSingleton<GameController>.Instance.TimePlayed;
		
	}
	
	private void AssignTargetPlanet()
	{
		// Picks a target only when none is held and the hero has a focus, then records that focus
		// in lastFocusedPlanet.
		if(targetPlanet == null && currentFocus != null)
		{
			lastFocusedPlanet = currentFocus;
			// Searches planets within 150 units of the focus; the first match in the order the
			// collider array is returned wins.
			Collider[] colliders = Physics.OverlapSphere(currentFocus.transform.position, 150f, 1 << LayerMask.NameToLayer("Planets"));
			foreach(Collider col in colliders)
			{
				if(navigationDir == DIRECTION.Right)
				{
					if(Mathf.Abs(currentFocus.transform.position.x - col.gameObject.transform.position.x) > 80f && col != currentFocus.GetComponent<SphereCollider>())
					{
						Vector3 pos = MonoSingleton<GameController>.Instance.GameCamera.WorldToScreenPoint(col.gameObject.transform.position);
						// Right needs more than 80 units of x from the focus and a screen position
						// in the right half, within the screen's height.
						if(pos.y > 0 &&  pos.y < Screen.height && pos.x > (Screen.width /2f))
						{
							targetPlanet = col.gameObject;
							break;
						}
						
					}
				}
				else if(navigationDir == DIRECTION.Left)
				{
					if(Mathf.Abs(currentFocus.transform.position.x - col.gameObject.transform.position.x) > 80f && col != currentFocus.GetComponent<SphereCollider>())
					{
						Vector3 pos = MonoSingleton<GameController>.Instance.GameCamera.WorldToScreenPoint(col.gameObject.transform.position);
						// Left needs the planet to lie beyond the screen's left edge, not merely
						// in the left half.
						if(pos.y > 0 &&  pos.y < Screen.height && pos.x < 0 )
						{
							targetPlanet = col.gameObject;
							break;
						}
					}
				}
				else if(navigationDir == DIRECTION.Up)
				{
					// Up measures along z from the focus and needs a screen position in the upper
					// half, within the screen's width.
					if(Mathf.Abs(lastFocusedPlanet.transform.position.z - col.gameObject.transform.position.z) > 80f && col != lastFocusedPlanet.GetComponent<SphereCollider>())
					{
						Vector3 pos = MonoSingleton<GameController>.Instance.GameCamera.WorldToScreenPoint(col.gameObject.transform.position);
						if(pos.x > 0 &&  pos.x < Screen.width && pos.y > (Screen.height /2f))
						{
							targetPlanet = col.gameObject;
							break;
						}
					}
				}
			}
			if(targetPlanet != null)
			{
				arrow.gameObject.SetActive(true);
				targetPlanet.GetComponent<Planet>().EnableGlow();
				targetPlanet.GetComponent<Planet>().IsTutorialTarget = true;
				// The bounce is named so it can later be stopped with iTween.StopByName.
				iTween.ScaleFrom(targetPlanet, iTween.Hash("name", "bouncetarget", "scale", new Vector3(1.6f,1.6f,1.6f), "time", 0.5f, "looptype", iTween.LoopType.pingPong));
				arrow.Pursuer = targetPlanet;
			}
		}	
		
	}
	
	private bool CheckNavigationComplete()
	{
		// Called every frame of a direction step; it does nothing while a target is held.
		AssignTargetPlanet();
		
		if(targetPlanet== null && arrow == null)
		{
			SetupArrow();
		}
		
		// A HitTargetPlanet event counts once and is consumed here.
		if(targetPlanetHit)
		{
			targetPlanetHit = false;
			arrow.gameObject.SetActive(false);
			return true;
		}
		else if(targetPlanet != null && targetPlanet.GetComponent<Planet>() == currentFocus)
		{
			iTween.StopByName(targetPlanet, "bouncetarget");
			targetPlanet.GetComponent<Planet>().DisableGlow();
			targetPlanet.GetComponent<Planet>().IsTutorialTarget = false;
			targetPlanet = null;
			
			return true;
		}
		else if(lastFocusedPlanet != currentFocus)
		{
			targetPlanet.GetComponent<Planet>().DisableGlow();
			targetPlanet.GetComponent<Planet>().IsTutorialTarget = false;
			iTween.StopByName(targetPlanet, "bouncetarget");
			targetPlanet = null;
		}
		return false;
	}
	
	private void Navigate()
	{
		// The steps run Right, then Up, then Left; each message names the new direction in lower
		// case.
		switch(navigationDir)
		{
				
			case DIRECTION.Right:
				if(CheckNavigationComplete())
				{
					navigationDir = DIRECTION.Up;
					messageText.Data = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("tutorial_Message7", navigationDir.ToString().ToLower());
				}
				break;
			case DIRECTION.Up:
				if(CheckNavigationComplete())
				{
					navigationDir = DIRECTION.Left;
					messageText.Data = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("tutorial_Message8", navigationDir.ToString().ToLower());
				}
				break;
			case DIRECTION.Left:
				if(CheckNavigationComplete())
				{
					Destroy(arrow.gameObject);
					currentState = TUTORIAL_STATE.None;
					// After the last direction the universe's real target planet is generated and
					// shown with glow and bounce.
					MonoSingleton<GameController>.Instance.Universe.GenerateTargetPlanet();
					MonoSingleton<GameController>.Instance.Universe.TargetPlanet.EnableGlow();
					iTween.ScaleFrom(MonoSingleton<GameController>.Instance.Universe.TargetPlanet.gameObject, iTween.Hash("name", "bouncetarget", "scale", new Vector3(1.5f,1.5f,1.5f), "time", 0.5f, "looptype", iTween.LoopType.pingPong));
					messageText.Data = MonoSingleton<LocalisationManager>.Instance.GetLocalisedText("tutorial_Message9");
					
					tutorialStepsParams.Add("Locate Target Planet", (MonoSingleton<GameController>.Instance.TimePlayed - timeOfLastStep).ToString());
					timeOfLastStep = MonoSingleton<GameController>.Instance.TimePlayed;
				}
				break;
		}
	}
	
	private void Update()
	{
		if(MonoSingleton<GameController>.IsInitialized && tutorialStarted)
		{
			
			// check current planet focus is updated
			if(MonoSingleton<GameController>.Instance.Hero != null && MonoSingleton<GameController>.Instance.Hero.IsOrbiting == true)
			{
				// previousPlanetsAttracted holds the count from before this frame, so the
				// CountPlanets case runs only on frames where the focus changed.
				previousPlanetsAttracted = planetsAttracted;
				// Any change of focus while orbiting counts as one more planet attracted.
				if( currentFocus !=  MonoSingleton<GameController>.Instance.Hero.OrbitFocus)
				{
					planetsAttracted++;
				}
				currentFocus =  MonoSingleton<GameController>.Instance.Hero.OrbitFocus;
				
				
			}
			else if(circleMesh != null)
			{
				// Leaving orbit hides the ring and empties it.
				circleMesh.degrees = 0;
				circleMesh.gameObject.SetActive(false);
			}
			
			
			switch(currentState)
			{
				case TUTORIAL_STATE.CountPlanets:
					if(previousPlanetsAttracted != planetsAttracted)
					{
						CountPlanetsTapped();
					}			
					break;
				case TUTORIAL_STATE.Orbit:
					Orbiting();
					break;
				case TUTORIAL_STATE.Direction:
					Navigate();
					break;
				case TUTORIAL_STATE.None:
					break;
			}
			
		}
	}
	
	public override void GameOver()
	{
		base.GameOver();
		// Resets the count and stops the state machine; tutorialStarted stays false until
		// InitialiseTutorial runs again.
		currentState = TUTORIAL_STATE.None;
		planetsAttracted = 0;
		tutorialStarted = false;
		tutorialStepsParams.Clear();
		if(arrow != null)
		{
			Destroy(arrow.gameObject);
		}
	}
	
}
