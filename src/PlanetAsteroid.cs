using UnityEngine;

/// <summary>
/// Asteroid planet type. (Deadly)
/// </summary>
public class PlanetAsteroid : Planet
{
    /// <summary>
    /// The particle effect.
    /// </summary>
    [SerializeField]
    private ParticleSystem particleEffect;

    /// <summary>
    /// The direction vector.
    /// </summary>
    private Vector3 directionWorld;

    /// <summary>
    /// The movement speed.
    /// </summary>
    private float movementSpeed;

    /// <summary>
    /// The distance.
    /// </summary>
    private float distance = 1000f;

    /// <summary>
    /// Was the asteroid already selected?
    /// </summary>
    private bool wasSelected = false;

    /// <summary>
    /// The sign.
    /// </summary>
    private int sign = -1;

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        directionWorld = LevelManager.Instance.CurrentLevel.DirectionVector;
        // The speed is an integer from 30 to 79 per second. Speeds above 60 spin one way, slower
        // ones spin the other way.
        movementSpeed = (float) Random.Range(30, 80);
    
        if(movementSpeed > 60f)
        {
            sign = 1;
        }
    }
    
    /// <summary>
    /// Sets the radius.
    /// </summary>
    protected override void SetRadius()
    {
        // The asteroid collider is a third of the sprite width, smaller than the usual half, so
        // the hitbox sits inside the visible rock.
        Radius = cachedPackedSprite.width / 3f;
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    protected virtual void FixedUpdate()
    {
        transform.Rotate(Vector3.up * movementSpeed * sign * Time.fixedDeltaTime);
        if(GameController.Instance.Hero)
        {
            // The target point moves 100 units further along the level direction every fixed step,
            // so the asteroid never arrives and keeps drifting. The asteroid only moves while a
            // hero exists.
            transform.position = Vector3.MoveTowards(transform.position, directionWorld * distance, Time.fixedDeltaTime * movementSpeed);
            distance += 100f;
        }
    }

    /// <summary>
    /// Disables the particle effect.
    /// </summary>
    public void DisableParticleEffect()
    {
        particleEffect.Stop();
    }

    /// <summary>
    /// Explode the planet.
    /// </summary>
    public override void Explode(Quaternion explosionRot)
    {
        base.Explode(explosionRot);
        DisableParticleEffect();
    }

    /// <summary>
    /// Handle colliding with the Hero.
    /// </summary>
    public override void HitPlanet()
    {
        // Touching an asteroid always kills the hero, whatever its attraction state.
        Explode(transform.rotation);
        GameController.Instance.Hero.Die(Astro.CauseOfDeath.Asteroid);
    }

    /// <summary>
    /// Raises the planet selected event.
    /// </summary>
    public override void OnPlanetSelected()
    {
        base.OnPlanetSelected();
        /* Tutorial event only happens once when the astro
           is currently orbiting an asteroid.*/
        if (!wasSelected)
        {
          wasSelected = true;
          EventManager.Instance.Enqueue ("AsteroidSelected");
        }
    }

    /// <summary>
    /// Raises the planet release event.
    /// </summary>
    public override void OnPlanetRelease() {
      // Call tutorial event listeners.
      base.OnPlanetRelease ();
      EventManager.Instance.Enqueue ("AsteroidReleased");
    }
}
