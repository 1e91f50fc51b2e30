// Stand-in for the UnitySteer Vehicle: speed limit, velocity from its rigidbody (or its own when kinematic) and seek and prediction helpers.
using UnityEngine;

public class Vehicle : DetectableObject
{
	[SerializeField]
	private float maxSpeed = 10f;
	protected float speed;

	public float MaxSpeed
	{
		get { return maxSpeed; }
		set { maxSpeed = Mathf.Max(0f, value); }
	}

	public virtual float Speed
	{
		get { return UsesPhysics ? rigidbody.velocity.magnitude : speed; }
	}

	public Vector3 Velocity
	{
		get { return UsesPhysics ? rigidbody.velocity : transform.forward * speed; }
	}

	protected bool UsesPhysics
	{
		get
		{
			Rigidbody body = rigidbody;
			return body != null && !body.isKinematic;
		}
	}

	public virtual Vector3 PredictFuturePosition(float predictionTime)
	{
		return Position + Velocity * predictionTime;
	}

	public Vector3 GetSeekVector(Vector3 target, bool considerVelocity)
	{
		Vector3 desired = (target - Position).normalized * MaxSpeed;
		return considerVelocity ? desired - Velocity : desired;
	}
}
