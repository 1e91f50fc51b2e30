/*
 * Flies the player's ship. ProcessInput turns a press into a choice of the nearest visible planet
 * within 45 units, attaches a hook and sets orbitFocusPlanet. FixedUpdate then pulls the rigidbody
 * toward one of two points beside that planet and clamps speed between minSpeed and maxSpeed.
 * Update tints the trail by speed, while two self-restarting coroutines cycle the sprite animation
 * and the trail texture. Input, physics, freezing and death all share orbitFocusPlanet, attracted,
 * animationIndex, isAlive and isFrozen, and DetachFromPlanet is the common way to clear the orbit
 * state.
 */
using UnityEngine;
using System.Collections;

public class Astro : MonoBehaviour
{
    [SerializeField] private TrailRenderer trail;
    [SerializeField] private ParticleSystem trailParticles;
    [SerializeField] private PackedSprite trailSprite;
    /// <summary>
    /// Frame of the trail texture sheet that AnimateTrail advances; it wraps back to 0 at rows *
    /// columns.
    /// </summary>
    private int index;
    private Vector2 size;

    /// <summary>
    /// Seconds Unfreeze has accumulated since the freeze began; compared with secondsFrozen.
    /// </summary>
    private float unfreezeTime = 0f;

    private PackedSprite iceBlockSprite;

    [SerializeField] private PackedSprite iceBlock;
    [SerializeField] private Renderer astroSpriteRender;
    [SerializeField] private PackedSprite astroSprite;
    public PackedSprite AstroSprite { get { return astroSprite; } }
    /// <summary>
    /// Trail texture sheet layout: 4 rows by 1 column gives SetupTrail a texture scale of (1,
    /// 0.25).
    /// </summary>
    private float rows = 4;
    private float columns = 1;
    /// <summary>
    /// Hue targets: Update eases the trail toward maxSpeedHue near top speed and back toward
    /// initialHue otherwise.
    /// </summary>
    private float maxSpeedHue = 320f;
    private float initialHue = 360f;

    /// <summary>
    /// Rest position of the trail sprite and its left and right lean targets. FixedUpdate eases the
    /// sprite's x toward a lean target while orbiting and snaps it back to initialPos when not.
    /// </summary>
    private Vector3 initialPos;
    private Vector3 turningLeft;
    private Vector3 turningRight;

    /// <summary>
    /// Z offset behind the object's origin for the sprite, collider and ice block, applied by
    /// SetSpriteOffsets; the boss level pushes it 2 further, to -11.5.
    /// </summary>
    private float astroSpriteOffset = -9.5f;
    private Vector3 offsetVector = Vector3.zero;

    private bool isControllable = true;

    #region fields
    private Planet orbitFocusPlanet;
    public Planet OrbitFocus { get { return orbitFocusPlanet; } set { orbitFocusPlanet = value; } }

    /// <summary>
    /// True while a hook is attached and the ship is being pulled around orbitFocusPlanet.
    /// </summary>
    private bool attracted;
    public bool IsOrbiting { get { return attracted; } set { attracted = value; } }

    private bool changeTrail;
    public bool ChangeTrail { get { return changeTrail; } set { changeTrail = value; } }

    public bool IsControllable
    {
        get { return isControllable; }
        set { isControllable = value; }
    }
    public TrailRenderer Trail { get { return trail; } }
    public PackedSprite TrailSprite { get { return trailSprite; } }

    private float speedLimit = 85f;

    public float SpeedLimit
    {
        get { return speedLimit; }
        set { speedLimit = value; }
    }

    private float speed;
    /// <summary>
    /// Speed bounds enforced at the end of each FixedUpdate; in the tutorial, Start lowers minSpeed
    /// to 85.
    /// </summary>
    private float minSpeed = 100f;
    public float MinSpeed { get { return minSpeed; } set { minSpeed = value; } }
    private float maxSpeed = 120f;
    public float MaxSpeed { get { return maxSpeed; } set { maxSpeed = value; } }
    private float attractionPower;
    private float attractionRadius;
    private float distanceToClosestPlanet;
    private Vector3 touchStart;
    private Vector3 touchEnd;
    /// <summary>
    /// Gates planet selection in ProcessInput. A release sets it and picking a planet clears it, so
    /// holding the press does not keep switching planets.
    /// </summary>
    private bool checkForClosestPlanet = false;
    public bool CheckForClosestPlanet { get { return checkForClosestPlanet; } set { checkForClosestPlanet = value; } }
    #endregion
    private bool isAlive;
    public bool IsAlive { get { return isAlive; } }

