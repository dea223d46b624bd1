using UnityEngine;

[ExecuteInEditMode]
public class TimeBasedMovement : TimeBasedBase
{
	public Transform m_startPoint;
	public Transform m_endPoint;

    [ContextMenu("Toggle gizmos ON")]
	private void ToggleGizmosOn()
	{
		m_drawGizmos = true;
	}	

    [ContextMenu("Toggle gizmos OFF")]
	private void ToggleGizmosOff()
	{
		m_drawGizmos = false;
	}

	private const float constSize = 0.4330127f;
	
	private static bool m_drawGizmos = true;

    private void Start()
    {
        // Detaching the endpoints keeps them from moving along with this object, which would shift
        // the path while it runs.
        m_startPoint.parent = null;
        m_endPoint.parent = null;
    }
	
	// Update is called once per frame
	private void Update()
	{
        // Check if has needed references
        if (m_movementCurve != null && m_startPoint && m_endPoint && m_speed > 0)
        {
            DoMovement();
        }
        else if (m_startPoint)
        {
            // Fallback for a missing setup. It needs m_startPoint and is skipped when that is
            // null.
            transform.position = m_startPoint.position;
        }
	}

    public void DoMovement()
    {
        // Calculate current interpolated position
        Vector3 newPosition = Vector3.Lerp(m_startPoint.position, m_endPoint.position, GetCurrAmount());

        // Update our position
        transform.position = newPosition;
    }

    /// <summary>
    /// Here m_speed acts as units per second rather than cycles per second.
    /// </summary>
    public override float GetCurrAmount()
    {
        // Apply offset
        float result = m_timeGlobal + m_offset;

        float curveScale = m_speed;

        // Normalize scale for movement time
        float difference = (m_startPoint.position - m_endPoint.position).magnitude;
        if (difference > 0)
        {
            // The cycle rate is divided by the path length so the speed stays the same for any
            // distance, e.g. speed 10 over 5 units gives 2 cycles per time unit.
            curveScale /= difference;
        }

        // Convert to curve progress
        return (m_movementCurve.Evaluate(result * curveScale % 1));
    }
}
