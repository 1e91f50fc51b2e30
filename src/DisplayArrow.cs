/*
 * Shows an off-screen indicator for one pursuer object. Each frame, Update projects the hero and
 * the pursuer into game-camera screen space. When the pursuer leaves the screen, Update moves this
 * object to the clamped HUD edge, turns the arrow toward the pursuer and shrinks the icon as
 * screen distance grows. Start must run before Update, because it caches the icon sprite, the
 * original local scale that every tween starts from or returns to, and the starting screen
 * distance used to normalise scale. Target arrows show a progress ring and pulse, and Missile
 * arrows drop the ring and blink a radar.
 */
using UnityEngine;
using System.Collections;

public class DisplayArrow : MonoBehaviour 
{
	/// <summary>
	/// None is the default: no animation is played for it, and Update only shows and places the
	/// arrow, without pulsing or radar.
	/// </summary>
	public enum ARROWTYPE{ Target, Missile, None }

	//--------Const----------
	
	//------Attributes-------
	private float minArrowDistance = Screen.height/2f + Screen.width/2f;
	/// <summary>
	/// Screen distance between hero and pursuer when Start runs; ScaleSprite divides by it for both
	/// the icon scale and the ring's degrees.
	/// </summary>
	private float maxArrowDistance ;

	[SerializeField] 
	private GameObject 	line;
	[SerializeField]
	private GameObject 	triangle;
	[SerializeField]
	private GameObject 	icon;
	[SerializeField]
	private GameObject	arrow;
	private PackedSprite	iconSprite;
	/// <summary>
	/// Current scaled icon size; initialSize keeps the unscaled size read from the sprite in Start.
	/// </summary>
	private Vector3		spriteSize;
	private Vector3		initialSize;
	/// <summary>
	/// Local scale captured in Start; every pulse grows from it and every reset tween returns to
	/// it.
	/// </summary>
	private Vector3		originalScale;
	private Transform		playerTransform;
	private Vector3		playerScreenPos;
	private Vector3		pursuerScreenPos;
	private GameObject	pursuer;
	[SerializeField]
	private WelvavelCircleMesh circleMesh;

	/// <summary>
	/// World distance within which the Missile radar can switch on.
	/// </summary>
	private int radarMinDistance = 700;
	/// <summary>
	/// Maximum angle in degrees between the pursuer's direction and the hero's backward direction
	/// for the radar to run.
	/// </summary>
	private int radarAngle = 60;
	/// <summary>
	/// Ensures only one AnimateRadar chain is started; DisableRadar clears it.
	/// </summary>
	private bool animateRadar = false;
	
	private ARROWTYPE arrowType = ARROWTYPE.None;
	
	/// <summary>
	/// Inset from the HUD camera bounds so the arrow sits inside the screen edge.
	/// </summary>
	private float offset = 15;
	/// <summary>
	/// Added to x and z of originalScale at a pulse peak, so a scale of 1 grows to 1.5, or 1.8 on
	/// levels 0 to 3.
	/// </summary>
	private float pulseMaxScale = 0.5f;
	private float pulseScaleTime = 0.4f;
	private float resetScaleTime = 1.2f;
	//------Properties-------
	public ARROWTYPE ArrowType
	{
		get
		{ 
			return arrowType; 
		}
		set
		{
			arrowType = value;
		}
	}

	public GameObject Pursuer
	{
		get
		{ 
			return pursuer; 
		}
		set
		{
			pursuer = value;
		}
	}

	//------Initialisation--------
	void Awake()
	{
		//disable rendering of arrow on awake
		line.renderer.enabled = false;
		triangle.renderer.enabled = false;
		icon.renderer.enabled = false;
		circleMesh.renderer.enabled = false;
	}
	
	// Use this for initialization
	void Start () 
	{	
		InitialiseProperties();
	}
	