    [SerializeField] private Hook hookPrefab;
    private Hook hook;
    [SerializeField] private ParticleSystem starDustPrefab;
    public ParticleSystem starDust;
    [SerializeField] private AudioClip deathSound;
    [SerializeField] private AudioClip attractToPlanetSound;
    private bool isAutoPiloting = false;
    public bool IsAutoPiloting { get { return isAutoPiloting; } }

    
    /// <summary>
    /// Half-angle, in degrees, of the cone ahead of the ship in which a rocket counts as a near
    /// miss.
    /// </summary>
    private int radarAngle = 60;
    private float orbitOffset = 2f;
    /// <summary>
    /// Multiplier on the planet radius that places the orbit target points. Once autopilot is on,
    /// the getter overwrites the field with 1, and it stays 1 afterwards.
    /// </summary>
    public float OrbitOffset
    {
        get
        {
            if(isAutoPiloting)
            {
                orbitOffset = 1f;
            }
            return orbitOffset;
        }
    }

    /// <summary>
    /// Rate for easing the trail sprite's lean; the boss level raises it to 2.5.
    /// </summary>
    private float turningSpeed = 1.5f;

    private bool isFrozen;
    private bool isNearMiss = false;
    /// <summary>
    /// Clip that PlayAnimation plays on its next cycle. RemoveHook sets 0, FixedUpdate sets 1 or 2
    /// by turn side, Die sets 3 and a near miss sets 4.
    /// </summary>
    private int animationIndex = 0;
    [SerializeField] private float secondsFrozen = 1f;
    public bool IsFrozen
    {
        get { return isFrozen; }
        set { isFrozen = value; }
    }
    // Use this for initialization
    void Start()
    {
        // The trail sprite stays hidden until EnableParticles fades it in. In the tutorial, the
        // minimum speed drops and hue easing runs three times faster.
        isAlive = true;
        attracted = false;
        iceBlock.gameObject.SetActive(false);

        trailSprite.gameObject.renderer.enabled = false;      
        StartCoroutine("PlayAnimation");      
        SetupTrail();
        SetupConstants();
        SetupStarDust();

        if (MonoSingleton<LevelManager>.Instance.IsTutorial)
        {
            minSpeed = 85f;
            lerpFactor = 3;
        }
    }
    public void SetupTrail()
    {
        // Sets the trail hue, schedules the fade-in 0.2 s later and derives the lean targets.
        // Without a MapController it uses the current level's TrailOffset plus the boss-level
        // tweaks, otherwise the tutorial level's; left takes +TrailOffset and right -TrailOffset,
        // so 3 gives x = 3 and x = -3.
        trail.renderer.material.SetFloat("_HueShift", initialHue);
        trailSprite.renderer.material.SetFloat("_HueShift", initialHue);
        Invoke("EnableParticles", .2f);
        // One frame of the sheet fills the trail: (1/columns, 1/rows) is (1, 0.25) with the
        // defaults.
        size = new Vector2(1f / columns, 1f / rows);
        trail.renderer.sharedMaterial.SetTextureScale("_MainTex", size);
        initialPos = trailSprite.gameObject.transform.localPosition;
        turningLeft = turningRight = initialPos;
        if(MonoSingleton<MapController>.Instance == null)
        {
            if (MonoSingleton<LevelManager>.Instance.CurrentLevelIndex == (int)LevelManager.Level.BossLevel)
            {
                turningSpeed = 2.5f;
                // Boss level: moves the trail sprite to z -10 and shifts the sprite, collider and
                // particles 2 further back, then recaptures the lean targets from the moved
                // position.
                initialPos.z = -10f;
                trailSprite.gameObject.transform.localPosition = initialPos;
                astroSpriteOffset -= 2f;
                SetSpriteOffsets(false);
                turningLeft = turningRight = initialPos;
            }
            turningLeft.x = MonoSingleton<LevelManager>.Instance.CurrentLevel.TrailOffset;
            turningRight.x = -MonoSingleton<LevelManager>.Instance.CurrentLevel.TrailOffset;
        }
        else
        {
            turningLeft.x = MonoSingleton<LevelManager>.Instance.Levels[(int)LevelManager.Level.Tutorial].TrailOffset;
            turningRight.x = -MonoSingleton<LevelManager>.Instance.Levels[(int)LevelManager.Level.Tutorial].TrailOffset;
        }
        StartCoroutine("AnimateTrail");
        
    }

