using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Boss rocket.
/// </summary>
public class BossRocket : MonoBehaviour {
    [SerializeField] private ParticleSystem explosion;                      // The explosion at hit
    [SerializeField] private ParticleSystem damagedEffect;                  // The particle system of the "damaged" state
    [SerializeField] private Shield shield;                                 // The shield that covers the boss
    [SerializeField] private PackedSprite iceBlock;                         // The ice block
    [SerializeField] private Hook hookPrefab;                               // The hook
    private Hook hook;                                                      // Reference to instantiated hook

    [SerializeField] private List<TrailRenderer> trails;                    // Trails of the rockets, that is removed on hit.

    private float maxSpeed = 90f;                                           // Max speed
    private float speedLimit = 70f;                                         // Min speed
    private float orbitDuration = 0.5f;                                     // Orbit duration

    [SerializeField] private DisplayArrow arrowPrefab;                      // Arrow that shows up when battle has started
    private DisplayArrow arrow;            

    private float attractionPower;                                          // Force that attracts the boss
    private float attractionRadius;                                         // Radius of attraction
    private float distanceToClosestPlanet;                                  // The distance to closest planet

    private Planet orbitFocus;                                              // Planet that is orbited
    private Planet previousOrbitFocus;                                      // The planet orbited last frame
    private Planet selectedPlanet;                                          // Planet that is covered by sphere 

    private int planetsLayer;                                               // Planet layer mask

    private bool attracted;                                                 // For boss rocket
    private float planetSelectedTime = 0;                                   // For boss rocket

    private AutonomousVehicle objectVehicle;                                // The autonomous vehicle that is the spawnable rocket
    [SerializeField] private ROCKETSTATE rocketState = ROCKETSTATE.None;    // State of rocket, depending on the complexity of the chase
    private bool noPlanet;                                                  // For boss rocket, no planets within attraction range
    private bool searchForPlanet;                                           // Boss searches for planets
    private bool outside = false;                                           // Boss outside screen
    private bool wasHit;                                                    // The boss was hit while not frozen
    private float unfreezeTime;                                             // The time Boss has spent unfreezing
    private bool isFrozen;                                                  // Boss is frozen from ice bomb

    private int totalLife = 9;                                              // Total life of boss
    private int currentLife = 9;                                            // Current life of boss
    private int tempLife = 3;                                               // temporary life in phase 3. Boss dies when tempLife is 0. Lose 1 life when hit with missiles or asteroids.

    private int speedThreshold = 180;                                       // Speed boss will approach
    private int nrOfRockets = 3;                                            // Nr of missiles boss spawns on hit in phase 3
    private int totalNrOfRockets = 9;                                       // Nr of missiles in total
    private float speedFactor = 0.5f;                                       // Factor used to approach speedthreshold in update()

    private bool notYetOnScreen = true;                                     // The boss is outside the screen
    
    private float freezeTime = 4f;                                          // For boss rockets

    /// <summary>
    /// Enumerator that represents boss' state
    /// </summary>
    public enum ROCKETSTATE
    {
        Phase1, Phase2, Phase3, None
    }

    public Planet OrbitFocus
    {
        get { return orbitFocus; } 
        set { orbitFocus = value; }
    }

    public bool IsOrbiting
    {
        get { return attracted; }
        set { attracted = value; }
    }

    public ROCKETSTATE RocketState     
    {
        get { return rocketState; }
    }

    public int CurrentLife
    {
        get { return currentLife; }
    }

    public int TotalLife
    {
        get { return totalLife; }
    }

    public float SpeedFactor
    {
        get { return speedFactor; } 
        set { speedFactor = value; }
    }

    public int SpeedThreshold
    {
        get { return speedThreshold; } 
        set { speedThreshold = value; }
    }

