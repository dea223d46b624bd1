/*
 * Animates one cap from a pack opening through a fixed run of states: a staggered wait, a spinning
 * move to its target spot, a wobbling focus pause that can show its counter label, and a
 * shrink-out, after which the object removes itself. Init sets the target and calls
 * EnterState(Waiting), and Update advances each state with a doubled frame time and calls
 * EnterState for the next one. EnterState always runs LeaveState on the old state first. Leaving
 * the Leaving state is where the shared spawn count drops, onEndCapPlume fires and the object is
 * destroyed.
 */
using UnityEngine;

public class CapOpenPackFX : MonoBehaviour
{
    /// <summary>
    /// Listeners receive m_index once the cap has finished leaving, right before the object is
    /// destroyed.
    /// </summary>
    public delegate void EndCapPlume(int index);
    public EndCapPlume onEndCapPlume;

    /// <summary>
    /// The wait, focus and leave timers advance at twice real time, so each m_*Time value lasts
    /// half as many real seconds.
    /// </summary>
    private float m_waitTimer = 0;
    public float m_waitTime = 0.1f;
    private float m_focusTimer = 0;
    public float m_focusTime = 1.0f;
    private float m_leaveTimer = 0;
    public float m_leaveTime = 0.5f;

    /// <summary>
    /// Phase offset for the focus wobble, scaled by 10 in Update so caps given different values do
    /// not pulse in step.
    /// </summary>
    [HideInInspector]
    public float m_uniqueness = 0;
    [HideInInspector]
    public int m_index = 0;
    public Transform m_visual = null;

    public Renderer m_capFrontVisual = null;
    public UILabel m_capCounterLabel = null;
    private TweenAlpha m_capLabelAlpha = null;
    private TweenScale m_capLabelScale = null;
    public Transform m_fadeInParticles = null;
    public Transform m_fadeOutParticles = null;
    /// <summary>
    /// Starts at Null, whose LeaveState and Update cases do nothing, so the cap stays idle until an
    /// Init call.
    /// </summary>
    private BubblePlumeFXState m_currState = BubblePlumeFXState.Null;

    /// <summary>
    /// Cleared only by the overload of Init that takes a target position, which keeps the counter
    /// label hidden during Focus.
    /// </summary>
    private bool m_showCounter = true;

    public AnimationCurve m_moveCurve;
    public AnimationCurve m_twistCurve;
    public AnimationCurve m_leaveCurve;

    private Vector3 m_originalScale = Vector3.zero;
    private Vector3 m_tgtScale = Vector3.zero;

    private Vector3 m_startPos = Vector3.zero;
    private Vector3 m_tgtPos = Vector3.zero;

    private Vector3 m_originalRotation = Vector3.zero;
    private float m_initialRotationY = 0.0f;
    private float m_tgtRotationY = 0.0f;

    private float m_lerpAmount = 0.0f;

    public bool m_explodedOnFall = false;

    /// <summary>
    /// Caches the label tweens that Focus plays and captures the start position, scale and rotation
    /// that Centering lerps from. Unity runs Start before the first Update, so these are set before
    /// any state reads them.
    /// </summary>
    void Start()
    {
        m_capLabelAlpha = m_capCounterLabel.GetComponent<TweenAlpha>();
        m_capLabelScale = m_capCounterLabel.GetComponent<TweenScale>();
        m_capLabelAlpha.ResetToBeginning();
        m_capLabelAlpha.enabled = false;
        m_capLabelScale.ResetToBeginning();
        m_capLabelScale.enabled = false;
        NGUITools.SetActive(m_capCounterLabel.gameObject, false);

        m_startPos = transform.localPosition;
        m_originalScale = transform.localScale;
        m_originalRotation = transform.rotation.eulerAngles;
    }