	private void InitialiseProperties()
	{
		iconSprite = icon.GetComponent<PackedSprite>();
		spriteSize = new Vector3(iconSprite.width, iconSprite.height, 0);
		initialSize = spriteSize;

		// Needs iconSprite from the line above. The ArrowType setter only stores the value, so the
		// animation and ring removal for a type set before Start happen here.
		SetArrowType(arrowType);

		if(GameController.Instance.Hero != null)
		{
			playerTransform = GameController.Instance.Hero.transform;	
		}
		if(playerTransform)
		{
			playerScreenPos = GameController.Instance.GameCamera.WorldToScreenPoint(playerTransform.position);
		}
		
		if(pursuer)
		{
			pursuerScreenPos = GameController.Instance.GameCamera.WorldToScreenPoint(pursuer.transform.position);
		}
		
		// If the hero or pursuer is missing at this point, its screen position stays at the zero
		// vector, so this distance is measured from the screen origin.
		maxArrowDistance = Vector2.Distance(playerScreenPos, pursuerScreenPos);

		originalScale = transform.localScale;
	}

	//Set arrow colors
	public void SetArrowType( ARROWTYPE type)
	{
		// Missile destroys the ring object, which is why EnableAll, DisableAll and ScaleSprite
		// touch circleMesh only for Target.
		switch (type)
		{
			case ARROWTYPE.Target:
				iconSprite.PlayAnim("Target");
				break;
			case ARROWTYPE.Missile:
				iconSprite.PlayAnim("Missile");
				Destroy(circleMesh.gameObject);
				break;
		}
	}
	
	//---------Running--------
	void Update () 
	{	
		if(GameController.Instance.Hero != null && GameController.Instance.Hero.IsAlive)
		{	
			if(playerTransform) // player position
			{
				playerScreenPos = GameController.Instance.GameCamera.WorldToScreenPoint(playerTransform.position);
			}
			
			//	planets screen position
			if(pursuer != null)
			{
				pursuerScreenPos = GameController.Instance.GameCamera.WorldToScreenPoint(pursuer.transform.position);
			}
			else
			{
				// Destroy takes effect after this frame, so the rest of Update still runs with the
				// last stored pursuer screen position.
				Destroy(gameObject);
			}
			
			//check if objective is outside the cameras view
			if(pursuerScreenPos.x < 0 || pursuerScreenPos.x > Screen.width || pursuerScreenPos.y < 0 || pursuerScreenPos.y > Screen.height )
			{
				ScaleSprite();
				//position the indicator to point at objective
				Vector3 localPosition = GameController.Instance.HudCamera.ScreenToWorldPoint(pursuerScreenPos);
				
				float lowerBounds = MonoSingleton<CameraUtil>.Instance.CameraBottom + offset;
				float upperBounds = MonoSingleton<CameraUtil>.Instance.CameraTop - offset;
				float leftBounds = MonoSingleton<CameraUtil>.Instance.CameraLeft + offset;
				float rightBounds = MonoSingleton<CameraUtil>.Instance.CameraRight - offset;
				
				// set the indicator at the end of the camare's viewing volume, and point towards the camare;the "x z" (localPosition.z) is in fact the "y" coordinate in a 3D coordinate, as the player character is moving on a x-z plane.
				localPosition.x = Mathf.Clamp (localPosition.x, leftBounds, rightBounds);
				localPosition.z = Mathf.Clamp (localPosition.z, lowerBounds,  upperBounds);
				transform.position = localPosition;
				EnableAll();
				if(arrowType == ARROWTYPE.Missile)
				{
					EnableRadar();
				}
				if(arrowType == ARROWTYPE.Target)
				{
					PulseArrow();
				}
			}
			else
			{
				DisableAll();
				DisableRadar();
			}
		}
		else
		{
			Destroy(gameObject);
		}
	}
	
	//-------Engine Inters---------
	
