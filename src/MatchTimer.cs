/*
 * Counts down a time limit by adding Time.time differences each frame while the timer runs.
 * Pausing first counts the time up to the pause and then stops counting, and resuming resets the
 * reference time so paused seconds are not counted. A limit of zero or less means no limit, so
 * IsTimeElapsed stays false. Calling SetInitialTimeLimit before Awake sets isInitialized, which
 * makes Awake skip its own setup.
 */
using UnityEngine;

public class MatchTimer : MonoBehaviour
{
	[SerializeField]
	private float initialTimeLimitSeconds;
	private float currentTimeLimit;

	private float passedTime;
	private float prevTimeValue;

	private bool isInitialized = false;
	private bool isRunning = true;

	public bool IsTimeElapsed()
	{
		// A limit of zero or less never elapses; otherwise the timer elapses once passedTime
		// reaches the limit, e.g. limit 60 and passed 60.2 gives true.
		if (currentTimeLimit <= 0 || passedTime < currentTimeLimit)
		{
			return false;
		}
		return true;
	}

	public void Restart()
	{
        SetRunning( true );
		currentTimeLimit = initialTimeLimitSeconds;
		prevTimeValue = Time.time;
		if (currentTimeLimit > 0)
		{
            SetRunning( true );
		}
		passedTime = 0;
	}

	public void SetInitialTimeLimit(float newTimeLimit)
	{
		isInitialized = true;
		initialTimeLimitSeconds = newTimeLimit;
		Restart();
	}

	public void AddCurrentTimeLimit(float seconds)
	{
		if (IsTimeElapsed())
		{
			return;
		}
		// Extra seconds only extend a countdown that is still running; once it has elapsed the
		// limit stays as it is.
		currentTimeLimit += seconds;
	}

	// Use this for initialization
	void Awake()
	{
		if (!isInitialized)
		{
			isInitialized = true;
			currentTimeLimit = initialTimeLimitSeconds;
			prevTimeValue = Time.time;
			if (initialTimeLimitSeconds > 0)
			{
				SetRunning( true );
			}
		}
	}

	public float TimeToEnd
	{
		get
		{
			// An untimed timer reports zero; otherwise the result can go slightly negative, since
			// passedTime can pass the limit by up to one frame.
			if (currentTimeLimit == 0)
			{
				return 0;
			}
			return currentTimeLimit - passedTime;
		}
	}

	public bool HasTimeout
	{
		get
		{
			if (currentTimeLimit == 0)
			{
				return false;
			}
			return true;
		}
	}

	public void PauseTimer()
	{
		if ( !isRunning )
		{
			return;
		}
        SetRunning( false );
		// Adds the time up to the pause before counting stops.
		UpdatePassedTime();
	}

	public void ResumeTimer()
	{
		if ( isRunning )
		{
			return;
		}
		if (currentTimeLimit > 0)
		{
            SetRunning( true );
            // Resets the reference time so the next update does not add the paused interval; an
            // untimed timer stays paused.
            prevTimeValue = Time.time;
		}
	}

	private void UpdatePassedTime()
	{
		float nextTimeValue = Time.time;
		if (currentTimeLimit != 0 && passedTime < currentTimeLimit)
		{
			// Counting stops once the limit is reached, while prevTimeValue still moves to the
			// current time, so the next difference starts from now.
			passedTime += nextTimeValue - prevTimeValue;
		}
		prevTimeValue = nextTimeValue;
	}

	void Update()
	{
		if(isRunning)
		{
			UpdatePassedTime();
		}
	}

    private void SetRunning( bool flag )
    {
        isRunning = flag;
    }
}
