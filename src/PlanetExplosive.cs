/*
 * A planet wrapped in a glow that keeps growing and shrinking, and that kills the hero or rockets
 * caught inside it. Start halves the glow sprite and launches IncreaseExplosion, which restarts
 * itself after every step. Each step resizes the glow and then calls ExplodePlanet with half the
 * new glow width as the radius. The explosionTime and sign fields are shared across steps and
 * decide when the growth turns into shrinking.
 */
using UnityEngine;
using System.Collections;

public class PlanetExplosive : Planet{
	private float explosionTime;
	int rocketsLayer;
	[SerializeField] private PackedSprite explosionGlow;
	private bool astroNearMiss;
	int sign;
	[SerializeField] private AudioClip sunSound;
	private float nearMissOffset = 20;

	protected override void Start(){
		base.Start();
		explosionGlow.renderer.enabled = true;

		Vector2 tempSize = new Vector2( explosionGlow.width,explosionGlow.height);
		explosionGlow.SetSize(tempSize.x/2, tempSize.y/2);
		explosionTime = 0.0f;
		rocketsLayer = LayerMask.NameToLayer("Rocket");
		sign = 1;

		StartCoroutine(IncreaseExplosion());
	}


	IEnumerator IncreaseExplosion(){
		Vector2 tempSize = new Vector2( explosionGlow.width,explosionGlow.height);
		// Lerping toward w plus this rate by 0.1 changes the size by 1% per step, so a width of
		// 100 becomes 101 while growing or 99 while shrinking.
		float blastExpansionRate = sign * tempSize.x * 0.1f;
		tempSize.x = Mathf.Lerp(tempSize.x, tempSize.x + blastExpansionRate, 0.1f);
		tempSize.y = Mathf.Lerp(tempSize.y, tempSize.y + blastExpansionRate, 0.1f);
		explosionGlow.SetSize(tempSize.x,tempSize.y);

		explosionTime+=0.01f;
		
		yield return new WaitForSeconds(0.01f);

		// explosionTime rises by 0.01 per step, so the direction flips after about 120 steps.
		if(explosionTime >= 1.2f){
			explosionTime = 0;
			sign = -sign;
		}
		
		ExplodePlanet(tempSize.x/2);
		// Restarting the coroutine keeps the pulse running for as long as this component runs
		// coroutines.
		StartCoroutine(IncreaseExplosion());
	}

	void ExplodePlanet(float range)
	{
		// The near-miss event fires at most once per planet, because astroNearMiss is never reset.
		if(!astroNearMiss)
		{
			// Checks a sphere 20 units wider than the kill radius, so the event fires when the
			// hero comes close without being caught.
			float tempRange = range + nearMissOffset;
			Collider[] tempColliders = Physics.OverlapSphere(transform.position, tempRange);
			foreach (Collider hit in tempColliders)
			{
				if (GameController.Instance.Hero != null && hit.gameObject==GameController.Instance.Hero.gameObject)
				{
					astroNearMiss = true;
					EventManager.Instance.Enqueue("SunNearMiss");
				}
			}
		}
		Collider[] colliders = Physics.OverlapSphere(transform.position, range);
		foreach (Collider hit in colliders)
		{
			//destroy astro if astro is caught by explosion
			if (GameController.Instance.Hero != null && hit.gameObject==GameController.Instance.Hero.gameObject)
			{
				//Hit Astro
				if (GameController.Instance.Hero.IsAlive)
				{
					GameController.Instance.Hero.Die(Astro.CauseOfDeath.Sun);
				}

			}else if(hit.gameObject!=null && hit.gameObject.layer == rocketsLayer)
			{
				Pursuer tempPursuer = hit.gameObject.GetComponent<Pursuer>();
				// Rockets marked Outside are spared.
				if(tempPursuer!=null && !tempPursuer.Outside)
				{
					tempPursuer.Die(Pursuer.CauseOfDeath.Sun);
				}
			}
		}
	}

	public override void OnPlanetSelected()
	{
		SoundManager.Instance.Play(sunSound,Camera.mainCamera.transform.position,1,true);
	}

	public override void OnPlanetRelease()
	{
		SoundManager.Instance.StopClip(sunSound);
	}

	public override void HitPlanet(){
		Physics.IgnoreCollision(GameController.Instance.Hero.collider, gameObject.collider);
	}
}