    private void EnableParticles()
    {
        // Skipped while frozen or dead; Unfreeze calls this again once the ship thaws.
        if (!isFrozen && isAlive)
        {       
            trailParticles.Play();
            // Fades the trail sprite's _Transparency from 0 to 1 over 0.3 s, regardless of time
            // scale.
            var transition = Transition.T(iTween.ValueTo, trailSprite.gameObject, iTween.Hash(
                "from", 0f, "to", 1f, "time", 0.3f, "ignoretimescale", true,
                "onupdate", new System.Action<object>((x) =>
                {
                    trailSprite.renderer.material.SetFloat("_Transparency", (float)x);

                })));
            transition.TransitionBegan += delegate
            {
                trailSprite.renderer.material.SetFloat("_Transparency", 0f);
                trailSprite.gameObject.renderer.enabled = true;
            };
            transition.BeginTransition();
        }
    }

    private void SetupConstants()
    {
        // Computed once, so later MaxSpeed changes do not alter the pull: 8 * 120 = 960 with the
        // default.
        attractionPower = 8f * maxSpeed;
        attractionRadius = 45f;
        trail.renderer.material.SetFloat("_HueShift", initialHue);
        trailSprite.gameObject.renderer.material.SetFloat("_HueShift", initialHue);
    }

    private void SetupStarDust()
    {
        // Star dust is a separate object at height 5 over the ship; each near miss moves and plays
        // it, and Die destroys it.
        starDust = (ParticleSystem)Instantiate(starDustPrefab, new Vector3(transform.position.x, 5f, transform.position.z), transform.rotation);
        starDust.gameObject.layer = LayerMask.NameToLayer("Default");
        starDust.playOnAwake = false;
    }

    /// <summary>
    /// Puts the collider, Vehicle centre, sprite and ice block on one z offset: 0 when reset
    /// (frozen), astroSpriteOffset otherwise. Particles sit 5.5 further back, so -9.5 gives -15.
    /// Vector3 is a value type, so the collider and Vehicle keep the value assigned before the
    /// subtraction.
    /// </summary>
    private void SetSpriteOffsets(bool reset)
    {
        if(!reset)
        {
            offsetVector.z = astroSpriteOffset;
        }
        else
        {
            offsetVector.z = 0f;
        }        
        ((CapsuleCollider)collider).center = offsetVector;
        GetComponent<Vehicle>().Center = offsetVector;
        astroSprite.transform.localPosition = new Vector3(0f, 2f, offsetVector.z);
        iceBlock.transform.localPosition = new Vector3(0f, 10f, offsetVector.z);
        offsetVector.z -= 5.5f;
        trailParticles.transform.localPosition = new Vector3(0f, 1f, offsetVector.z);
    }

