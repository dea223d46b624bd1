/*
 * Fades a sprite and a label together over m_duration seconds (0.25 by default): Show fades them
 * in, and Hide fades them out or blanks them at once. Show and Hide reset m_timer to 0 to start a
 * fade, and Update runs it until the target alpha is reached.
 */
using UnityEngine;

public class UIEndOfMatchFeedback : MonoBehaviour
{
    [HideInInspector]
    public static float m_duration = 0.25f;

    public UISprite m_visual = null;
    public UILabel m_text = null;

    private float m_targetAlpha = 0;
    /// <summary>
    /// -1 means no fade is running.
    /// </summary>
    float m_timer = -1.0f;

    void Start()
    {
        m_visual.alpha = 0;
        m_text.alpha = 0;
    }

    void Update()
    {
        if (m_timer >= 0.0f)
        {
            float deltaTime = Time.deltaTime;

            m_timer += deltaTime;

            // With the default duration, 0.1 seconds in gives t = 0.4, so alpha is 0.4 when fading
            // in and 0.6 when fading out.
            float t = m_timer / m_duration;
            if (t < 1.0f)
            {
                float currAlpha = 0.0f;

                // A fade-out always starts from full alpha, which Hide sets before starting the
                // timer.
                if (m_targetAlpha > 0)
                {
                    currAlpha = Mathf.Lerp(0.0f, m_targetAlpha, t);
                }
                else
                {
                    currAlpha = Mathf.Lerp(1.0f, m_targetAlpha, t);
                }


                m_visual.alpha = currAlpha;
                m_text.alpha = currAlpha;
            }
            else
            {
                m_visual.alpha = m_targetAlpha;
                m_text.alpha = m_targetAlpha;
                m_timer = -1.0f;
            }
        }
    }

    public void Show()
    {
        m_targetAlpha = 1;
        m_visual.alpha = 0;
        m_text.alpha = 0;
        m_timer = 0;
    }

    /// <summary>
    /// With imidiate set, alpha drops to 0 without starting the timer; otherwise a fade-out begins
    /// from full alpha.
    /// </summary>
    public void Hide(bool imidiate = false)
    {
        if (imidiate)
        {
            m_targetAlpha = 0;
            m_visual.alpha = 0;
            m_text.alpha = 0;
        }
        else
        {
            m_targetAlpha = 0;
            m_visual.alpha = 1;
            m_text.alpha = 1;
            m_timer = 0;
        }
    }
}
