/*
 * Animates a prize bubble through a fixed sequence. It pulses and sways while waiting, then flies
 * and spins to a new spot while growing, pulses again while held, and finally shrinks away and
 * destroys itself. Every live plume sits in a static list in creation order. Only the plume at the
 * head of that list may leave the waiting state, so plumes play one after another as each
 * destroyed one drops out. Init records the original scale and rotation that the waiting pulse is
 * built around. Every state change goes through EnterState, which first runs LeaveState for the
 * old state; leaving the Leaving state spawns the fade-out particles and destroys the object.
 */
using UnityEngine;

public class BubblePlumeFX : MonoBehaviour
{
    // refs
    [HideInInspector]
    public float m_uniqueness;

    /// <summary>
    /// Creation order taken from m_globalIndex in Start; it lengthens the wait time.
    /// </summary>
    [HideInInspector]
    public int m_index;

    public Transform m_visual;

    /// <summary>
    /// Optional renderer whose texture offset selects the sticker cell in Init.
    /// </summary>
    public Renderer m_capFrontVisual;

    // prefabs
    public Transform m_fadeInParticles;
    public Transform m_fadeOutParticles;

    // timing
    public float m_waitTime = 0.1f;
    public float m_focusTime = 1f;
    public float m_leaveTime = 0.1f;
    public float m_centeringTime = 0.5f;

    // type
    public BubblePrizeType m_prizeType = BubblePrizeType.Sticker;

    // state
    private BubblePlumeFXState m_currState = BubblePlumeFXState.Null;

    // anims
    public AnimationCurve m_moveCurve, m_twistCurve, m_leaveCurve;

    // anim start values
    private Vector3 m_originalScale;
    private Vector3 m_tgtScale;
    private Vector3 m_startPos;
    private Vector3 m_tgtPos;
    private Vector3 m_originalRotation;
    private float m_initialRotationY;
    private float m_tgtRotationY;

    // anim help
    private float m_lerpAmount;

    // state timers
    private float m_waitTimer;
    private float m_focusTimer;
    private float m_leaveTimer;

    /// <summary>
    /// Live plumes in creation order: Start adds, OnDestroy removes, and element 0 is the only one
    /// allowed to begin centering.
    /// </summary>
    public static System.Collections.Generic.List<BubblePlumeFX> m_allPlumes = new System.Collections.Generic.List<BubblePlumeFX>();
    /// <summary>
    /// Next index handed out in Start; each OnDestroy decrements it, so later plumes get shorter
    /// waits.
    /// </summary>
    public static int m_globalIndex = 0;

    public bool m_explodedOnFall = false;

    // methods
    void Start()
    {
        m_allPlumes.Add(this);
        m_currState = BubblePlumeFXState.Waiting;

        m_index = m_globalIndex;
        m_globalIndex++;

        m_waitTimer = 0;
        // Staggers the plumes: the default 0.1 becomes 0.35 for index 0 and 0.85 for index 2.
        m_waitTime += 0.25f * (m_index + 1);
    }

    public static void DestroyAllPlumes()
    {
        // Destroy takes effect at the end of the frame, so each OnDestroy runs after Clear and
        // finds nothing to remove, while m_globalIndex still drops once per plume.
        foreach (BubblePlumeFX plume in m_allPlumes)
        {
            Destroy(plume.gameObject);
        }

        m_allPlumes.Clear();
    }

    public void Init(bool explodedOnFall, int capIndex = -1)
    {
        m_explodedOnFall = explodedOnFall;

        m_originalScale = this.transform.localScale;
        m_originalRotation = this.transform.rotation.eulerAngles;

        // A plume that exploded on a fall and sits at y -20 or lower is lifted 12.5 units; any
        // other plume keeps x and y and only z drops by 0.5. Centering reads only x and y of this
        // target.
        if ( explodedOnFall && transform.position.y <= -20)
        {
            m_tgtPos = new Vector3(this.transform.position.x, this.transform.position.y + 12.5f, this.transform.position.z);
        }
        else
        {
            m_tgtPos = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 0.5f);
        }