    public void Init(float uniqueness, int playIndex, int capIndex, int counter, int totalCaps)
    {
        m_uniqueness = uniqueness;
        m_index = playIndex;
        m_capCounterLabel.text = "x" + counter;

        // Places caps in rows of four: the column playIndex % 4 is spread over x from -400 to 400,
        // giving -400, -133.3, 133.3 and 400, all at y 750; playIndex 5 lands in column 1.
        int perRow = 4;
        float posX = playIndex % perRow;
        float realPosX = Mathf.Lerp(-400.0f, 400.0f, posX / (perRow - 1));
        float realPosY = 750.0f;

        m_tgtScale = transform.localScale;
        m_tgtPos = new Vector3(realPosX, realPosY, transform.localPosition.z);

        if (capIndex >= 0)
        {
            // Picks a cell of an eight-column texture grid in 0.125 steps, with rows counted down
            // from the top: capIndex 10 gives column 2 and row 1, an offset of (0.25, 0.75). A
            // negative capIndex leaves the material untouched.
            Vector2 smallDelta = new Vector2((capIndex % 8) * 0.125f, 1.0f - ((capIndex / 8) + 1) * 0.125f);
            if (m_capFrontVisual)
            {
                m_capFrontVisual.material.SetTextureOffset("_MainTex", smallDelta);
            }
        }

        m_waitTimer = 0;
        // Staggers caps by playIndex: with the default 0.1, index 0 waits 0.85 and index 2 waits
        // 2.35 timer units, which is 0.425 and 1.175 real seconds at the doubled rate.
        m_waitTime += 0.75f * (m_index + 1);

        EnterState(BubblePlumeFXState.Waiting);
    }

    /// <summary>
    /// This overload flies the cap to a position the caller gives and shrinks it to nothing on the
    /// way, with no counter and a shorter focus; its wait time is not extended by playIndex.
    /// </summary>
    public void Init(float uniqueness, int playIndex, int capIndex, int counter, int totalCaps, Vector3 tgtPos)
    {
        m_showCounter = false;

        m_uniqueness = uniqueness;
        m_index = playIndex;

        int perRow = 4;
        float posX = playIndex % perRow;

        m_tgtPos = tgtPos;
        // A zero target scale also makes the Leaving state skip its scale animation, since the cap
        // has already shrunk away.
        m_tgtScale = Vector3.zero;

        if (capIndex >= 0)
        {
            Vector2 smallDelta = new Vector2((capIndex % 8) * 0.125f, 1.0f - ((capIndex / 8) + 1) * 0.125f);
            if (m_capFrontVisual)
            {
                m_capFrontVisual.material.SetTextureOffset("_MainTex", smallDelta);
            }
        }

        m_focusTime = 0.5f;
        m_waitTimer = 0;

        EnterState(BubblePlumeFXState.Waiting);
    }

    private void EnterState(BubblePlumeFXState nextState)
    {
        // The outgoing state's exit work runs first; when that state is Leaving, this is what
        // destroys the object.
        LeaveState(m_currState);

        m_currState = nextState;
        switch (m_currState)
        {
            case BubblePlumeFXState.Centering:
                {
                    m_lerpAmount = 0;

                    m_initialRotationY = transform.rotation.eulerAngles.y;
                    // Three and a half extra turns (1260 degrees), which Focus then holds as the
                    // final Y rotation.
                    m_tgtRotationY = m_initialRotationY + 360 * 3.5f;

                    ManagerSounds.Play("Sticker collect");
                }
                break;
            case BubblePlumeFXState.Focus:
                {
                    m_focusTimer = 0.0f;

                    NGUITools.SetActive(m_capCounterLabel.gameObject, m_showCounter);

                    m_capLabelAlpha.enabled = true;
                    m_capLabelAlpha.PlayForward();
                    m_capLabelScale.enabled = true;
                    m_capLabelScale.PlayForward();

                    g_Misc.HapticFeedback(HapticFeedbackType.Strong);
                }
                break;
            case BubblePlumeFXState.Leaving:
                {
                    m_leaveTimer = 0;
                }
                break;
            default:
                break;
        }
    }

    private void LeaveState(BubblePlumeFXState prevState)
    {
        switch (prevState)
        {
            case BubblePlumeFXState.Leaving:
                {
                    // Guarded so the shared ScreenCollections count never goes below zero.
                    if (ScreenCollections.m_totalSpawnedCaps > 0)
                    {
                        ScreenCollections.m_totalSpawnedCaps--;
                    }

                    if (onEndCapPlume != null)
                    {
                        onEndCapPlume(m_index);
                    }

                    // Destroy takes effect at the end of the frame, so the state assignment and
                    // switch that follow in EnterState still run.
                    Destroy(gameObject);
                }
                break;
            default:
                break;
        }
    }

