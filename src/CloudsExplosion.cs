/*
 * Plays a one-shot ring burst of particles at a given pose and removes its object once the burst
 * has died out. StartParticlesEffect stores the pose and colour and starts SpawnParticles, which
 * emits the particles, lays them out on a ring around the stored position and writes them back
 * into the system.
 */
using UnityEngine;
using System.Collections;

public class CloudsExplosion : MonoBehaviour
{

    #region constants
    private const float LIFESPAN = 3f;
    private const float RADIUS = 1.5f;
	#endregion
	
	#region private vars
	private int numParticles = 30;
    private ParticleSystem partSystem;
    private ParticleSystem.Particle[] particles;
   	#endregion
   	
	private Vector3 actorPosition;
    private Quaternion actorRotation;
	private Color explosionColour;
	
	#region mono methods
	private void Start()
    {
        partSystem = gameObject.GetComponent<ParticleSystem>();
    }
	#endregion
	
	public void StartParticlesEffect(Vector3 explosionPos, Quaternion explosionRot, bool isRocket)
    {
		actorPosition = explosionPos;
        actorRotation = explosionRot;
		explosionColour = MonoSingleton<LevelManager>.Instance.CurrentLevel.BackgroundColour;
		if(isRocket)
		{
			// Rocket explosions use this fixed colour instead of the current level's background
			// colour.
			explosionColour = new Color(0.47058824f,0.13725491f,0.13725491f);
		}
        StartCoroutine("SpawnParticles");
		
    }

    IEnumerator SpawnParticles()
    {

        partSystem = gameObject.GetComponent<ParticleSystem>();
        partSystem.gameObject.SetActive(true);
        partSystem.transform.position = Vector3.zero;
        partSystem.Emit(numParticles);
       	yield return null;
        particles = new ParticleSystem.Particle[numParticles];
        partSystem.GetParticles(particles);

        
        Vector3 direction = Vector3.up;
		// Each step turns the direction by 360 / 30 = 12 degrees about the x axis, so the 30
		// particles close a full circle.
		Quaternion rot = Quaternion.Euler(360f / numParticles, 0, 0);
		
		Quaternion worldRotation = actorRotation * Quaternion.Euler(0, 90, 25);
		
        Vector3 spawnPos = actorPosition;
		
        for (int i = 0; i < particles.Length; ++i)
        {
            Vector3 worldDirection = worldRotation * direction;
			Vector3 pos = spawnPos + (RADIUS * worldDirection);
			
            particles[i].position = pos;
            // Particles on the upper side of the ring come out bigger: the first has direction.y =
            // 1, giving 8–10 × 2.5 = 20–25, while one at the bottom (y = -1) gets 8–10 × 1.5 =
            // 12–15.
            particles[i].size = Random.Range(8f,10f) * (2f + 0.5f * direction.y);
            particles[i].velocity = 15f * worldDirection;
            particles[i].color = explosionColour;
			
			direction = rot * direction;

        }
        
		partSystem.SetParticles(particles, numParticles);
		
    }
	
	private void LateUpdate()
	{
		if(partSystem.particleCount == 0)
		{
			Destroy(gameObject);
		}
	}	

}
