// Stand-in for the UnitySteer Steering base: a force source for the Vehicle on the same object; when its force falls to zero it reports arrival once.
using UnitySteer.Helpers;
using UnityEngine;

public class Steering : MonoBehaviour
{
	public SteeringEventHandler<Vehicle> OnArrival;
	private Vehicle vehicle;

	public bool ReportedArrival { get; protected set; }

	public Vehicle Vehicle
	{
		get
		{
			if (vehicle == null)
			{
				vehicle = GetComponent<Vehicle>();
			}
			return vehicle;
		}
	}

	protected internal virtual Vector3 CalculateForce()
	{
		return Vector3.zero;
	}

	/// <summary>
	/// The force for this step. A zero force (the steering has nothing left to do, as a pursuit
	/// inside its quarry's radius) raises OnArrival with this steering's vehicle, once until a
	/// force comes back or a subclass clears ReportedArrival.
	/// </summary>
	internal Vector3 Force
	{
		get
		{
			Vector3 force = CalculateForce();
			if (force != Vector3.zero)
			{
				ReportedArrival = false;
			}
			else if (!ReportedArrival)
			{
				ReportedArrival = true;
				if (OnArrival != null)
				{
					OnArrival(new SteeringEvent<Vehicle>(Vehicle));
				}
			}
			return force;
		}
	}
}