    void Start()
    {
        SetupArrow();
        SetupConstants();

        planetsLayer = 1 << LayerMask.NameToLayer("Planets");
        objectVehicle = GetComponent<AutonomousVehicle>();

        iceBlock.gameObject.SetActive(false);
        explosion.gameObject.SetActive(false);
    }
    /// <summary>
    /// Switched phase state of boss
    /// </summary>
    public void SwitchState()
    {
        switch (rocketState)
        {
            // Life values 9, 6 and 3 split totalLife into three phases of three hits each.
            case ROCKETSTATE.None:
                EnablePursuer();
                DisableShield();
                currentLife = totalLife;
                rocketState = ROCKETSTATE.Phase1;
                break;
            case ROCKETSTATE.Phase1:
                EnablePursuer();
                // The shielded phase turns the boss collider off, so only the shield can be
                // struck.
                EnableShield();
                EnableRockets();
                currentLife = 6;
                rocketState = ROCKETSTATE.Phase2;
                break;
            case ROCKETSTATE.Phase2:
                tempLife = 3;
                DisableShield();
                ChasedMode();
                currentLife = 3;
                rocketState = ROCKETSTATE.Phase3;
                break;
            case ROCKETSTATE.Phase3:
                break;
        }
    }
    
    /// <summary>
    /// The boss was hit.
    /// </summary>
    public void WasHit()
    {
        currentLife--;
        tempLife--;
        Debug.Log("HIT ROCKET. Life:" + currentLife);

        // Only the SwitchState event advances the phase. tempLife counts Phase 3 hits separately
        // and is checked by DecreaseLife.
        if (currentLife == 0)
        {
            MonoSingleton<EventManager>.Instance.Enqueue("SwitchState");
        }
    }

    private void SetupArrow()
    {
        arrow = (DisplayArrow)Instantiate(arrowPrefab);
        arrow.transform.parent = MonoSingleton<ViewManager>.Instance.MainView.transform;
        arrow.ArrowType = DisplayArrow.ARROWTYPE.Missile;
        arrow.Pursuer = gameObject;
    }

    /// <summary>
    /// Enable shield
    /// </summary>
    private void EnableShield()
    {
        collider.enabled = false;
        shield.gameObject.SetActive(true);
    }

    /// <summary>
    /// Disable shield
    /// </summary>
    private void DisableShield()
    {
        collider.enabled = true;
        shield.gameObject.SetActive(false);
    }

    /// <summary>
    /// Enable pursuer
    /// </summary>
    private void EnablePursuer()
    {
        rigidbody.velocity = Vector3.zero;
        if (GetComponent<PursuerAI>())
        {
            GetComponent<PursuerAI>().enabled = true;
            if (MonoSingleton<GameController>.Instance.Hero)
            {
                GetComponent<PursuerAI>().Quarry =
                    MonoSingleton<GameController>.Instance.Hero.GetComponent<Vehicle>();
            }
        }
    }

    /// <summary>
    /// Enable the boss to start using planets
    /// </summary>
    private void ChasedMode()
    {
        // The hero speeds up to 140, above the boss's maxSpeed of 90, once the roles reverse.
        MonoSingleton<GameController>.Instance.Hero.MaxSpeed = 140;
        GetComponent<PursuerAI>().enabled = false;
        arrow.SetArrowType(DisplayArrow.ARROWTYPE.Target);

        StartCoroutine(IncreaseAttractionRadius());

        InvokeRepeating("SelectPlanet", 1.0f, 1.0f);
        damagedEffect.Play();
    }

    private IEnumerator IncreaseAttractionRadius()
    {
        // A wide 200 radius for the first 2 s lets the first planet search reach further; after
        // that the radius drops to 100.
        attractionRadius = 200;
        yield return new WaitForSeconds(2.0f);
        attractionRadius = 100;
    }

    /// <summary>
    /// Enable rockets that boss uses.
    /// </summary>
    private void EnableRockets()
    {
        MonoSingleton<LevelManager>.Instance.CurrentLevel.NrOfRockets = totalNrOfRockets;
    }

    /// <summary>
    /// Setup constants
    /// </summary>
    private void SetupConstants()
    {
        attractionPower = 8.0f*maxSpeed;
        attractionRadius = 100;
    }