	//---------Internals---------
	private void ScaleSprite()
	{
		float distance = Vector2.Distance(playerScreenPos, pursuerScreenPos);
		
		// Scale falls as distance grows past minArrowDistance. For example, with min 800 and max
		// 2000, distance = 1400 gives 1 - 600/2000 = 0.7; the clamp holds it between 0.6 and 1.
		float scale = 1 - (distance - minArrowDistance)/maxArrowDistance;
		
		scale = Mathf.Clamp(scale, 0.6f, 1.0f);
		
		// With no pursuer, direction stays zero: Atan2(0, 0) gives 0 degrees and the normalised
		// icon offset is zero.
		Vector3 direction = Vector3.zero;
		if(pursuer)
		{
			direction = (pursuer.transform.position - playerTransform.position);
		}
		// Atan2(x, z) gives the heading from world +z toward +x, matching a rotation about y; a
		// pursuer straight along +x gives 90 degrees.
		float angle = Mathf.Atan2(direction.x, direction.z) * 180.0f / Mathf.PI;
		arrow.transform.rotation = Quaternion.Euler(new Vector3(0, angle, 0));

		
		spriteSize = new Vector2(initialSize.x * scale, initialSize.y * scale);
		
		Vector3 iconOffset = Vector3.zero;
		
		// Moving the icon by half the shrink toward the pursuer keeps its outer edge in place: a
		// width of 64 at scale 0.75 gives 48, so the icon shifts 8 units along the direction.
		iconOffset.x = direction.normalized.x * ((initialSize.x - spriteSize.x) / 2);
		iconOffset.z = direction.normalized.z * ((initialSize.y - spriteSize.y) / 2);
		iconSprite.offset = iconOffset;

		iconSprite.SetSize(spriteSize.x, spriteSize.y);		

		if(arrowType == ARROWTYPE.Target)
		{
			// The ring fills in proportion to the starting distance: at half that distance it
			// shows 180 degrees, and at or beyond it, a full circle.
			circleMesh.degrees = Mathf.Clamp(360 * (distance / maxArrowDistance), 0, 360);
			circleMesh.outerRadius = iconSprite.width/2.1f;
			circleMesh.innerRadius = circleMesh.outerRadius + 1.1f;
			circleMesh.transform.localPosition = iconOffset;
			circleMesh.UpdateMesh();
		}
	}
	
	private void EnableAll()
	{
		 //if any of the objects are hidden enable them.
		line.renderer.enabled = true;
		triangle.renderer.enabled = true ;
		icon.renderer.enabled = true;
		if(arrowType == ARROWTYPE.Target)
		{
			circleMesh.renderer.enabled = true;
		}
	}
	
	private void DisableAll()
	{
		//hide the arrow
		line.renderer.enabled = false;
		triangle.renderer.enabled = false;
		icon.renderer.enabled = false;
		if(arrowType == ARROWTYPE.Target)
		{
			circleMesh.renderer.enabled = false;
		}
	}
	
	//Enable the mine radar
	private void EnableRadar()
	{
		// The radar runs only within radarMinDistance and within radarAngle of the hero's back.
		// Beyond that distance nothing here changes, so a running blink continues.
		if(pursuer && Vector3.Distance(pursuer.transform.position, GameController.Instance.Hero.transform.position) < radarMinDistance)
		{
			if(Vector3.Angle(pursuer.transform.position - GameController.Instance.Hero.transform.position, -GameController.Instance.Hero.transform.forward) <= radarAngle)
			{
				// This is called every frame while the conditions hold, and each call issues a 0.2
				// second ping-pong scale tween toward the enlarged scale.
				iTween.ScaleTo(transform.gameObject, 
				               iTween.Hash("scale", new Vector3(originalScale.x+pulseMaxScale, originalScale.y, originalScale.z+pulseMaxScale),
				               "time", 0.2f,
				               "looptype", iTween.LoopType.pingPong,
				               "islocal", true));
				if(!animateRadar)
				{
					animateRadar = true;
					StartCoroutine("AnimateRadar");
				}
			}
			else
			{
				DisableRadar();
			}
		}
	}
	//Disable the mine radar
	private void DisableRadar()
	{
		// Ends the blink chain by name, tweens back to originalScale over resetScaleTime, and
		// restores an opaque white icon.
		StopCoroutine("AnimateRadar");
		iTween.ScaleTo(transform.gameObject, 
		               iTween.Hash("scale", new Vector3(originalScale.x, originalScale.y, originalScale.z), 
		            		   "time", resetScaleTime, 
		               "islocal", true,
		               "oncomplete", "StopPulsingArrow"));
		iconSprite.Color = Color.white;
		animateRadar = false;
	}
	
