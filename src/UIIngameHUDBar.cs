/*
 * Draws a horizontal NGUI bar that mirrors itself by m_side, showing m_total, m_filled and
 * m_stacked as fractions of m_max by setting the relative anchors of child widgets. Update eases
 * the shown values toward their targets each frame, applies the shake, pulse and flash offsets
 * that ShakeBar, PulseBar and FlashBar start, and scrolls a pattern over the stacked segment. When
 * m_total reaches zero it asks the HUD manager for a star plume effect, whose callback
 * ActivateDepletedLabel shows the depleted label and marks a star for the opposite player. Start
 * caches the label tween and original colors before calling Reset, which snaps every eased value
 * to its target.
 */
using UnityEngine;
using System;

[ExecuteInEditMode]
public class UIIngameHUDBar : MonoBehaviour {

    /// <summary>
    /// Chooses which offset routine Update runs; the mode stays at whatever ShakeBar or PulseBar
    /// last set, since no shown code sets it back to None.
    /// </summary>
    private enum BarAnimationMode {
        None = 0,
        Damage = 1,
        Heal = 2
    }

    public ScreenElementSide m_side;
    public bool m_updateEditor;
    public string m_name = string.Empty;
    public int m_max = 100;
    public int m_total = 100;
    public int m_filled = 100;
    /// <summary>
    /// May be negative: Update then subtracts it from the filled width and draws the stacked
    /// segment over that removed part, using the low pattern.
    /// </summary>
    public int m_stacked = 100;
    public float m_animSpeed = 4f;
    public float m_cycleSpeed = 4f;
    /// <summary>
    /// Eased fractions of m_max that the anchors use, while the two Value fields are eased raw
    /// counts that feed the label.
    /// </summary>
    private float m_animMax = 1f;
    private float m_animTotal = 1f;
    private float m_animFilled = 1f;
    private float m_animStacked = 1f;
    private float m_animFilledValue;
    private float m_animStackedValue;
    /// <summary>
    /// Scroll offset for the pattern textures' uv rect, wrapped into the 0 to 1 range.
    /// </summary>
    private float m_animCycle;
    /// <summary>
    /// Stays false after a star plume is requested, so each depletion asks for one plume until
    /// m_total rises above zero again.
    /// </summary>
    private bool m_playStarFX = true;

    [SerializeField]
    private UIWidget m_maxWidget;
    [SerializeField]
    private UIWidget m_totalWidget;
    [SerializeField]
    private UIWidget m_filledWidget;
    [SerializeField]
    private UIWidget m_filledGradientWidget;
    [SerializeField]
    private UIWidget m_stackedWidget;
    [SerializeField]
    private UITexture m_stackedWidgetLoPattern;
    [SerializeField]
    private UITexture m_stackedWidgetHiPattern;
    [SerializeField]
    private UILabel m_label;
    public UILabel m_labelDepleted;
    private TweenAlpha m_labelDepletedTween;
    [SerializeField]
    private UISprite m_border;
    [SerializeField]
    private Transform m_pivotLeft;
    [SerializeField]
    private Transform m_pivotRight;
    [SerializeField]
    private UIWidget[] m_totalWidgetSet;
    [SerializeField]
    private UIWidget[] m_filledWidgetSet;
    [SerializeField]
    private UIWidget[] m_stackedWidgetSet;

    public UIWidget m_widget;
    public UISprite m_flash;
    [HideInInspector]
    public GameColor m_barColor;
    /// <summary>
    /// Width of one pixel as a fraction of m_maxWidget, used to make the stacked segment overlap
    /// the filled one by a pixel.
    /// </summary>
    private float m_pixWidth;
    private BarAnimationMode m_barAnimMode;
    /// <summary>
    /// Shared by shake and pulse: ShakeBar raises it by 0.5 up to 1, PulseBar lowers it by 0.5 down
    /// to -1, and both routines decay it at 1 per second.
    /// </summary>
    private float m_punchAmount;
    private float m_noiseAmount;
    private float m_pulseAmount;
    private float m_flashAmount;

    private Color m_filledWidgetOriginalColor;
    private Color m_stackedWidgetOriginalColor;


    /// <summary>
    /// The pivot on the same side as m_side; GetInnerLimitPivot returns the other one, which Update
    /// uses as the star plume's spawn point.
    /// </summary>
    public Transform GetOuterLimitPivot() {
        return m_side == ScreenElementSide.Left ? m_pivotLeft : m_pivotRight;
    }


    public Transform GetInnerLimitPivot() {
        return m_side == ScreenElementSide.Left ? m_pivotRight : m_pivotLeft;
    }


