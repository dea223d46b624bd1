/*
 * Shows one chat message in a balloon for a fixed span. SetupBalloon fills the label, starts a
 * countdown from the shared 4-second duration and makes the screen visible. UpdateBalloon must be
 * called every frame from outside; it counts down and calls Dismiss when the time runs out or the
 * UI leaves the in-game state.
 */
using UnityEngine;

public class BalloonInGameChat : ScreenBase
{
    [Header("Chat balloon:")]
    public UILabel m_message;

    private bool m_isAnimating;
    private float m_time;
    private static float m_duration = 4.0f;

    public static float GetChatBalloonDuration()
    {
        return m_duration;
    }

    public void SetupBalloon(string text)
    {
        if (!m_isAnimating)
        {
            m_message.text = text;
            m_time = m_duration;
            m_isAnimating = true;

            if (!IsVisible())
            {
                SetVisible(true, false, false, false);
            }
        }
    }

    public void UpdateBalloon()
    {
        if (m_time >= 0.0f)
        {
            m_time -= Time.deltaTime;
            if(m_time < 0.0f || ManagerUIMain.instance.GetCurrUIState() != UIState.InGame)
            {
                Dismiss();
            }
        }
    }

    public void Dismiss()
    {
        m_time = -1.0f;
        m_isAnimating = false;
        if (IsVisible())
        {
            SetVisible(false, false, false, false);
        }
    }
    
    public bool IsAnimating()
    {
        return m_isAnimating;
    }

    /// <summary>
    /// Only hides the screen. m_isAnimating and the timer stay set, so SetupBalloon keeps ignoring
    /// new text until UpdateBalloon reaches Dismiss.
    /// </summary>
    public void ButtonDismiss()
    {
        ManagerSounds.Play("Button close");
        if (IsVisible())
        {
            SetVisible(false, false, false, false);
        }
    }
}
