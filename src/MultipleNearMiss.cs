/*
 * Counts mission events inside a window that opens at the first event. When the countdown stops,
 * the window counts once toward the mission if it held at least rocketsRequired events.
 */
using UnityEngine;

public class MultipleNearMiss : Mission {
	[SerializeField]
	private float countDownTime;
	
	[SerializeField]
	private int rocketsRequired;
	
	/// <summary>
	/// Created by the first event of a window and driven by Update; null means no window is open.
	/// </summary>
	private Timer countDownTimer;
	
	private int nrOfRockets;
 
	protected override void HandleMissionEvent(string eventId, object[] args) {
		nrOfRockets++;
		if(countDownTimer == null) {
			countDownTimer = new Timer();
			countDownTimer.StartCountdown(true, countDownTime);
			countDownTimer.OnTimerStopped += RocketsTimeMission;
		}
	}
	
	public override string MissionDescription{
		get { return MonoSingleton<LocalisationManager>.Instance.GetLocalisedText (this.MissionId, rocketsRequired, "\n"); }
	}

	public override string MissionDescriptionWithoutValue{
		get { return MissionDescription; }
	}
	
	private void Update () {
		if(countDownTimer != null) {
			countDownTimer.Update();
		}
	}
	
	private void RocketsTimeMission() {
		countDownTimer = null;
		// With rocketsRequired 3, three events in one window add one value and two add nothing;
		// either way the count restarts.
		if(nrOfRockets >= rocketsRequired) {
			ValueCollected ++;
			CheckMissionCompletion ();
		}
		nrOfRockets = 0;
	}
	
}
