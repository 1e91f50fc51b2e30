using System.Collections;
using UnityEngine;
using UnitySteer.Helpers;

/// <summary>
/// Pursuer of the game
/// </summary>
public class Pursuer : MonoBehaviour
{
    [SerializeField] private TrailRenderer trailPrefab;         // Prefab of the trail effect

    private TrailRenderer trail;                                // Reference to the spawned trailPrefab
    [SerializeField] private DisplayArrow arrowPrefab;          // Arrow that shows up when battle has started

    private DisplayArrow arrow;                     

    [SerializeField] private GameObject iceBlock;               // Iceblock that covers the rocket
    [SerializeField] private AudioClip rocketDestroyedSound;    // Sound when rocket is destroyed
    [SerializeField] private AudioClip rocketNearMissSound;     // Sound when rocket nearly misses
    [SerializeField] private AudioClip rocketSpawnedSound;      // Sound when rocket is spawned
    [SerializeField] private AudioClip[] rocketBrokenIceSound;  // Sound when iceblock is broken
    [SerializeField] private int[] trailColors;                 // Colors of the trail (Rainbow)

    private bool isFrozen;                                      // The rocket is frozen
    private float cachedColliderRadius;                         // Cached collider radius of the rocket
    private AutonomousVehicle objectVehicle;                    // Autonomous vehicle component of the rocket
    private float unfreezeTime;                                 // Time spent unfreezing

    private PackedSprite iceBlockSprite;                        // Sprite of the iceblock

    [SerializeField] private float freezeTime = 4f;             // How long does the pursuer stay frozen, before coming back         

    private int speedThreshold = 110;                           // How fast the rocket approaches when it is off screen
    private float speedFactor = 0.1f;                           // Factor that is used for approaching speed

    private bool notYetOnScreen = true;                         // The rocket is outside the screen
    private bool outside = true;                                // The rocket is outside the screen
    private bool isMiss = true;                                 // The rocket missed the astro on its journey => used for score & combo

    /// <summary>
    /// Possible causes of death of the rocket
    /// </summary>
    public enum CauseOfDeath
    {
        Astroshark, Mine, Meteor, MeteorOrbiting, DeadlyPlanet, Debris, DeadlyExplosion, Sun, Froze, WhileFrozen, GameOver
    }

    /// <summary>
    /// Arrow prefab that shows up when battle has started
    /// </summary>
    public DisplayArrow Arrow
    {
        get { return arrow; }
    }

    /// <summary>
    /// Sound when rocket is destroyed
    /// </summary>
    public AudioClip RocketDestroyedSound
    {
        get { return rocketDestroyedSound; }
    }

    /// <summary>
    /// Sound when rocket nearly misses
    /// </summary>
    public AudioClip RocketNearMissSound
    {
        get { return rocketNearMissSound; }
    }

    /// <summary>
    /// Sound when rocket is spawned
    /// </summary>
    public AudioClip RocketSpawnedSound
    {
        get { return rocketSpawnedSound; }
    }

    /// <summary>
    /// Number of trail colors
    /// </summary>
    public int NumOfTrailColors
    {
        get { return trailColors.Length; }
    }

    /// <summary>
    /// Pursuer is frozen
    /// </summary>
    public bool IsFrozen
    {
        get { return isFrozen; }
        set { isFrozen = value; }
    }

    /// <summary>
    /// Factor that is used for approaching speed
    /// </summary>
    public float SpeedFactor
    {
        get { return speedFactor; }
        set { speedFactor = value; }
    }

    /// <summary>
    /// Speed rocket will approach.
    /// </summary>
    public int SpeedThreshold
    {
        get { return speedThreshold; }
        set { speedThreshold = value; }
    }

    public bool IsMiss
    {
        get { return isMiss; }
        set { isMiss = value; }
    }

    public bool Outside
    {
        get { return outside; }
        set { outside = value; }
    }

    #region startFunctions
    void Awake()
    {
        SetupTrail();
        // The radius is cached before freezing scales it, so Unfreeze can restore the true value.
        cachedColliderRadius = GetComponent<CapsuleCollider>().radius;

    }

