// Stand-in for the UnitySteer DetectableObject: a position (with centre offset) and a radius scaled by the object's scale.
using UnityEngine;

public class DetectableObject : MonoBehaviour
{
	[SerializeField]
	private float radius = 1f;
	[SerializeField]
	private Vector3 center;

	public Vector3 Center
	{
		get { return center; }
		set { center = value; }
	}

	public Vector3 Position
	{
		get { return transform.position + center; }
	}

	public float ScaledRadius
	{
		get
		{
			Vector3 s = transform.lossyScale;
			return radius * Mathf.Max(s.x, Mathf.Max(s.y, s.z));
		}
	}
}
