using UnityEngine;
using System.Collections;

/// <summary>
/// The base planet class that holds most of the properties for ALL other planets.
/// </summary>
[System.Serializable]
public class Planet : MonoBehaviour
{
    #region Variables
    /// <summary>
    /// The packed sprite.
    /// </summary>
    protected PackedSprite cachedPackedSprite;

    /// <summary>
    /// The planet glow.
    /// </summary>
    [SerializeField]
    protected GameObject glow;

    /// <summary>
    /// The deadly planet prefab.
    /// </summary>
    [SerializeField]
    private GameObject deadlyPlanetPrefab;

    /// <summary>
    /// The deadly planet field.
    /// </summary>
    private GameObject deadlyPlanet;

    /// <summary>
    /// The is crumbable boolean.
    /// </summary>
    [SerializeField]
    private bool isCrumbable = false;

    /// <summary>
    /// The is crumbling sound playing boolean.
    /// </summary>
    [SerializeField]
    private bool isCrumblingSoundPlaying = false;

    /// <summary>
    /// The cached sphere collider.
    /// </summary>
    private SphereCollider cachedCollider;

    /// <summary>
    /// The crumble time.
    /// </summary>
    [SerializeField]
    private float crumbleTime;

    /// <summary>
    /// The is POI boolean.
    /// </summary>
    public bool isPOI = false;

    /// <summary>
    /// The time of the latest orbit focus update.
    /// </summary>
    private float latestOrbitFocusTime;

    /// <summary>
    /// The time at which the planet was selected.
    /// </summary>
    private float planetSelectedTime;

    /// <summary>
    /// Has the planet's selection time been set?
    /// </summary>
    private bool planetSelectedTimeSet;

    /// <summary>
    /// Is the currently selected planet attracted?
    /// </summary>
    private bool isPlanetAttracted;

    /// <summary>
    /// Plays a blinking animation if true.
    /// </summary>
    private bool deadlyPlanetAnimation;

    /// <summary>
    /// The planet crumble particle effect.
    /// </summary>
    [SerializeField]
    private ParticleSystem crumbleExplosion;
    
    /// <summary>
    /// Is this planet the player's current objective?
    /// </summary>
    private bool isTutorialTarget = false;

    /// <summary>
    /// The sign, used for the deadly planet animation.
    /// </summary>
    private int animationSign = -1;

    /// <summary>
    /// The deadly planet sprite.
    /// </summary>
    private PackedSprite deadlyPlanetSprite;

    /// <summary>
    /// The initial size.
    /// </summary>
    private Vector2 initialSize;

    /// <summary>
    /// The scaling factor that scales the planet size.
    /// </summary>
    [SerializeField]
    protected float scalingFactor = 1f;
    #endregion
    #region Properties
    /// <summary>
    /// Gets a value indicating whether this <see cref="Planet"/> is crumbable.
    /// </summary>
    /// <value><c>true</c> if is crumbable; otherwise, <c>false</c>.</value>
    public bool IsCrumbable
    {
        get
        {
            return isCrumbable;
        }
    }

    /// <summary>
    /// Gets or sets the radius.
    /// </summary>
    /// <value>The radius.</value>
    public float Radius
    {
        get
        {
            return cachedCollider.radius;
        }
        set
        {
            cachedCollider.radius = value;
        }
    }

    /// <summary>
    /// Gets the diameter.
    /// </summary>
    /// <value>The diameter.</value>
    public float Diameter
    {
        get
        {
            return cachedPackedSprite.width;
        }
    }

