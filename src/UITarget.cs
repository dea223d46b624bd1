/*
 * Drives one hexagon gem visual: eased movement and scaling, a delayed explosion or hide, an
 * outline fade and a color flash. The public methods set timers, and Update advances all of them.
 * SetPos and SetPosAndScale restart movement from the current transform toward a new target.
 * SetGem takes color, font color, text and material from GameColors. Explode and Hide schedule
 * removal, while SetOutline and SetColor start the outline fade and the color pulse. Each timer is
 * independent, so several effects can run at once.
 */
using UnityEngine;

public class UITarget : MonoBehaviour
{
    Vector3 m_targetPos;
    Vector3 m_pastPos;

    float m_targetScale;
    float m_pastScale;

    float m_timer;
    /// <summary>
    /// Movement order index: -1 gives a flat path, while 0 or above adds a z lift that grows with
    /// the index.
    /// </summary>
    int m_index;
    public float m_movementDuration = 0.25f;
    /// <summary>
    /// Duration of the current move; SetPos fills it from its argument or from m_movementDuration.
    /// </summary>
    float m_movementDurationOverride = 0.25f;

    public Transform m_visual;
    public TextMesh m_textValue;
    public Transform m_explodeFX;

    public Transform m_outline;
    float m_outlineTimer;
    bool m_outlineEnabled;

    public AnimationCurve m_movementCurve;

    [HideInInspector]
    public Color m_targetColor = Color.white;
    [HideInInspector]
    public Gem m_gem = new Gem(0, GameColor.Null, Item.None);

    /// <summary>
    /// Both timers sit idle at -1 and only count down while above 0.
    /// </summary>
    float m_explodeTimer = -1f;
    float m_hideTimer = -1f;

    Color m_colorChangeTarget;
    float m_colorChangeTimer;

    public Transform m_frozenVisual;