    /// <summary>
    /// Also writes back m_filled as 0 when it is negative, so later label and width reads never see
    /// a negative count.
    /// </summary>
    private float UpdateFilled() {
        if (m_filled < 0) {
            m_filled = 0;
        }
        return (float)m_filled / (float)m_max;
    }


    /// <summary>
    /// Unlike UpdateFilled this does not clamp, so a negative m_stacked gives a negative fraction.
    /// </summary>
    private float UpdateStacked() {
        return (float)m_stacked / (float)m_max;
    }


    private float UpdateTotal() {
        return (float)m_total / (float)m_max;
    }


    /// <summary>
    /// Snaps eased values to their targets so no easing is seen, then aligns both labels to the
    /// bar's side and hides the border cap at that end.
    /// </summary>
    public void Reset() {
        NGUITools.SetActive(m_labelDepleted.gameObject, false);
        m_playStarFX = true;
        m_animFilled = UpdateFilled();
        m_animStacked = UpdateStacked();
        m_animTotal = UpdateTotal();
        m_animStackedValue = m_stacked;
        m_animFilledValue = m_filled;
        m_label.alignment = m_side == ScreenElementSide.Left ? NGUIText.Alignment.Left : NGUIText.Alignment.Right;
        m_labelDepleted.alignment = m_side == ScreenElementSide.Left ? NGUIText.Alignment.Left : NGUIText.Alignment.Right;
        m_border.leftType = m_side == ScreenElementSide.Left ? UIBasicSprite.AdvancedType.Invisible : UIBasicSprite.AdvancedType.Sliced;
        m_border.rightType = m_side == ScreenElementSide.Right ? UIBasicSprite.AdvancedType.Invisible : UIBasicSprite.AdvancedType.Sliced;
    }


    /// <summary>
    /// The tween must be cached before Update's recovery check and ActivateDepletedLabel can use
    /// it.
    /// </summary>
    private void Start() {
        m_labelDepletedTween = m_labelDepleted.GetComponent<TweenAlpha>();
        m_labelDepletedTween.enabled = false;

        m_name = gameObject.name;
        m_filledWidgetOriginalColor = m_filledWidget.color;
        m_stackedWidgetOriginalColor = m_stackedWidget.color;

        Reset();
    }


    /// <summary>
    /// Noise starts at 2 and decays at 2 per second, so the jitter lasts about one second.
    /// </summary>
    public void ShakeBar() {
        m_barAnimMode = BarAnimationMode.Damage;
        m_noiseAmount = 2.0f;
        m_punchAmount = Mathf.Min(1f, m_punchAmount + 0.5f);
    }


    public void PulseBar() {
        m_barAnimMode = BarAnimationMode.Heal;

        m_pulseAmount = 2.0f;
        m_punchAmount = Mathf.Max(-1f, m_punchAmount - 0.5f);
    }


    /// <summary>
    /// Alpha starts at 1 and falls by 5 per second, fading in about 0.2 seconds.
    /// </summary>
    public void FlashBar() {
        m_flashAmount = 1f;
    }


    /// <summary>
    /// Jitter radius is 6 pixels times the noise amount. Top and bottom get the same offset, so the
    /// bar moves rather than stretches. The punch pushes the bar up to 8 pixels toward its m_side
    /// end; for example punch 0.5 on the left gives -4 plus a quarter of the random x.
    /// </summary>
    private void NoiseRandom() {
        if (m_noiseAmount > 0 || m_punchAmount > 0) {
            float delta = Time.deltaTime;
            m_punchAmount -= delta;
            m_noiseAmount -= delta * 2f;

            Vector2 random = UnityEngine.Random.insideUnitCircle * 6 * Mathf.Max(m_noiseAmount, 0);

            m_widget.bottomAnchor.absolute = Mathf.RoundToInt(random.y);
            m_widget.topAnchor.absolute = Mathf.RoundToInt(random.y);

            float punchCoord = (m_side == ScreenElementSide.Left) ? Mathf.Max(m_punchAmount, 0) * -1f : Mathf.Max(m_punchAmount, 0);
            m_widget.leftAnchor.absolute = Mathf.RoundToInt(punchCoord * 8 + random.x / 4);
            m_widget.rightAnchor.absolute = Mathf.RoundToInt(punchCoord * 8 + random.x / 4);
        }
    }


