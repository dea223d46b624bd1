/*
 * Multi-label score counter: one counting label per color, each easing toward its own target with
 * a size pop when that target changes. Start creates the current and target arrays with one slot
 * per label. UpdatePoints relies on Start having run and on the score array being no longer than
 * the label array.
 */
using UnityEngine;

public class UIScoreCounterColored : MonoBehaviour
{
    public UILabel[] m_scoreLabels;
    public Transform[] m_scorePositions;

    float[] m_currScore;
    float[] m_tgtScore;

    void Start()
    {
        foreach (UILabel label in m_scoreLabels)
        {
            label.text = "0";
        }

        m_currScore = new float[m_scoreLabels.Length];
        m_tgtScore = new float[m_scoreLabels.Length];
    }

    /// <summary>
    /// Updates the points in the score text labels.
    /// </summary>
    /// <param name="colorsScore">The new score of each color the labels count towards.</param>
    public void UpdatePoints(int[] colorsScore)
    {
        // colorsScore may be shorter than the label array; labels beyond its length keep their old
        // targets.
        for (int i = 0; i < colorsScore.Length; i++)
        {
            if (colorsScore[i] != m_tgtScore[i])
            {
                m_scoreLabels[i].transform.localScale = Vector3.one * 1.5f;
            }

            m_tgtScore[i] = colorsScore[i];
        }     
    }

    public void ResetPoints()
    {
        // Current and target both go to 0 at once, so the labels show 0 on the next frame instead
        // of counting down; only the pop plays.
        m_currScore = new float[m_scoreLabels.Length];
        m_tgtScore = new float[m_scoreLabels.Length];

        for (int i = 0; i < m_scoreLabels.Length; i++)
        {
            m_currScore[i] = 0f;
            m_tgtScore[i] = 0f;
            m_scoreLabels[i].transform.localScale = Vector3.one * 1.5f;
        }
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;

        for (int i = 0; i < m_scoreLabels.Length; i++)
        {
            if (m_currScore[i] != m_tgtScore[i])
            {
                if (m_currScore[i] < m_tgtScore[i])
                {
                    // Same rate as the single counter: max(target, 60) points per second.
                    m_currScore[i] = Mathf.Min(m_currScore[i] + deltaTime * Mathf.Max(m_tgtScore[i], 60f), m_tgtScore[i]);
                }
                else
                {
                    m_currScore[i] = Mathf.Max(m_currScore[i] - deltaTime * Mathf.Max(m_tgtScore[i], 60f), m_tgtScore[i]);
                }
            }

            m_scoreLabels[i].transform.localScale = Vector3.Lerp(m_scoreLabels[i].transform.localScale, Vector3.one, deltaTime * 2f);
            m_scoreLabels[i].text = ((int)m_currScore[i]).ToString();
        }
    }
}