        if (capIndex >= 0 && m_prizeType == BubblePrizeType.Sticker)
        {
            // The sticker sheet is an 8 by 8 grid of 0.125 cells, counted left to right from the
            // top row. capIndex 10 gives column 2, row 1, so offset (0.25, 0.75); a negative
            // capIndex keeps the material's offset.
            Vector2 newOffset = new Vector2((capIndex % 8) * 0.125f, 1f - ((capIndex / 8) + 1) * 0.125f);

            if (m_capFrontVisual)
            {
                m_capFrontVisual.material.SetTextureOffset("_MainTex", newOffset);
            }
        }

        EnterState(BubblePlumeFXState.Waiting);
    }

    private void EnterState(BubblePlumeFXState nextState)
    {
        // Runs the exit action of the old state first; when that state is Leaving, the plume is
        // destroyed here.
        LeaveState(m_currState);

        m_currState = nextState;

        switch (m_currState)
        {
            case BubblePlumeFXState.Centering:
                Transform fx = ManagerGame.InstantiateFX(m_fadeInParticles, this.transform.position, Quaternion.Euler(Vector3.zero));
                ParticleSystem fxPart = m_fadeInParticles.GetComponent<ParticleSystem>();
                // The particle clone lives for the prefab's main duration, or 0.5 s when the
                // prefab has no ParticleSystem.
                Destroy(fx.gameObject, (fxPart != null)?fxPart.main.duration : 0.5f);

                m_lerpAmount = 0;
                m_startPos = this.transform.position;
                m_originalScale = this.transform.localScale;
                // Grows 5 units on every axis; the Focus pulse is built around this scale.
                m_tgtScale = m_originalScale + Vector3.one * 5f;

                m_initialRotationY = this.transform.rotation.eulerAngles.y;

                // A sticker spins 1260 degrees (three and a half turns) and a key 1080 (three
                // turns), so the two end half a turn apart.
                if (m_prizeType == BubblePrizeType.Sticker)
                    m_tgtRotationY = m_initialRotationY + 1260f;
                else
                    m_tgtRotationY = m_initialRotationY + 1080f;

                if (m_prizeType == BubblePrizeType.Key)
                {
                    ManagerSounds.Play("Key collect", 0, 1, 0, 1);
                }
                else
                {
                    ManagerSounds.Play("Sticker collect", 0, 1, 0, 1);
                }

                break;
            case BubblePlumeFXState.Focus:
                m_focusTimer = 0;
                break;
            case BubblePlumeFXState.Leaving:
                m_leaveTimer = 0;
                break;
        }
    }

    private void LeaveState(BubblePlumeFXState prevState)
    {
        switch (prevState)
        {
            case BubblePlumeFXState.Leaving:
                // Fade-out particles sit 5 units lower in z than the plume.
                Vector3 particlePos = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z - 5f);
                Transform fx = ManagerGame.InstantiateFX(m_fadeOutParticles, particlePos, Quaternion.Euler(Vector3.zero));
                ParticleSystem fxPart = m_fadeOutParticles.GetComponent<ParticleSystem>();
                Destroy(fx.gameObject, (fxPart!=null)?fxPart.main.duration : 0.5f);
                // Entering Null from Leaving ends the plume here; OnDestroy then removes it from
                // m_allPlumes so the next plume can start centering.
                Destroy(this.gameObject);
                break;
            default:
                break;
        }
    }

    private void Update()
    {
        // The doubled step makes every timer and lerp below run at twice real time, so m_focusTime
        // 1 lasts 0.5 s and the default m_centeringTime 0.5 lasts 0.25 s.
        float mod = Time.deltaTime * 2.0f;

        switch (m_currState)
        {
            // bubbles are waiting to start centering animation
            case BubblePlumeFXState.Waiting:
                // m_uniqueness times 10 shifts the phase per plume. Pulse period is 1 time unit
                // and sway period 2; x and y scales move between 0.95 and 1.0 of the original a
                // quarter cycle apart, and z is set to 1.
                float currTime = TimeBasedBase.m_timeGlobal + m_uniqueness * 10f;

                // pulsing
                float scaleX = m_originalScale.x * (0.975f + 0.025f * Mathf.Cos(currTime * Mathf.PI * 2));
                float scaleY = m_originalScale.y * (0.975f + 0.025f * Mathf.Sin(currTime * Mathf.PI * 2));
                this.transform.localScale = new Vector3(scaleX, scaleY, 1f);

                // swaying
                this.transform.rotation = Quaternion.Euler(
                    m_originalRotation.x,
                    m_originalRotation.y,
                    m_originalRotation.z + Mathf.Sin(currTime * Mathf.PI) * 5f
                );

                m_waitTimer += mod;

                // The head-of-list check serializes plumes: a later plume whose timer has run out
                // keeps pulsing until the earlier ones are destroyed.
                if (m_waitTimer >= m_waitTime && m_allPlumes[0] == this)
                {
                    EnterState(BubblePlumeFXState.Centering);
                }

                break;
            case BubblePlumeFXState.Centering:
                // Curve results are capped at 1 by Mathf.Min, and Vector3.Lerp clamps its own t to
                // 0..1, so nothing overshoots its target.
                m_lerpAmount += mod;

                float newPosX = Mathf.Lerp(m_startPos.x, m_tgtPos.x, Mathf.Min(this.m_moveCurve.Evaluate(m_lerpAmount), 1f));
                float newPosY = Mathf.Lerp(m_startPos.y, m_tgtPos.y, Mathf.Min(this.m_moveCurve.Evaluate(m_lerpAmount), 1f));
                // z is forced to -5 for the whole flight, whatever the target's z.
                this.transform.position = new Vector3(newPosX, newPosY, -5f);

                this.transform.localScale = Vector3.Lerp(m_originalScale, m_tgtScale, m_lerpAmount);

                float newRotY = Mathf.Lerp(m_initialRotationY, m_tgtRotationY, Mathf.Min(this.m_twistCurve.Evaluate(m_lerpAmount), 1f));
                this.transform.rotation = Quaternion.Euler(
                    this.transform.rotation.eulerAngles.x,
                    newRotY,
                    this.transform.rotation.eulerAngles.z
                );

                // The test uses the raw doubled timer, not the curve value.
                if (m_lerpAmount >= m_centeringTime)
                {
                    EnterState(BubblePlumeFXState.Focus);
                }
                break;

            case BubblePlumeFXState.Focus:
                // Same pulse and sway as Waiting, but around the grown scale and with y held at
                // the final spin angle.
                float currTime2 = TimeBasedBase.m_timeGlobal + m_uniqueness * 10f;

                // pulsing
                float scaleX2 = m_tgtScale.x * (0.975f + 0.025f * Mathf.Cos(currTime2 * Mathf.PI * 2));
                float scaleY2 = m_tgtScale.y * (0.975f + 0.025f * Mathf.Sin(currTime2 * Mathf.PI * 2));
                this.transform.localScale = new Vector3(scaleX2, scaleY2, 1f);

                // swaying
                this.transform.rotation = Quaternion.Euler(
                    m_originalRotation.x,
                    m_tgtRotationY,
                    m_originalRotation.z + Mathf.Sin(currTime2 * Mathf.PI) * 5f
                );

                m_focusTimer += mod;

                if (m_focusTimer >= m_focusTime)
                {
                    EnterState(BubblePlumeFXState.Leaving);
                }

                break;
            case BubblePlumeFXState.Leaving:
                this.m_leaveTimer += mod;
                // Mathf.Min with a single value returns it, so this is m_leaveTimer over
                // m_leaveTime capped at 1; the default 0.1 finishes after 0.05 s.
                float newScaleAmount = Mathf.Min(1f, this.m_leaveTimer / Mathf.Min(m_leaveTime));
                // Shrinks from one unit above the grown scale down to zero along the leave curve.
                this.transform.localScale = Vector3.Lerp(this.m_tgtScale + Vector3.one, Vector3.zero, this.m_leaveCurve.Evaluate(newScaleAmount));

                // Entering Null runs LeaveState(Leaving), which spawns the fade-out particles and
                // destroys the object.
                if (newScaleAmount >= 1f)
                    EnterState(BubblePlumeFXState.Null);

                break;
        }
    }

    void OnDestroy()
    {
        // Pairs with the increment in Start.
        m_globalIndex--;
        m_allPlumes.Remove(this);
    }
}

/// <summary>
/// What a prize bubble holds.
/// </summary>
public enum BubblePrizeType
{
    Sticker,
    Key,
}
