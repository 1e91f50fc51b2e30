/*
 * Moves an object by a fixed fraction of its parent's movement each frame; its layer sets both the
 * fraction and the vertical offset.
 */
using UnityEngine;

public class ParallaxLayer : MonoBehaviour {
	public enum Layer {
		Background,
		Middle,
		Foreground
	}
	
	[SerializeField]
	private Layer layer;
	
	private Transform cachedTransform;
	
	private Transform cachedParentTransform;
	
	private float x;
	
	private float y;
	
	private float z;
	
	private float parallaxAmount;
	
	private void Awake () {
		cachedTransform = transform;
		cachedParentTransform = cachedTransform.parent;
		
		x = cachedTransform.localPosition.x;
		z = cachedTransform.localPosition.z;
		
		SetLayerPosition();
	}
	
	private void SetLayerPosition ()
	{
		switch ( layer ) {
		case Layer.Background:
			// y folds in the parent's height at Awake only; the object's original local y is not
			// used.
			y = cachedParentTransform.position.y - 20f;
			parallaxAmount = 0.3f;
			break;
		case Layer.Middle:
			 y = cachedParentTransform.position.y - 10f;
			parallaxAmount = 0.7f;
			break;
		case Layer.Foreground:
			 y = cachedParentTransform.position.y + 20f;
			parallaxAmount = 1.5f;
			break;
		}	
	}
	
	private void LateUpdate () {
		// Runs after Update, so the parent has already moved. For example, Middle with its parent
		// at x 100 adds 70 to x, while Foreground adds 150.
		cachedTransform.position = new Vector3(x,y,z) + (cachedParentTransform.position * parallaxAmount);
	}
}
