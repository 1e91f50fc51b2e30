/*
 * The level's goal planet. It shows an arrow pointing to itself, uses an enlarged Radius, and
 * nudges its animal around while visible. When the hero enters its trigger, or taps it from close
 * enough, the collider is disabled, the hero is autopiloted to the universe's target planet, and
 * the level is completed.
 */
using UnityEngine;

public class TargetPlanet : Planet{
	[SerializeField] private GameObject animal;
	[SerializeField] private QuickRopeLineRope rope;
	[SerializeField] private DisplayArrow arrowPrefab;
	private DisplayArrow arrow;
	[SerializeField] private AudioClip newTargetPlanetSound;
	private float direction;
	private float animalMag = 100;

	public DisplayArrow Arrow{
		get{
			return arrow;
		}
	}

	protected override void Start()
	{
		base.Start();
		SetupArrow();
		if(LevelManager.Instance.IsTutorial)
		{
			Radius = Radius*3;
			EnableGlow();
		} else {
			Radius = Radius*5;
		}

		// Picks a new random direction between -1 and 1 every 5 seconds, starting after 0.1 s.
		InvokeRepeating("SetDirection",0.1f,5);


	}

	void SetDirection(){
		direction = Random.Range(-1f,1f);
	}

	void Update(){
		float tempMag = animalMag;
		if(transform.renderer.isVisible && animal && animal.rigidbody){
			// Above a local y of 10 the force is reversed; any other height uses the positive
			// magnitude, because tempMag is reset every frame.
			if(animal.transform.localPosition.y > 10){
				tempMag = -animalMag;
			}else if(animal.transform.localPosition.y < 0){
				tempMag = animalMag;
			}
			animal.rigidbody.AddForce(new Vector3(direction,0,direction)*tempMag, ForceMode.Acceleration);
		}

	}

	public override void OnPlanetSelected()
	{
		// A squared distance of 23000 is a range of about 151.7 units.
		if((GameController.Instance.Hero.transform.position - transform.position).sqrMagnitude <= 23000){
			base.OnPlanetSelected();
			OnPlanetReached();

		}
	}

	private void OnTriggerEnter( Collider col)
	{
		if(col.CompareTag("Astro"))
		{
			OnPlanetReached();
		}
	}
	
	private void SetupArrow()
	{
		arrow = (DisplayArrow)Instantiate(arrowPrefab);
		arrow.transform.parent = ViewManager.Instance.MainView.transform;
		arrow.ArrowType = DisplayArrow.ARROWTYPE.Target;
		arrow.Pursuer = this.gameObject;
		if(newTargetPlanetSound)
		{
			SoundManager.Instance.Play(newTargetPlanetSound,arrow.transform.position,1);
		}
	}
	
	private void OnPlanetReached(){
		// Disabling the collider stops the trigger from reaching the planet a second time.
		collider.enabled = false;
		GameController.Instance.Hero.AutoPilot(GameController.Instance.Universe.TargetPlanet);
		GameController.Instance.CompleteLevel();
	}
}
