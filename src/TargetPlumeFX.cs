/*
 * Moves a coloured gem plume from a world position to a player's score bar on the HUD, then
 * reports the change. InitTargetPlumeFX maps the start into UI camera space, picks the target
 * pivot, tint and side, and counts the plume in the static m_totalPlumes. After an optional delay,
 * Update drives position, scale, spin and colour from three animation curves over m_trailDuration.
 * When the plume arrives it destroys itself, plays a sound and calls the energy callback.
 * ResetPlumeCount zeroes the shared counter.
 */
using UnityEngine;

public class TargetPlumeFX : MonoBehaviour
{
    public delegate void UpdateEnergyFunc();

    public ParticleSystem       m_activateParticles;
    public float                m_trailDuration;

    public AnimationCurve       m_moveCurve;
    public AnimationCurve       m_rotationCurve;
    public AnimationCurve       m_scalingCurve;
    public Vector3              m_initialScale;
    public Vector3              m_targetScale;
    public float                m_rotationAmount;

    protected float             m_trailAmount;

    protected Transform         m_tgtPos;
    protected float             m_curveIntensity;
    protected Vector3           m_startPos = Vector3.zero;
    private Color               m_startColor;
    private Color               m_tgtColor;
    private Color               m_color;
    private UITexture           m_texture;
    private float               m_dir;
    private float               m_startDelay;

    /// <summary>
    /// Counts plumes that were started and have not yet arrived; the arrival sound uses it.
    /// </summary>
    public static int           m_totalPlumes;

    private UpdateEnergyFunc    m_updateEnergyFunc;

    public static void ResetPlumeCount()
    {
        m_totalPlumes = 0;
    }

    public void InitTargetPlumeFX(Vector3 position, int playerIndex, Gem gem, float startDelay, UpdateEnergyFunc updateEnergyFunc)
    {
        Vector3 v = Camera.main.WorldToViewportPoint(position);
        // The point is moved onto the UI camera's plane by taking the viewport depth of the world
        // origin.
        v.z = UICamera.currentCamera.WorldToViewportPoint(Vector3.zero).z;

        m_startPos = UICamera.currentCamera.ViewportToWorldPoint(v);

        transform.localScale = new Vector3(0, 0);
        transform.position = m_startPos;
        transform.Rotate(Vector3.forward, Random.Range(0, 360.0f));

        m_tgtPos = ManagerGame.instance.m_managerHUD.m_ingameHUDBar.GetScoreBarColor(playerIndex + 1, gem.m_color).GetOuterLimitPivot();
        // Player 0's plumes bow and spin one way, and every other player's plumes the opposite
        // way.
        if (playerIndex == 0)
        {
            m_dir = 1;
        }
        else
        {
            m_dir = -1;
        }

        m_trailAmount   = 0.0f;
        m_curveIntensity = Random.Range(1.0f, 1.5f) * m_dir;
        m_startDelay    = startDelay;

        m_texture       = GetComponent<UITexture>();

        // The tint is the gem's game colour, with alpha scaled to 0.75 at the start and 0.5 at the
        // target.
        m_startColor    = GameColors.instance.m_gameColors[(int)gem.m_color] * new Color(1f, 1f, 1f, 0.75f);
        m_tgtColor      = GameColors.instance.m_gameColors[(int)gem.m_color] * new Color(1f, 1f, 1f, 0.5f);

        m_color         = m_startColor;
        m_texture.color = m_color;

        m_updateEnergyFunc = updateEnergyFunc;
        ++m_totalPlumes;
    }

    // Update is called once per frame
    private void Update()
    {
        float dt        = Time.deltaTime;

        // The check uses greater than or equal, so even a zero delay holds the plume for one
        // frame.
        if (m_startDelay >= 0.0f)
        {
            m_startDelay -= dt;
            return;
        }

        m_texture.color = m_color;
        m_trailAmount  += dt;

        // The floor of 0.01 on the duration avoids dividing by zero; with a duration of 0.5, a
        // plume 0.25 seconds in is at 0.5.
        float percentage= Mathf.Min(m_trailAmount / Mathf.Max(m_trailDuration, 0.01f), 1); 

        float rotationDelta = m_rotationCurve.Evaluate(percentage);
        float moveDelta     = m_moveCurve.Evaluate(percentage);
        float scaleDelta    = m_scalingCurve.Evaluate(percentage);

        Vector3 newPos =  Vector3.Lerp(m_startPos, m_tgtPos.position, moveDelta);
        // The sideways bow peaks halfway along the move curve, at 1 * 0.25 to 1.5 * 0.25 units
        // toward the player's side.
        newPos.x += Mathf.Sin(moveDelta * Mathf.PI) * m_curveIntensity * 0.25f;
        transform.position = newPos;

        transform.localScale = Vector3.Lerp(m_initialScale, m_targetScale, scaleDelta);

        transform.Rotate(Vector3.forward, m_rotationAmount * rotationDelta * dt * -m_dir);

        m_texture.color = Color.Lerp(m_startColor, m_tgtColor, moveDelta);

        if (percentage >= 1.0f)
        {
            // Destroy takes effect after this frame's updates, so the rest of this block still
            // runs.
            Die();

            // The value passed is -0.75 left of x = 0 and 0.75 otherwise, and the next one falls
            // from 1 to 0.5 as live plumes go from 0 to 10; for example, 5 plumes give 0.75.
            ManagerSounds.Play("Player energy dec", 0.0f, 1.0f, transform.position.x < 0.0f ? -0.75f : 0.75f, Mathf.Lerp(1.0f, 0.5f, Mathf.Clamp(m_totalPlumes / 10.0f, 0.0f, 1.0f)), -1);
            if (m_updateEnergyFunc != null) m_updateEnergyFunc();
            --m_totalPlumes;
        }
    }

    public void Die()
    {
        Destroy(gameObject);
    }
}