    #region Hook_stuff
    /// <summary>
    /// Deploy a hook effect from a to b.
    /// </summary>
    /// <param name="a">Point A, in which hook deploys from</param>
    /// <param name="b">Point B, which the hook is deployed to</param>
    public void DeployHook(Transform a, Transform b)
    {
        hook = (Hook)Instantiate(hookPrefab,
            transform.position,
            Quaternion.identity);
        hook.TransformA = a;
        hook.TransformB = b;
    }
    /// <summary>
    /// Remove hook effect.
    /// </summary>
    public void RemoveHook()
    {
        if(hook != null)
        {
            Destroy(hook.gameObject);
        }
    }
    #endregion

    void FixedUpdate()
    {
        if(rocketState == ROCKETSTATE.Phase3)
        {
            if(wasHit == false && isFrozen == false)
            {
                if (IsOrbiting)
                {
                    if (orbitFocus == null || orbitFocus.renderer.enabled == false) 
                        DetachPlanet();
                }

                Vector3 previousVelocity = rigidbody.velocity;

                //target attraction
                if (orbitFocus != null)
                {
                    //calculate vector towards planet
                    Vector3 dirToClosestPlanet = orbitFocus.transform.position - transform.position;
                    distanceToClosestPlanet = dirToClosestPlanet.magnitude;

                    Vector3 dirNormalized = dirToClosestPlanet / distanceToClosestPlanet;
                    // Unit direction in the XZ plane perpendicular to the line from boss to
                    // planet; Y is frozen by the rigidbody constraints, so this is the sideways
                    // axis of the orbit.
                    Vector3 dirCross = Vector3.Cross(dirNormalized, Vector3.up);
                    // Two aim points sit two planet radii to either side of the planet's centre;
                    // the boss steers toward one of them so it swings past the planet instead of
                    // into it.
                    Vector3 dirPlus = orbitFocus.transform.position + (dirCross * OrbitFocus.Radius * 2);
                    Vector3 dirMin = orbitFocus.transform.position - (dirCross * OrbitFocus.Radius * 2);

                    Vector3 pDirPlus = dirPlus - transform.position;
                    Vector3 pDirMin = dirMin - transform.position;

                    // Picks the side that lies more along the current velocity, so the boss keeps
                    // its turning direction rather than reversing around the planet.
                    if (Vector3.Dot(pDirPlus, rigidbody.velocity) > Vector3.Dot(pDirMin, rigidbody.velocity))
                    {
                        dirToClosestPlanet = pDirPlus;
                    }
                    else
                    {
                        dirToClosestPlanet = pDirMin;
                        dirCross = -dirCross;
                    }

                    distanceToClosestPlanet = dirToClosestPlanet.magnitude;
                    dirToClosestPlanet.Normalize();

                    // Adding the normalized velocity blends "toward the aim point" with "keep
                    // going", so the pull bends the path instead of stopping it.
                    dirToClosestPlanet += rigidbody.velocity.normalized;
                    //normalize directional vector
                    dirToClosestPlanet.Normalize();
                    //apply force
                    rigidbody.AddForce(attractionPower*((dirToClosestPlanet/dirToClosestPlanet.sqrMagnitude)*rigidbody.mass));

                }
                else
                {
                    DetachPlanet();
                    searchForPlanet = false;
                }

                //apply rotation so the arrow always points to its velocity
                if (rigidbody.velocity != Vector3.zero) transform.forward = rigidbody.velocity.normalized;

                //approximate speed
                if (previousVelocity.magnitude < speedLimit)
                {
                    Vector3 newVelocity = rigidbody.velocity.normalized*speedLimit;
                    rigidbody.velocity = newVelocity;
                }
                else if (previousVelocity.magnitude > maxSpeed)
                {
                    Vector3 newVelocity = rigidbody.velocity.normalized*maxSpeed;
                    rigidbody.velocity = newVelocity;
                }

                if(OrbitFocus != null)
                {
                    // Each grab lasts only orbitDuration (0.5 s); SelectPlanet runs once a second,
                    // so the boss alternates between half a second hooked and half a second free.
                    if (Time.time - planetSelectedTime > orbitDuration)
                    {
                        DetachPlanet();
                    }
                }                
                // With no planet in range the boss stops dead until SelectPlanet finds one.
                if(noPlanet)
                {
                    rigidbody.velocity = Vector3.zero;
                }                
            }
        }
        else
        {
            if (wasHit == false)
            {
                // Phase 1 and 2 movement matches Pursuer.FixedUpdate: fast approach while
                // off-screen, then it eases toward speedThreshold once on screen.
                Vector3 posOnScreen = MonoSingleton<GameController>.Instance.GameCamera.WorldToScreenPoint(transform.position);

                if (posOnScreen.x < 0 || posOnScreen.x > Screen.width || posOnScreen.y < 0 ||
                    posOnScreen.y > Screen.height)
                {
                    outside = true;
                    if (notYetOnScreen)
                    {
                        // While it has never been on screen, MaxSpeed converges on speedThreshold
                        // + 30 (210) at a rate of 5 per second.
                        objectVehicle.MaxSpeed = Mathf.Lerp(objectVehicle.MaxSpeed, speedThreshold + 30,
                                                            5.0f*Time.fixedDeltaTime);
                    }
                }
                else
                {
                    outside = false;
                    // notYetOnScreen is a one-shot flag. On first appearance the speed snaps to 10
                    // below the hero's MaxSpeed so the hero gets a head start.
                    if (notYetOnScreen)
                    {
                        notYetOnScreen = false;
                        objectVehicle.MaxSpeed = MonoSingleton<GameController>.Instance.Hero.MaxSpeed - 10;
                    }
                    objectVehicle.MaxSpeed = Mathf.Lerp(objectVehicle.MaxSpeed, speedThreshold,
                                                        speedFactor*Time.fixedDeltaTime);
                }
            }
        }
    }

