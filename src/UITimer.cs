using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// UITimer is a timer used to count up or down. Also allows pausing, and adding time during countdown.
/// </summary>
public class UITimer : MonoBehaviour
{
    /// <summary>
    /// The label used to display the current time.
    /// </summary>
    public UILabel timerLabel;

    /// <summary>
    /// Countdown length. Zero, or InitTimer never called, selects count-up mode in StartTimer.
    /// </summary>
    private TimeSpan time;
    private DateTime startTime;
    private DateTime endTime;
    private DateTime? pauseTime;
    private WaitForSeconds timerWait;

    /// <summary>
    /// Event which is fired when the timer expires
    /// </summary>
    public event Action onTimerExpire;

    public bool HasExpired { get; private set; }

    /// <summary>
    /// This is measured from the last StartTimer and includes paused time, since startTime is never
    /// shifted.
    /// </summary>
    public double ElapsedTime { get { return CalculateDurationToNow(startTime).TotalSeconds; } }

    public bool Paused { get; private set; }

    /// <summary>
    /// Called on Awake()
    /// </summary>
    void Awake()
    {
        //Update only 4 times per second
        timerWait = new WaitForSeconds(0.25F);
    }

    /// <summary>
    /// Initialize the timer for a countdown from the specified number of seconds.
    /// </summary>
    public void InitTimer(int seconds)
    {
        time = TimeSpan.FromSeconds(seconds);
        timerLabel.text = ConvertTimespanForDisplay(time);
    }

    /// <summary>
    /// Starts the timer, will run until StopTimer is called. 
    /// If configured with time, runs in countdown mode and notifies when time has expired.
    /// Otherwise, runs in 'unbounded' mode, counting up, and runs forever, until StopTimer() is called.
    /// </summary>
    public void StartTimer()
    {

        HasExpired = false;
        startTime = DateTime.Now;
        // endTime is fixed here. Pausing, AddTime and app backgrounding all move endTime rather
        // than time.
        endTime = DateTime.Now.Add(time);

        if(time.TotalSeconds > 0.0)
        {
            // Stopping first keeps a restart from running two loops at once.
            StopCoroutine("UpdateCountdownTime");
            StartCoroutine("UpdateCountdownTime");
        }
        else
        {
            StopCoroutine("UpdateCountupTime");
            StartCoroutine("UpdateCountupTime");
        }
    }

    /// <summary>
    /// Stops the timer if it has been started.
    /// </summary>
    public void StopTimer()
    {
        StopCoroutine("UpdateCountdownTime");
        StopCoroutine("UpdateCountupTime");
    }
    
    private IEnumerator UpdateCountdownTime()
    {
        
        while(true)
        {
            // While paused, each frame pushes endTime back by that frame's duration, so the
            // remaining time holds still. At 60 fps that is about 0.0167 s per frame.
            if(Paused)
            {
                addTime(Time.deltaTime);
            }
            else
            {
                DateTime now = DateTime.Now;
                if(now < endTime)
                {
                    timerLabel.text = ConvertTimespanForDisplay(CalculateDurationFromNow(endTime));

                }
                else
                {
                    // This is set before notifying so handlers see HasExpired as true. yield break
                    // makes expiry fire only once.
                    HasExpired = true;
                    NotifyExpiration();
                    yield break;
                }
            }
            yield return new WaitForEndOfFrame();
        }
    }

    private IEnumerator UpdateCountupTime()
    {
        while(true)
        {
            timerLabel.text = ConvertTimespanForDisplay(CalculateDurationToNow(startTime));
            yield return timerWait;
        }
    }

    private string ConvertTimespanForDisplay(TimeSpan timeSpan)
    {
        //Create string with {0}:{1}:{2} or use custom formatting
        string format = "{0}:{1}";
        // For example, 3725 s shows "01:02:05" and 90061 s shows "1:01:01:01". Days are not
        // zero-padded.
        string display = string.Format(format, timeSpan.Minutes.ToString("00"), timeSpan.Seconds.ToString("00"));

        //Prepend Hours if timer is running longer than an hour
        if(timeSpan.Hours > 0)
        {
            display = string.Format(format, timeSpan.Hours.ToString("00"), display);
        }

        //Prepend Days if timer is running longer than a day
        if(timeSpan.Days > 0)
        {
            display = string.Format(format, timeSpan.Days, display);
        }

        return display;
    }

    private TimeSpan CalculateDurationFromNow(DateTime time)
    {
        // Both values come from DateTime.Now and are already local, so ToLocalTime leaves them
        // unchanged.
        return time.ToLocalTime() - DateTime.Now;
    }

    private TimeSpan CalculateDurationToNow(DateTime time)
    {
        return DateTime.Now - time.ToLocalTime();
    }

    private void NotifyExpiration()
    {
        onTimerExpire.SafeFire();
    }

    /// <summary>
    /// Adds time to a currently running countdown timer. Silently discards time added to 
    /// countdown timers that would cause its total remaining time to exceed the timer's
    /// total time.
    /// </summary>
    /// <param name="inSeconds">
    /// Number of seconds to add to the timer.
    /// </param>
    public void AddTime(double inSeconds)
    {
        AddTime(inSeconds, false);
    }

    /// <summary>
    /// Adds time to a currently running countdown timer. If allowOverflow is not set to true, 
    /// any time added to a timer that would cause its remaining time to exceed its total time will be discarded.
    /// Has no effect on count up timers.
    /// </summary>
    /// <param name="inSeconds"></param>
    /// <param name="allowOverflow"></param>
    public void AddTime(double inSeconds, bool allowOverflow)
    {
        if (time.TotalSeconds > 0.0)
        {
            if (!allowOverflow)
            {
                // Elapsed time is total minus remaining, and additions are capped at it. With
                // total 60 s and 45 s remaining, AddTime(20) adds only 15. Negative values pass
                // through uncapped.
                var timeElapsed = time.Subtract(CalculateDurationFromNow(endTime));
                //Prevent the addTime operation from going over the total time value for countdown
                if (timeElapsed.TotalSeconds < inSeconds)
                {
                    inSeconds = timeElapsed.TotalSeconds;
                }
            }

            addTime(inSeconds);
        }
    }

    private void addTime(double inSeconds)
    {
        endTime = endTime.AddSeconds(inSeconds);
    }

    /// <summary>
    /// Pauses the timer by setting the Paused flag. UpdateCountdownTime coroutine
    /// will continue to execute a while loop until the flag is set back to false.
    /// If the timer is an unbounded timer (runs forever), this method has no effect.
    /// </summary>
    public void PauseTimer(bool paused)
    {
        // Only the countdown loop reads Paused; the count-up display keeps running.
        Paused = paused;
    }

    /// <summary>
    /// Time spent unfocused or in the background is added to endTime so it is not counted down.
    /// pauseTime is cleared after use, so when both callbacks fire the gap is added once.
    /// </summary>
    void OnApplicationFocus(bool isFocused)
    {
        if(isFocused)
        {
            if(pauseTime.HasValue)
            {
                addTime((DateTime.Now - pauseTime.Value).TotalSeconds);
            }
            pauseTime = null;
        }
        else
        {
            pauseTime = DateTime.Now;
        }
    }

    void OnApplicationPause(bool isPaused)
    {
        if(isPaused)
        {
            pauseTime = DateTime.Now;
        }
        else
        {
            if(pauseTime.HasValue)
            {
                addTime((DateTime.Now - pauseTime.Value).TotalSeconds);
            }
            pauseTime = null;
        }
    }
}
