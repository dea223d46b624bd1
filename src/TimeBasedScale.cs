using UnityEngine;

public class TimeBasedScale : TimeBasedBase
{
    private Vector3 m_originalScale;
    private Vector3 m_targetScale;
    public Vector3 m_scaleBonus = Vector3.one;

	void Start ()
	{
		m_originalScale = transform.localScale;
		// The bonus is added to the scale, so the default one doubles a unit scale at the curve
		// peak.
		m_targetScale = m_originalScale + m_scaleBonus;
	}
	
	void Update ()
	{
		// Check if we have needed references
		if (m_movementCurve == null || m_speed <= 0)
		{
			return;
		}

		// Normalize scale for movement time
		float curveScale = m_speed;
		// The length-normalised rate computed here is not used by the Lerp below, which uses
		// m_speed directly.
		float difference = (m_originalScale - m_targetScale).magnitude;
		if (difference > 0)
		{
			curveScale /= difference;
		}
		
		// Get currentTime from ticker
		float instanceTime = m_timeGlobal + m_offset;

		// Calculate current interpolated scale
		Vector3 newScale = Vector3.Lerp(m_originalScale, m_targetScale, m_movementCurve.Evaluate((instanceTime * m_speed) % 1f));

		// Update our scale
		transform.localScale = newScale;
	}
}