    #region Input
    /// <summary>
    /// Handles one frame of input. While the button is held or a touch begins, it may pick a planet
    /// and attach the hook, and it keeps the attached planet's timer and crumbling going. On
    /// release it detaches everything and re-arms selection.
    /// </summary>
    public void ProcessInput()
    {
        if (isControllable)
        {
            Vector3 touchPosition;
            float distance;
            Collider[] planetColliders = null;
            if (Input.GetMouseButton(0) || (Input.touches.Length > 0 && Input.GetTouch(0).phase == TouchPhase.Began))
            {
                Vector3 pointerPosition = Input.touches.Length > 0 ? (Vector3)Input.GetTouch(0).position : Input.mousePosition;
                // The camera's height is used as depth, so the screen point is projected that far
                // in front of the camera.
                touchPosition = MonoSingleton<GameController>.Instance.GameCamera.ScreenToWorldPoint(new Vector3(pointerPosition.x, pointerPosition.y, MonoSingleton<GameController>.Instance.GameCamera.transform.position.y));

                planetColliders = Physics.OverlapSphere(touchPosition, attractionRadius, 1 << LayerMask.NameToLayer("Planets"));

                Planet closestPlanet = null;

                if (checkForClosestPlanet)
                {
                    // Keeps the nearest collider that is on screen and carries a Planet; an empty
                    // overlap leaves closestPlanet null.
                    float minimumDistance = Mathf.Infinity;

                    foreach (Collider collider in planetColliders)
                    {
                        distance = Vector3.Distance(touchPosition, collider.transform.position);
                        if (distance < minimumDistance)
                        {
                            if(collider.renderer.isVisible)
                            {
                                Planet tempPlanet = collider.GetComponent<Planet>();
                                if (tempPlanet != null)
                                {
                                    closestPlanet = tempPlanet;
                                    minimumDistance = distance;
                                }
                            }
                            
                        }
                    }

                    if (closestPlanet)
                    {
                        checkForClosestPlanet = false;
                    }

                    // if player's already attached to a planet, remove the hook and detach
                    if (orbitFocusPlanet != closestPlanet)
                    {
                        RemoveHook();
                        attracted = false;
                    }

                    orbitFocusPlanet = closestPlanet;

                    // Attaches only when not already attached and the planet is visible; crumbable
                    // and fire planets get no attraction sound.
                    if (!attracted && orbitFocusPlanet && orbitFocusPlanet.renderer.isVisible)
                    {
                        if (!orbitFocusPlanet.IsCrumbable && !orbitFocusPlanet.CompareTag("FirePlanet"))
                        {
                            if (MonoSingleton<SoundManager>.IsInitialized && attractToPlanetSound)
                            {
                                MonoSingleton<SoundManager>.Instance.Play(attractToPlanetSound, transform.position, 1f, true);
                            }

                        }
                        // deploy the hook with the velocity
                        DeployHook(astroSprite.gameObject.transform, orbitFocusPlanet.transform);

                        //if the astro is slower than the minimum speed when we deploy the hook, make it travel at the min speed
                        if (speed < minSpeed)
                        {
                            speed = minSpeed;
                        }
                        attracted = true;
                        orbitFocusPlanet.OnPlanetSelected();
                    }
                }

                // Runs on every frame the press is held, not just once, so the timer and crumble
                // calls repeat while attached.
                if (attracted && orbitFocusPlanet)
                {
                    orbitFocusPlanet.StartPlanetTimer();
                    if (orbitFocusPlanet.IsCrumbable)
                    {
                        orbitFocusPlanet.CrumblePlanet();
                    }

                }

                // If the attachment has no planet left, only the hook is dropped.
                if (attracted && !orbitFocusPlanet)
                {
                    RemoveHook();
                }
            }
            else if (Input.GetMouseButtonUp(0))
            {
                if (MonoSingleton<SoundManager>.IsInitialized)
                {
                    MonoSingleton<SoundManager>.Instance.StopClip(attractToPlanetSound);
                }

                // Re-arms selection so the next press can pick a planet.
                checkForClosestPlanet = true;
                
                if (orbitFocusPlanet != null)
                {
                    orbitFocusPlanet.OnPlanetRelease();
                }
                orbitFocusPlanet = null;
                RemoveHook();
                attracted = false;
            }
            // Started on every call while controllable; isNearMiss makes calls that arrive during
            // a check do nothing.
            StartCoroutine(CheckRocketNearMiss());

        }

    }