    /// <summary>
    /// Find which planet boss should attract itself to
    /// </summary>
    private void SelectPlanet()
    {
        // searchForPlanet stays true while hooked, so a new planet is picked only after
        // DetachPlanet clears it.
        if (searchForPlanet == false && wasHit == false)
        {
            Collider[] planets = Physics.OverlapSphere(transform.position, attractionRadius, planetsLayer);
            float closest = float.PositiveInfinity;

            foreach (Collider col in planets)
            {
                float distance = Vector3.Distance(transform.position, col.gameObject.transform.position);

                // Ghost planets are skipped. selectedPlanet is never cleared, so an empty sweep
                // keeps the last pick, and noPlanet is set only if nothing was ever found.
                if (distance < closest && !col.gameObject.CompareTag("GhostPlanet"))
                {
                    selectedPlanet = col.gameObject.GetComponent<Planet>();
                    closest = distance;
                }
            }
            if (selectedPlanet != null)
            {
                noPlanet = false;
                searchForPlanet = true;
                AttractToPlanet();
            }
            else
            {
                noPlanet = true;
                searchForPlanet = false;
            }
        }
    }

    private void AttractToPlanet()
    {
        if (IsOrbiting)
        {
            DetachPlanet();
        }
        // Hooking the same planet twice in a row is refused; after detaching, the boss stays free
        // until a different planet is closest.
        if (selectedPlanet != previousOrbitFocus)
        {
            //orbit
            orbitFocus = selectedPlanet;
            IsOrbiting = true;
            planetSelectedTime = Time.time;
            DeployHook(transform, selectedPlanet.transform);

            previousOrbitFocus = selectedPlanet;
        }
    }

    /// <summary>
    /// Detach planet
    /// </summary>
    private void DetachPlanet()
    {
        searchForPlanet = false;

        // Ice planets are not released.
        if (orbitFocus != null && !orbitFocus.CompareTag("IcePlanet"))
        {
            orbitFocus.OnPlanetRelease();
        }
        orbitFocus = null;
        IsOrbiting = false;

        RemoveHook();
    }

