/*
 * Accumulates points into one running total label, showing it and replaying its tweens on each
 * addition, with every TweenScale starting from a scale that grows per call.
 */
using UnityEngine;

public class PlumeFXSum : MonoBehaviour
{
    public UILabel m_uiLabel;
    public UITweener[] m_tweens;

    private int m_points = 0;
    private float m_scale = 1.0f;

    void Start()
    {
        // Hidden until the first AddPoints; ResetPoints clears the total and scale but does not
        // hide it again.
        gameObject.SetActive(false);
    }

    public void ResetPoints()
    {
        m_points = 0;
        m_scale = 1.0f;
    }

    public void AddPoints(GameColor color, int points)
    {
        gameObject.SetActive(true);

        m_points += points;

        foreach (UITweener tween in m_tweens)
        {
            if (tween is TweenScale)
            {
                ((TweenScale)tween).from = Vector3.one * m_scale;
            }



            tween.ResetToBeginning();
            tween.PlayForward();
        }

        m_uiLabel.text = m_points.ToString();

        // Each call raises the next starting scale by 10 percent: 1, 1.1, 1.21 and so on, reaching
        // the cap of 2 after the eighth call.
        m_scale *= 1.1f;

        if (m_scale > 2.0f)
        {
            m_scale = 2.0f;
        }
    }
}