    /// <summary>
    /// Looks within 40 units for unfrozen rockets flagged IsMiss inside the cone ahead of the ship.
    /// After 0.5 s, if the ship is still alive, it clears the rocket's flag, plays its sound,
    /// raises the near-miss events, bursts star dust and restarts the animation on clip 4.
    /// </summary>
    IEnumerator CheckRocketNearMiss()
    {
        if (!isNearMiss)
        {
            Collider[] rockets = Physics.OverlapSphere(transform.position, 40f, 1 << LayerMask.NameToLayer("Rocket"));

            foreach (Collider col in rockets)
            {
                Pursuer tempRocket = col.GetComponent<Pursuer>();
                if (tempRocket != null && !tempRocket.IsFrozen)
                {

                    // The vector from rocket to ship points backward when the rocket is ahead. A
                    // rocket straight ahead gives 0 degrees; one 61 degrees off fails.
                    if (Vector3.Angle(transform.position - col.gameObject.transform.position, -transform.forward) <= radarAngle)
                    {
                        if (tempRocket.IsMiss)
                        {
                            isNearMiss = true;
                            yield return new WaitForSeconds(0.5f);
                            if (isAlive)
                            {

                                // Unity's null check also catches a rocket destroyed during the
                                // wait.
                                if (tempRocket != null)
                                {
                                    tempRocket.IsMiss = false;
                                    MonoSingleton<SoundManager>.Instance.Play(tempRocket.RocketNearMissSound, tempRocket.transform.position, 1f);
                                }
                                MonoSingleton<EventManager>.Instance.Enqueue("RocketNearMiss");
                                MonoSingleton<EventManager>.Instance.Enqueue("MultipleNearMiss");
                                starDust.transform.position = new Vector3(transform.position.x, 5f, transform.position.z);
                                starDust.Play();
                                // PlayAnimation is restarted so clip 4 plays at once rather than
                                // after the current clip ends; this is skipped if clip 4 is
                                // already set.
                                if (animationIndex != 4)
                                {
                                    StopCoroutine("PlayAnimation");
                                    animationIndex = 4;
                                    StartCoroutine("PlayAnimation");
                                }
                            }
                            isNearMiss = false;
                        }
                    }
                }
            }
        }
    }
    #endregion

