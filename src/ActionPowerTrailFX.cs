/*
 * Moves its GameObject from a start point to a target over m_movementTime each frame once set up.
 * Progress is shaped by m_movementCurve, and m_curvedCurve can push the path sideways to bend it.
 */
using UnityEngine;

public class ActionPowerTrailFX : MonoBehaviour {

    private bool isInitialized = false;

    [HideInInspector]
    public Vector3 m_startPosition;
    [HideInInspector]
    public Vector3 m_tgtPosition;
    [HideInInspector]
    public float m_movementTime = 1.0f;

    public AnimationCurve m_movementCurve;
    public AnimationCurve m_curvedCurve;

    /// <summary>
    /// Stays zero unless a curved setup runs, so the sideways term adds nothing.
    /// </summary>
    private Vector3 m_curveVect = Vector3.zero;
    private float m_timer = 0.0f;

    public float m_minCurveMagnitude = 1f;
    public float m_maxCurveMagnitude = 5f;
    private float m_curveMagnitude;

    public void SetupTrailFX(Vector3 startPos, Vector3 tgtPos, bool curved) {
        m_startPosition = startPos;
        m_tgtPosition = tgtPos;

		m_timer = 0.0f;

        if (curved) {
            Vector3 dir = (startPos - tgtPos).normalized;
            // Crossing the travel direction with the forward axis gives a sideways vector in the
            // XY plane.
            Vector3 objectiveCurveDir = Vector3.Cross(Vector3.forward, dir);
            objectiveCurveDir.z = 0.0f;
            // Random.Range(0, 2) returns 0 or 1, which maps to a bend side of -1 or +1.
            m_curveVect = objectiveCurveDir * (UnityEngine.Random.Range(0, 2) * 2 - 1);
            m_curveMagnitude = UnityEngine.Random.Range(m_minCurveMagnitude, m_maxCurveMagnitude);
        }

        this.isInitialized = true;
    }

    public void SetupTrailFX(Vector3 startPos, Vector3 tgtPos, bool curved, float movementTime) {
        m_movementTime = movementTime;
        this.SetupTrailFX(startPos, tgtPos, curved);
    }

    private void Update() {
        if (isInitialized) {
            float dt = Time.deltaTime;
            m_timer += dt;
            // Progress is clamped to 1, and the 0.01 floor avoids division by zero; for example,
            // 0.5s into a 1s move gives 0.5.
            float movementValue = Mathf.Min(1f, m_timer / Mathf.Max(0.01f, m_movementTime));
            float evalMovement = m_movementCurve.Evaluate(movementValue);
            float evalCurved = m_curvedCurve.Evaluate(movementValue);

            
            Vector3 pos = Vector3.Lerp(m_startPosition, m_tgtPosition, evalMovement);
            pos += (evalCurved * m_curveVect) * m_curveMagnitude;

            transform.position = pos;
        }
    }
}