    /// <summary>
    /// Offsets come from cos and sin of the phase 10·p² with amplitude 5·p; at p = 1 that is phase
    /// 10 radians and at most 5 pixels. Left and right anchors take different values, so the bar
    /// also stretches.
    /// </summary>
    private void UpdatePulseBar() {
        if (m_pulseAmount > 0 || m_punchAmount > 0) {
            float delta = Time.deltaTime;
            m_punchAmount -= delta;
            m_pulseAmount -= delta * 2f;

            int horiz = Mathf.RoundToInt(Mathf.Cos(m_pulseAmount * 10 * m_pulseAmount) * 5 * m_pulseAmount);
            int vert = Mathf.RoundToInt(Mathf.Sin(m_pulseAmount * 10 * m_pulseAmount) * 5 * m_pulseAmount);

            m_widget.topAnchor.absolute = Mathf.RoundToInt(horiz * 0.5f);
            m_widget.bottomAnchor.absolute = Mathf.RoundToInt(vert * 0.5f);

            m_widget.leftAnchor.absolute = Mathf.RoundToInt(horiz);
            m_widget.rightAnchor.absolute = Mathf.RoundToInt(vert);
        }
    }


    private void UpdateFlashEffect() {
        if (m_flashAmount > 0) {
            m_flashAmount -= Time.deltaTime * 5f;
            m_flash.alpha = m_flashAmount;
        }
    }


    /// <summary>
    /// Runs in edit mode too because of ExecuteInEditMode.
    /// </summary>
    private void Update() {
        switch (m_barAnimMode) {
            case BarAnimationMode.Damage:
                NoiseRandom();
                break;
            case BarAnimationMode.Heal:
                UpdatePulseBar();
                break;
        }

        UpdateFlashEffect();
        m_name = gameObject.name;

        float delta = Time.deltaTime;
        bool useLeft = (m_side == ScreenElementSide.Left);

        // check before using
        if (m_maxWidget == null) {
            throw new Exception("UIIngameHUDBar.'" + this.name + "': missing elements.");
        }

        m_pixWidth = 1f / m_maxWidget.width;
        
        // Each frame closes animSpeed·delta of the remaining gap; at speed 4 and 60 frames per
        // second that is about 6.7 percent per frame.
        m_animFilled += (UpdateFilled() - m_animFilled) * m_animSpeed * delta;
        m_animStacked += (UpdateStacked() - m_animStacked) * m_animSpeed * delta;
        m_animTotal += (UpdateTotal() - m_animTotal) * m_animSpeed * delta;
        m_animStackedValue += (m_stacked - m_animStackedValue) * m_cycleSpeed * delta;
        m_animFilledValue += (m_filled - m_animFilledValue) * m_cycleSpeed * delta;

        // A negative stacked fraction eats into the filled part: max 100, filled 60, stacked -20
        // gives filled width 0.4 and stacked width 0.2.
        float filledWidth = m_animFilled + Mathf.Min(0, m_animStacked);
        float stackedWidth = Mathf.Abs(m_animStacked);

        m_animCycle += delta;
        if (m_animCycle < 0) {
            m_animCycle++;
        }
        if (m_animCycle > 1) {
            m_animCycle--;
        }

        // Inspector toggle that applies Reset once and clears itself.
        if (m_updateEditor) {
            m_updateEditor = false;
            Reset();
        }

        int filled = Mathf.RoundToInt(m_animFilledValue);
        int stacked = Mathf.RoundToInt(m_animStackedValue);
        // Shows the eased filled count; outside the InGame state it adds the stacked count, with
        // "+" when positive, so filled 80 and stacked 15 reads "80+15". The text is empty once
        // filled rounds to 0.
        m_label.text = filled > 0 ? filled + (ManagerUIMain.instance.GetCurrUIState() == UIState.InGame ? string.Empty : stacked == 0 ? string.Empty : (m_animStackedValue < 0.001f ? string.Empty : "+") + stacked) : string.Empty;
        // On the left the segment grows rightward from 0; on the right it grows leftward from 1.
        m_filledWidget.leftAnchor.relative = (useLeft) ? 0 : 1 - filledWidth;
        m_filledWidget.rightAnchor.relative = (useLeft) ? filledWidth : 1;
        m_filledGradientWidget.alpha = filledWidth;

        for (int i = 0; i < m_filledWidgetSet.Length; i++) {
            m_filledWidgetSet[i].SetDirty();
        }
        NGUITools.SetActive(m_filledWidget.gameObject, !Mathf.Approximately(filledWidth, 0));

        // Places the stacked segment just past the filled part toward the inner end, reaching one
        // pixel back under it to avoid a seam.
        m_stackedWidget.leftAnchor.relative = (useLeft) ? filledWidth - m_pixWidth : 1 - stackedWidth - filledWidth;
        m_stackedWidget.rightAnchor.relative = (useLeft) ? stackedWidth + filledWidth : 1 - filledWidth + m_pixWidth;
        for (int i = 0; i < m_stackedWidgetSet.Length; i++) {
            m_stackedWidgetSet[i].SetDirty();
        }
        // Hidden below half a percent of m_max.
        m_stackedWidget.alpha = stackedWidth < 0.005f ? 0 : 1;

        if (m_animStackedValue < 0) {
            // The uv width is the texture's aspect ratio; its sign flips with side and is opposite
            // for the low and high patterns, reversing scroll direction.
            m_stackedWidgetLoPattern.uvRect = new Rect(m_animCycle, 0, (float)m_stackedWidgetLoPattern.width / (float)m_stackedWidgetLoPattern.height * (useLeft ? 1 : -1), 1);
            NGUITools.SetActive(m_stackedWidgetLoPattern.gameObject, true);
            NGUITools.SetActive(m_stackedWidgetHiPattern.gameObject, false);
        }
        else {
            m_stackedWidgetHiPattern.uvRect = new Rect(m_animCycle, 0, (float)m_stackedWidgetHiPattern.width / (float)m_stackedWidgetHiPattern.height * (useLeft ? -1 : 1), 1);
            NGUITools.SetActive(m_stackedWidgetHiPattern.gameObject, true);
            NGUITools.SetActive(m_stackedWidgetLoPattern.gameObject, false);
        }

        m_totalWidget.leftAnchor.relative = (useLeft) ? 0 : 1 - m_animTotal;
        m_totalWidget.rightAnchor.relative = (useLeft) ? m_animTotal : 1;

        for (int i = 0; i < m_totalWidgetSet.Length; i++) {
            m_totalWidgetSet[i].SetDirty();
        }
        // Right-side bars flip their filled sprites horizontally to mirror the left.
        for (int i = 0; i < m_filledWidgetSet.Length; i++) {
            if (m_filledWidgetSet[i] is UISprite) {
                (m_filledWidgetSet[i] as UISprite).flip = (useLeft) ? UIBasicSprite.Flip.Nothing : UIBasicSprite.Flip.Horizontally;
            }
            m_filledWidgetSet[i].SetDirty();
        }

        NGUITools.SetActive(m_totalWidget.gameObject, (m_total > 0));

        // Passes 0 for the right side and 1 for the left, with ActivateDepletedLabel as the
        // callback.
        if (m_playStarFX && m_total == 0) {
            m_playStarFX = false;
            ManagerUIMain.instance.m_managerHUD.CreateStarPlumeFX(GetInnerLimitPivot().position, ManagerUIMain.instance.m_managerHUD.m_starPlumeFXPrefab, (m_side == ScreenElementSide.Right ? 0 : 1), m_barColor, ActivateDepletedLabel);
        }

        // If m_total recovers while the depleted label's tween is running, rewind it, hide the
        // label and allow another plume.
        if (m_labelDepletedTween != null && m_labelDepletedTween.enabled && m_total > 0) {
            m_labelDepletedTween.ResetToBeginning();
            m_labelDepletedTween.enabled = false;
            NGUITools.SetActive(m_labelDepleted.gameObject, false);
            m_playStarFX = true;
        }
    }


