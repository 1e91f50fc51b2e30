/*
 * Runs the credits level. On "InitialiseCredits" it spawns scrolling name views from a
 * self-restarting coroutine, detaches the hero and takes away control, then hooks the hero onto
 * the nearest planet every orbitDuration seconds. FixedUpdate turns the hero along its velocity,
 * holds its speed between speedLimit and maxSpeed, and releases it once it has orbited for
 * orbitDuration. "FinishedCredits" changes the background and quits a second later if the hero is
 * alive. GameOver stops both timers, destroys the spawned views and resets the counters so the
 * credits can run again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Credits : Level {
	[SerializeField]
	private CreditsNameView[] creditsViewPrefab;
	private List<CreditsNameView> creditsList = new List<CreditsNameView>();
	
	private bool creditsStarted = false;
	
	private bool searchForPlanet;
	
	private Planet orbitFocus;
	
	private Planet selectedPlanet;
	private Planet previousOrbitFocus;
	
	private float attractionRadius;
	private int planetsLayer;
	
	private int index;
	
	private float maxSpeed = 70;
	private float speedLimit = 70;
	private float orbitDuration = .5f;
	
	private float planetSelectedTime = 1;
	private float scrollTime = 1;
	private float currentTime = 1;
	private float scrollSpeed = 20;
	
	public override void Start () {
		base.Start();
		attractionRadius = 100f;
		// Turns the layer index into a bit mask for OverlapSphere; layer 8, for example, gives
		// 256.
		planetsLayer = 1 << LayerMask.NameToLayer ("Planets");
		
		MonoSingleton<EventManager>.Instance.AddHandler ("InitialiseCredits", this.HandleInitialiseCredits);
		MonoSingleton<EventManager>.Instance.AddHandler ("FinishedCredits", this.HandleFinishedCredits);
	}
	
	private void HandleInitialiseCredits (string eventId, object[] args)
	{
		// Started by name so that ListCredits and GameOver can stop it with StopCoroutine(string).
		StartCoroutine("ListCredits");
		creditsStarted = true;
		// The first search runs after 0.5 s and then repeats every 0.5 s until GameOver cancels
		// it.
		InvokeRepeating("SelectPlanet", orbitDuration, orbitDuration);
		MonoSingleton<GameController>.Instance.Hero.DetachFromPlanet();
		MonoSingleton<GameController>.Instance.Hero.IsControllable = false;
	}
	
	private void HandleFinishedCredits (string eventId, object[] args) {
		MonoSingleton<ViewManager>.Instance.ChangeSolidBackgroundAlpha(1f, 1.0f);
		// FinishedCredits runs one second after the background change starts.
		Invoke ("FinishedCredits", 1.0f);
	}
	
	private void FinishedCredits () {
		// Quits only while the hero is alive; otherwise nothing happens here.
		if(MonoSingleton<GameController>.Instance.Hero.IsAlive)
		{
			MonoSingleton<GameController>.Instance.DestroyActors();
			MonoSingleton<GameController>.Instance.Quit();
		}
	}
	
	private IEnumerator ListCredits() {
		// Each pass adds deltaTime and then restarts itself, so a view spawns once scrollTime
		// seconds have built up. Indexes 0 to 12 use the first prefab, and 13 and 14 use the
		// second and third. Spawning index 12 raises the gap to 2 s, so index 13 appears two
		// seconds later.
		if(currentTime >= scrollTime) {
			CreditsNameView creditsName = null;
			if (index < 13) {
				creditsName = (CreditsNameView)Instantiate(creditsViewPrefab[0]); 
				if(index == 12){
					scrollTime = 2f;
				}
			}else if(index == 13) {
				creditsName = (CreditsNameView)Instantiate(creditsViewPrefab[1]); 
			}else if(index == 14) {
				creditsName = (CreditsNameView)Instantiate(creditsViewPrefab[2]); 
			}
			creditsName.transform.parent = transform;
			// The index picks the localised title and name keys that the view reads in its Start.
			creditsName.Index = index;
			creditsName.ScrollSpeed = scrollSpeed;
			creditsList.Add(creditsName);
			index ++;
			currentTime = 0f;
		}
		
		currentTime += Time.deltaTime;
		yield return new WaitForSeconds(Time.deltaTime);
		
		// Once index 14 has spawned, index reads 15 and the chain ends; otherwise a new run of the
		// coroutine carries it on.
		if(index > 14) {
			StopCoroutine("ListCredits");
		}else {
			StartCoroutine("ListCredits");
		}
	}
	
	private void FixedUpdate () {
		if(MonoSingleton<GameController>.IsInitialized&&creditsStarted) {
			if(MonoSingleton<GameController>.Instance.Hero){ 
				Rigidbody heroBody = MonoSingleton<GameController>.Instance.Hero.gameObject.rigidbody;
				Vector3 heroV = heroBody.velocity;
				
				orbitFocus = MonoSingleton<GameController>.Instance.Hero.OrbitFocus;
				if(orbitFocus != null){
					Vector3 deltaFocus = orbitFocus.transform.position - heroBody.transform.position;
					float distance = deltaFocus.magnitude;
					
					Vector3 orbitTangent1 = Vector3.Cross (deltaFocus/distance, Vector3.up);
					
					Vector3 nearExit = orbitFocus.transform.position + orbitTangent1 * orbitFocus.Radius * 2;
					
					Vector3 farExit = orbitFocus.transform.position - orbitTangent1 * orbitFocus.Radius * 2;
					
					Vector3 exitVector = nearExit - heroBody.transform.position;
					Vector3 farExitVector = farExit - heroBody.transform.position;
					
					if(Vector3.Dot (exitVector, heroBody.velocity) > Vector3.Dot (farExitVector, heroBody.velocity)) {
						deltaFocus = exitVector;
					}else {
						deltaFocus = farExitVector;
						orbitTangent1 = -orbitTangent1;
					}
					
					distance = deltaFocus.magnitude;
					deltaFocus.Normalize ();
					
					deltaFocus += heroBody.velocity.normalized;
					deltaFocus.Normalize ();
					
				}else {
					// With no orbit focus, the hero is detached and the search flag is cleared, so
					// the next SelectPlanet tick looks for a planet again.
					DetachPlanet();
					searchForPlanet = false;
				}
				
				// Skipped at zero velocity, since normalising zero would give a zero forward
				// vector.
				if(heroBody.velocity != Vector3.zero) {
					heroBody.transform.forward = heroBody.velocity.normalized;
				}
				
				// Both limits are 70, so the speed is effectively fixed: a hero moving at 40 or at
				// 90 leaves at 70 in the same direction. heroV was read before any change in this
				// step.
				if(heroV.magnitude < speedLimit) {
					Vector3 newVelocity = heroBody.velocity.normalized*speedLimit;
                	heroBody.velocity = newVelocity;
				}else if(heroV.magnitude > maxSpeed) {
					Vector3 newVelocity = heroBody.velocity.normalized*maxSpeed;
                	heroBody.velocity = newVelocity;
				}
			
				// planetSelectedTime is set in AttractToPlanet, so each orbit lasts about 0.5 s
				// before the hero is released.
				if(orbitFocus != null && Time.time - planetSelectedTime > orbitDuration) {
					DetachPlanet();
				}
			}
		}
	}

	private void SelectPlanet () {
		// searchForPlanet stays true while the hero is attached, so no new planet is picked until
		// DetachPlanet clears it.
		if(!searchForPlanet) {
			Vector3 heroPosition = MonoSingleton<GameController>.Instance.Hero.transform.position;
			Collider[] planetHit = Physics.OverlapSphere (heroPosition, attractionRadius, planetsLayer);
			float nearestDistance = Mathf.Infinity;
			
			// Keeps the planet whose centre is closest to the hero. selectedPlanet is not cleared
			// beforehand, so when nothing is hit the earlier selection stays in place.
			foreach (Collider item in planetHit){
				var distanceToPlanet = Vector3.Distance (heroPosition, item.transform.position);
				if (distanceToPlanet < nearestDistance){
					selectedPlanet = item.gameObject.GetComponent<Planet>();
					nearestDistance = distanceToPlanet;
				}
			}
			
			if(selectedPlanet != null) {
				searchForPlanet = true;
				AttractToPlanet();
			} else {
				searchForPlanet = false;
			}
		}
	}
	
	private void AttractToPlanet () {
		// The same planet is never hooked twice in a row, so the hero moves on to a different
		// planet each time.
		if(selectedPlanet != previousOrbitFocus) {
			MonoSingleton<GameController>.Instance.Hero.OrbitFocus = selectedPlanet;
			MonoSingleton<GameController>.Instance.Hero.IsOrbiting = true;
			planetSelectedTime = Time.time;
			MonoSingleton<GameController>.Instance.Hero.DeployHook(MonoSingleton<GameController>.Instance.Hero.AstroSprite.transform, selectedPlanet.transform);
			previousOrbitFocus = selectedPlanet;
		}
	}
	
	private void DetachPlanet () {
		MonoSingleton<GameController>.Instance.Hero.DetachFromPlanet();
		searchForPlanet = false;
	}
	
	/// <summary>
	/// Cancels planet selection, stops the spawner and destroys any views that have not already
	/// removed themselves by scrolling off. It also returns index and scrollTime to their
	/// first-name values.
	/// </summary>
	public override void GameOver () {
		base.GameOver ();
		CancelInvoke ("SelectPlanet");
		StopCoroutine("ListCredits");
		for (var i = 0; i < creditsList.Count; i++) {
			if(creditsList[i] != null) {
				Destroy (creditsList[i].gameObject);
			}
		}
		
		creditsList.Clear();
		creditsStarted = false;
		
		searchForPlanet = false;
		
		index = 0;
		scrollTime = 1;
		MonoSingleton<LevelManager>.Instance.CurrentLevelIndex = 0;
	}
}
