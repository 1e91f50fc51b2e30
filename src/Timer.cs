/*
 * Provides a plain timer whose owner must call Update every frame. Counting up, it adds
 * Time.deltaTime to timePassed and raises events once more than a custom interval, one second,
 * thirty seconds or sixty seconds has passed since each event last fired. Counting down, it
 * reduces countdownTime and raises only the per-second event. When the time runs out on a started
 * timer, it sets CountdownDone and stops, which raises OnTimerStopped. GetTime and
 * GetCountdownTime format elapsed and remaining time as mm:ss.
 */
using UnityEngine;

public class Timer
{
    #region Public Delegates
    public delegate void TimerFiredHandler();
    #endregion Public Delegates
    
    #region Public Properties
    public bool Started
    {
        get
        {
            return isStarted;
        }
    }

    public bool CountdownDone
    {
        get
        {
            return countdownDone;
        }
    }

    public float CountdownTime
    {
        get
        {
            return countdownTime;
        }
    }
    #endregion Public Properties

    #region Public Variables
    public TimerFiredHandler OnCustomIntervalFired;
    public TimerFiredHandler OnSecondFired;
    public TimerFiredHandler OnHalfMinuteFired;
    public TimerFiredHandler OnMinuteFired;
    public TimerFiredHandler OnTimerStopped;
    #endregion Public Variables

    #region Public Methods
    public void StartTimer()
    {
        StartTimer(false);
    }

    /// <summary>
    /// Every marker starts at Time.time, so each interval is measured from now. Because
    /// lastStartTime equals timePassed, GetTimeFloat starts at zero.
    /// </summary>
    public void StartTimer(bool countdown)
    {
        isStarted = true;

        startTime = Time.time;
        lastSecondTime = startTime;
        lastMinuteTime = startTime;
        lastHalfMinuteTime = startTime;
        lastIntervalTime = startTime;
        timePassed = startTime;
        lastStartTime = startTime;
        isCountdown = countdown;
    }

    /// <summary>
    /// countdownTime is set after StartTimer. If countdown is false, the timer counts up and Update
    /// ignores countdownTime.
    /// </summary>
    public void StartCountdown(bool countdown, float time)
    {
        StartTimer(countdown);
        countdownDone = false;

        countdownTime = time;
    }

    public void IncreaseTimer(float time)
    {
        countdownTime += time;
    }

    public void StopTimer()
    {
        isStarted = false;

        if (OnTimerStopped != null)
        {
            OnTimerStopped();
        }
    }

    /// <summary>
    /// Rebases all markers to elapsed time since the start. For example, started at 10 with
    /// timePassed 25, every marker and timePassed become 15, so GetTime reads 00:00 and events
    /// measure from 15.
    /// </summary>
    public void ResetTimer()
    {
        lastStartTime = (timePassed - startTime);
        lastIntervalTime = (timePassed - startTime);
        lastSecondTime = (timePassed - startTime);
        lastMinuteTime = (timePassed - startTime);
        lastHalfMinuteTime = (timePassed - startTime);
        timePassed = lastStartTime;
    }

    public void Update()
    {
        // Counting up does not check Started, so after StopTimer the events keep firing as long as
        // Update is called.
        if (isCountdown == false)
        {
            timePassed += Time.deltaTime;

            // The test is strictly greater-than. With CustomInterval 2, the event fires on the
            // first frame past 2 s. The marker then jumps to the current time, so any leftover
            // fraction is dropped.
            if (CustomInterval > 0f &&
                timePassed - lastIntervalTime > CustomInterval)
            {
                lastIntervalTime = timePassed;

                if (OnCustomIntervalFired != null)
                {
                    OnCustomIntervalFired();
                }
            }

            if (timePassed - lastSecondTime > 1)
            {
                lastSecondTime = timePassed;

                if (OnSecondFired != null)
                {
                    OnSecondFired();
                }
            }

            if (timePassed - lastHalfMinuteTime > 30)
            {
                lastHalfMinuteTime = timePassed;

                if (OnHalfMinuteFired != null)
                {
                    OnHalfMinuteFired();
                }
            }

            if (timePassed - lastMinuteTime > 60)
            {
                lastMinuteTime = timePassed;

                if (OnMinuteFired != null)
                {
                    OnMinuteFired();
                }
            }
        }
        else
        {
            // countdownTime can drop below zero by one frame's delta. The next Update then
            // completes the countdown, and GetCountdownTime clamps the display to zero.
            if (countdownTime > 0)
            {
                countdownTime -= Time.deltaTime;
                timePassed += Time.deltaTime;

                if (timePassed - lastSecondTime > 1)
                {
                    lastSecondTime = timePassed;

                    if (OnSecondFired != null)
                    {
                        OnSecondFired();
                    }
                }
            }
            else if (isStarted)
            {
                countdownDone = true;
                StopTimer();
            }
        }
    }

    public string GetCountdownTime()
    {
        return FormatTime(Mathf.Max(0, countdownTime));
    }

    public string GetTime()
    {
        float t = timePassed - lastStartTime;
        return FormatTime(t);
    }

    public float GetTimeFloat()
    {
        return timePassed - lastStartTime;
    }

    /// <summary>
    /// For example, 125.7 s gives minutes 2 and seconds 5, shown as "02:05". Minutes of 100 or more
    /// are printed in full.
    /// </summary>
    private string FormatTime(float secs)
    {
        float minutes = Mathf.Floor(secs / 60);
        float seconds = Mathf.FloorToInt(secs % 60);

        string minutesString = string.Empty;
        string secondsString = string.Empty;

        if (minutes < 10)
        {
            minutesString = "0" + minutes.ToString();
        }
        else
        {
            minutesString = minutes.ToString();
        }

        if (seconds < 10)
        {
            secondsString = "0" + Mathf.RoundToInt(seconds).ToString();
        }
        else
        {
            secondsString = seconds.ToString();
        }

        return minutesString + ":" + secondsString;
    }
    #endregion Public Methods

    #region Public Setters/Getters
    /// <summary>
    /// A value of zero or less turns off the custom interval event.
    /// </summary>
    public float CustomInterval { get; set; }
    #endregion Public Setters/Getters

    #region Private Variables
    private bool isCountdown;
    private bool isStarted;
    private bool countdownDone;

    private float startTime;
    private float timePassed;
    private float lastSecondTime;
    private float lastMinuteTime;
    private float lastHalfMinuteTime;
    private float lastIntervalTime;
    private float lastStartTime;
    private float countdownTime;
    #endregion Private Variables
}