	//Animate the mine radar
	private IEnumerator AnimateRadar()
	{
		// Toggles alpha every 0.1 seconds: an alpha of 1 becomes 0.5, and any other value returns
		// to 1. It then restarts itself by name, so StopCoroutine with that name can end the
		// chain.
		Color tempColor = iconSprite.color;
		if(tempColor.a == 1.0f) 
		{
			tempColor.a = tempColor.a / 2; 
		}
		else 
		{
			tempColor.a = 1.0f; 
		}
		iconSprite.Color = tempColor;
		
		yield return new WaitForSeconds(0.1f);
		StartCoroutine("AnimateRadar");
	}
	//Puldsate the mine radar
	private void PulseRadar()
	{
		if(pursuer)
		{
			float dot = Vector3.Dot((pursuer.transform.position - GameController.Instance.Hero.transform.position).normalized, 
			                        GameController.Instance.Hero.transform.forward.normalized);
			
			// A non-positive dot product means the pursuer is at least 90 degrees from the hero's
			// facing; the arrow pulses then, and otherwise it scales back.
			if (dot <= 0.0f)
			{
				iTween.ScaleTo(transform.gameObject, 
				               iTween.Hash("scale", new Vector3(originalScale.x+pulseMaxScale, originalScale.y, originalScale.z+pulseMaxScale),
				               "time", pulseScaleTime,
				               "looptype", iTween.LoopType.pingPong,
				               "islocal", true));
				return;
			}
		}
		iTween.ScaleTo(transform.gameObject, 
		               iTween.Hash("scale", new Vector3(originalScale.x, originalScale.y, originalScale.z), 
		            		   "time", resetScaleTime, 
		               "islocal", true,
		               "oncomplete", "StopPulsingArrow"));
	}
	
	//Puldsate the target planet icon
	private void PulseArrow()
	{
		// Level indices 0 to 3 always pulse with a peak 0.3 larger. Later levels pulse only when
		// the target is at least 90 degrees from the hero's facing.
		if(LevelManager.Instance.CurrentLevelIndex >= 0 && LevelManager.Instance.CurrentLevelIndex <= 3)
		{
			iTween.ScaleTo(transform.gameObject, 
			               		iTween.Hash("scale", new Vector3(originalScale.x+pulseMaxScale+0.3f, originalScale.y, originalScale.z+pulseMaxScale+0.3f),
			               		"time", pulseScaleTime,
			               		"looptype", iTween.LoopType.pingPong,
			               		"islocal", true));
			return;
		}
		else
		{
			if(pursuer)
			{
				float dot = Vector3.Dot((pursuer.transform.position - GameController.Instance.Hero.transform.position).normalized, 
				                        GameController.Instance.Hero.transform.forward.normalized);
				
				if (dot <= 0.0f)
				{
					iTween.ScaleTo(transform.gameObject, 
					               		iTween.Hash("scale", new Vector3(originalScale.x+pulseMaxScale, originalScale.y, originalScale.z+pulseMaxScale),
					               		"time", pulseScaleTime,
					               		"looptype", iTween.LoopType.pingPong,
					               		"islocal", true));
					return;
				}
			}
			iTween.ScaleTo(transform.gameObject, 
			               		iTween.Hash("scale", new Vector3(originalScale.x, originalScale.y, originalScale.z), 
			            		   		"time", resetScaleTime, 
			               		"islocal", true,
			               		"oncomplete", "StopPulsingArrow"));
		}
	}
}
