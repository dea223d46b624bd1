/*
 * Runs a two ended warp. GetWarpPosition maps a hit on one end to the matching point on the other
 * end, either keeping the hit height for walls or jumping to the other end's exact position. For
 * Pivot warps, Start shrinks end A to 0.01 scale and deactivates end B, and Update grows them back
 * to full size. After Die, Update shrinks the ends until the object is destroyed a second later.
 * DieImmediate removes the ends and the warp at once.
 */
using UnityEngine;

public class ControlWarp : ControlEntity
{
    public Transform    m_warpA;
    public Transform    m_warpB;
    public WarpType     m_type = WarpType.Pivot;

    private bool        m_isDying;
    private float       m_deathTimer = 1.0f;
    private float       m_startTimer;
    private Vector3     m_originalScale;

    public void Start()
    {
        if (m_type == WarpType.Pivot)
        {
            // The original scale is captured only for Pivot warps, before the end is shrunk, so
            // the grow animation has a full size to aim for.
            m_originalScale = m_warpA.transform.localScale;
            m_warpA.GetComponent<Collider2D>().enabled = false;
            m_warpA.transform.localScale = Vector3.one * 0.01f;
            m_startTimer = 0;

            m_deathTimer = 1.0f;

            m_warpB.gameObject.SetActive(false);
        }
    }

    public Vector3 GetWarpPosition(Transform warp, Vector3 hitPosition)
    {
        if (m_type == WarpType.Wall)
        {
            if (warp == m_warpA)
            {
                // Wall warps keep the hit's height and move only across, so a hit at y = 3 on end
                // A comes out at end B's x with y = 3 and z = 0.
                return new Vector3(m_warpB.transform.position.x, hitPosition.y, 0);
            }

            return new Vector3(m_warpA.transform.position.x, hitPosition.y, 0);
        }
        else
        {
            if (warp == m_warpA)
            {
                return m_warpB.transform.position;
            }

            // Any transform that is not end A is treated as end B.
            return m_warpA.transform.position;
        }
    }

    public WarpOrientation GetWarpOrientation()
    {
        // End A sitting at world height 10 or higher marks the warp as inverted.
        if (m_warpA.transform.position.y >= 10.0f)
        {
            return WarpOrientation.Inverted;
        }

        return WarpOrientation.Normal;
    }

    public Vector3 GetWarpDirection(Vector3 dir)
    {
        return dir;
    }

    private void Update()
    {
        if (m_type != WarpType.Wall)
        {
            if (m_isDying)
            {
                // The death timer falls at 2 per second, and the scale is multiplied by it every
                // frame, so the ends collapse within half a second.
                float dt = Time.deltaTime * 2;
                m_deathTimer -= dt;
                // The lower bound keeps each axis at 0.01 or more, including after the timer turns
                // negative.
                m_warpA.transform.localScale = Vector3.Max(Vector3.one * 0.01f, m_warpA.transform.localScale * m_deathTimer);

                if (m_type == WarpType.Pivot)
                {
                    m_warpB.transform.localScale = Vector3.Max(Vector3.one * 0.01f, m_warpB.transform.localScale * m_deathTimer);
                }
            }
            else if (m_startTimer < 1.0f)
            {
                // The spawn animation runs ten times faster than real time, so it finishes in
                // about 0.1 seconds.
                float dt = Time.deltaTime * 10;
                m_startTimer = Mathf.Min(1.0f, m_startTimer + dt);
                m_warpA.transform.localScale = Vector3.Lerp(Vector3.one * 0.01f, m_originalScale, m_startTimer);

                if (m_type == WarpType.Pivot)
                {
                    m_warpB.transform.localScale = Vector3.Lerp(Vector3.one * 0.01f, m_originalScale, m_startTimer);
                }
            }
        }
    }

    public override bool IsDestructible()
    {
        return false;
    }

    public override bool ArrowBounce()
    {
        return false;
    }

    public void DieImmediate()
    {
        Destroy(m_warpA.gameObject);
        if (m_type == WarpType.Pivot)
        {
            Destroy(m_warpB.gameObject);
        }

        Destroy(gameObject);
    }

    public override bool ArrowHit(ControlPlayer ctrlPlayer, Vector3 hitPos, Vector3 hitNormal, bool forceDestroy = false)
    {
        return false;
    }

    public override void Die(ControlPlayer ctrlPlayer, bool isRecursing = false)
    {
        m_isDying = true;
        // The one second delay leaves time for the shrink animation in Update before removal.
        Destroy(gameObject, 1.0f);
    }
}