    private void Update()
    {
        // Doubled frame time: Centering's m_lerpAmount reaches 1 after about half a second.
        float deltaTime = Time.deltaTime * 2;

        switch (m_currState)
        {
            case BubblePlumeFXState.Waiting:
                {
                    m_waitTimer += deltaTime;
                    if (m_waitTimer >= m_waitTime)
                    {
                        EnterState(BubblePlumeFXState.Centering);
                    }
                }
                break;
            case BubblePlumeFXState.Centering:
                {
                    // The move and twist curves are capped at 1, so a curve that overshoots cannot
                    // carry the cap past its target; scale uses a plain clamped lerp, and z is
                    // pinned to 1.
                    m_lerpAmount += deltaTime;

                    // move it 
                    float newPosX = Mathf.Lerp(m_startPos.x, m_tgtPos.x, Mathf.Min(m_moveCurve.Evaluate(m_lerpAmount), 1.0f));
                    float newPosY = Mathf.Lerp(m_startPos.y, m_tgtPos.y, Mathf.Min(m_moveCurve.Evaluate(m_lerpAmount), 1.0f));
                    transform.localPosition = new Vector3(newPosX, newPosY, 1.0f);
                    transform.localScale = Vector3.Lerp(m_originalScale, m_tgtScale, m_lerpAmount);

                    float newRotY = Mathf.Lerp(m_initialRotationY, m_tgtRotationY, Mathf.Min(m_twistCurve.Evaluate(m_lerpAmount), 1.0f));
                    // Only Y is driven here; X and Z keep whatever the transform already has.
                    transform.rotation = Quaternion.Euler(transform.rotation.eulerAngles.x, newRotY, transform.rotation.eulerAngles.z);

                    if (m_lerpAmount >= 1.0f)
                    {
                        EnterState(BubblePlumeFXState.Focus);
                    }
                }
                break;
            case BubblePlumeFXState.Focus:
                {
                    float time = TimeBasedBase.m_timeGlobal + m_uniqueness * 10.0f;
                    // Scale breathes between 95 and 100 percent of the target, with x on a cosine
                    // and y on a sine, so the two axes run a quarter cycle apart over a one-second
                    // period of the global time.
                    float tgtScaleX = m_tgtScale.x * (0.9750f + 0.025f * Mathf.Cos(time * Mathf.PI * 2));
                    float tgtScaleY = m_tgtScale.y * (0.9750f + 0.025f * Mathf.Sin(time * Mathf.PI * 2));
                    transform.localScale = new Vector3(tgtScaleX, tgtScaleY, 1.0f);

                    // Rolls the cap by up to 5 degrees either way about Z over a two-second
                    // period, while Y stays where the Centering spin ended.
                    transform.rotation = Quaternion.Euler(m_originalRotation.x, m_tgtRotationY, m_originalRotation.z + Mathf.Sin(time * Mathf.PI) * 5);

                    m_focusTimer += deltaTime;
                    if (m_focusTimer >= m_focusTime)
                    {
                        EnterState(BubblePlumeFXState.Leaving);
                    }
                }
                break;
            case BubblePlumeFXState.Leaving:
                {
                    m_leaveTimer += deltaTime;
                    // t runs from 0 to 1 over m_leaveTime timer units; once it reaches 1, entering
                    // Null triggers the Leaving cleanup.
                    float t = Mathf.Min(1.0f, m_leaveTimer / Mathf.Min(m_leaveTime));
                    // The cap pops to one unit larger than its target on each axis, then shrinks
                    // to zero along m_leaveCurve.
                    if(m_tgtScale != Vector3.zero)
                        transform.localScale = Vector3.Lerp(m_tgtScale + Vector3.one, Vector3.zero, m_leaveCurve.Evaluate(t));

                    if (t >= 1.0f)
                    {
                        EnterState(BubblePlumeFXState.Null);
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Hides the counter label whenever this cap is destroyed.
    /// </summary>
    void OnDestroy()
    {
        NGUITools.SetActive(m_capCounterLabel.gameObject, false);
    }
}