    void Start()
    {
        if (m_outline)
        {
            m_outline.GetComponent<Renderer>().material.SetColor("_TintColor", Color.white);
        }
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;

        m_timer += deltaTime;

        // compTimer is clamped to 1, so once a move ends the target holds its final position. The
        // curve reshapes progress before both lerps.
        float compTimer = Mathf.Min(m_timer / m_movementDurationOverride, 1f);
        float lerpTimer = m_movementCurve.Evaluate(compTimer);

        Vector3 nextPos = Vector3.Lerp(m_pastPos, m_targetPos, lerpTimer);
        float nextScale = Mathf.Lerp(m_pastScale, m_targetScale, lerpTimer);

        if (m_index >= 0)
        {
            // The lift scales with -(1 + index). At compTimer 0.5, sin(1.5) is about 1, so index 2
            // moves about 3 units toward negative z mid-move; higher indices arc further.
            float zLift = Mathf.Sin(compTimer * 3f) * (-1 + (-1 * m_index));
            transform.position = new Vector3(nextPos.x, nextPos.y, nextPos.z + zLift);
        }
        else
        {
            transform.position = new Vector3(nextPos.x, nextPos.y, nextPos.z);
        }
        
        transform.localScale = nextScale * Vector3.one;

        //If the lerp has completed, the target scale becomes the past scale
        if (compTimer >= 1f)
        {
            m_pastScale = m_targetScale;
        }

        if (m_explodeTimer > 0)
        {
            m_explodeTimer -= Time.deltaTime;
            // If no explosion effect is assigned, the timer simply stops and the object is not
            // destroyed. Otherwise the effect spawns offset from the target, is removed after 2 s,
            // and the target destroys itself.
            if (m_explodeTimer <= 0 && m_explodeFX)
            {
                GameObject hexExplosionGO = GameObject.Instantiate(m_explodeFX.gameObject, new Vector3(transform.position.x - 1, transform.position.y - 3, transform.position.z - 10), Quaternion.LookRotation(Vector3.one)) as GameObject;
                GameObject.DestroyObject(hexExplosionGO, 2f);
                Destroy(gameObject);
            }
        }
        if (m_hideTimer > 0)
        {
            m_hideTimer -= Time.deltaTime;
            // Deactivating the object also stops its Update, so any other running timers halt with
            // it.
            if (m_hideTimer <= 0)
            {
                gameObject.SetActive(false);
            }
        }

        if (m_outlineTimer > 0f)
        {
            m_outlineTimer -= deltaTime;
            if (m_outlineTimer <= 0f)
            {
                m_outline.GetComponent<Renderer>().material.color = Color.white;
                m_outline.GetComponent<Renderer>().enabled = m_outlineEnabled;
            }
            else
            {
                // Fading off, alpha follows atan(timer × π) and falls as the timer runs down.
                // Fading on, it follows atan((1 − timer) × π) and rises. When the timer reaches 0,
                // the renderer is set to the requested on/off state.
                if (!m_outlineEnabled && m_outline.GetComponent<Renderer>().enabled)
                {
                    m_outline.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(Color.white.r, Color.white.g, Color.white.b, Mathf.Atan(m_outlineTimer * Mathf.PI)));
                }
                else
                {
                    m_outline.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(Color.white.r, Color.white.g, Color.white.b, Mathf.Atan((1f - m_outlineTimer) * Mathf.PI)));
                }
            }
        }

        if (m_colorChangeTimer > 0f)
        {
            m_colorChangeTimer -= deltaTime;

            if (m_visual != null)
            {
                MeshRenderer visualRenderer = m_visual.GetComponent<MeshRenderer>();
                if (visualRenderer != null)
                {
                    // |cos(2π × timer)| has a period of 0.5 s, so over the 1 s timer the color
                    // pulses twice. It shows the change color at timer 1 and near 0, and the gem
                    // color at 0.75 and 0.25.
                    visualRenderer.material.color = Color.Lerp(m_targetColor, m_colorChangeTarget, Mathf.Abs(Mathf.Cos(m_colorChangeTimer * Mathf.PI * 2f)) * 1f);
                }
            }
        }
    }

    // @brief Sets the outline active and also has a fade in/out effect
    public void SetOutline(bool option, float time = 0f)
    {
        if (m_outline)
        {
            m_outlineEnabled = option;
            m_outlineTimer = time;
            
            // A time of 0 applies the state at once at full alpha and leaves the timer idle. A
            // positive time starts at alpha 0 to fade on, or at 1 to fade off, and leaves Update
            // to finish.
            if (time == 0f)
            { // instant
               
                m_outline.GetComponent<Renderer>().enabled = option;
                m_outline.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(Color.white.r, Color.white.g, Color.white.b, 1));
            }
            else if (m_outlineEnabled == true && time > 0f)
            { /// fade on
                m_outline.GetComponent<Renderer>().enabled = true;
                m_outline.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(Color.white.r, Color.white.g, Color.white.b, 0));
            
            }
            else if (m_outlineEnabled == false && time > 0f) ///fade off
            {
                m_outline.GetComponent<Renderer>().enabled = true;
                m_outline.GetComponent<Renderer>().material.SetColor("_TintColor", new Color(Color.white.r, Color.white.g, Color.white.b, 1));
            }
            
        }
    }

    public bool OutlineComplete()
    {
        // True once the outline fade timer has run out, or if no fade was started.
        if (m_outlineTimer <= 0)
        {
            return true;
        }
        return false;
    }

    public void SetPos(Vector3 newPos, int index = -1, float? movementDuration = null)
    {
        if (movementDuration == null)
        {
            m_movementDurationOverride = m_movementDuration;
        }
        else
        {
            m_movementDurationOverride = (float)movementDuration;
        }

        m_timer = 0f;
        m_targetPos = newPos;
        // The move starts from the current world position, so calling again mid-move continues
        // from wherever the target is.
        m_pastPos = transform.position;
        m_index = index;
    }

    public void SetPosAndScale(float newScale, Vector3 newPos, int index = -1, float? movementDuration = null)
    {
        if (m_targetPos == newPos)
        {
            m_targetScale = newScale;
            // Scale animates from the current x scale, taking the scale as uniform.
            m_pastScale = transform.localScale.x;
        }
        else
        {
            m_targetScale = newScale;
            m_pastScale = transform.localScale.x;
        }
       
        SetPos(newPos, index, movementDuration);
    }

    public bool IsMoving()
    {
        // A fixed 0.5 s window after the last SetPos, regardless of the move duration. A target
        // never given a position also counts as moving for its first 0.5 s.
        if (m_timer < 0.5f)
        {
            return true;
        }
        return false;
    }

    public void Explode(float explodeTimer)
    {
        m_explodeTimer = explodeTimer;
    }

    public void Hide(float hideTimer)
    {
        m_hideTimer = hideTimer;
    }

    public void SetGem(Gem gem)
    {
        m_gem = gem;
        if (GameColors.instance != null)
        {
            // Each lookup clamps the color index to the last entry; for example, a color value of
            // 6 with 5 colors uses entry 4. Nothing changes if GameColors has no instance.
            m_targetColor = GameColors.instance.m_gameColors[Mathf.Min(GameColors.instance.m_gameColors.Length - 1, (int)m_gem.m_color)];
            if (m_textValue)
            {
                m_textValue.color = GameColors.instance.m_fontColor[Mathf.Min(GameColors.instance.m_fontColor.Length - 1, (int)m_gem.m_color)];
                m_textValue.text = m_gem.m_value + "";
            }
            if (m_visual != null)
            {
                Renderer visualRenderer = m_visual.GetComponent<MeshRenderer>();
                if (visualRenderer != null)
                {
                    visualRenderer.material = GameColors.instance.m_colorMaterials[Mathf.Min(GameColors.instance.m_colorMaterials.Length - 1, (int)m_gem.m_color)];
                }
            }
        }
    }

    public void InitFromTarget(ControlTarget target)
    {
        SetGem(target.GetGem());

        if (target.IsFrozen())
        {
            // This only turns the frozen visual on, never off.
            m_frozenVisual.gameObject.SetActive(true);
        }
    }

    public void SetColor(GameColor color)
    {
        // Starts a one-second pulse between this color and m_targetColor from SetGem.
        m_colorChangeTarget = GameColors.instance.m_gameColors[(int)color];
        m_colorChangeTimer = 1f;
    }
}
