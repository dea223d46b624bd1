using UnityEngine;

/// <summary>
/// Shared game clock for looping move, rotate and scale animations, driven through UpdateTimer
/// rather than Unity time.
/// </summary>
public class TimeBasedBase : MonoBehaviour
{
	private static int m_playerTurn = -1;	// Pause time-based controls if != -1
	
	public float m_offset = 0f;
	public AnimationCurve m_movementCurve = new AnimationCurve( new Keyframe(0, 0), new Keyframe(0.5f, 1), new Keyframe(1, 0) );
	public float m_speed = 10f;

    private static float m_time = 0;
    private static bool m_paused = false;

    public static float m_timeGlobal
    {
        get { return m_time; }
        set
        {
            m_time = value;

            // Setting the clock directly refreshes every target at once so none shows a stale
            // pose.
            ControlTarget.ForceUpdateAll();
        }
    }

    /// <summary>
    /// Get current pause/resume state.
    /// </summary>
    public static bool IsPaused()
    {
        return m_paused == true;
    }

    public static void SetTimerPause(bool option)
    {
        m_paused = option;

        // Only do this when resume time based ticking (one special case is the target cube time based rotation when cube board may continue rotating even tough timer is paused)
        if (option == false)
        {
            ControlTarget.ForceUpdateAll();
        }
    }
	
	public static void ResetTimer()
	{
		m_time = 0.0f;
	}

	public static bool IsPausedByPlayer()
	{
		if(m_playerTurn == -1)
			return false;
		
		return true;
	}
	public static void UpdateTimer(float deltaTime)
	{
		// Update amount of time based animations
		m_time += deltaTime;
	}

	public static bool CheckTurn(int currTurn)
	{
		// True only when a player pause is active and currTurn is not after the paused turn. With
		// no pause (-1), any turn from 0 up returns false.
		if(currTurn > m_playerTurn)
			return false;
		
		return true;
	}
	
	public static void PlayerPause(bool option)
	{
		if(option)
			m_playerTurn = ManagerGame.instance.m_playerTurnCounter;
		else
			m_playerTurn = -1;
	}

    public virtual float GetCurrAmount()
    {
        float result = m_timeGlobal + m_offset;
        // Gives the fraction of the current cycle, e.g. time 1.25 at speed 2 gives 2.5 % 1 = 0.5.
        result = (result * m_speed) % 1;
        return result;
    }
}
