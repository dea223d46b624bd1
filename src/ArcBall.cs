using UnityEngine;

/// <summary>
/// Turns the collection's 3D figure with one finger like a trackball: the touch is projected on a
/// virtual sphere centred on the screen, and the figure turns by the rotation that carries the
/// point where the finger went down to the point where it is now.
/// </summary>
public class ArcBall : MonoBehaviour
{
    /// <summary>
    /// Radius of the virtual sphere as a share of half the smaller screen side.
    /// </summary>
    public float m_radius = 0.9f;

    private bool m_dragging;
    private Vector3 m_dragStart;
    private Quaternion m_startRotation = Quaternion.identity;

    /// <summary>
    /// Puts the figure back in its rest orientation and forgets any drag in progress.
    /// </summary>
    public void ResetRotation()
    {
        m_dragging = false;
        transform.localRotation = Quaternion.identity;
    }

    /// <summary>
    /// Follows the first touch, once per frame while the figure is viewed.
    /// </summary>
    public void UpdateRotation()
    {
        Touch[] touches = Input.touches;
        if (touches.Length == 0)
        {
            m_dragging = false;
            return;
        }
        Touch touch = touches[0];
        Vector3 point = MapToSphere(touch.position);
        if (touch.phase == TouchPhase.Began || !m_dragging)
        {
            m_dragging = true;
            m_dragStart = point;
            m_startRotation = transform.localRotation;
        }
        else
        {
            transform.localRotation = Quaternion.FromToRotation(m_dragStart, point) * m_startRotation;
        }
        if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
        {
            m_dragging = false;
        }
    }

    /// <summary>
    /// Screen point to a unit vector: inside the sphere's disc it lies on the half facing the camera
    /// (negative z), outside it lies on the rim.
    /// </summary>
    private Vector3 MapToSphere(Vector2 screenPos)
    {
        float radius = Mathf.Max(1f, m_radius * Mathf.Min(Screen.width, Screen.height) * 0.5f);
        Vector3 p = new Vector3((screenPos.x - Screen.width * 0.5f) / radius, (screenPos.y - Screen.height * 0.5f) / radius, 0f);
        float d = p.x * p.x + p.y * p.y;
        if (d > 1f)
        {
            return p / Mathf.Sqrt(d);
        }
        p.z = -Mathf.Sqrt(1f - d);
        return p;
    }
}
