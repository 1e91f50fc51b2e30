/*
 * Tracks how many rockets are live at once, adding one per mission event and removing one per
 * destroyed rocket. A countdown runs while the count stays at rocketsRequired or more; dropping
 * below cancels it, and finishing it collects one value.
 */
using UnityEngine;

public class SurviveXRocketsForXTime : Mission {
	[SerializeField]
	private float countDownTime;
	
	[SerializeField]
	private int rocketsRequired;
	
	private Timer countDownTimer;
	
	private int nrOfRockets;

	private void Start () {
		MonoSingleton<EventManager>.Instance.AddHandler ("RocketDestroyed", this.HandleRocketDestroyed);
	}
	
	void HandleRocketDestroyed (string eventId, object[] args)
	{
		nrOfRockets--;
		// For example, with rocketsRequired 2, a second event starts the countdown, and one
		// destruction bringing the count to 1 cancels it.
		if(nrOfRockets < rocketsRequired) {
			countDownTimer = null;
		}
	}

	protected override void HandleMissionEvent(string eventId, object[] args) {
		nrOfRockets++;
		if(nrOfRockets >= rocketsRequired && countDownTimer == null){
			countDownTimer = new Timer();
			countDownTimer.StartCountdown(true, countDownTime);
			countDownTimer.OnTimerStopped += RocketsTimeMission;
		}
	}

	public override string MissionDescription{
		get { 
			// Strips "(Clone)" from the object name to get the text key.
			string missionId = this.name.Replace ( "(Clone)", string.Empty);
			return MonoSingleton<LocalisationManager>.Instance.GetLocalisedText (missionId, rocketsRequired, countDownTime); 
		}
	}
	
	private void Update () {
		if(countDownTimer != null) {
			countDownTimer.Update();
		}
	}
	
	/// <summary>
	/// Checks completion; the rocket count goes on following the live rockets.
	/// </summary>
	private void RocketsTimeMission() {
		countDownTimer = null;
		ValueCollected ++;
		CheckMissionCompletion ();
	}
	
}