    void FixedUpdate()
    {
        if (!isFrozen)
        {
            Vector3 velocity = rigidbody.velocity;

            speed = velocity.magnitude;

            if (orbitFocusPlanet)
            {
                // The two targets lie on either side of the planet, perpendicular to the line to
                // it, at Radius * OrbitOffset from its centre; radius 10 and offset 2 put them 20
                // units out.
                Vector3 directionToPlanet = orbitFocusPlanet.transform.position - transform.position;
                distanceToClosestPlanet = directionToPlanet.magnitude;

                Vector3 perpToDirectionToPlanet = Vector3.Cross(directionToPlanet / distanceToClosestPlanet, Vector3.up);
                Vector3 orbitChoiceB = orbitFocusPlanet.transform.position + perpToDirectionToPlanet * OrbitFocus.Radius * OrbitOffset;
                Vector3 orbitChoiceA = orbitFocusPlanet.transform.position - perpToDirectionToPlanet * OrbitFocus.Radius * OrbitOffset;
                // pick a new direction to accelerate towards based on the shorter path clockwise or counterclockwise around the planet
                Vector3 distToChoiceB = orbitChoiceB - transform.position;
                Vector3 distToChoiceA = orbitChoiceA - transform.position;
                // The target whose offset agrees more with the current velocity wins, so the ship
                // curves around the side it is already heading toward. Each side also sets a turn
                // clip and eases the trail sprite's x toward its lean.
                if (Vector3.Dot(distToChoiceB, rigidbody.velocity) > Vector3.Dot(distToChoiceA, rigidbody.velocity))
                {
                    directionToPlanet = distToChoiceB;
                    animationIndex = 2;
                    float rightPositionX = Mathf.Lerp(trailSprite.transform.localPosition.x, turningRight.x, turningSpeed * Time.fixedDeltaTime);
                    trailSprite.transform.localPosition = new Vector3(rightPositionX, turningRight.y, turningRight.z);
                }
                else
                {
                    directionToPlanet = distToChoiceA;
                    perpToDirectionToPlanet = -perpToDirectionToPlanet;
                    animationIndex = 1;
                    float leftPositionX = Mathf.Lerp(trailSprite.transform.localPosition.x, turningLeft.x, turningSpeed * Time.fixedDeltaTime);
                    trailSprite.transform.localPosition = new Vector3(leftPositionX, turningLeft.y, turningLeft.z);
                }

                // Blends the unit direction to the target with the unit velocity. After
                // normalising, sqrMagnitude is normally 1, so the force is attractionPower * mass
                // along the blend.
                distanceToClosestPlanet = directionToPlanet.magnitude;
                directionToPlanet.Normalize();
                // take astro's velocity into account
                directionToPlanet += rigidbody.velocity.normalized;
                directionToPlanet.Normalize();
                rigidbody.AddForce(attractionPower * (directionToPlanet / directionToPlanet.sqrMagnitude * rigidbody.mass));

                // The tutorial overrides speed to a fixed value: maxSpeed while orbiting, minSpeed
                // otherwise.
                if(MonoSingleton<LevelManager>.Instance.IsTutorial)
                {
                    rigidbody.velocity = rigidbody.velocity.normalized * maxSpeed;
                }
            }
            else
            {
                trailSprite.transform.localPosition = initialPos;
                if (MonoSingleton<LevelManager>.Instance.IsTutorial)
                {
                    rigidbody.velocity = rigidbody.velocity.normalized * minSpeed;
                }
            }

            // Faces the ship along its motion; a zero velocity leaves the facing as it was.
            if (rigidbody.velocity != Vector3.zero)
            {
                transform.forward = rigidbody.velocity.normalized;
            }
            // just in case
            if (velocity.magnitude < minSpeed)
            {
                // The bounds are tested on the velocity read before this step's force but applied
                // to the current velocity; a reading of 130 becomes exactly 120 along the new
                // direction.
                Vector3 newVelocity = rigidbody.velocity.normalized * minSpeed;
                rigidbody.velocity = newVelocity;
            }
            else if (velocity.magnitude > maxSpeed)
            {
                Vector3 newVelocity = rigidbody.velocity.normalized * maxSpeed;
                rigidbody.velocity = newVelocity;
            }
        }
    }

    /// <summary>
    /// Multiplier on the hue easing rate in Update; Start sets 3 in the tutorial.
    /// </summary>
    private int lerpFactor = 1;

    void Update()
    {
        // Eases the trail hue each frame toward 320 at or above maxSpeed - 15 (105 by default).
        // Otherwise it eases toward 360 and enqueues NotAtMaxSpeed on every such frame.
        if (changeTrail)
        {
            float hue = trail.renderer.material.GetFloat("_HueShift");
            if (rigidbody.velocity.magnitude >= maxSpeed - 15f)
            {
                hue = Mathf.Lerp(hue, maxSpeedHue, Time.deltaTime * lerpFactor);
            }
            else
            {
                hue = Mathf.Lerp(hue, initialHue, Time.deltaTime * lerpFactor);
                MonoSingleton<EventManager>.Instance.Enqueue("NotAtMaxSpeed");
            }
            trail.renderer.material.SetFloat("_HueShift", hue);
            trailSprite.gameObject.renderer.material.SetFloat("_HueShift", hue);
        }
    }

    #region Hook
    public void Release()
    {
        RemoveHook();
    }

    public void DeployHook(Transform a, Transform b)
    {
        // Spawns a hook at the ship linking transforms a and b; only the latest hook is kept for
        // RemoveHook.
        hook = (Hook)Instantiate(hookPrefab, transform.position, Quaternion.identity);
        hook.TransformA = a;
        hook.TransformB = b;
    }

    public void RemoveHook()
    {
        if (hook != null)
        {
            Destroy(hook.gameObject);
        }
        // While alive, the clip falls back to 0 on the next animation cycle; after death, clip 3
        // is kept.
        if(isAlive)
        {
            animationIndex = 0;
        }
    }