    void Start()
    {
        objectVehicle = GetComponent<AutonomousVehicle>();

        PursuerAI pursuerAi = GetComponent<PursuerAI>();
        pursuerAi.OnArrival += HitPlayer;
        iceBlock.gameObject.SetActive(false);

        iceBlockSprite = iceBlock.GetComponent<PackedSprite>();

        SetupArrow();
    }

    void SetupTrail()
    {
        trail = (TrailRenderer)Instantiate(trailPrefab);
        trail.transform.parent = transform;
        trail.transform.localPosition = new Vector3(0, -1, 0);
    }

    public void SetRainbowTrailColor(int index)
    {
        // An out-of-range index leaves the trail colour unchanged; negative indexes are not
        // guarded.
        if(index < trailColors.Length)
        {
            trail.material.SetFloat("_HueShift", trailColors[index]);
        }        
    }

    void SetupArrow()
    {
        arrow = (DisplayArrow) Instantiate(arrowPrefab);
        arrow.transform.parent = MonoSingleton<ViewManager>.Instance.MainView.transform;
        arrow.ArrowType = DisplayArrow.ARROWTYPE.Missile;
        arrow.Pursuer = gameObject;
    }
    #endregion

    #region CollisionHandling
    //Entry point for rocket death
    public void Die(CauseOfDeath causeOfDeath)
    {
        MonoSingleton<EventManager>.Instance.Enqueue("RocketDestroyed", causeOfDeath, transform.position);

        // A frozen rocket plays a random broken-ice clip instead of the normal destruction sound.
        if (isFrozen && rocketBrokenIceSound != null && rocketBrokenIceSound.Length > 0)
        {
            MonoSingleton<SoundManager>.Instance.Play(rocketBrokenIceSound[UnityEngine.Random.Range(0, rocketBrokenIceSound.Length)], transform.position, 0.5f);
        }
        else if (rocketDestroyedSound)
        {
            MonoSingleton<SoundManager>.Instance.Play(rocketDestroyedSound, transform.position, 0.5f);
        }        

        // An Astroshark kill spawns no explosion.
        if (causeOfDeath != CauseOfDeath.Astroshark)
        {
            MonoSingleton<GameController>.Instance.SpawnExplosion(transform.position, transform.rotation, true);
        }

        if (arrow)
        {
            Destroy(arrow.gameObject);
        }
        // On GameOver the rocket is not removed from the GameController list.
        if (causeOfDeath != CauseOfDeath.GameOver)
        {
            MonoSingleton<GameController>.Instance.RemovePursuer(this);
        }

        Destroy(gameObject);
    }

    /// <summary>
    /// Hit player function
    /// </summary>
    /// <param name="sev"></param>
    private void HitPlayer(SteeringEvent<Vehicle> sev)
    {
        // Arrival at a target other than the hero kills only when the hero is within 25 units;
        // tutorials never kill.
        if (!MonoSingleton<LevelManager>.Instance.IsTutorial && MonoSingleton<GameController>.Instance.Hero != null && sev.Parameter.gameObject != MonoSingleton<GameController>.Instance.Hero.gameObject
            && Vector3.Distance(transform.position, MonoSingleton<GameController>.Instance.Hero.transform.position) < 25)
        {
            if (!isFrozen)
            {
                Destroy(rigidbody);
                MonoSingleton<GameController>.Instance.Hero.Die(Astro.CauseOfDeath.Pursuer);

                if (arrow != null)
                {
                    Destroy(arrow.gameObject); 
                }
            }
            else
            {
                Die(CauseOfDeath.Froze);
            }
        }
    }

