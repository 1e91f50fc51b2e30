// Stand-in for the UnitySteer Steering base: a force source for the Vehicle on the same object, with an arrival event for subclasses.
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
}