    /// <summary>
    /// Decrease life of rocket
    /// </summary>
    /// <returns></returns>
    private IEnumerator DecreaseLife()
    {
        wasHit = true;
        explosion.gameObject.SetActive(true);

        explosion.Play();
        MonoSingleton<EventManager>.Instance.Enqueue("BossRocketHit");
        yield return new WaitForSeconds(2.0f);

        // Runs after the 2 s wait, so hits that land during the explosion are ignored because
        // wasHit is true.
        if (tempLife == 0)
        {
            MonoSingleton<EventManager>.Instance.Enqueue("SwitchState");
            tempLife = 3;
        }

        explosion.gameObject.SetActive(false);
        wasHit = false;
    }

    /// <summary>
    /// Triggers when boss collides with something
    /// </summary>
    /// <param name="col">Collision</param>
    void OnCollisionEnter(Collision col)
    {
        switch (rocketState)
        {
            case ROCKETSTATE.Phase1:
                // In Phase 1 the boss is hurt only by crashing into an attracted game planet or an
                // attraction planet, and only while on screen.
                if ((col.gameObject.CompareTag("GamePlanet") && col.gameObject.GetComponent<Planet>().IsPlanetAttracted) || col.gameObject.CompareTag("AttractionPlanet"))
                {
                    if (!wasHit && !outside)
                    {
                        StartCoroutine(DecreaseLife());
                    }
                }
                break;
            case ROCKETSTATE.Phase2:
                
                break;
            case ROCKETSTATE.Phase3:
                if(isFrozen)
                {
                    if(!wasHit && col.gameObject == MonoSingleton<GameController>.Instance.Hero.gameObject)
                    {
                        HitWhileFrozen();
                    }
                }
                break;
        }

        if (col.gameObject.GetComponent<Planet>() != null)
        {
            col.gameObject.GetComponent<Planet>().Explode(transform.rotation);
        }

        // Contact kills the hero only in Phases 1 and 2 while not frozen; in Phase 3 the hero is
        // the one who strikes the boss.
        if (col.gameObject == MonoSingleton<GameController>.Instance.Hero.gameObject && !isFrozen && rocketState != ROCKETSTATE.Phase3)
        {
            // Making the body kinematic before destroying it stops the collision response from
            // pushing the boss for the rest of this step.
            rigidbody.isKinematic = true;
            Destroy(rigidbody);
            MonoSingleton<GameController>.Instance.Hero.Die(Astro.CauseOfDeath.BossRocket);
            StartCoroutine(DestroyObject());
        }
    }

    /// <summary>
    /// Rocket is frozen
    /// </summary>
    public bool IsFrozen
    {
        get { return isFrozen; }
    }