    #endregion

    /// <summary>
    /// Hands the ship to a fixed orbit around planet: collider off, input locked and hook attached.
    /// OrbitOffset switches to 1, placing the targets closer to the planet.
    /// </summary>
    public void AutoPilot(Planet planet)
    {
        RemoveHook();
        collider.enabled = false;
        isAutoPiloting = true;
        isControllable = false;
        orbitFocusPlanet = planet;
        IsOrbiting = true;
        MonoSingleton<SoundManager>.Instance.StopClip(attractToPlanetSound);
        DeployHook(astroSprite.gameObject.transform, orbitFocusPlanet.transform);
    }

    void OnCollisionEnter(Collision col)
    {
        // Bumping a planet other than the orbited one while orbiting raises
        // PlanetHitWhileOrbiting.
        if(col.gameObject.CompareTag("GamePlanet"))
        {
            if(col.gameObject.GetComponent<Planet>() != OrbitFocus && IsOrbiting)
            {
                MonoSingleton<EventManager>.Instance.Enqueue("PlanetHitWhileOrbiting");
            }
        }
    }
    /// <summary>
    /// Disables assets.
    /// </summary>
    /// <param name="pauseAstro">If set to <c>true</c> freeze the astro and its trail in place.</param>
    /// <param name="disable">If set to <c>true</c> disable.</param>
    public void DisableAssets(bool pauseAstro, bool disable)
    {
        if (pauseAstro && trail)
        {
            // A pause keeps the trail from fading by giving it infinite lifetime and locks the
            // body in place; otherwise disable decides whether the trail shows.
            trail.time = Mathf.Infinity;
            rigidbody.constraints = RigidbodyConstraints.FreezeAll;
            
        }
        else if (trail)
        {
            trail.renderer.enabled = !disable;
        }
        // Disabling stops particles and sprite animation; otherwise the clip falls back to 0. In
        // both cases, controllability and the trail sprite follow disable.
        if (disable && trailParticles)
        {
            trailParticles.Stop();
            astroSprite.StopAnim();
        }
        else
        {
            animationIndex = 0;
        }
        isControllable = !disable;
        if (trailSprite)
        {
            trailSprite.gameObject.renderer.enabled = !disable;
        }
    }

    /// <summary>
    /// Coroutine that detaches the ship, locks input and trail, shows the ice block and spins the
    /// body about Y with torque 5000 * mass. The constraints allow this because Y is the only
    /// unfrozen rotation; after 0.1 s, control passes to Unfreeze.
    /// </summary>
    public IEnumerator Freeze()
    {
        isFrozen = true;
        MonoSingleton<EventManager>.Instance.Enqueue("AstroFrozen");
        DetachFromPlanet();
        rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;
        unfreezeTime = 0f;

        DisableAssets(false, true);
        iceBlock.gameObject.SetActive(true);
        // Zero offset keeps the sprite, collider and ice block centred on the object while it
        // spins.
        SetSpriteOffsets(true);
        rigidbody.AddTorque(Vector3.up * rigidbody.mass * 5000f);
        yield return new WaitForSeconds(0.1f);
        StartCoroutine("Unfreeze");
    }

    /// <summary>
    /// Runs one step per frame by restarting itself until unfreezeTime reaches secondsFrozen (1 s
    /// by default). Each step lowers the ice alpha by a tenth of 0.1, clamped to 0.5..1, so 1
    /// becomes 0.99. On finish, if alive, it restores rotation, locks Y rotation again, resets
    /// offsets, re-enables trail, input and animation, and hides the ice.
    /// </summary>
    public IEnumerator Unfreeze()
    {
        Color tempColor = iceBlock.Color;
        tempColor.a = Mathf.Lerp(tempColor.a, tempColor.a - .1f, .1f);
        tempColor.a = Mathf.Clamp(tempColor.a, 0.5f, 1f);
        iceBlock.SetColor(tempColor);
        unfreezeTime += Time.deltaTime;
        yield return new WaitForSeconds(Time.deltaTime);
        if (unfreezeTime >= secondsFrozen)
        {
            if (isAlive)
            {
                isFrozen = false;
                transform.localRotation = Quaternion.identity;
                rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY | RigidbodyConstraints.FreezeRotationZ;
                tempColor.a = 1f;
                SetSpriteOffsets(false);
                unfreezeTime = 0f;
                iceBlock.SetColor(tempColor);
                trail.renderer.enabled = true;
                astroSprite.PlayAnim(0);
                isControllable = true;
                iceBlock.gameObject.SetActive(false);

                // Fades the trail sprite back in; EnableParticles now passes its frozen check.
                Invoke("EnableParticles", 0.01f);
            }
        }
        else
        {
            StartCoroutine("Unfreeze");
        }
    }

