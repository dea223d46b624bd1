/*
 * Spins the object around Z at m_speed degrees per unit of shared global time.
 */
using UnityEngine;

public class TimeBasedRotation : TimeBasedBase
{
    private void Update()
    {
        float currTime = m_timeGlobal + m_offset;
        transform.rotation = Quaternion.Euler(0, 0, (currTime * m_speed) % 360);
    }
}
