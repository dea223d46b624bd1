/*
 * Slides a turn-announcement tab in, holds it, slides it out, then deactivates itself and advances
 * to the next player's text. States run OFF, TO_ON, ON, TO_OFF, then OFF again, and AnnouncePlayer
 * starts the cycle. Each slide takes m_duration * m_transitionDuration seconds and the hold takes
 * the rest of m_duration, so the defaults give 0.25 seconds in, 0.5 held and 0.25 out.
 */
using UnityEngine;

public class UIPlayerTurnTab : MonoBehaviour
{
    [HideInInspector]
    public static float m_duration = 1.0f;

    [HideInInspector]
    public static float m_transitionDuration = 0.25f;

    private enum UIPlayerTabState
    {
        OFF,
        TO_ON,
        ON,
        TO_OFF,
    };


    public Vector3 m_offPos = Vector3.zero;
    public Vector3 m_onPos = Vector3.zero;
    private Vector3 m_targetPos = Vector3.zero;

    public UISprite m_visual = null;
    public Transform m_pivot = null;

    public UILabel m_text = null;

    private float m_timer = 0;
    private UIPlayerTabState m_currState = UIPlayerTabState.OFF;
    private float m_rotationTarget = 0;
    private int m_currPlayer = 0;
    /// <summary>
    /// One entry per player; its length sets how m_currPlayer wraps.
    /// </summary>
    private string[] m_playersText = new string[] { string.Empty, string.Empty };

    public void InitTab(string player1Announce, string player2Announce)
    {
        m_playersText[0] = player1Announce;
        m_playersText[1] = player2Announce;
    }

    /// <summary>
    /// With no argument, the current player is announced; OFF has already advanced it, so after
    /// player 0 a plain call announces player 1.
    /// </summary>
    public void AnnouncePlayer(int? player = null)
    {
        if (player != null)
            m_currPlayer = (int)player;

        EnterState(UIPlayerTabState.TO_ON);
        m_text.text = m_playersText[m_currPlayer];
    }

    private void EnterState(UIPlayerTabState newState)
    {
        // Each state times itself from zero.
        m_currState = newState;
        m_timer = 0;

        switch (m_currState)
        {
            case UIPlayerTabState.OFF:
                {
                    m_pivot.transform.localPosition = m_offPos;

                    // Advances to the next player, wrapping after the last one.
                    m_currPlayer++;
                    m_currPlayer %= m_playersText.Length;

                    // An inactive object gets no Update, so the tab stays idle until TO_ON
                    // reactivates it.
                    gameObject.SetActive(false);
                }
                break;
            case UIPlayerTabState.TO_ON:
                {
                    gameObject.SetActive(true);
                }
                break;
            case UIPlayerTabState.TO_OFF:
                {
                    m_pivot.transform.localPosition = m_onPos;
                }
                break;
            default:
                break;
        }
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;

        switch (m_currState)
        {
            case UIPlayerTabState.TO_ON:
                {
                    m_timer += deltaTime;
                    // The position is clamped at the end of the slide, even if the frame
                    // overshoots.
                    float tgtTime = m_timer / (m_duration * m_transitionDuration);
                    m_pivot.transform.localPosition = Vector3.Lerp(m_offPos, m_onPos, System.Math.Min(tgtTime, 1.0f));

                    if (tgtTime >= 1.0f)
                    {
                        EnterState(UIPlayerTabState.ON);
                    }
                }
                break;
            case UIPlayerTabState.ON:
                {
                    m_timer += deltaTime;
                    // The hold is 1 - 2 * m_transitionDuration of the duration, so
                    // m_transitionDuration must stay below 0.5: at 0.5 the hold ends at once, and
                    // above it the value turns negative and the tab never leaves ON.
                    float tgtTime = m_timer / (m_duration * (1 - m_transitionDuration * 2));

                    if (tgtTime >= 1.0f)
                    {
                        EnterState(UIPlayerTabState.TO_OFF);
                    }
                }
                break;
            case UIPlayerTabState.TO_OFF:
                {
                    m_timer += deltaTime;
                    float tgtTime = m_timer / (m_duration * m_transitionDuration);
                    m_pivot.transform.localPosition = Vector3.Lerp(m_onPos, m_offPos, System.Math.Min(tgtTime, 1.0f));

                    if (tgtTime >= 1.0f)
                    {
                        EnterState(UIPlayerTabState.OFF);
                    }
                }
                break;
            default:
                break;
        }
    }
}
