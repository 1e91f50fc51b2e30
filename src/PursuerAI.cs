/*
 * Steering behaviour that chases a quarry Vehicle by seeking where it will be rather than where it
 * is. The look-ahead time is distance over own speed, scaled by a factor from how the two headings
 * relate and capped at MaxPredictionTime. No force is produced once the two scaled radii touch.
 */
using UnityEngine;
using UnitySteer;

public class PursuerAI : Steering {
	
	[SerializeField]private Vehicle _quarry;

	[SerializeField]private float _maxPredictionTime = 5f;

	// Pursuit of a userDefined quarry
	protected override Vector3 CalculateForce()
	{
		//if no quarry is assigned, disable and return a zero vector
		 if(_quarry == null)
		 {
				enabled = false;
				return Vector3.zero;
		}
		
		Vector3 force = Vector3.zero;
		
				
		Vector3 offset = _quarry.Position - Vehicle.Position;
		float distance = offset.magnitude;
		
		float thresholdDistance = Vehicle.ScaledRadius + _quarry.ScaledRadius;
		
		if (distance > thresholdDistance) {
			
			Vector3 unitOffset = offset / distance;
			
			float forwardness = Vector3.Dot (transform.forward, _quarry.transform.forward);
			float parallelness = Vector3.Dot (transform.forward, unitOffset);

			float time = distance / Vehicle.Speed;

			// intervalComparison returns -1, 0 or 1 for a value below, inside or above ±0.707 (cos
			// 45°): whether the quarry lies ahead of or behind this vehicle, and whether it heads
			// the same way, opposite or across.
			int qAheadness = OpenSteerUtility.intervalComparison (parallelness, -0.707f, 0.707f);
			int qFacingness = OpenSteerUtility.intervalComparison (forwardness, -0.707f, 0.707f);

			float aheadFactor = 0;
			

			switch (qAheadness)
			{
				case 1:

					switch(qFacingness)
					{
						case 1:aheadFactor = 4.0f; break;
						case 0:aheadFactor = 1.8f; break;
						case-1:aheadFactor = 0.85f; break;
					}
					break;
			
				case 0:

					switch(qFacingness)
					{
						case 1:aheadFactor = 1.0f; break;
						case 0:aheadFactor = 0.8f; break;
						case-1:aheadFactor = 4.00f; break;
					}
					break;
			
				case -1:

					switch(qFacingness)
					{
						case 1:aheadFactor = 0.5f; break;
						case 0:aheadFactor = 2.0f; break;
						case-1:aheadFactor = 2.0f; break;
					}
	      		    break;
				  
				  default:
				  	break;
		   	}
			
			
			// Distance 50 at speed 25 gives 2 s; a quarry ahead and heading the same way gives
			// factor 4, so 8 s, capped to 5 by default.
			float futureTime = time * aheadFactor;

			// set upper bound on how far ahead to look
			float predictionTime = futureTime > _maxPredictionTime ? _maxPredictionTime : futureTime;

			// predict position where quarry will be
			Vector3 target = _quarry.PredictFuturePosition(predictionTime);

			// The seek flag is true only when the hero is within 10 units of this pursuer.
			if(MonoSingleton<GameController>.Instance.Hero && Vector3.Distance(MonoSingleton<GameController>.Instance.Hero.transform.position,transform.position) < 10)
			{
				force = Vehicle.GetSeekVector(target,true);
			}
			else
			{
				force = Vehicle.GetSeekVector(target,false);	
			}
	
			Debug.DrawRay(Vehicle.Position,force,Color.blue);

			Debug.DrawLine(Quarry.Position,target,Color.cyan);
			Debug.DrawRay(target,Vector3.up * 4f,Color.cyan);
		}
		   
		return force;
	}

	public float MaxPredictionTime
	{
		get {
			return _maxPredictionTime;
		}
		set {
			_maxPredictionTime = value;
		}
	}


	public Vehicle Quarry {

		get {
			return _quarry;
		}
		set {
			// Changing the quarry clears ReportedArrival; assigning the same one again leaves it.
			if(_quarry != value)
			{
				ReportedArrival = false;
				_quarry = value;	
			}			
		}
	}
		
}
