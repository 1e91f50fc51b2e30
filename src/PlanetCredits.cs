using UnityEngine;

/// <summary>
/// Planets used for the credits scene.
/// </summary>
[System.Serializable]
public class PlanetCredits : Planet
{
    /// <summary>
    /// The animal.
    /// </summary>
    [SerializeField]
    private GameObject animal;

    /// <summary>
    /// The line rope.
    /// </summary>
    [SerializeField]
    private GameObject lineRope;

    /// <summary>
    /// The title, which displays the developer's name.
    /// </summary>
    [SerializeField]
    private SpriteText title;

    private Transition titleTransition;
    private float direction;
    private float animalMag = 100f;
  
    /// <summary>
    /// Start this instance.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        title.renderer.enabled = false;
        title.transform.GetChild(0).renderer.enabled = false;
        title.transform.localPosition = new Vector3(0f, 5f , 0f);
        // The title is hidden until the transition begins. Its first child is shown and hidden
        // together with it.
        titleTransition = Transition.T(iTween.ScaleTo, title.gameObject, iTween.Hash("scale", new Vector3(1.5f, 1.5f, 1.5f), "time", 2f, "ignoretimescale", true, "easetype", iTween.EaseType.easeOutBack));
        titleTransition.TransitionBegan += ()=>
        {
            title.renderer.enabled = true;
            title.transform.GetChild(0).renderer.enabled = true;
        };
        // Every 5 seconds a new random drift between -1 and 1 is picked for the animal.
        InvokeRepeating("SetDirection", 0.1f, 5f);
    }

    /// <summary>
    /// Sets the direction.
    /// </summary>
    private void SetDirection()
    {
        direction = Random.Range(-1f, 1f);
    }

    /// <summary>
    /// Update this instance.
    /// </summary>
    private void Update()
    {
        float signedAnimalMag = animalMag;
        if(transform.renderer.isVisible
            && animal
            && animal.rigidbody)
        {
            // Above a local height of 10 the force is flipped; below 0 it points the original way.
            // Between those heights this frame uses the positive force again, so the animal
            // jitters between the bounds.
            if(animal.transform.localPosition.y > 10f)
            {
                signedAnimalMag = -animalMag;
            }
            else if(animal.transform.localPosition.y < 0f)
            {
                signedAnimalMag = animalMag;
            }
            animal.rigidbody.AddForce(new Vector3(direction, 0f, direction) * signedAnimalMag, ForceMode.Acceleration);
        }
    }

    /// <summary>
    /// Destroys the object.
    /// </summary>
    private void DestroyObject()
    {
    }

    /// <summary>
    /// Handles the event when the Hero's device matches the current planet's rotation.
    /// </summary>
    public override void OnPlanetSelected()
    {
        base.OnPlanetSelected();
        titleTransition.BeginTransition();
    }

    public override void Explode(Quaternion explosionRot)
    {
        base.Explode(explosionRot);
        // Only the rope is destroyed; the animal stays in the scene.
        Destroy(this.lineRope);
    }
}
