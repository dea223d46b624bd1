/*
 * Scrolls a UITexture's UV rectangle by m_speed units per second while m_active is set, wrapping
 * each offset back into the 0 to 1 range so the texture tiles.
 */
using UnityEngine;

public class TiledNoise : MonoBehaviour
{
    [HideInInspector]
    public UITexture m_texture;
    private float m_stateX = 0.0f;
    private float m_stateY = 0.0f;
    public Vector2 m_speed = new Vector2(1.0f, 1.0f);
    public bool m_active = true;

    void Start()
    {
        // m_texture is hidden in the inspector, so it normally comes from a UITexture on the same
        // object.
        if (m_texture == null)
        {
            m_texture = GetComponent<UITexture>();
        }
        // Both offsets start at the speed values themselves.
        m_stateX = m_speed.x;
        m_stateY = m_speed.y;
    }

    // Update is called once per frame
    void Update()
    {
        if (m_active && m_texture != null)
        {
            m_stateX += Time.deltaTime * m_speed.x;
            m_stateY += Time.deltaTime * m_speed.y;

            // Each axis wraps by one step per frame, so a step under 1 is assumed: 0.98 plus 0.05
            // becomes 1.03 and wraps to 0.03, while exactly 1.0 is left as is.
            if (m_stateX > 1.0f)
            {
                m_stateX--;
            }

            if (m_stateX < 0.0f)
            {
                m_stateX++;
            }

            if (m_stateY > 1.0f)
            {
                m_stateY--;
            }

            if (m_stateY < 0.0f)
            {
                m_stateY++;
            }

            // Only the offset changes; the current width and height of the UV rect are kept.
            m_texture.uvRect = new Rect(m_stateX, m_stateY, m_texture.uvRect.width, m_texture.uvRect.height);
        }
    }
}
