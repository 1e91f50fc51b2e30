/*
 * Pulls nearby planets and pickups toward this planet while it is selected, tethering planets to
 * it with hooks and flagging them as deadly. OnPlanetSelected switches the pull on; each
 * FixedUpdate then scans a sphere, updates flags and hooks, and moves what it finds one step
 * closer. Once the hero has held focus for orbitDuration seconds, scanned planets are marked
 * attracted and one blast wave plays. Release, explosion, or any object getting within
 * closestDistance stops the pull and runs ResetAttractedPlanets to undo hooks and warnings.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class PlanetAttract : Planet
{
    /// <summary>
    /// Layer indices, cached at the end of Start, that pick out which overlapped colliders are
    /// pulled.
    /// </summary>
    private int planetsLayer;
    private int pickupsLayer;
    /// <summary>
    /// True while the pull runs; set by OnPlanetSelected, cleared by ResetAttraction or by reaching
    /// closestDistance.
    /// </summary>
    private bool attract;
    /// <summary>
    /// Keeps a second wave from starting while one is still growing; cleared when the wave ends or
    /// on release.
    /// </summary>
    private bool waveActivated;

    /// <summary>
    /// The hook prefab.
    /// </summary>
    [SerializeField]
    private Hook hookPrefab;
    
    /// <summary>
    /// The hook.
    /// </summary>
    private Hook hook;

    /// <summary>
    /// The attraction effect.
    /// </summary>
    [SerializeField]
    private PackedSprite attractionEffect;

    /// <summary>
    /// The attraction blast wave.
    /// </summary>
    [SerializeField]
    private PackedSprite attractionGlow;

    /// <summary>
    /// The attraction sound.
    /// </summary>
    [SerializeField]
    private AudioClip attractionSound;

    /// <summary>
    /// The distance at which the attraction stops.
    /// </summary>
    private float closestDistance = 50f;

    /// <summary>
    /// The attraction range of the planet.
    /// </summary>
    private float attractionRange = 180f;

    /// <summary>
    /// The speed of attraction.
    /// </summary>
    private float speed = 30f;

    /// <summary>
    /// Seconds of orbit focus (OrbitFocusDuration) needed before pulled planets are marked
    /// attracted.
    /// </summary>
    private float orbitDuration = 1f;

    /// <summary>
    /// The size the attraction wave starts from.
    /// </summary>
    private Vector2 glowSize;

    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        attractionGlow.renderer.enabled = false;
        glowSize = new Vector2(attractionGlow.width, attractionGlow.height);
        ResetAttraction();
        planetsLayer = LayerMask.NameToLayer("Planets");
        pickupsLayer = LayerMask.NameToLayer("Pickups");
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    public void FixedUpdate()
    {
        if(attract)
        {
            Collider[] cols = Physics.OverlapSphere(transform.position, attractionRange);
            foreach(Collider col in cols)
            {
                int layer = col.gameObject.layer;
                if(layer == planetsLayer || layer == pickupsLayer)
                {
                    if(col.gameObject != gameObject && col.gameObject != null)
                    {
                        if(layer == planetsLayer)
                        {
                            // Planets whose IsAttractionDone was set by ResetAttractedPlanets are
                            // tethered again here when the pull resumes.
                            Planet tempPlanet = col.gameObject.GetComponent<Planet>();
                            if(tempPlanet != null
                                && tempPlanet.IsAttractionDone)
                            {
                                tempPlanet.IsAttractionDone = false;
                                DeployHook(transform, col.gameObject.transform);
                            }

                            if(tempPlanet.IsPlanetAttracted == false && OrbitFocusDuration >= orbitDuration)
                            {
                                tempPlanet.IsPlanetAttracted = true;
                                if(waveActivated == false)
                                {
                                    waveActivated = true;
                                    attractionGlow.SetSize(glowSize.x, glowSize.y);
                                    attractionGlow.renderer.enabled = true;
                                    EventManager.Instance.Enqueue("PulsarAttract");
                                    StartCoroutine("StartAttractionWave");
                                }
                            }
                            else if(!tempPlanet.DeadlyPlanetAnimation)
                            {
                              if (!tempPlanet.CompareTag ("AttractionPlanet")) {
                                tempPlanet.InitialiseDeadlyPlanetAnimation();
                              } else {
                                tempPlanet.DeadlyPlanetAnimation = true;
                              }
                              DeployHook(transform, col.gameObject.transform);
                            }
                        }
                        // Pickups move too but get no flags or hooks. At speed 30 and a 0.02 s
                        // fixed step, each object moves 0.6 units per step.
                        col.gameObject.transform.position = Vector3.MoveTowards(col.gameObject.transform.position, transform.position, speed * Time.fixedDeltaTime);
                        if(Vector3.Distance(col.gameObject.transform.position, this.gameObject.transform.position) < closestDistance)
                        {
                            attract = false;
                            ResetAttractedPlanets();
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Hiding the attraction effect here as well as in Explode is harmless; the hero dies because
    /// touching this planet counts as deadly.
    /// </summary>
    override public void HitPlanet()
    {
        attractionEffect.renderer.enabled = false;
        Explode(transform.rotation);
        GameController.Instance.Hero.Die(Astro.CauseOfDeath.DeadlyPlanet);
    }

    /// <summary>
    /// Explode the planet.
    /// </summary>
    public override void Explode(Quaternion explosionRot)
    {
        attractionEffect.renderer.enabled = false;
        // Resetting first clears the hooks and warnings of neighbours before the base class hides
        // this planet and disables its collider.
        ResetAttraction();
        base.Explode(explosionRot);
    }

    /// <summary>
    /// Handles the event when the Hero's device matches the current planet's rotation.
    /// </summary>
    public override void OnPlanetSelected()
    {
        // Does not call the base method, so crumbling and glow handling from Planet do not run for
        // this type.
        attract = true;
        SoundManager.Instance.Play(attractionSound, transform.position, 1f, true);
    }

    /// <summary>
    /// Handles the event when the Hero's device falls out of position.
    /// </summary>
    public override void OnPlanetRelease()
    {
        // The base call zeroes the focus timer, so a later selection must build up orbitDuration
        // again before planets are marked attracted.
        base.OnPlanetRelease();
        SoundManager.Instance.StopClip(attractionSound);
        StopCoroutine("StartAttractionWave");
        attractionGlow.renderer.enabled = false;
        waveActivated = false;
        ResetAttraction();
        ResetAttractedPlanets();
        EventManager.Instance.Enqueue("PulsarReleased");
    }

    #region Attraction Methods
    /// <summary>
    /// Resets the attraction.
    /// </summary>
    public void ResetAttraction()
    {
        attract = false;
        ResetAttractedPlanets();
    }

    /// <summary>
    /// Deploys the hook.
    /// </summary>
    /// <param name="a">The attracting transform.</param>
    /// <param name="b">The attracted transform.</param>
    public void DeployHook(Transform a, Transform b)
    {
        hook = Instantiate(hookPrefab, transform.position, Quaternion.identity) as Hook;
        hook.IsAttraction = true;
        // The attracted planet is TransformA and this one TransformB; parenting the hook to the
        // attracted planet lets that planet's DestroyHook find it through GetComponentInChildren.
        hook.TransformA = b;
        hook.TransformB = a;

        hook.transform.parent = b;
    }

    /// <summary>
    /// Starts the attraction wave.
    /// </summary>
    /// <returns>The attraction wave.</returns>
    private IEnumerator StartAttractionWave()
    {
        // Each tick aims for 10% more width, capped at 250, and moves halfway there: width 100
        // gives a target of 110 and a new size of 105. The glow is kept square by using the width
        // for both sides.
        Vector2 tempSize = new Vector2(attractionGlow.width, attractionGlow.height);
        float blastExpansionRate = tempSize.x * 0.1f;
        blastExpansionRate = Mathf.Clamp(tempSize.x + blastExpansionRate, tempSize.x, 250f);
        tempSize.x = Mathf.Lerp(tempSize.x, blastExpansionRate, 0.5f);
        attractionGlow.SetSize(tempSize.x, tempSize.x);
        yield return new WaitForSeconds(0.01f);

        // Ends once the target hits the cap, that is once the width is about 227 or more, since
        // 227.3 × 1.1 = 250.
        if(blastExpansionRate >= 250f)
        {
            attractionGlow.renderer.enabled = false;
            waveActivated = false;
        }
        else
        {
            // Restarting by name lets OnPlanetRelease stop the chain with
            // StopCoroutine("StartAttractionWave").
            StartCoroutine("StartAttractionWave");
        }
    }

    /// <summary>
    /// Resets the attracted planets.
    /// </summary>
    private void ResetAttractedPlanets()
    {
        Collider[] cols = Physics.OverlapSphere(transform.position, attractionRange);
        foreach(Collider col in cols)
        {
            int layer = col.gameObject.layer;
            if(layer == planetsLayer || layer == pickupsLayer)
            {
                if(col.gameObject != gameObject && col.gameObject != null)
                {
                    if(layer == planetsLayer)
                    {
                        Planet tempPlanet = col.gameObject.GetComponent<Planet>();
                        if (tempPlanet != null)
                        {
                          tempPlanet.DestroyHook ();
                          // Planets never marked attracted fade out their warning; attracted or
                          // attraction-tagged ones keep it and are flagged so FixedUpdate rehooks
                          // them if the pull resumes.
                          if (!tempPlanet.IsPlanetAttracted && !tempPlanet.CompareTag("AttractionPlanet")) {
                            tempPlanet.StopDeadlyPlanetAnimation();
                          } else {
                            tempPlanet.IsAttractionDone = true;
                          }
                        }
                    }
                }
            }
        }
    }
    #endregion
}
