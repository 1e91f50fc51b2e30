/*
 * Runs a delayed, growing explosion that kills the hero or a pursuer it touches and is absorbed by
 * a shield. Start hides the object, records the ratio of collider size to sprite size and
 * schedules Unleash 0.3 s later. Unleash shows the object and schedules Die after lifespan, and in
 * between FixedUpdate scales the sprite along scaleCurve and resizes the sphere collider to keep
 * the same ratio.
 */
using UnityEngine;

public class DeadlyExplosion : MonoBehaviour { 

	[SerializeField] ScaleSprite	scaleSprite;
	[SerializeField] AnimationCurve scaleCurve;
	
	[SerializeField] float			lifespan		= 5f;
	
	[SerializeField] Color			spriteColor;
	
	float 							colliderSizeRatio;
	float 							startTime;
	
	int								colorID;
	
	SphereCollider					sphereCollider;

	bool							isStarted		= false;    
    
    // initialization
    void Start() {
    	gameObject.SetActive(false);
    	
    	scaleSprite 		= GetComponent<ScaleSprite>();
    	sphereCollider 		= (SphereCollider)collider;
    	
    	// This ratio is taken once from the starting sizes, and FixedUpdate multiplies it by the
    	// current sprite width.
    	colliderSizeRatio 	= sphereCollider.radius
							/ scaleSprite.SpriteAsset.width; 
		Invoke("Unleash", .3f);	

    }
    
    /// <summary>
    /// colId is later passed to Shield.HitShield when this explosion reaches a shield.
    /// </summary>
    public void SetColor(Color color, int colId)
    {
       	spriteColor = color;
    	GetComponent<PackedSprite>().SetColor(spriteColor);
    	
    	colorID = colId;
    }
    
    
    // start possible collisions
    void Unleash()
    {
    	isStarted = true;

    	gameObject.SetActive(true);
		startTime = Time.time;      
		Invoke("Die", lifespan);   
    }

    void FixedUpdate()
    {
    	if(isStarted)
    	{
	    	// The scale is 1.5 plus three times the curve value at elapsed/lifespan; for a curve
	    	// that runs from 0 to 1, it goes from 1.5 when unleashed to 4.5 after the default 5 s.
	    	scaleSprite.XScalingFactor = scaleSprite.YScalingFactor =
				1.5f + 3f * scaleCurve.Evaluate((Time.time - startTime)/lifespan);
				
			sphereCollider.radius = scaleSprite.SpriteAsset.width * colliderSizeRatio;
    	}
    }
    
    // end;
    void Die() {
    	Destroy(gameObject);
    }

    
    // collision
    void OnTriggerEnter(Collider col) {
    	if(col.CompareTag("Astro"))
    	{
    		GameController.Instance.Hero.Die(Astro.CauseOfDeath.DeadlyExplosion);
    	}
    	else if (col.CompareTag("Rocket"))
    	{
    		col.gameObject.GetComponent<Pursuer>().Die(Pursuer.CauseOfDeath.DeadlyExplosion);
    	}
    	else if(col.CompareTag("Shield"))
    	{
    		// A shield absorbs the explosion, which is destroyed at once instead of waiting for
    		// Die.
    		col.gameObject.GetComponent<Shield>().HitShield(colorID);
    		Destroy(gameObject);
    	}
    }
}