    /// <summary>
    /// Passed by Die to GameController.GameOver.
    /// </summary>
    public enum CauseOfDeath
    {
        Pursuer,
        Sun,
        BossRocket,
        DeadlyExplosion,
        Debris,
        DeadlyPlanet,
        Asteroid
    }

    /// <summary>
    /// Runs once, guarded by isAlive. It stops every coroutine on this component, then starts clip
    /// 3 directly; with isAlive false, PlayAnimation will not loop. The collider, star dust and
    /// trail visuals are removed, and the object is destroyed after the death clip's duration.
    /// </summary>
    public void Die(CauseOfDeath causeOfDeath)
    {
        if (isAlive)
        {
            StopAllCoroutines();
            animationIndex = 3;
            StartCoroutine(PlayAnimation());
            trailParticles.Stop();
            isAlive = false;
            isControllable = false;
            Destroy(gameObject.collider);
            DetachFromPlanet();
            trail.renderer.enabled = false;
            trailSprite.gameObject.renderer.enabled = false;
            if (isFrozen)
            {
                iceBlock.gameObject.SetActive(false);
            }
            Destroy(starDust.gameObject);
            MonoSingleton<SoundManager>.Instance.Play(deathSound, transform.position, 1f);
            
            Invoke("DestroyObject", astroSprite.GetCurAnim().GetDuration());
            MonoSingleton<GameController>.Instance.GameOver(causeOfDeath);
        }
    }

    private void DestroyObject()
    {
        Destroy(gameObject);
    }
    /// <summary>
    /// Plays animationIndex, waits for the clip's length, then restarts itself while alive, so a
    /// change to animationIndex shows on the next cycle.
    /// </summary>
    private IEnumerator PlayAnimation()
    {       
        astroSprite.PlayAnim(animationIndex);
        yield return new WaitForSeconds(astroSprite.GetCurAnim().GetLength());
        if (isAlive)
        {
            StartCoroutine("PlayAnimation");
        }
        
    }

    /// <summary>
    /// Steps the trail sheet at 24 frames a second for the object's lifetime. With 4 rows and 1
    /// column, index cycles 0..3 and the y offset is index/rows, so index 2 gives 0.5; the x term
    /// always evaluates to 0.
    /// </summary>
    private IEnumerator AnimateTrail()
    {
        while (true)
        {
            index++;
            if (index >= rows * columns)
            {
                index = 0;
            }

            Vector2 offset = new Vector2((index / columns) - (index / columns), (index / columns) / rows);

            trail.renderer.sharedMaterial.SetTextureOffset("_MainTex", offset);
            yield return new WaitForSeconds(1f / 24f);
        }
    }

    /// <summary>
    /// Tells the planet it was released, then clears the orbit state and the hook; Freeze, Die and
    /// FinalCutScene rely on this.
    /// </summary>
    public void DetachFromPlanet()
    {
        if (OrbitFocus)
        {
            OrbitFocus.OnPlanetRelease();
        }
        IsOrbiting = false;
        orbitFocusPlanet = null;
        RemoveHook();
    }

    /// <summary>
    /// Leaves the ship flying free with input locked.
    /// </summary>
    public void FinalCutScene()
    {
        DetachFromPlanet();
        isControllable = false;
    }
}
