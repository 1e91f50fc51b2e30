/*
 * Runs the boss level. Once the level starts, a boss rocket and a HUD health bar are spawned. Each
 * "SwitchState" event then applies the planet count, spawn probability, bar colour and background
 * tint for the rocket's current phase, and advances the rocket. Hits remove health dots, a game
 * over tears both objects down, and the last phase plays a timed cut scene that completes the
 * level. The handlers all read bossRocket and healthBar, so SpawnBossRocket must have run before
 * their events arrive.
 */
using UnityEngine;
using System.Collections;

public class FinalLevel : Level {
	
	[SerializeField]
	private BossRocket bossRocketPrefab;
	private BossRocket bossRocket;
	
	public BossRocket BossRocket {
		get { return bossRocket; }
	}
	
	[SerializeField]
	private ParticleSystem finalExplosionPrefab;
	private ParticleSystem finalExplosion;
	
	[SerializeField]
	private HealthBar healthBarPrefab;
	private HealthBar healthBar;
	
	[SerializeField]
	private int extraPlanetsIndex;
	
	public int ExtraPlanetsIndex {
		get { return extraPlanetsIndex; }
		set { extraPlanetsIndex = value; }
	}
	
	[SerializeField]
	private int numberOfPlanets;
	
	public int NumberOfPlanets {
		get { return numberOfPlanets; }
		set { numberOfPlanets = value; }
	}
	
	/// <summary>
	/// StartLevel and SwitchStateHandler index entries 0 to 2, so at least three colours are
	/// needed.
	/// </summary>
	[SerializeField]
	private Color[] tintColors;
	
	public override void Start () {
		base.Start();
	
		MonoSingleton<EventManager>.Instance.AddHandler ("SwitchState", SwitchStateHandler);
		MonoSingleton<EventManager>.Instance.AddHandler ("GameOver", GameOverHandler);
		MonoSingleton<EventManager>.Instance.AddHandler ("BossRocketHit", BossRocketHitHandler);
	}

	/// <summary>
	/// The case is picked from the rocket's state before bossRocket.SwitchState is called, so each
	/// branch sets up what follows that state. Phase3 does not advance the rocket and starts the
	/// cut scene instead.
	/// </summary>
	private void SwitchStateHandler (string eventId, object[] args) {
		switch(bossRocket.RocketState) {
		case BossRocket.ROCKETSTATE.None:
			extraPlanetsIndex = 0;
			numberOfPlanets = 1;
			// Phase settings go to LevelManager's current level rather than being set on this
			// instance directly.
			MonoSingleton<LevelManager>.Instance.CurrentLevel.SpawnProbability = .25f;
			bossRocket.SwitchState();
			break;
		case BossRocket.ROCKETSTATE.Phase1:
			extraPlanetsIndex = 1;
			numberOfPlanets = 3;
			MonoSingleton<LevelManager>.Instance.CurrentLevel.SpawnProbability = .2f;
			healthBar.ChangeColor(new Color(1, .5f, 0));
			MonoSingleton<LevelManager>.Instance.CurrentLevel.BackgroundColour = tintColors[1];
			MonoSingleton<ViewManager>.Instance.ChangeBackgroundColour(true);
			bossRocket.SwitchState();
			break;
		case BossRocket.ROCKETSTATE.Phase2:
			extraPlanetsIndex = 4;
			numberOfPlanets = 1;
			healthBar.ChangeColor(new Color(1, 0, 0));
			MonoSingleton<LevelManager>.Instance.CurrentLevel.SpawnProbability = .25f;
			MonoSingleton<LevelManager>.Instance.CurrentLevel.BackgroundColour = tintColors[2];
			MonoSingleton<ViewManager>.Instance.ChangeBackgroundColour(true);
			bossRocket.SwitchState();
			break;
		case BossRocket.ROCKETSTATE.Phase3:
			StartCoroutine("FinalCutScene");
			break;
		}
	}
	
	private void GameOverHandler (string eventId, object[] args) {
		CleanupObjects();
	}
	
	private void BossRocketHitHandler (string eventId, object[] args) {
		this.BossRocket.WasHit();
		// One dot comes off the bar for each hit event.
		healthBar.RemoveDot();
	}
	
	public override void StartLevel () {
		extraPlanetsIndex = 0;
		numberOfPlanets = 0;
		MonoSingleton<LevelManager>.Instance.CurrentLevel.BackgroundColour = tintColors[0];
		base.StartLevel();
		// The rocket appears one second after the level starts; if there is no hero at that
		// moment, neither the rocket nor the bar is created.
		Invoke ("SpawnBossRocket", 1);
	}
	
	private void SpawnBossRocket () {
		if(MonoSingleton<GameController>.Instance.Hero) {
			// Placed 500 units to the right of the hero and 2 above it.
			bossRocket = (BossRocket)Instantiate(bossRocketPrefab, MonoSingleton<GameController>.Instance.Hero.transform.position + new Vector3(500, 2, 0), Quaternion.identity );
			// The event is queued rather than handled here, so SwitchStateHandler runs later, once
			// bossRocket is assigned.
			MonoSingleton<EventManager>.Instance.Enqueue ("SwitchState");
			
			healthBar = (HealthBar)Instantiate(healthBarPrefab);
			healthBar.transform.parent = MonoSingleton<GameController>.Instance.HudCamera.transform;
			// Parented to the HUD camera so it stays on screen, 12 units below the camera's top
			// edge.
			healthBar.transform.localPosition = new Vector3 (0, MonoSingleton<CameraUtil>.Instance.CameraTop - 12, 34);
			healthBar.CurrentLife = this.bossRocket.CurrentLife;
		}
	}

	/// <summary>
	/// Unity objects compare equal to null once destroyed, so after the cut scene has removed both
	/// objects, these checks skip them.
	/// </summary>
	private void CleanupObjects() {
		if(healthBar != null) {
			Destroy (healthBar.gameObject);
		}
		
		if(this.BossRocket != null) {
			this.BossRocket.Die();
		}
	}
	
	/// <summary>
	/// The rocket and bar go at once and the main view is hidden; after three seconds the
	/// background is unmasked and the level is completed.
	/// </summary>
	public IEnumerator FinalCutScene() {
		finalExplosion = (ParticleSystem)Instantiate(finalExplosionPrefab);
		// No parent is set, so this places the explosion at the world origin.
		finalExplosion.transform.localPosition = Vector3.zero;
		finalExplosion.Play();
		Destroy (this.BossRocket.gameObject);
		Destroy (healthBar.gameObject);
		
		MonoSingleton<ViewManager>.Instance.MaskBackground(1f, 3f);
		MonoSingleton<ViewManager>.Instance.MainView.Hide();
		
		yield return new WaitForSeconds(3f);
		MonoSingleton<ViewManager>.Instance.UnmaskBackground(1f);
		
		MonoSingleton<GameController>.Instance.CompleteLevel();
	}
}
