using UnityEngine;

/// <summary>
/// The in-match camera. Anything on the board can shake it through the static rumbles: a
/// high-frequency jitter for hits and a low-frequency sway for heavy moves. A rumble decays by
/// itself; the camera shakes around its rest position. PlayAnimGameScene starts the world's
/// intro camera animation.
/// </summary>
public class CameraMan : MonoBehaviour
{
    /// <summary>
    /// Strongest rumble kept; a request above it is clamped.
    /// </summary>
    private const float m_maxRumble = 2.0f;

    private static float m_rumbleHF;
    private static float m_rumbleLF;

    public Animator m_anim;

    /// <summary>
    /// Shake in world units for a rumble of 1.
    /// </summary>
    public float m_amplitudeHF = 0.08f;
    public float m_amplitudeLF = 0.25f;

    /// <summary>
    /// Rumble lost per second.
    /// </summary>
    public float m_decayHF = 4.0f;
    public float m_decayLF = 2.0f;

    private Vector3 m_restPosition;

    /// <summary>
    /// A short sharp shake, e.g. a target hit (0.25) or an item change (10, clamped).
    /// </summary>
    public static void DoRumbleHF(float amount)
    {
        m_rumbleHF = Mathf.Max(m_rumbleHF, Mathf.Min(amount, m_maxRumble));
    }

    /// <summary>
    /// A slow heavy sway, e.g. while the board turns or a power shakes it.
    /// </summary>
    public static void DoRumbleLF(float amount)
    {
        m_rumbleLF = Mathf.Max(m_rumbleLF, Mathf.Min(amount, m_maxRumble));
    }

    private void Awake()
    {
        m_restPosition = transform.localPosition;
        if (m_anim == null)
        {
            m_anim = GetComponent<Animator>();
        }
    }

    /// <summary>
    /// Starts the camera intro of a world (its number as in the world scene's name): the camera is
    /// put back at rest, any shake is dropped and the animator plays the world's game-scene
    /// entry.
    /// </summary>
    public void PlayAnimGameScene(int worldIndex)
    {
        m_rumbleHF = 0f;
        m_rumbleLF = 0f;
        transform.localPosition = m_restPosition;
        if (m_anim != null)
        {
            m_anim.SetInteger("World", worldIndex);
            m_anim.SetTrigger("GameScene");
        }
    }

    private void LateUpdate()
    {
        float dt = Time.deltaTime;
        m_rumbleHF = Mathf.Max(0f, m_rumbleHF - dt * m_decayHF);
        m_rumbleLF = Mathf.Max(0f, m_rumbleLF - dt * m_decayLF);

        float t = Time.time;
        float hf = m_amplitudeHF * Mathf.Min(m_rumbleHF, 1f);
        float lf = m_amplitudeLF * Mathf.Min(m_rumbleLF, 1f);
        // Incommensurate frequencies keep the shake from repeating a visible pattern.
        Vector3 offset = new Vector3(Mathf.Sin(t * 71f) * hf + Mathf.Sin(t * 13f) * lf,
                                     Mathf.Sin(t * 53f + 1.3f) * hf + Mathf.Cos(t * 11f) * lf, 0f);
        transform.localPosition = m_restPosition + offset;
    }
}
