// Stand-in for the UnitySteer AutonomousVehicle: each fixed step it accelerates by the summed force of its enabled steerings (limited to MaxSpeed, over its rigidbody's mass) and faces its heading.
using UnityEngine;

public class AutonomousVehicle : Vehicle
{
	private void FixedUpdate()
	{
		Vector3 force = Vector3.zero;
		bool steered = false;
		foreach (Steering steering in gameObject.GetComponents<Steering>())
		{
			if (steering.enabled)
			{
				force += steering.Force;
				steered = true;
			}
		}
		if (!steered)
		{
			return;
		}
		float dt = Time.fixedDeltaTime;
		float mass = UsesPhysics ? rigidbody.mass : 1f;
		Vector3 velocity = Velocity + Vector3.ClampMagnitude(force, MaxSpeed) / mass * dt;
		velocity = Vector3.ClampMagnitude(velocity, MaxSpeed);
		if (UsesPhysics)
		{
			rigidbody.velocity = velocity;
		}
		else
		{
			transform.position += velocity * dt;
		}
		speed = velocity.magnitude;
		if (speed > 0.001f)
		{
			transform.forward = velocity / speed;
		}
	}
}
