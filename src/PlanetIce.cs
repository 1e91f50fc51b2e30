/*
 * A planet that must be held in focus before it releases an expanding ice wave that freezes
 * rockets. While selected, it plays particles and raises the ice effect's saturation; on release
 * it lowers the saturation again. Update fires the wave once, after the planet has been selected
 * at least once and OrbitFocusDuration reaches minTime. The wave is a self-restarting coroutine
 * that grows iceGlow and freezes rockets inside half its width until it reaches iceRadius. It then
 * retags the planet as GamePlanet, and HitPlanet uses that tag to decide whether the hero is
 * frozen.
 */
using UnityEngine;
using System.Collections;

public class PlanetIce : Planet{
	[SerializeField] private PackedSprite iceGlow;
	[SerializeField] private PackedSprite iceEffect;
	[SerializeField] private ParticleSystem iceParticles;
	int rocketsLayer;
	private bool wasActivated;
	private bool isEnabled;
	[SerializeField] private AudioClip iceWaveSound;
	[SerializeField] private AudioClip objectFrozenSound;
	[SerializeField] private float minTime = 1;
	private int iceRadius = 200;

	protected override void Start(){
		base.Start();
		iceGlow.renderer.enabled = false;
		rocketsLayer = LayerMask.NameToLayer("Rocket");
	}

	void Update()
	{
		// isEnabled is never cleared, so the wave can start only once.
		if(!isEnabled && wasActivated && OrbitFocusDuration >= minTime)
		{
			isEnabled = true;
			iceGlow.renderer.enabled = true;
			iceParticles.Stop();
			SoundManager.Instance.Play(iceWaveSound,transform.position,1);
			// Stops the saturation rise so it no longer changes the ice effect, which is hidden
			// below.
			StopCoroutine("PlanetTinting");
			StartCoroutine("StartIceWave");
			iceEffect.gameObject.SetActive(false);
		}
	}

	public override void Explode(Quaternion explosionRot)
	{
		iceEffect.gameObject.SetActive(false);
		iceParticles.Stop();
		base.Explode(explosionRot);
	}

	public override void OnPlanetSelected()
	{
		if(!isEnabled)
		{
			iceParticles.gameObject.SetActive(true);
			iceParticles.Play();
			StartCoroutine("PlanetTinting");
			StopCoroutine("RevertPlanetTinting");
		}
		if(!wasActivated)
		{
			wasActivated = true;
		}
	}

	public override void OnPlanetRelease()
	{
		base.OnPlanetRelease();
		iceParticles.Stop();
		StopCoroutine("PlanetTinting");
		StartCoroutine("RevertPlanetTinting");
	}

	public override void HitPlanet()
	{
		Explode(transform.rotation);

		// The tag becomes GamePlanet when the wave finishes, so hitting the planet after that
		// point does not freeze the hero.
		if(!CompareTag("GamePlanet") && !GameController.Instance.Hero.IsFrozen)
		{
			//astro is frozen if it hit a frozen planet
			GameController.Instance.Hero.StartCoroutine("Freeze");
		}else if(GameController.Instance.Hero.IsFrozen){
			//a frozen astro hitting this raises an event
			EventManager.Instance.Enqueue("HitIcePlanetWhileFrozen");
		}
	}
	
	private IEnumerator StartIceWave(){
		Vector2 tempSize = new Vector2( iceGlow.width,iceGlow.height);
		float blastExpansionRate = tempSize.x * 0.1f;
		// The target is 10% larger than the current width, capped at iceRadius, and the lerp by
		// 0.5 takes half that step: width 100 aims at 110 and becomes 105.
		blastExpansionRate = Mathf.Clamp(tempSize.x+blastExpansionRate,tempSize.x,iceRadius);
		tempSize.x = Mathf.Lerp(tempSize.x, blastExpansionRate, 0.5f);
		iceGlow.SetSize(tempSize.x,tempSize.x);
		
		yield return new WaitForSeconds(0.01f);
		
		// Ends once width times 1.1 reaches 200, at a width of about 182. The final step does not
		// call FreezeRocket.
		if(blastExpansionRate>=iceRadius)
		{
			EventManager.Instance.Enqueue("FrozenEffectOver");
			gameObject.tag = "GamePlanet";
			iceParticles.gameObject.SetActive(false);
			iceGlow.renderer.enabled = false;
		} else {
			FreezeRocket(tempSize.x/2);
			StartCoroutine(StartIceWave());
		}
	}
	
	private void FreezeRocket(float range)
	{
		Collider[] colliders = Physics.OverlapSphere(transform.position, range);
		foreach (Collider hit in colliders)
		{
			if(hit.gameObject!=null)
			{
				//rocket and boss rockets are frozen when near the ice wave
				if(hit.gameObject.layer==rocketsLayer)
				{
					// Boss rockets are frozen through their BossRocket component and plain rockets
					// through Pursuer. Only plain rockets raise the FreezeRocket event and play
					// the frozen sound.
					if(!hit.gameObject.CompareTag("BossRocket"))
					{
						if(!hit.gameObject.GetComponent<Pursuer>().IsFrozen){
							EventManager.Instance.Enqueue("FreezeRocket");
							hit.gameObject.GetComponent<Pursuer>().StartCoroutine("FreezeRocket");
							SoundManager.Instance.Play(objectFrozenSound,hit.transform.position,1);
						}
					}else{
						if(!hit.gameObject.GetComponent<BossRocket>().IsFrozen)
							hit.gameObject.GetComponent<BossRocket>().StartCoroutine("FreezeRocket");
					}
				}
			}
		}
	}

	private IEnumerator PlanetTinting(){
		HSBColor startColor = new HSBColor(iceEffect.Color);
		// Raises saturation by 0.02 per step; for example, 0.5 becomes 0.52.
		startColor.s = Mathf.Lerp(startColor.s, startColor.s+0.2f,0.1f);
		startColor.s = Mathf.Clamp(startColor.s,0f,1f);
		iceEffect.Color = startColor.ToColor();
		yield return new WaitForSeconds(0.01f);
		// The exact comparison can succeed because the clamp returns exactly 1 at the top.
		if(startColor.s == 1)
		{
			StopCoroutine("PlanetTinting");
		}else{
			StartCoroutine("PlanetTinting");
		}
	}

	private IEnumerator RevertPlanetTinting(){
		HSBColor startColor = new HSBColor(iceEffect.Color);
		startColor.s = Mathf.Lerp(startColor.s, startColor.s-0.2f,0.1f);
		// Lowers saturation by 0.02 per step, but never below 0.1, and the clamp makes the 0.1
		// stop test below exact.
		startColor.s = Mathf.Clamp(startColor.s,0.1f,1f);
		iceEffect.Color = startColor.ToColor();
		yield return new WaitForSeconds(0.01f);
		if(startColor.s == 0.1f)
		{
			StopCoroutine("RevertPlanetTinting");
		}else{
			StartCoroutine("RevertPlanetTinting");
		}
	}
}
