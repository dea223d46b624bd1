/*
 * Flies a star sprite from a world position to the HUD star widget for a player and colour, after
 * an optional delay. InitFX tints the sprite, maps the start point into UI camera space and sets
 * the scale and spin targets. Update then moves the star along a curve with a sideways arc,
 * scaling and spinning it on the way. On arrival it plays a sound and a haptic pulse, calls
 * onStarPlumeEnd with the colour, hides the sprite and destroys the object two seconds later.
 */
using UnityEngine;
using System;

public class StarPlumeFX : MonoBehaviour
{
    /// <summary>
    /// Top and bottom gradient colours for one GameColor; m_starColors is indexed by (int)color, so
    /// it needs an entry for every colour used.
    /// </summary>
    [Serializable]
    public class StarColor
    {
        public Color top;
        public Color bottom;
    }
    public StarPlumeFXEnd onStarPlumeEnd = null;

    public float m_trailDuration = 0.0f;
    public AnimationCurve m_curve;
    public AnimationCurve m_rotationCurve;

    [SerializeField]
    public StarColor[] m_starColors;

    protected float m_trailAmount = 0.0f;
    protected UIWidget m_tgtWidget = null;
    protected float m_curveIntensity = 0;

    protected Vector3 m_initialScale = Vector3.zero;
    protected Vector3 m_targetScale = Vector3.zero;

    protected Vector3 m_initialRotation = Vector3.zero;
    protected float m_initialRotationZ = 0.0f;
    protected float m_targetRotationZ = 0.0f;

    protected Vector3 m_startPos = Vector3.zero;
    private bool m_isTrailDone = false;
    private GameColor m_starColor;
    /// <summary>
    /// A negative value means no delay is pending.
    /// </summary>
    private float m_startDelay = -1.0f;

    public void InitFX(Vector3 position, Vector3 scale, int playerIndex, GameColor color, float startDelay, StarPlumeFXEnd callback = null)
    {
        onStarPlumeEnd = callback;
        m_starColor = color;
        UISprite sprite = GetComponent<UISprite>();
        sprite.gradientTop = m_starColors[(int)color].top;
        sprite.gradientBottom = m_starColors[(int)color].bottom;

        m_startDelay = startDelay;

        // Depth comes from the UI camera's view of the world origin, so the star starts on the UI
        // plane.
        Vector3 viewPos = UICamera.currentCamera.WorldToViewportPoint(position);
        viewPos.z = UICamera.currentCamera.WorldToViewportPoint(Vector3.zero).z;
        m_startPos = UICamera.currentCamera.ViewportToWorldPoint(viewPos);

        m_initialRotation = Vector3.zero;
        m_initialRotationZ = transform.rotation.eulerAngles.z;
        // Two full turns about Z, positive for player 0 and negative for any other index.
        m_targetRotationZ = m_initialRotationZ + 2 * 360 * (playerIndex == 0 ? 1 : -1);

        m_initialScale = scale;
        m_targetScale = Vector3.one * 1.2f;

        transform.localScale = m_initialScale;
        transform.position = m_startPos;

        // The HUD bar counts players from 1, hence playerIndex + 1.
        m_tgtWidget = ManagerGame.instance.m_managerHUD.m_ingameHUDBar.GetStarColor(playerIndex + 1, color).widget;

        m_trailAmount = 0.0f;
        // Random sideways arc strength; since the arc uses sin(amt * PI), it is zero at both ends
        // and at most 0.25 * intensity midway.
        m_curveIntensity = UnityEngine.Random.Range(0.5f, 1f);

        // Negates the static m_globalDir on ItemPlumeFX on every call.
        ItemPlumeFX.m_globalDir *= -1;
    }

    void Update()
    {
        if (m_isTrailDone) return;

        float deltaTime = Time.deltaTime;

        // A delay of 0 still costs one frame, because the check is >= 0 and the counter must drop
        // below zero first.
        if (m_startDelay >= 0)
        {
            m_startDelay -= deltaTime;
            return;
        }

        m_trailAmount += deltaTime;

        // Max keeps the division finite: a duration of 0 reaches the end after 0.01 seconds.
        float amt = Mathf.Min(m_trailAmount / Mathf.Max(m_trailDuration, 0.01f), 1.0f);
        // The finish test below uses this curved value, so the trail only completes if m_curve
        // reaches 1 at its end.
        amt = m_curve.Evaluate(amt);

        // The target's position is read every frame, so the star follows the widget if it moves.
        Vector3 n = Vector3.Lerp(m_startPos, m_tgtWidget.transform.position, amt);
        n.x += (Mathf.Sin(amt * Mathf.PI) * m_curveIntensity) * 0.25f;
        transform.position = n;

        transform.localScale = Vector3.Lerp(m_initialScale, m_targetScale, amt);

        float newRotZ = Mathf.Lerp(m_initialRotationZ, m_targetRotationZ, Mathf.Min(m_rotationCurve.Evaluate(amt), 1.0f));
        transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, transform.rotation.eulerAngles.y, newRotZ);

        if (amt >= 1.0f && !m_isTrailDone)
        {
            ManagerSounds.Play("Star collect");

            g_Misc.HapticFeedback(HapticFeedbackType.Strong);

            if (onStarPlumeEnd != null)
            {
                onStarPlumeEnd(m_starColor);
            }

            // The sprite is hidden rather than destroyed at once; m_isTrailDone stops Update from
            // doing anything more during the two seconds before destruction.
            if (GetComponent<UISprite>() != null)
            {
                GetComponent<UISprite>().enabled = false;
            }

            m_isTrailDone = true;
            Destroy(gameObject, 2.0f);
        }
    }

    /// <summary>
    /// Destroys the object immediately, skipping the arrival effects and callback.
    /// </summary>
    public void Die()
    {
        Destroy(gameObject);
    }

    public bool IsTrailDone()
    {
        return m_isTrailDone;
    }
}