    /// <summary>
    /// Gets or sets the orbit focus duration.
    /// </summary>
    /// <value>The orbit focus duration.</value>
    public float OrbitFocusDuration
    {
        get
        {
            // Elapsed time since selection: the latest StartPlanetTimer stamp minus the first one.
            // Example: selected at 10.0 and refreshed at 12.5 gives 2.5. After a release it is 0
            // minus the old selection time, so it goes negative until the next StartPlanetTimer.
            return latestOrbitFocusTime - planetSelectedTime;
        }
        set
        {
            latestOrbitFocusTime = value;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this <see cref="Planet"/> is attracted.
    /// </summary>
    /// <value><c>true</c> if is attracted; otherwise, <c>false</c>.</value>
    public bool IsPlanetAttracted
    {
        get
        {
            return isPlanetAttracted;
        }
        set
        {
            isPlanetAttracted = value;
        }
    }

    /// <summary>
    /// Gets or sets deadly planet animation.
    /// </summary>
    /// <value>The deadly planet animation.</value>
    public bool DeadlyPlanetAnimation
    {
        get
        {
            return deadlyPlanetAnimation;
        }
        set
        {
            deadlyPlanetAnimation = value;
        }
    }

    /// <summary>
    /// Gets the crumble explosion particle effect.
    /// </summary>
    /// <value>The crumble explosion.</value>
    public ParticleSystem CrumbleExplosion
    {
        get
        {
            return crumbleExplosion;
        }
    }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is attraction done.
    /// </summary>
    /// <value><c>true</c> if this instance is attraction done; otherwise, <c>false</c>.</value>
    public bool IsAttractionDone { get; set; }

    /// <summary>
    /// Gets or sets a value indicating whether this instance is a tutorial target.
    /// </summary>
    /// <value><c>true</c> if this instance is a tutorial target; otherwise, <c>false</c>.</value>
    public bool IsTutorialTarget
    {
        get
        {
            return isTutorialTarget;
        }
        set
        {
            isTutorialTarget = value;
        }
    }
    #endregion

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
        cachedPackedSprite = GetComponent<PackedSprite>();
        cachedCollider = GetComponent<SphereCollider>();
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected virtual void Start()
    {
        if(cachedPackedSprite != null)
        {
            // Scaling happens before SetRadius so the collider radius follows the scaled width.
            // Example: width 40 with scalingFactor 1.5 gives width 60 and a radius of 30.
            cachedPackedSprite.SetSize(cachedPackedSprite.width * scalingFactor, cachedPackedSprite.height * scalingFactor);
            SetRadius();
        }
        // Planets tagged with the level tag keep their authored rotation and glow. Other planets
        // get a random spin and a glow sized to 3 times the radius, hidden until EnableGlow.
        if(!CompareTag(Settings.kLevelTag))
        {
            transform.RotateAround(Vector3.up, Random.Range(0f, 360f));
            if(glow != null)
            {
                glow.renderer.enabled = false;
                glow.GetComponent<PackedSprite>().SetSize(Radius * 3f, Radius * 3f);
            }
        }

        // The crumble particles stay inactive until the planet is selected. Crumbable planets
        // therefore need crumbleExplosion assigned.
        if(isCrumbable)
        {
            crumbleExplosion.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Sets the radius.
    /// </summary>
    protected virtual void SetRadius()
    {
        Radius = cachedPackedSprite.width / 2f;
    }

    /// <summary>
    /// Destroys the object.
    /// </summary>
    private void DestroyObject()
    {
    }

    #region Planet Methods
    /// <summary>
    /// Explode the specified explosionRot.
    /// </summary>
    /// <param name="explosionRot">Hero's transform rotation.</param>
    public virtual void Explode(Quaternion explosionRot)
    {
        if(glow && glow.activeSelf)
        {
            glow.SetActive(false);
        }

        if(deadlyPlanet)
        {
            deadlyPlanet.SetActive(false);
        }

        // An attraction hook is parented under the attracted planet. It must be destroyed here, or
        // it would outlive the hidden planet.
        if(isPlanetAttracted || deadlyPlanetAnimation)
        {
            DestroyHook();
        }

        // The planet object is hidden and its collider disabled, not destroyed, so references to
        // it stay valid. Disabling the collider stops a second collision from exploding it again.
        if(gameObject != null)
        {
            Vector3 pos = transform.position;
            // The explosion is raised to a fixed height of 5, presumably so it renders above the
            // planet plane.
            pos.y = 5f;
            foreach(Transform child in transform)
            {
                child.renderer.enabled = false;
            }
            gameObject.renderer.enabled = false;
            gameObject.collider.enabled = false;
            if(isCrumbable)
            {
                crumbleExplosion.Stop();
                // If the hero was orbiting this crumbling planet, the orbit state and hook are
                // cleared before the planet disappears from under it.
                if(this == GameController.Instance.Hero.OrbitFocus)
                {
                    GameController.Instance.Hero.OrbitFocus = null;
                    GameController.Instance.Hero.IsOrbiting = false;
                    GameController.Instance.Hero.RemoveHook();
                }
            }
            GameController.Instance.SpawnExplosion(pos, explosionRot, false);
            SoundManager.Instance.Play(SoundManager.Instance.RandomPlanetExplodedSound, pos, 0.8f);
        }
    }

    /// <summary>
    /// Starts the planet movement before Hero enters/exits orbit.
    /// </summary>
    public void StartPlanetTimer()
    {
        latestOrbitFocusTime = Time.time;
        // Only the first call after a release records the selection time. Later calls just advance
        // the end stamp, so OrbitFocusDuration keeps growing while the planet stays selected.
        if(!planetSelectedTimeSet)
        {
            planetSelectedTime = Time.time;
            planetSelectedTimeSet = true;
        }
    }

    /// <summary>
    /// Sets device rotation callback to the current planet.
    /// </summary>
    public virtual void OnPlanetSelected()
    {
        if(isCrumbable)
        {
            crumbleExplosion.gameObject.SetActive(true);
            // The credits scene plays the full particle system; gameplay emits only a single burst
            // of 10 particles.
            if(LevelManager.Instance.IsCreditsLevel)
            {
                crumbleExplosion.Play();
            }
            else
            {
                crumbleExplosion.Emit(10);
            }
            iTween.ShakePosition(gameObject, iTween.Hash("amount", new Vector3(1f, 0f, 1f), "time", crumbleTime));
            // The revert coroutine is stopped first. Otherwise both tint loops would run together
            // and pull the colour in opposite directions.
            StopCoroutine("RevertCrumblePlanetTinting");
            StartCoroutine("CrumblePlanetTinting");
        }
        DisableGlow();
    }

    /// <summary>
    /// Unselect this planet.
    /// </summary>
    public virtual void OnPlanetRelease()
    {
        if(isCrumbable)
        {
            if(isCrumblingSoundPlaying)
            {
                SoundManager.Instance.StopClip(SoundManager.Instance.PlanetCrumbling);
                isCrumblingSoundPlaying = false;
            }
            crumbleExplosion.Stop();
            StopCoroutine("CrumblePlanetTinting");
            StartCoroutine("RevertCrumblePlanetTinting");
        }
        // Resetting both fields makes the next selection start counting from zero.
        OrbitFocusDuration = 0f;
        planetSelectedTimeSet = false;
    }

    public virtual void HitPlanet()
    {
        Explode(GameController.Instance.Hero.transform.rotation);
        EventManager.Instance.Enqueue("HitPlanet", transform.position);
        // Hitting a planet that is being pulled by a pulsar kills the hero. A planet that is only
        // blinking as a warning just loses its hook.
        if(isPlanetAttracted)
        {
            GameController.Instance.Hero.Die(Astro.CauseOfDeath.DeadlyPlanet);
        }
        else if(deadlyPlanetAnimation)
        {
            DestroyHook();
        }

        if(isTutorialTarget)
        {
            EventManager.Instance.Enqueue("HitTargetPlanet");
        }
    }
    #endregion
    #region Collision Methods
    /// <summary>
    /// Raises the collision enter event.
    /// </summary>
    /// <param name="col">Col.</param>
    private void OnCollisionEnter(Collision col)
    {
        //If the hero bounces on a planet that it's currently orbiting
        if(GameController.IsInitialized
            && GameController.Instance.Hero
            && GameController.Instance.Hero.OrbitFocus
            && this == GameController.Instance.Hero.OrbitFocus
            && !CompareTag("Asteroid"))
        {
            OnPlanetRelease();
            GameController.Instance.Hero.DetachFromPlanet();

            if (CompareTag("PlanetDebris"))
            { 
              EventManager.Instance.Enqueue("OrbitDebris");

            }
        }

        // Asteroid collided with other visible asteroid.
        if(CompareTag("Asteroid")
            && col.gameObject.CompareTag("Asteroid")
            && this.renderer.isVisible
            && col.gameObject.renderer.isVisible)
        {
            EventManager.Instance.Enqueue("AsteroidsCollided");
        }

        //If a planet is hit by an asteroid
        if(col.gameObject.CompareTag("Asteroid") && tag != Settings.kLevelTag && tag != Settings.kAnimalTag)
        {
            Explode(Quaternion.identity);
        }
        else if(col.gameObject.CompareTag("Astro") && tag != Settings.kLevelTag && tag != Settings.kAnimalTag)
        {
            HitPlanet();
        }
        else if(tag != Settings.kAnimalTag && col.gameObject.CompareTag("Rocket"))
        {
            Pursuer pursuer = col.gameObject.GetComponent<Pursuer>();

            if(pursuer != null)
            {
                if (CompareTag("GhostPlanet"))
                {
                    // Ghost planets let rockets pass through: this collider pair is ignored from
                    // now on.
                    Physics.IgnoreCollision (col.gameObject.collider, gameObject.collider);
                }
                else
                {
                    // Deadly planets (asteroids, attracted planets, pulsars, fire planets) destroy
                    // rockets. Pulsars and attracted planets also explode themselves.
                    if (CompareTag("Asteroid") || isPlanetAttracted || CompareTag("AttractionPlanet") || CompareTag("FirePlanet"))
                    {
                        if(!isPlanetAttracted
                           && !CompareTag("AttractionPlanet")
                           && GameController.Instance.Hero.IsOrbiting
                           && GameController.Instance.Hero.OrbitFocus == this)
                        {
                            pursuer.Die(Pursuer.CauseOfDeath.MeteorOrbiting);
                        }
                        if (CompareTag("AttractionPlanet") || isPlanetAttracted)
                        {
                            // The rocket is only killed as a deadly-planet death when it is not
                            // flagged as outside. The planet explodes either way.
                            if(!pursuer.Outside)
                            {
                                pursuer.Die(Pursuer.CauseOfDeath.DeadlyPlanet);
                            }
                            Explode(col.gameObject.transform.rotation);
                        }
                        else
                        {
                            pursuer.Die(Pursuer.CauseOfDeath.Meteor);
                        }
                    }
                    else if (CompareTag("IcePlanet") && !pursuer.IsFrozen)
                    {
                        pursuer.StartCoroutine("FreezeRocket");
                    }
                    else if(pursuer.IsFrozen)
                    {
                        pursuer.Die(Pursuer.CauseOfDeath.WhileFrozen);
                    }
                    else
                    {
                        Explode(col.gameObject.transform.rotation);
                    }
                }
            }
        }
        
        //If the boss' rocket bounces on an ice or ghost planet
        if(col.gameObject.CompareTag("BossRocket"))
        {
            // This assumes every object tagged BossRocket carries a BossRocket component.
            BossRocket rocket = col.gameObject.GetComponent<BossRocket>();

            if(CompareTag("IcePlanet") && !rocket.IsFrozen)
            {
                rocket.StartCoroutine("FreezeRocket");
            }

            if (CompareTag("GhostPlanet"))
            {
                Physics.IgnoreCollision (col.gameObject.collider, gameObject.collider);
            }
        }
    }
    #endregion
    #region Crumble Methods
    /// <summary>
    /// Called repeatedly while the hero orbits; the crumbling sound starts only once. When the
    /// orbit time reaches crumbleTime, the planet swaps to the crumbled sound and explodes.
    /// </summary>
    public void CrumblePlanet()
    {
        if(isCrumblingSoundPlaying == false)
        {
            SoundManager.Instance.Play(SoundManager.Instance.PlanetCrumbling, transform.position, 1f);
            isCrumblingSoundPlaying = true;
        }
        if(OrbitFocusDuration >= crumbleTime)
        {
            if(isCrumblingSoundPlaying)
            {
                SoundManager.Instance.StopClip(SoundManager.Instance.PlanetCrumbling);
                isCrumblingSoundPlaying = false;
            }
            SoundManager.Instance.Play(SoundManager.Instance.PlanetCrumbled, transform.position, 1f);
            EventManager.Instance.Enqueue("PlanetCrumbled");
            Explode(transform.rotation);
        }
    }
    #endregion
    #region Glow Methods
    /// <summary>
    /// Enables the glow.
    /// </summary>
    public void EnableGlow()
    {
        // The glow object is activated before its renderer is enabled, since it may have been
        // deactivated by Explode. This method requires glow to be assigned.
        glow.SetActive(true);
        glow.renderer.enabled = true;
    }

    /// <summary>
    /// Disables the glow.
    /// </summary>
    public virtual void DisableGlow()
    {
        if(glow != null)
        {
            glow.renderer.enabled = false;
        }
    }
    #endregion
    #region Deadly Planet
    /// <summary>
    /// Initialises the deadly planet animation.
    /// </summary>
    public void InitialiseDeadlyPlanetAnimation()
    {
        // The warning overlay is created only once and then reused. Ghost planets never get one,
        // so for them only the flag is set.
        if (deadlyPlanet == null && !CompareTag ("GhostPlanet")) {
          deadlyPlanet = Instantiate (deadlyPlanetPrefab) as GameObject;
          deadlyPlanet.transform.parent = transform;
          deadlyPlanet.transform.localPosition = new Vector3 (0f, -1f, 0f);
          deadlyPlanetSprite = deadlyPlanet.GetComponent<PackedSprite> ();
          initialSize = new Vector2 (cachedPackedSprite.width, cachedPackedSprite.height);
          // The overlay is half a radius wider than the planet. Example: width 60 and radius 30
          // gives a 75-wide overlay.
          deadlyPlanetSprite.SetSize (initialSize.x + 0.5f * Radius, initialSize.y + 0.5f * Radius);
          ResetDeadlyPlanetColor ();
        } else if (deadlyPlanet != null) {
          deadlyPlanet.SetActive(true);
        }
        deadlyPlanetAnimation = true;
        if (deadlyPlanet != null) {
          StartCoroutine("StartDeadlyPlanetAnimation");
        }
    }

    /// <summary>
    /// Starts the deadly planet animation.
    /// </summary>
    /// <returns>The deadly planet animation.</returns>
    public IEnumerator StartDeadlyPlanetAnimation()
    {
        Color tempColor = deadlyPlanetSprite.Color;  
        Color spriteColor = cachedPackedSprite.Color;

        float alpha = tempColor.a;

        // While the planet is not yet attracted, alpha steps by 0.01 per tick in the direction of
        // animationSign, clamped to 0..1, and turns back at either end. Once it is attracted, alpha
        // is held at a solid 1.
        if(isPlanetAttracted == false)
        {
            // Lerp with t of 1 just returns alpha + animationSign * 0.01.
            alpha = Mathf.Lerp(alpha, alpha + (animationSign * 0.01f), 1f);
            alpha = Mathf.Clamp(alpha, 0f, 1f);
            if(alpha == 0f || alpha == 1f)
            {
                animationSign = -animationSign;
            }
            tempColor.a = alpha;
            spriteColor = new Color(spriteColor.r + 0.01f, spriteColor.g + 0.01f, spriteColor.b + 0.01f);
            deadlyPlanetSprite.SetColor(tempColor);
            yield return new WaitForSeconds(0.01f);
            // The loop continues by restarting itself by name, so StopCoroutine with the same name
            // can end it.
            StartCoroutine("StartDeadlyPlanetAnimation");
        }
        else
        {
            tempColor.a = 1f;
            deadlyPlanetSprite.SetColor(tempColor);
        }
    }

    /// <summary>
    /// Reverts the deadly planet animation.
    /// </summary>
    /// <returns>The revert deadly planet animation.</returns>
    public IEnumerator RevertDeadlyPlanetAnimation()
    {
        // The fade-out is cancelled when the warning is turned back on or the hero has died, and
        // alpha is reset to 0.
        if(deadlyPlanetAnimation || !GameController.Instance.Hero.IsAlive)
        {
            StopCoroutine("RevertDeadlyPlanetAnimation");
            ResetDeadlyPlanetColor();
        }
        else
        {
            Color tempColor = Color.white;
            if (deadlyPlanetSprite)
            {
                tempColor = deadlyPlanetSprite.Color;
            }

            float alpha = tempColor.a;

            // Lerp with t of 0.1 lowers alpha by 0.01 per tick. Example: a fully opaque overlay
            // takes about 100 ticks to reach 0.
            alpha = Mathf.Lerp(alpha, alpha - 0.1f, 0.1f);
            alpha = Mathf.Clamp(alpha, 0f, 1f);
            tempColor.a = alpha;
            if(deadlyPlanetSprite != null)
            {
                deadlyPlanetSprite.SetColor(tempColor);
            }
            yield return new WaitForSeconds(.01f);
            // The overlay is hidden only once alpha is clamped to exactly 0 and the warning is
            // still off; otherwise the fade repeats, and stops if the warning is back on.
            if(alpha == 0f && !deadlyPlanetAnimation)
            {
                ResetDeadlyPlanetColor();
                deadlyPlanet.SetActive(false);
            }
            else
            {
                StartCoroutine("RevertDeadlyPlanetAnimation");
            }
        }
    }

    /// <summary>
    /// Resets the color of the deadly planet.
    /// </summary>
    private void ResetDeadlyPlanetColor()
    {
        if(deadlyPlanetSprite != null)
        {
            Color tempColor = deadlyPlanetSprite.Color;
            tempColor.a = 0f;
            deadlyPlanetSprite.SetColor(tempColor);
        }
    }

    /// <summary>
    /// Stops the deadly planet animation.
    /// </summary>
    public void StopDeadlyPlanetAnimation()
    {
        deadlyPlanetAnimation = false;
        StopCoroutine("StartDeadlyPlanetAnimation");
        StartCoroutine("RevertDeadlyPlanetAnimation");
    }
    #endregion
    /// <summary>
    /// Destroys the hook.
    /// </summary>
    public void DestroyHook()
    {
        // This destroys only the first Hook found in this planet's children, including inactive
        // ones.
        Hook tempHook = GetComponentInChildren<Hook>();
        if(tempHook != null)
        {
            Destroy(tempHook.gameObject);
        }
    }

    #region Planet Crumble Tweening
    /// <summary>
    /// Crumbles the planet tinting.
    /// </summary>
    /// <returns>The planet tinting.</returns>
    private IEnumerator CrumblePlanetTinting()
    {
        HSBColor startColor = new HSBColor(cachedPackedSprite.Color);

        // Each tick nudges saturation up by 0.02 and brightness up by 0.01. Brightness is capped
        // at 100/255, so the crumbling planet darkens toward a saturated tint.
        startColor.b = Mathf.Lerp(startColor.b,startColor.b + 0.1f , 0.1f);
        startColor.s = Mathf.Lerp(startColor.s,startColor.s + 0.2f , 0.1f);
        startColor.b = Mathf.Clamp(startColor.b, 0f , 100f / 255f);
        startColor.s = Mathf.Clamp(startColor.s, 0f , 1f);

        cachedPackedSprite.Color = startColor.ToColor();
        yield return new WaitForSeconds(0.01f);

        // The loop stops once saturation reaches 1. The clamp guarantees that exact value is
        // eventually hit.
        if(startColor.s == 1f)
        {
            StopCoroutine("CrumblePlanetTinting");
        }
        else
        {
            StartCoroutine("CrumblePlanetTinting");
        }
    }
    
    /// <summary>
    /// Reverts the crumble planet tinting.
    /// </summary>
    /// <returns>The revert planet tinting.</returns>
    private IEnumerator RevertCrumblePlanetTinting()
    {
        HSBColor startColor = new HSBColor(cachedPackedSprite.Color);

        // Reverting raises brightness by 0.02 per tick, up to 1, and lowers saturation by 0.01 per
        // tick until it is exactly 0.
        startColor.b = Mathf.Lerp(startColor.b, startColor.b + 0.2f , 0.1f);
        startColor.s = Mathf.Lerp(startColor.s, startColor.s - 0.1f , 0.1f);
        startColor.b = Mathf.Clamp(startColor.b, 0f , 1f);
        startColor.s = Mathf.Clamp(startColor.s, 0f , 1f);
        
        cachedPackedSprite.Color = startColor.ToColor();
        yield return new WaitForSeconds(0.01f);

        if(startColor.s == 0f)
        {
            StopCoroutine("RevertCrumblePlanetTinting");
        }
        else
        {
            StartCoroutine("RevertCrumblePlanetTinting");
        }
    }
    #endregion
}
