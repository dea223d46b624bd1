/*
 * Fades a turn announcement sprite and label in or out over m_duration seconds. Show and Hide set
 * a target alpha and restart m_timer at 0. Update then lerps both alphas toward the target until
 * the time is used up, snaps them to the target, and parks the timer at -1.
 */
using UnityEngine;

public class UIRoundAnnounce : MonoBehaviour
{
    public UISprite m_visual;
    public UILabel m_text;

    [HideInInspector]
    public static float m_duration = 0.25f;
    float m_targetAlpha;

    float m_timer = -1f;

    void Start()
    {
        m_visual.alpha = 0f;
        m_text.alpha = 0f;
    }

    void Update()
    {
        if (m_timer >= 0f)
        {
            float deltaTime = Time.deltaTime;

            m_timer += deltaTime;

            // For example, 0.1 s after Show with the default 0.25 s, compTimer is 0.4 and both
            // alphas are 0.4. The same moment after Hide gives 0.6.
            float compTimer = m_timer / m_duration;
            if (compTimer < 1f)
            {
                float alphaValue = 0f;

                if (m_targetAlpha > 0f)
                {
                    alphaValue = Mathf.Lerp(0f, m_targetAlpha, compTimer);
                }
                else
                {
                    alphaValue = Mathf.Lerp(1f, m_targetAlpha, compTimer);
                }

                m_visual.alpha = alphaValue;
                m_text.alpha = alphaValue;
            }
            else
            {
                m_visual.alpha = m_targetAlpha;
                m_text.alpha = m_targetAlpha;
                m_timer = -1f;
            }
        }
    }

    // @brief Shows the round announcement window with respective turn the player is currently in. For example: Turn 2.
    public void Show(int round)
    {
        m_text.text = "Turn " + round;

        m_targetAlpha = 1f;
        m_visual.alpha = 0f;
        m_text.alpha = 0f;

        m_timer = 0f;
    }

    // @brief Hides the round announcement window.
    public void Hide()
    {
        m_targetAlpha = 0f;
        m_visual.alpha = 1f;
        m_text.alpha = 1f;
        m_timer = 0f;
    }
}
