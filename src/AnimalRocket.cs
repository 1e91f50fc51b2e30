/*
 * Gives a rocket a trail that follows it and an on-screen target arrow, both created from prefabs
 * once at Start, and plays a sound where the arrow appears.
 */
using UnityEngine;

public class AnimalRocket : MonoBehaviour
{
    [SerializeField]
    TrailRenderer trailPrefab;
    TrailRenderer trail;
    [SerializeField]
    DisplayArrow arrowPrefab;
    DisplayArrow arrow;
    [SerializeField]
    AudioClip newTargetPlanet;

    public DisplayArrow Arrow
    {
        get
        {
            return arrow;
        }
    }

	void Start () 
    {
        SetupTrail();
        SetupArrow();
	}

    void SetupTrail()
    {
        trail = (TrailRenderer)Instantiate( trailPrefab );
        trail.transform.parent = transform;
        // The trail is a child of the rocket, so this local offset moves with it.
        trail.transform.localPosition = new Vector3( 0, -1, -22 );
	}

    void SetupArrow()
    {
        arrow = (DisplayArrow)Instantiate( arrowPrefab );
        // The arrow is parented to the main view rather than the rocket, and is pointed at this
        // rocket through Pursuer.
        arrow.transform.parent = MonoSingleton<ViewManager>.Instance.MainView.transform;
        arrow.ArrowType = DisplayArrow.ARROWTYPE.Target;
        arrow.Pursuer = gameObject;
        MonoSingleton<SoundManager>.Instance.Play( newTargetPlanet, arrow.transform.position, 1f );
    }
}