    /// <summary>
    /// Freeze rocket
    /// </summary>
    /// <returns>Wait for seconds</returns>
    public IEnumerator FreezeRocket()
    {
        isFrozen = true;
        // Yaw is left free so the torque below spins the frozen boss in place.
        rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationZ;

        if (IsOrbiting)
        {
            DetachPlanet();
        }
        
        unfreezeTime = 0;
        rigidbody.AddTorque(Vector3.up * 5000);
        // Planet searching stops while frozen; Unfreeze restarts it.
        CancelInvoke("SelectPlanet");

        iceBlock.gameObject.SetActive(true);
        
        damagedEffect.Stop();
        for (int i = 0; i < trails.Count; i++)
        {
            trails[i].gameObject.SetActive(false);
        }

        // Half of freezeTime is spent frozen solid and the other half fading in Unfreeze. Example:
        // 4 s gives 2 s plus about 200 steps of 0.01 s.
        yield return new WaitForSeconds(freezeTime / 2);
        StartCoroutine("Unfreeze");
    }
    /// <summary>
    /// unfreeze rocket
    /// </summary>
    /// <returns>Waitforseconds</returns>
    public IEnumerator Unfreeze()
    {
        Color tempColor = iceBlock.Color;
        // Lerp by 0.1 toward a value 0.1 lower removes 0.01 alpha per step. The clamp stops the
        // fade at 0.3, and alpha is reset to 1 once the thaw ends.
        tempColor.a = Mathf.Lerp(tempColor.a, tempColor.a - 0.1f, 0.1f);
        tempColor.a = Mathf.Clamp(tempColor.a, 0.3f, 1.0f);
        iceBlock.SetColor(tempColor);
        unfreezeTime += 0.01f;
        yield return new WaitForSeconds(0.01f);
        // unfreezeTime is a step count times 0.01, not real time; WaitForSeconds waits at least
        // one frame, so the thaw takes longer at low frame rates.
        if (unfreezeTime >= freezeTime / 2)
        {
            tempColor.a = 1.0f;
            iceBlock.SetColor(tempColor);
            isFrozen = false;
            wasHit = false;
            iceBlock.gameObject.SetActive(false);

            for (int i = 0; i < trails.Count; i++)
            {
                trails[i].gameObject.SetActive(true);
            }

            InvokeRepeating("SelectPlanet", 1.0f, 1.0f);
            // Restores the full rotation freeze, and the rotation is reset because the spin left
            // the boss turned.
            rigidbody.constraints = RigidbodyConstraints.FreezePositionY | RigidbodyConstraints.FreezeRotation;
            transform.localRotation = Quaternion.identity;
            damagedEffect.Play();
        }
        else
        {
            StartCoroutine("Unfreeze");
        }
    }

    /// <summary>
    /// Pause pursuing for a moment after a hit
    /// </summary>
    /// <returns>Wait for seconds</returns>
    private IEnumerator RocketHit()
    {
        GetComponent<PursuerAI>().enabled = false;
        yield return new WaitForSeconds(1.0f);
        transform.localRotation = Quaternion.identity;
        GetComponent<PursuerAI>().enabled = true;
    }

    /// <summary>
    /// The rocket was hit by an ice bomb while frozen
    /// </summary>
    public void HitWhileFrozen()
    {
        // Cancels the running freeze or thaw and starts a thaw; wasHit stays true until that thaw
        // ends, so the boss cannot be hit again meanwhile.
        wasHit = true;
        isFrozen = false;
        StopCoroutine("FreezeRocket");
        StopCoroutine("Unfreeze");
        StartCoroutine("Unfreeze");

        MonoSingleton<EventManager>.Instance.Enqueue("BossRocketHit");
        Debug.Log("Life: " + currentLife);
        iceBlock.gameObject.SetActive(false);

        if (currentLife == 0)
        {
            MonoSingleton<EventManager>.Instance.Enqueue("SwitchState");
        }
        else
        {
            // One trail is removed per frozen hit; there are as many trails as remaining hits, so
            // this runs out only if the counts disagree.
            trails.RemoveAt(0);
            for (int i = 0; i < nrOfRockets; i++)
            {
                // The spawns are staggered 0.1 s apart so the rockets do not appear on top of each
                // other.
                MonoSingleton<GameController>.Instance.Invoke("SpawnAIOnlyPursuer", 0.1f * i);
            }
        }
    }

    /// <summary>
    /// Destroy rocket
    /// </summary>
    public void Die()
    {
        if (IsOrbiting) { DetachPlanet(); }
        if (arrow)
        {
            Destroy(arrow.gameObject);
        }
        StartCoroutine(DestroyObject());
    }
    private IEnumerator DestroyObject()
    {
        // After 0.5 s the boss turns toward DummyTarget and flies off, then it is destroyed 3 s
        // later.
        yield return new WaitForSeconds(0.5f);
        if (MonoSingleton<GameController>.Instance.DummyTarget)
        {
            transform.localRotation = Quaternion.identity;
            GetComponent<PursuerAI>().Quarry = MonoSingleton<GameController>.Instance.DummyTarget;
        }
        yield return new WaitForSeconds(3f);
        Destroy(gameObject);
    }
}
