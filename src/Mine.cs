/*
 * Runs a pickup mine from collection to removal. An unarmed mine touched by the astro is armed,
 * then blinks until a rocket sets it off or its countdown makes it a dud. A set-off mine grows its
 * blast sprite and trigger radius step by step, and each rocket that touches it while armed dies.
 * A dud plays its sound and particles before removal. Both endings go through DestroyMine, which
 * unregisters the mine from the universe and destroys its object.
 */
using UnityEngine;
using System.Collections;

public class Mine : MonoBehaviour
{
	// Public members.
	public delegate void PickupHandler();
	public PickupHandler OnPickup;
	
	//PRIVATE VALUES
	private float diameter;
	private Color initialColour;
	private float blinkFrequency = 0.1f;
	private float colliderSize = 4.5f;
	
	Color transparent = new Color(0,0,0,0);

	//PUBLIC GAMEOBJECTS
	[SerializeField] private PackedSprite explosion;
	
	private float explosionTime;
	
	[SerializeField] private float timeoutToDud;
		
	//BOOLEANS
	private bool isArmed;
	private bool isDud;	
	private bool isExploding;

	public float Diameter
	{
		get { return diameter; }
	}
	
	private SphereCollider cachedCollider;

	[SerializeField] private ParticleSystem dudParticleSystem;
	
	private PackedSprite cachedPackedSprite;
	
	[SerializeField] private AudioClip mineActivatedSound;
	[SerializeField] private AudioClip dudMineSound;


	private void Awake()
	{
		// The blast sprite stays hidden until ArmMine shows it.
		explosion.gameObject.SetActive(false);
	}
	private void Start()
	{
		cachedCollider = GetComponent<SphereCollider>();
		cachedPackedSprite = GetComponent<PackedSprite>();
		
		transform.RotateAround(Vector3.up, Random.Range(-1f,1f)); 
	}

	private void OnTriggerEnter(Collider col)
	{
		if(!isDud)
		{
			if(isArmed && col.CompareTag("Rocket"))
			{
				// The first rocket sets off the blast and stops the countdown to a dud; the
				// rockets after it only die in the blast.
				if(!isExploding)
				{
					isExploding = true;
					StopCoroutine("BlinkMine");
					cachedCollider.radius = colliderSize;
					StartCoroutine("ExpandScale");
				}
				Pursuer p = col.gameObject.GetComponent<Pursuer>();
				p.Die(Pursuer.CauseOfDeath.Mine);
			}
	
			// Only an unarmed mine can be collected; a second touch after arming does nothing
			// here.
			if(col.CompareTag("Astro") && !isArmed)
			{
				if(OnPickup != null)
				{
					OnPickup();
				}
				
				MonoSingleton<SoundManager>.Instance.Play(mineActivatedSound, this.transform.position, 0.5f);	
				MonoSingleton<EventManager>.Instance.Enqueue("MineActivated", new object[0]);
				ArmMine();
			}
		}
	}
	
	private void DestroyMine()
	{
		MonoSingleton<GameController>.Instance.Universe.RemoveMine(this, false);
		if(gameObject != null)
		{
			Destroy(gameObject);
		}
	}

	private void ArmMine()
	{
		gameObject.layer = LayerMask.NameToLayer("Mines");
		initialColour = GetComponent<PackedSprite>().Color;
		explosion.gameObject.SetActive(true);
		
		// The blast sprite starts at half its size, and that width becomes diameter, the base of
		// the blast limit in ExpandScale.
		explosion.SetSize(explosion.width * 0.5f, explosion.height * 0.5f);
		diameter = explosion.width;
		isArmed = true;
		StartCoroutine("BlinkMine");
	}

	/// <summary>
	/// Each pass swaps between the initial colour and red, then restarts itself by name, so
	/// StopCoroutine("BlinkMine") can end the chain. explosionTime rises by 0.1 per blink whatever
	/// the wait, so with timeoutToDud = 2 the mine turns dud after about 20 blinks.
	/// </summary>
	private IEnumerator BlinkMine()
	{
		Color tempColor = GetComponent<PackedSprite>().Color;
		if (tempColor == initialColour)
		{
			tempColor = Color.red;
		}
		else
		{
			tempColor = initialColour;
		}
		
	
	

		cachedPackedSprite.Color = tempColor;
		explosionTime += 0.1f;

		yield return new WaitForSeconds(blinkFrequency);

		// The wait shortens by 0.01 s per blink (0.1, 0.09, 0.08 ...), so the blinking speeds up.
		blinkFrequency -= 0.01f;

		if (explosionTime >= timeoutToDud)
		{
			explosionTime = 0;
			StopCoroutine("BlinkMine");
			StartCoroutine("DudMine");
		}
		else
		{
			StartCoroutine("BlinkMine");
		}
	}
	
	
	/// <summary>
	/// Each 0.1 s step grows the blast by a factor of 1.25, capped at twice diameter, and widens
	/// the trigger by half the new width. With diameter 10 the widths are 12.5, 15.6, 19.5, then
	/// 20, so the mine explodes after the fourth step.
	/// </summary>
	private IEnumerator ExpandScale()
	{
		Vector2 tempSize = new Vector2(explosion.width, explosion.height);
		float blastZone = diameter * 2;
		float blastExpansionRate = tempSize.x * 1.25f;

		tempSize.x = Mathf.Clamp(blastExpansionRate, 0, blastZone);
		tempSize.y = Mathf.Clamp(blastExpansionRate, 0, blastZone);

		explosion.SetSize(tempSize.x, tempSize.y);
		
		cachedCollider.radius += tempSize.x/2f;
		
		yield return new WaitForSeconds(0.1f);

		if (tempSize.x >= blastZone)
		{
			StopCoroutine("ExpandScale");
			ExplodeMine();
		}
		else
		{
			StartCoroutine("ExpandScale");
		}
	}

	private IEnumerator DudMine()
	{
		// isDud makes OnTriggerEnter ignore every later contact while the sound and particles play
		// for two seconds.
		cachedPackedSprite.Color = transparent;
		explosion.gameObject.SetActive(false);
		isDud = true;
		
		MonoSingleton<SoundManager>.Instance.Play(dudMineSound, this.transform.position, 1f);
	
		dudParticleSystem.Play();
		yield return new WaitForSeconds(2f);
		
		DestroyMine();
	}

	private void ExplodeMine()
	{
		DestroyMine();	
	}

}
