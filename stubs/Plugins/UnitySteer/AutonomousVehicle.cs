// Stand-in for the UnitySteer AutonomousVehicle: each fixed step it accelerates by the summed force of its enabled steerings and faces its heading.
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
				force += steering.CalculateForce();
				steered = true;
			}
		}
		if (!steered)
		{
			return;
		}
		float dt = Time.fixedDeltaTime;
		Vector3 velocity = Velocity + Vector3.ClampMagnitude(force, MaxSpeed) * dt;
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
