/*
 * Launches a piece of debris 0.3 s after it spawns, in a random horizontal direction, speeding up
 * to half the hero's maximum speed. After 4.5 s it fades out and is then destroyed. Touching the
 * hero or a pursuer kills them.
 */
using UnityEngine;
using System.Collections;

public class Debris : MonoBehaviour {
	
	[SerializeField] PackedSprite cachedPackedSprite;
	
	float		speed		= 0; 
	
	float		maxSpeed;
	float		accel		= 5;
	bool		isStarted;
		
	Vector3		targetVector;
	
	
	void Start()
	{
    	gameObject.SetActive(false);

		maxSpeed 	= GameController.Instance.Hero.MaxSpeed * 0.5f;
		Invoke("LaunchDebris", .3f); 
	}
	
	
    void LaunchDebris()
    {
    	isStarted = true;

    	gameObject.SetActive(true);

		Invoke("Die", 4.5f);      
		
		// Zeroing y on a unit-sphere sample leaves a flat vector of length sqrt(1 - y²), so most
		// debris moves slower than speed.
		targetVector = Random.onUnitSphere;
		targetVector.y = 0;
    } 
    
    
    void FixedUpdate()
    {
    	if(isStarted)
    	{
	        speed += accel;
	         
	        // Speed climbs by 5 per physics step up to the cap; with a hero MaxSpeed of 20, the
	        // cap is 10 and is reached after two steps.
	        speed = Mathf.Clamp(speed, 0, maxSpeed);
	        
	        transform.position += targetVector * speed * Time.fixedDeltaTime;	        
	    }
    }
    
    void Die()
    {   
 		StartCoroutine("AlphaFading");
    }
    
    
    IEnumerator AlphaFading()
    {
		Color startColor	= cachedPackedSprite.Color;
		
		// Lerp at 0.1 from a to a - 0.1 gives a - 0.01, so each pass lowers alpha by 0.01, and a
		// full fade takes about 100 passes of at least 10 ms each.
		float alpha 		= Mathf.Lerp(startColor.a, startColor.a - .1f, 0.1f);
		
		alpha							= Mathf.Clamp(alpha, 0, 1);
		startColor.a					= alpha;
		cachedPackedSprite.Color		= startColor;

		yield return new WaitForSeconds(0.01f);
		
		// The clamp brings alpha to exactly 0, so this exact comparison ends the fade; otherwise a
		// fresh coroutine runs the next step.
		if(alpha == 0)
		{
			StopCoroutine("AlphaFading");
			Destroy(gameObject);
		}
		else
		{
			StartCoroutine("AlphaFading");
		}

    }
	
	void OnTriggerEnter(Collider col)
	{
		if(col.CompareTag("Astro"))
		{
			GameController.Instance.Hero.Die(Astro.CauseOfDeath.Debris);
		}
		else if (col.CompareTag("Rocket"))
		{
			col.gameObject.GetComponent<Pursuer>().Die(Pursuer.CauseOfDeath.Debris);
		}
		else if (col.CompareTag("PlanetDebris"))
		{
			Debug.Log("hit");
		}
	}
}
