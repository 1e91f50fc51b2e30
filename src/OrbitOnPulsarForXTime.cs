/*
 * Times an orbit on a pulsar. The first mission event starts a countdown, and releasing the pulsar
 * or a game over drops it. If the countdown runs out first, one value is collected and completion
 * is checked.
 */
using UnityEngine;

public class OrbitOnPulsarForXTime : Mission {
	[SerializeField]
	private float countDownTime;
	
	private Timer countDownTimer;
	
	private void Start () {
		MonoSingleton<EventManager>.Instance.AddHandler ("GameOver", this.HandlePulsarReleased);
		MonoSingleton<EventManager>.Instance.AddHandler ("PulsarReleased", this.HandlePulsarReleased);
	}
	
	/// <summary>
	/// Serves both "GameOver" and "PulsarReleased".
	/// </summary>
	void HandlePulsarReleased (string eventId, object[] args)
	{
		ResetTimer ();
	}
	
	void ResetTimer() {
		// The dropped timer is no longer updated, so its stop callback never fires.
		countDownTimer = null;
	}

	protected override void HandleMissionEvent(string eventId, object[] args) {
		// Further events while a countdown runs are ignored rather than restarting it.
		if(countDownTimer == null) {
			countDownTimer = new Timer();
			countDownTimer.StartCountdown(true, countDownTime);
			countDownTimer.OnTimerStopped += PulsarTimeMission;
		}
	}

	public override string MissionDescription{
		get { return MonoSingleton<LocalisationManager>.Instance.GetLocalisedText (this.MissionId, countDownTime, "\n"); }
	}

	public override string MissionDescriptionWithoutValue{
		get { return MissionDescription; }
	}
	
	private void Update () {
		if(countDownTimer != null) {
			countDownTimer.Update();
		}
	}
	
	private void PulsarTimeMission() {
		countDownTimer = null;
		ValueCollected ++;
		CheckMissionCompletion ();
	}
	
}