    /// <summary>
    /// Plume callback. It shows the label only if m_total is still zero; otherwise it re-arms the
    /// plume. A right-side bar marks the player one star for the color, a left-side bar the player
    /// two star, and Stop before Play restarts that effect.
    /// </summary>
    private void ActivateDepletedLabel(GameColor color) {
        if (m_total == 0) {
            NGUITools.SetActive(m_labelDepleted.gameObject, true);
        }
        else {
            m_playStarFX = true;
        }
        if (m_labelDepletedTween != null && !m_labelDepletedTween.enabled && m_total == 0) {
            m_labelDepletedTween.enabled = true;
            m_labelDepletedTween.PlayForward();
        }

        if (m_side == ScreenElementSide.Right) {
            ManagerUIMain.instance.m_managerHUD.m_ingameHUDBar.m_p1Stars.m_stars[(int)color] = true;
            ManagerUIMain.instance.m_managerHUD.m_ingameHUDBar.m_p1StarsFX[(int)color].Stop();
            ManagerUIMain.instance.m_managerHUD.m_ingameHUDBar.m_p1StarsFX[(int)color].Play();
        }
        else {
            ManagerUIMain.instance.m_managerHUD.m_ingameHUDBar.m_p2Stars.m_stars[(int)color] = true;
            ManagerUIMain.instance.m_managerHUD.m_ingameHUDBar.m_p2StarsFX[(int)color].Stop();
            ManagerUIMain.instance.m_managerHUD.m_ingameHUDBar.m_p2StarsFX[(int)color].Play();
        }
    }


    /// <summary>
    /// Marks the stacked widgets dirty again after every Update this frame has run.
    /// </summary>
    private void LateUpdate() {
        for (int i = 0; i < m_stackedWidgetSet.Length; i++) {
            m_stackedWidgetSet[i].SetDirty();
        }
    }
}
