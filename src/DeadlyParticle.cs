/*
 * Flies a particle effect toward a target transform with ever-increasing speed and kills the
 * target on contact if it is a rocket pursuer. Nothing moves until SetProperties supplies the
 * target and the color.
 */
using UnityEngine;

public class DeadlyParticle : MonoBehaviour
{
	[SerializeField] ParticleSystem particleEffect;	
	public Transform 		target; 
	float 					speed;
	float 					acceleration	= 10;
	
	bool					isStarted;


	public void SetProperties(Transform newTarget, Color planetColor)
	{    	  	
		particleEffect.Play();
		particleEffect.startColor = planetColor;
		target = newTarget;
		
		isStarted = true;
	}
	
	void FixedUpdate()
	{
		if(isStarted)
		{
	        // A destroyed Unity object compares equal to null, so the particle removes itself once
	        // its target is gone.
	        if(target == null)
	            Destroy(gameObject); 
	        else
	        {
	            // Speed grows by 10 each physics step; with a 0.02 s fixed step, the moves are
	            // 0.2, 0.4, 0.6 units and so on.
	            speed += acceleration;
	            
	            transform.position = Vector3.MoveTowards(transform.position, target.position, speed * Time.fixedDeltaTime);
	        }
		}
    }

	void OnTriggerEnter(Collider col)
	{	
        if (col.gameObject == target.gameObject
            && col.CompareTag("Rocket"))
		{
			col.gameObject.GetComponent<Pursuer>().Die(Pursuer.CauseOfDeath.DeadlyPlanet);
		}
	}
}
