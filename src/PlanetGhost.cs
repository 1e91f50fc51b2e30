/*
 * A planet that the hero can fly through or that the player can tap to detonate. A pass-through
 * disables the collider and shrinks the sprite. A tap spawns a coloured DeadlyExplosion, plays the
 * tap effect and sound, and hides the planet. Both paths raise an event and start ShrinkAsset.
 */
using UnityEngine;
using System.Collections;

public class PlanetGhost : Planet
{
	[SerializeField] private ParticleSystem explosionParticleSystem;
	[SerializeField] private ParticleSystem tapEffectParticleSystem;
	[SerializeField] private ParticleSystem sparksParticleSystem;
	[SerializeField] private GameObject deadlyExplosion;
	[SerializeField] private Color planetColor;
	[SerializeField] private int colourID;

	public override void HitPlanet()
	{
		Physics.IgnoreCollision(GameController.Instance.Hero.collider, gameObject.collider);

		EventManager.Instance.Enqueue("GoThroughGhostPlanets", colourID);
		DisablePlanet();
		StartCoroutine("ShrinkAsset");
	}
	
	public override void OnPlanetSelected()
	{
		// Clears the hero's orbit focus, so the hero stops orbiting a planet that is about to
		// vanish.
		GameController.Instance.Hero.OrbitFocus = null;
		EventManager.Instance.Enqueue("TapGhostPlanets");
		ExplodePlanet();
		StartCoroutine("ShrinkAsset");
	}
	
	void DisablePlanet()
	{
		if(gameObject!=null)
		{
			gameObject.collider.enabled = false;
			sparksParticleSystem.Stop();
		}
	}
	
	void ExplodePlanet()
	{
		GameObject explosion = ((GameObject)GameObject.Instantiate(deadlyExplosion, transform.position, Quaternion.identity));
		explosion.transform.parent = GameController.Instance.Universe.transform;
		DeadlyExplosion explosionScript = explosion.GetComponent<DeadlyExplosion>();
		explosionScript.SetColor(planetColor,colourID);
		
		// Reparenting to the universe detaches the tap effect from this planet, whose renderer is
		// hidden below.
		tapEffectParticleSystem.transform.parent = GameController.Instance.Universe.transform;
		
		tapEffectParticleSystem.Play();
		
		sparksParticleSystem.renderer.enabled = false;
		
		SoundManager.Instance.Play(SoundManager.Instance.GhostPlanetExplosionSound,transform.position,0.5f);
		
		gameObject.renderer.enabled = false;

		DisablePlanet();
	}
	public IEnumerator ShrinkAsset(){
		Vector2 size = new Vector2( cachedPackedSprite.width,cachedPackedSprite.height);
		// Mathf.Lerp clamps t to 1, so this is just size.x * 0.7.
		size.x = Mathf.Lerp(size.x,size.x*0.7f,2);
		// Width is used for both sides, so the sprite is drawn square.
		cachedPackedSprite.SetSize(size.x,size.x);
		yield return new WaitForSeconds(0.05f);
		// A width of 10 takes about 15 steps of 0.05 s to fall below 0.1, after which the planet
		// is hidden and the chain stops.
		if(size.x>=0.1f)
		{
			StartCoroutine("ShrinkAsset");
		}
		else
		{
			gameObject.renderer.enabled = false;
		}
	}
}