    /// <summary>
    /// Triggers when pursuer collides with something
    /// </summary>
    /// <param name="col"></param>
    void OnCollisionEnter(Collision col)
    {
        if (col.collider.gameObject.CompareTag("Astro"))
        {
            // Kinematic during handling stops the physics response from bouncing the rocket off
            // the hero. It is switched back at the end, but only if the rigidbody survives.
            rigidbody.isKinematic = true;

            if (!isFrozen)
            {
                Destroy(rigidbody);
                MonoSingleton<GameController>.Instance.Hero.Die(Astro.CauseOfDeath.Pursuer);

                if (arrow != null)
                {
                    Destroy(arrow.gameObject);
                }
            }
            else
            {
                Die(CauseOfDeath.Froze);
            }
            rigidbody.isKinematic = false;
        }
    }
    #endregion

    private void FixedUpdate()
    {
        if (!isFrozen)
        {
            Vector3 posOnScreen = MonoSingleton<GameController>.Instance.GameCamera.WorldToScreenPoint(transform.position);

            if (posOnScreen.x < 0 || posOnScreen.x > Screen.width || posOnScreen.y < 0 || posOnScreen.y > Screen.height)
            {
                outside = true;
                if (notYetOnScreen)
                {
                    // While never yet seen, MaxSpeed converges on speedThreshold + 30 (140) at 5
                    // per second so the rocket catches up off-screen.
                    objectVehicle.MaxSpeed = Mathf.Lerp(objectVehicle.MaxSpeed, speedThreshold + 30, 5.0f * Time.fixedDeltaTime);
                }
            }
            else
            {
                outside = false;
                if (notYetOnScreen)
                {
                    // One-shot: on first entering the screen the speed snaps to 10 below the
                    // hero's MaxSpeed, then eases toward speedThreshold at speedFactor per second.
                    notYetOnScreen = false;
                    objectVehicle.MaxSpeed = MonoSingleton<GameController>.Instance.Hero.MaxSpeed - 10;
                }
                objectVehicle.MaxSpeed = Mathf.Lerp(objectVehicle.MaxSpeed, speedThreshold, speedFactor * Time.fixedDeltaTime);
            }
        }
    }

    public IEnumerator FreezeRocket()
    {
        isFrozen = true;
        unfreezeTime = 0;
        rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        rigidbody.AddTorque(Vector3.up * 5000);
        // A random push and a spin make the frozen rocket drift. Y position stays locked.
        rigidbody.AddForce(UnityEngine.Random.onUnitSphere * 1000);
        iceBlock.gameObject.SetActive(true);
        trail.gameObject.SetActive(false);
        if (GetComponent<PursuerAI>())
        {
            GetComponent<PursuerAI>().enabled = false;
        }
        // The collider grows 30% to cover the ice block, so hits against the ice register.
        GetComponent<CapsuleCollider>().radius = cachedColliderRadius*1.3f;
        yield return new WaitForSeconds(freezeTime / 2);
        StartCoroutine("Unfreeze");
    }

    public IEnumerator Unfreeze()
    {
        Color tempColor = iceBlockSprite.Color;
        // The fade drops alpha by 0.01 per step down to a floor of 0.3, and the thaw ends after
        // freezeTime/2 worth of 0.01 steps. Example: 4 s gives 200 steps.
        tempColor.a = Mathf.Lerp(tempColor.a, tempColor.a - 0.1f, 0.1f);
        tempColor.a = Mathf.Clamp(tempColor.a, 0.3f, 1.0f);
        iceBlockSprite.SetColor(tempColor);
        unfreezeTime += 0.01f;
        yield return new WaitForSeconds(0.01f);
        if (unfreezeTime >= freezeTime / 2)
        {
            tempColor.a = 1.0f;
            iceBlockSprite.SetColor(tempColor);
            isFrozen = false;
            iceBlock.gameObject.SetActive(false);
            trail.gameObject.SetActive(true);
            // Constraints, rotation and the collider radius are restored only when a PursuerAI is
            // present.
            if (GetComponent<PursuerAI>())
            {
                rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
                transform.localRotation = Quaternion.identity;
                GetComponent<PursuerAI>().enabled = true;
                GetComponent<CapsuleCollider>().radius = cachedColliderRadius;
            }
        }
        else
        {
            StartCoroutine("Unfreeze");
        }
    }
}
