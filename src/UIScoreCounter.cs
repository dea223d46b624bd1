/*
 * Animates a score label counting toward a target value, with a brief size pop whenever the target
 * changes. UpdatePoints(int) sets the target, and Update moves the shown value toward it each
 * frame. SetPoints jumps straight to a value. UpdatePoints(string) makes the label show the given
 * text instead of the number from then on.
 */
using UnityEngine;

public class UIScoreCounter : MonoBehaviour
{
    public UILabel m_scoreLabel;

    float m_currScore;
    float m_tgtScore;

    string m_overrideScore;
    bool m_applyOverrideScore = false;

    void Start()
    {
        m_scoreLabel.text = "0";
        m_currScore = 0;
        m_tgtScore = 0;
    }

    /// <summary>
    /// Updates the points in the score text label.
    /// </summary>
    /// <param name="currScore">The new score the label counts towards.</param>
    public void UpdatePoints(int currScore)
    {
        if (currScore != m_tgtScore)
        {
            m_scoreLabel.transform.localScale = Vector3.one * 1.5f;
        }

        m_tgtScore = currScore;
    }

    public void UpdatePoints(string overrideScore)
    {
        m_overrideScore = overrideScore;
        m_applyOverrideScore = true;
    }

    public void SetPoints(int points)
    {
        m_currScore = points;
        m_tgtScore = points;
        m_scoreLabel.transform.localScale = Vector3.one * 1.5f;
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;

        if (m_currScore != m_tgtScore)
        {
            if (m_currScore < m_tgtScore)
            {
                // Speed is the target per second, with a minimum of 60. Counting from 0 up to 300
                // takes about one second; counting up to 30 takes half a second.
                m_currScore = Mathf.Min(m_currScore + deltaTime * Mathf.Max(m_tgtScore, 60f), m_tgtScore);
            }
            else
            {
                m_currScore = Mathf.Max(m_currScore - deltaTime * Mathf.Max(m_tgtScore, 60f), m_tgtScore);
            }
        }

        // The 1.5 scale pop eases back to 1 by a fraction of 2 × deltaTime each frame.
        m_scoreLabel.transform.localScale = Vector3.Lerp(m_scoreLabel.transform.localScale, Vector3.one, deltaTime * 2f);

        if (m_applyOverrideScore)
        {
            m_scoreLabel.text = m_overrideScore;
        }
        else
        {
            m_scoreLabel.text = "" + (int)m_currScore;
        }
    }
}
