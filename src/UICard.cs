/*
 * Drives one card widget in an NGUI interface. It fills the labels, portrait, icon and colors from
 * a CardInfo, shows the front or back face depending on where the camera sits, and runs a small
 * animation state machine. SetupCard stores the info, picks a palette and the cooldown display,
 * then calls SetType, which may enter a CardState; Update advances that state each frame and
 * reports progress through events such as onEndTurnAnim and onEndTurnLoopAnim. m_type is the
 * shared switch: LateUpdate lays out a Deck card on a curved strip or runs the counter pop for a
 * Picker_FrontFake card, and ButtonPressSelf forwards clicks only for Deck and Open_Chest.
 */
using UnityEngine;

public class UICard : MonoBehaviour
{
    #region SHADER COLORING

    /// <summary>
    /// One named palette for the tinted parts of the card. In SetColor, the _1 and _2 pairs feed
    /// either a gradient's top and bottom or a banner's foreground and background. Every entry
    /// starts opaque white, and the constructor resets them again so a fresh instance matches the
    /// field defaults.
    /// </summary>
    [System.Serializable]
    public class UICardColors
    {
        public string name = "New colors";

        public Color frontBackground_1 = new Color(1f, 1f, 1f, 1f);
        public Color frontBackground_2 = new Color(1f, 1f, 1f, 1f);
        public Color frontInnerBorder_1 = new Color(1f, 1f, 1f, 1f);
        public Color frontInnerBorder_2 = new Color(1f, 1f, 1f, 1f);
        public Color frontOuterBorder_1 = new Color(1f, 1f, 1f, 1f);
        public Color frontOuterBorder_2 = new Color(1f, 1f, 1f, 1f);
        public Color frontRim_1 = new Color(1f, 1f, 1f, 1f);
        public Color frontRim_2 = new Color(1f, 1f, 1f, 1f);

        public Color banner_1 = new Color(1f, 1f, 1f, 1f);
        public Color banner_2 = new Color(1f, 1f, 1f, 1f);
        public Color bannerText = new Color(1f, 1f, 1f, 1f);

        public Color counterText = new Color(1f, 1f, 1f, 1f);
        public Color counterBorder = new Color(1f, 1f, 1f, 1f);
        public Color counterVolume = new Color(1f, 1f, 1f, 1f);
        public Color counterPlate = new Color(1f, 1f, 1f, 1f);

        public Color wheelPieces = new Color(1f, 1f, 1f, 1f);
        public Color iconBorder = new Color(1f, 1f, 1f, 1f);
        public Color iconVolume = new Color(1f, 1f, 1f, 1f);
        public Color iconPlate = new Color(1f, 1f, 1f, 1f);

        public Color cooldownBorder = new Color(1f, 1f, 1f, 1f);
        public Color cooldownVolume = new Color(1f, 1f, 1f, 1f);
        public Color cooldownPlate = new Color(1f, 1f, 1f, 1f);
        public Color cooldownText = new Color(1f, 1f, 1f, 1f);
        public Color cooldownShade = new Color(1f, 1f, 1f, 1f);

        public Color descriptionText = new Color(1f, 1f, 1f, 1f);
        public Color descriptionBack = new Color(1f, 1f, 1f, 1f);

        public UICardColors()
        {
            ResetColors();
        }
        /// <summary>
        /// Puts the name and every color back to opaque white; UICard.ResetColors runs this over
        /// each entry of m_cardColors.
        /// </summary>
        public void ResetColors()
        {
            name = "New colors";

            frontBackground_1 = new Color(1f, 1f, 1f, 1f);
            frontBackground_2 = new Color(1f, 1f, 1f, 1f);
            frontInnerBorder_1 = new Color(1f, 1f, 1f, 1f);
            frontInnerBorder_2 = new Color(1f, 1f, 1f, 1f);
            frontOuterBorder_1 = new Color(1f, 1f, 1f, 1f);
            frontOuterBorder_2 = new Color(1f, 1f, 1f, 1f);
            frontRim_1 = new Color(1f, 1f, 1f, 1f);
            frontRim_2 = new Color(1f, 1f, 1f, 1f);

            banner_1 = new Color(1f, 1f, 1f, 1f);
            banner_2 = new Color(1f, 1f, 1f, 1f);
            bannerText = new Color(1f, 1f, 1f, 1f);

            counterText = new Color(1f, 1f, 1f, 1f);
            counterBorder = new Color(1f, 1f, 1f, 1f);
            counterVolume = new Color(1f, 1f, 1f, 1f);
            counterPlate = new Color(1f, 1f, 1f, 1f);

            wheelPieces = new Color(1f, 1f, 1f, 1f);
            iconBorder = new Color(1f, 1f, 1f, 1f);
            iconVolume = new Color(1f, 1f, 1f, 1f);
            iconPlate = new Color(1f, 1f, 1f, 1f);

            cooldownBorder = new Color(1f, 1f, 1f, 1f);
            cooldownVolume = new Color(1f, 1f, 1f, 1f);
            cooldownPlate = new Color(1f, 1f, 1f, 1f);
            cooldownText = new Color(1f, 1f, 1f, 1f);
            cooldownShade = new Color(1f, 1f, 1f, 1f);

            descriptionText = new Color(1f, 1f, 1f, 1f);
            descriptionBack = new Color(1f, 1f, 1f, 1f);
        }
    }

    /// <summary>
    /// Widgets that SetColor tints. SetColor skips any slot left null, so a card layout may leave
    /// parts out. The wheelPieces here only receive a color; the cooldown wheel's layout is driven
    /// through m_wheelPieces instead.
    /// </summary>
    [System.Serializable]
    public class UICardItems
    {
        public UISprite frontBackground;
        public UISprite frontInnerBorder;
        public UISprite frontOuterBorder;
        public UISprite frontRim;

        public UISprite bannerFaceForeground;
        public UISprite bannerFaceBackground;
        public UISprite bannerStripeForeground;
        public UISprite bannerStripeBackground;
        public UILabel bannerText;

        public UILabel counterText;
        public UISprite counterBorder;
        public UISprite counterVolume;
        public UISprite counterPlate;

        public UISprite iconBorder;
        public UISprite iconVolume;
        public UISprite iconPlate;

        public UISprite cooldownBorder;
        public UISprite cooldownVolume;
        public UISprite cooldownPlate;
        public UILabel cooldownText;
        public UISprite cooldownShade;
        public UISprite[] wheelPieces;

        public UILabel descriptionText;
        public UISprite descriptionBack;
    }
    #endregion
    #region FIELDS
    #region STATE
    /// <summary>
    /// Current animation state. EnterCardState replaces it after LeaveCardState has seen the old
    /// value, and UpdateCardState polls it every frame.
    /// </summary>
    CardState m_state;
    public delegate void CallbackClick(UICard card);
    /// <summary>
    /// Raised with this card on a Deck or Open_Chest button press, and also when SetType switches
    /// the card to Open_Trigger.
    /// </summary>
    public event CallbackClick onCardClick;
    public delegate void CallbackTurnAnim();
    /// <summary>
    /// Raised once the Card-Turn clip has stopped while the card is Open_Trigger, just before the
    /// card enters TurnLoop.
    /// </summary>
    public event CallbackTurnAnim onEndTurnAnim;
    public delegate void CallbackTurnLoopAnim();
    /// <summary>
    /// Raised when m_loopTimer runs out during TurnLoop.
    /// </summary>
    public event CallbackTurnLoopAnim onEndTurnLoopAnim;
    public delegate void CallbackDecCard();
    /// <summary>
    /// Raised by EventTurnCycle after it has possibly raised the card count.
    /// </summary>
    public event CallbackDecCard onDecCard;
    public delegate void CallbackOnCenterDeck(UICard card);
    /// <summary>
    /// Called from LateUpdate when a Deck card moves into the centre band of its panel.
    /// </summary>
    public CallbackOnCenterDeck OnDeckCenter;
    public delegate void CallbackCardPickerPlume(Elemental elem);
    /// <summary>
    /// Set by PlayDecCounterAnim; it receives the card's element when the counter pop reaches its
    /// enlarged size.
    /// </summary>
    public CallbackCardPickerPlume onCardPickerPlume;
    public Animation m_animation;
    /// <summary>
    /// Selects behaviour in SetType, UpdateCardState, LateUpdate and ButtonPressSelf; SetType and
    /// EnterCardState(TurnLoop) change it.
    /// </summary>
    CardType m_type = CardType.Ingame_FrontFake;
    /// <summary>
    /// Remaining TurnLoop time, counted in clip seconds scaled by playback speed. A negative value
    /// means no countdown runs.
    /// </summary>
    float m_loopTimer = -1;
    /// <summary>
    /// Counter pop state. The delay counts down first, then the active flag lets the scale chase
    /// m_decAnimTgtScale.
    /// </summary>
    bool m_decAnimActive = false;
    Vector3 m_decAnimTgtScale;
    float m_decAnimDelay = -1;
    /// <summary>
    /// Evaluated at Time.deltaTime each frame, so the curve maps frame time to the fraction by
    /// which the counter scale moves toward its target.
    /// </summary>
    public AnimationCurve m_decAnimCurve;
    #endregion
    #region BASIC
    public CardInfo m_cardInfo;
    /// <summary>
    /// Indexed by the element's integer value. The last entry is the palette for cards with no
    /// copies or with a cooldown still running.
    /// </summary>
    public UICardColors[] m_cardColors;

    public UICardItems m_itemsToColor;

    [Header("Elements:", order = 1)]
    public UIPanel m_panel;
    public UIWidget m_masterContainer;
    public UIWidget m_selfWidget;

    [System.Serializable]
    public class UICardElements
    {
        public Transform border;
        public UIWidget front;
        public UIWidget back;
        public Transform transformable;
        public UISprite shadowFront;
        public UISprite shadowBack;
        /// <summary>
        /// Largest shadow alpha, reached when the camera faces a side head on.
        /// </summary>
        public float shadowIntensity = 0.25f;
    }
    public UICardElements m_elements;
    public UIButton m_selfButton;
    public UILabel m_name;
    public UILabel m_count;
    public GameObject m_countSet;
    public UILabel m_description;
    public UITexture m_portrait;
    public UISprite m_icon;
    public UISpriteAnimation m_iconAnim;
    public Renderer m_rendererBoard;
    public UILabel m_newLabel;

    /// <summary>
    /// Sprites that SetCoolDownCount lays out as a pie; only the first m_coolDownCount pieces are
    /// shown.
    /// </summary>
    public UISprite[] m_wheelPieces;
    /// <summary>
    /// The icon sprite, animation prefix and frame rate tables are all indexed by the element value
    /// in SetupCard, so these arrays must stay the same length and in element order.
    /// </summary>
    public string[] m_iconNames = new string[] { "Glyph_Fire", "Glyph_Ice", "Glyph_Magic", "Glow" };
    public string[] m_iconAnimNames = new string[] { "PowerFireAnim_", "PowerIceAnim_", "PowerMagicAnim_", "Glow_"};
    public int[] m_iconAnimTimes = new int[] { 16, 16, 13, 8 };
    /// <summary>
    /// True while the front face points toward the camera. Update derives it from m_lookat, the dot
    /// product of the card's forward axis and the direction to the camera.
    /// </summary>
    bool m_forward = true;
    Camera m_camera = null;
    float m_lookat = 0;
    public GameObject m_coolDownSet;
    public UILabel m_cooldownIconLabel;
    public UILabel m_coolDownLabel;
    public UITexture m_coolPercentLight;
    public UITexture m_coolPercentDark;

    /// <summary>
    /// Backing value for m_coolDownCount. Assigning through the property redraws the wheel; writing
    /// the field directly, as the inspector does, redraws nothing until SetCoolDownCount runs.
    /// </summary>
    [SerializeField]
    int _coolDownCount = 1;
    public int m_coolDownCount
    {
        get { return _coolDownCount; }
        set
        {
            _coolDownCount = value;
            SetCoolDownCount();
        }
    }
    /// <summary>
    /// Backing value for m_coolPercent; assigning through the property refreshes both fill textures
    /// at once.
    /// </summary>
    [SerializeField]
    float _coolPercent = .75f;
    public float m_coolPercent
    {
        get { return _coolPercent; }
        set
        {
            _coolPercent = value;
            SetCoolDownPercent();
        }
    }

    #endregion
    #region SPECIAL EFFECTS
    [Header("Special Effects: ", order = 2)]
    public UIPositionWidgets m_fxPosition;
    public UIWidget m_fxSetFire;
    public UIWidget m_fxSetIce;
    public UIWidget m_fxSetMagic;

    [Header("SpecialEffects - ICE:", order = 3)]
    public MeshRenderer m_fxSetIceMeshRenderer;
    public ParticleSystem m_fxSetIceParticles;
    /// <summary>
    /// Stretches the ice mesh to cover the base ice widget plus the part of m_fxSetIce that sticks
    /// out beyond it, and sets the texture tiling and offset to match. For example, master 100, ice
    /// widget 30 and base widget 10 give an overhang of 20 and a full height of 120. ratio is
    /// 30/120 = 0.25 and ratio2 is 20/110 ≈ 0.18, so lerped ≈ 0.20. The mesh becomes 30 tall, and
    /// with a bottom pivot it sits at 120 × 0.5 × 0.20 ≈ 12.
    /// </summary>
    [ContextMenu("SetIceFX()")]
    public void SetIceFX()
    {
        float mastHeight = m_masterContainer.height;
        // The overhang is how far the ice widget exceeds the base widget it is positioned against.
        float iceHeight = (float)m_fxSetIce.height - (float)m_fxPosition.m_widget.height;
        float fullHeight = mastHeight + iceHeight;
        float width = m_fxSetIce.width;
        float iceHeight1 = m_fxPosition.m_widget.height;
        float ratio = (iceHeight1 + iceHeight) / fullHeight;
        float ratio2 = (iceHeight1 + iceHeight*.5f) / (mastHeight + iceHeight * .5f);
        float lerped = Mathf.Lerp(ratio2, ratio, ratio);
        // Hides the mesh while the base ice widget is 2 units tall or less.
        NGUITools.SetActive(m_fxSetIceMeshRenderer.gameObject, iceHeight1 > 2);
        m_fxSetIceMeshRenderer.sharedMaterial.renderQueue = 9999;
        m_fxSetIceMeshRenderer.transform.localScale = new Vector3(width, iceHeight1 + iceHeight, 1f);
        m_fxSetIceMeshRenderer.sharedMaterial.SetTextureScale("_MainTex", new Vector2(1f, lerped));
        // The pivot row decides where the mesh sits: raised for bottom pivots, centred for middle
        // pivots, lowered for top pivots. The texture offset shifts to match, so the visible part
        // of the texture stays anchored to the same edge.
        switch (m_fxSetIce.pivot)
        {
            case UIWidget.Pivot.BottomLeft:
            case UIWidget.Pivot.Bottom:
            case UIWidget.Pivot.BottomRight:
                m_fxSetIceMeshRenderer.transform.localPosition = new Vector3(0f, (fullHeight) * .5f * lerped, 0f);
                m_fxSetIceMeshRenderer.sharedMaterial.SetTextureOffset("_MainTex", Vector2.zero);
                break;
            case UIWidget.Pivot.Left:
            case UIWidget.Pivot.Center:
            case UIWidget.Pivot.Right:
                m_fxSetIceMeshRenderer.transform.localPosition = Vector2.zero;
                m_fxSetIceMeshRenderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(1f, 1 - lerped*.5f));
                break;
            case UIWidget.Pivot.TopLeft:
            case UIWidget.Pivot.Top:
            case UIWidget.Pivot.TopRight:
                m_fxSetIceMeshRenderer.transform.localPosition = new Vector3(0f, -(fullHeight) * .5f * lerped, 0f);
                m_fxSetIceMeshRenderer.sharedMaterial.SetTextureOffset("_MainTex", new Vector2(1f, 1 - lerped));
                break;
        }
    }

    #endregion
    #endregion

    #region METHODS
    /// <summary>
    /// Falls back to NGUI's main UI camera when no camera was assigned; Update skips the face flip
    /// while it stays null.
    /// </summary>
    void Start()
    {
        if (m_camera == null)
        {
            m_camera = UICamera.mainCamera;
        }
    }
    void Update ()
    {
        UpdateCardState(Time.deltaTime);
        UpdateCounterVisibility();
        if (m_camera != null)
        {
            // Ranges from -1 to 1. A value of 0 or less means the camera lies on the side opposite
            // the card's forward axis, which is the side the front face shows to.
            m_lookat = Vector3.Dot(transform.forward , (m_camera.transform.position-transform.position).normalized);
            m_forward = m_lookat <= 0;

            NGUITools.SetActive(m_elements.back.gameObject, !m_forward);
            NGUITools.SetActive(m_elements.front.gameObject, m_forward);
            if (m_forward)
            {
                // Negating turns the non-positive dot into a positive alpha. At lookat -1 with
                // intensity 0.25, the front shadow gets alpha 0.25; a back view at lookat 0.5
                // gives the back shadow 0.125.
                m_elements.shadowFront.alpha = -m_lookat * m_elements.shadowIntensity;
            }
            else
            {
                m_elements.shadowBack.alpha = m_lookat * m_elements.shadowIntensity;
            }
        }
        // The ice mesh is refit every frame while its widget is live, so it follows widget resizes
        // and pivot changes.
        if (m_fxSetIce.gameObject.activeInHierarchy)
        {
            SetIceFX();
        }
    }
    /// <summary>
    /// Shows the count group only when the count label has text and the interface is not in the
    /// in-game state; SetupCard leaves the text empty for zero copies.
    /// </summary>
    void UpdateCounterVisibility()
    {
        if (m_countSet != null)
        {
            NGUITools.SetActive(m_countSet, m_count.text.Length > 0 && !(ManagerUIMain.instance.GetCurrUIState() == UIState.InGame));
        }
    }
	/// <summary>
	/// Resets every palette in m_cardColors to white through UICardColors.ResetColors.
	/// </summary>
	void ResetColors()
    {
        foreach(UICardColors c in m_cardColors)
        {
            c.ResetColors();
        }
    }
    /// <summary>
    /// Splits the cooldown ring between two fills that add up to one: 0.75 gives the dark texture
    /// 0.75 and the light texture 0.25.
    /// </summary>
    [ContextMenu("SetCoolDownPercent()")]
    public void SetCoolDownPercent()
    {
        m_coolPercentDark.fillAmount = _coolPercent;
        m_coolPercentLight.fillAmount = (1 - _coolPercent);
        m_coolPercentDark.SetDirty();
        m_coolPercentLight.SetDirty();
    }
    /// <summary>
    /// Writes the count with an R suffix and cuts the wheel into that many equal slices. For
    /// example, 3 gives slices of fill 1/3 rotated to -60, -180 and -300 degrees, with alpha 1,
    /// 0.67 and 0.33 so they fade round the ring.
    /// </summary>
    [ContextMenu("SetCoolDownCount()")]
    public void SetCoolDownCount()
    {
        m_itemsToColor.cooldownText.text = _coolDownCount.ToString()+"R";
        // Above 6 the wheel is hidden entirely and only the label shows the count.
        if (_coolDownCount > 6)
        {
            for (int i = 0; i < m_wheelPieces.Length; i++)
            {
                NGUITools.SetActive(m_wheelPieces[i].gameObject, false);
            }
            return;
        }
        else
        {
            float percent = 1f / _coolDownCount;
            float angle = 360f * percent;
            float curAngle = 0f;

            for (int i = 0; i < m_wheelPieces.Length; i++)
            {
                if (i < _coolDownCount)
                {
                    // Each slice starts at -60 degrees and steps clockwise by one slice angle per
                    // index.
                    m_wheelPieces[i].transform.localEulerAngles = new Vector3(0f, 0f, -60f - curAngle);
                    m_wheelPieces[i].alpha = 1f-(percent * i);
                    m_wheelPieces[i].fillAmount = percent;
                    NGUITools.SetActive(m_wheelPieces[i].gameObject, true);
                }
                else
                {
                    NGUITools.SetActive(m_wheelPieces[i].gameObject, false);
                }
                // The angle advances for every index, including hidden ones, but only shown slices
                // use it.
                curAngle += angle;

                m_wheelPieces[i].SetDirty();
            }
        }
    }

    /// <summary>
    /// Applies a palette to every assigned widget. Gradient parts are first tinted white so the
    /// gradient colors show unaltered, then given their top and bottom colors. Text, counter, icon,
    /// cooldown and description parts take a flat color. The method ends by redrawing the cooldown
    /// wheel.
    /// </summary>
    public void SetColor(UICardColors c)
    {
        //Set colors/gradients
        #region FRONT
        if (m_itemsToColor.frontBackground != null)
        {
            m_itemsToColor.frontBackground.color = Color.white;
            m_itemsToColor.frontBackground.SetDirty();
        }
        if (m_itemsToColor.frontBackground != null)
        {
            m_itemsToColor.frontBackground.gradientTop = c.frontBackground_1;
            m_itemsToColor.frontBackground.SetDirty();
        }
        if (m_itemsToColor.frontBackground != null)
        {
            m_itemsToColor.frontBackground.gradientBottom = c.frontBackground_2;
            m_itemsToColor.frontBackground.SetDirty();
        }

        if (m_itemsToColor.frontInnerBorder != null)
        {
            m_itemsToColor.frontInnerBorder.color = Color.white;
            m_itemsToColor.frontInnerBorder.SetDirty();
        }
        if (m_itemsToColor.frontInnerBorder != null)
        {
            m_itemsToColor.frontInnerBorder.gradientTop = c.frontInnerBorder_1;
            m_itemsToColor.frontInnerBorder.SetDirty();
        }
        if (m_itemsToColor.frontInnerBorder != null)
        {
            m_itemsToColor.frontInnerBorder.gradientBottom = c.frontInnerBorder_2;
            m_itemsToColor.frontInnerBorder.SetDirty();
        }

        if (m_itemsToColor.frontOuterBorder != null)
        {
            m_itemsToColor.frontOuterBorder.color = Color.white;
            m_itemsToColor.frontOuterBorder.SetDirty();
        }
        if (m_itemsToColor.frontOuterBorder != null)
        {
            m_itemsToColor.frontOuterBorder.gradientTop = c.frontOuterBorder_1;
            m_itemsToColor.frontOuterBorder.SetDirty();
        }
        if (m_itemsToColor.frontOuterBorder != null)
        {
            m_itemsToColor.frontOuterBorder.gradientBottom = c.frontOuterBorder_2;
            m_itemsToColor.frontOuterBorder.SetDirty();
        }

        if (m_itemsToColor.frontRim != null)
        {
            m_itemsToColor.frontRim.color = Color.white;
            m_itemsToColor.frontRim.SetDirty();
        }
        if (m_itemsToColor.frontRim != null)
        {
            m_itemsToColor.frontRim.gradientTop = c.frontRim_1;
            m_itemsToColor.frontRim.SetDirty();
        }
        if (m_itemsToColor.frontRim != null)
        {
            m_itemsToColor.frontRim.gradientBottom = c.frontRim_2;
            m_itemsToColor.frontRim.SetDirty();
        }

        // Banner background pieces take banner_2 and foreground pieces take banner_1.
        if (m_itemsToColor.bannerFaceBackground != null)
        {
            m_itemsToColor.bannerFaceBackground.color = c.banner_2;
            m_itemsToColor.bannerFaceBackground.SetDirty();
        }
        if (m_itemsToColor.bannerFaceForeground != null)
        {
            m_itemsToColor.bannerFaceForeground.color = c.banner_1;
            m_itemsToColor.bannerFaceForeground.SetDirty();
        }
        if (m_itemsToColor.bannerStripeBackground != null)
        {
            m_itemsToColor.bannerStripeBackground.color = c.banner_2;
            m_itemsToColor.bannerStripeBackground.SetDirty();
        }
        if (m_itemsToColor.bannerStripeForeground != null)
        {
            m_itemsToColor.bannerStripeForeground.color = c.banner_1;
            m_itemsToColor.bannerStripeForeground.SetDirty();
        }
        if (m_itemsToColor.bannerText != null)
        {
            m_itemsToColor.bannerText.color = c.bannerText;
            m_itemsToColor.bannerText.SetDirty();
        }

        if (m_itemsToColor.counterText != null)
        {
            m_itemsToColor.counterText.color = c.counterText;
            m_itemsToColor.counterText.SetDirty();
        }
        if (m_itemsToColor.counterBorder != null)
        {
            m_itemsToColor.counterBorder.color = c.counterBorder;
            m_itemsToColor.counterBorder.SetDirty();
        }
        if (m_itemsToColor.counterVolume != null)
        {
            m_itemsToColor.counterVolume.color = c.counterVolume;
            m_itemsToColor.counterVolume.SetDirty();
        }
        if (m_itemsToColor.counterPlate != null)
        {
            m_itemsToColor.counterPlate.color = c.counterPlate;
            m_itemsToColor.counterPlate.SetDirty();
        }

        if (m_itemsToColor.iconBorder != null)
        {
            m_itemsToColor.iconBorder.color = c.iconBorder;
            m_itemsToColor.iconBorder.SetDirty();
        }
        if (m_itemsToColor.iconVolume != null)
        {
            m_itemsToColor.iconVolume.color = c.iconVolume;
            m_itemsToColor.iconVolume.SetDirty();
        }
        if (m_itemsToColor.iconPlate != null)
        {
            m_itemsToColor.iconPlate.color = c.iconPlate;
            m_itemsToColor.iconPlate.SetDirty();
        }

        if (m_itemsToColor.cooldownBorder)
        {
            m_itemsToColor.cooldownBorder.color = c.cooldownBorder;
            m_itemsToColor.cooldownBorder.SetDirty();
        }
        if (m_itemsToColor.cooldownVolume)
        {
            m_itemsToColor.cooldownVolume.color = c.cooldownVolume;
            m_itemsToColor.cooldownVolume.SetDirty();
        }
        if (m_itemsToColor.cooldownPlate)
        {
            m_itemsToColor.cooldownPlate.color = c.cooldownPlate;
            m_itemsToColor.cooldownPlate.SetDirty();
        }
        if (m_itemsToColor.cooldownText)
        {
            m_itemsToColor.cooldownText.color = c.cooldownText;
            m_itemsToColor.cooldownText.SetDirty();
        }
        if (m_itemsToColor.cooldownShade)
        {
            m_itemsToColor.cooldownShade.color = c.cooldownShade;
            m_itemsToColor.cooldownShade.SetDirty();
        }
        // Colors the wheel sprites listed in the palette target set; null entries are skipped.
        foreach(UISprite wheelPiece in m_itemsToColor.wheelPieces)
        {
            if (wheelPiece)
            {
                wheelPiece.color = c.wheelPieces;
                wheelPiece.SetDirty();
            }
        }
        // Re-runs the wheel layout so slice alphas and visibility are reapplied after recoloring.
        SetCoolDownCount();

        if (m_itemsToColor.descriptionText != null)
        {
            m_itemsToColor.descriptionText.color = c.descriptionText;
            m_itemsToColor.descriptionText.SetDirty();
        }
        if (m_itemsToColor.descriptionBack != null)
        {
            m_itemsToColor.descriptionBack.color = c.descriptionBack;
            m_itemsToColor.descriptionBack.SetDirty();
        }
        #endregion
    }

    #region STATE MACHINE
    /// <summary>
    /// Runs the exit hook for the old state, stores the new one, then starts that state's clip.
    /// Null stops all animation instead.
    /// </summary>
    public void EnterCardState(CardState newState)
    {
        LeaveCardState();

        m_state = newState;

        switch (newState)
        {
            case CardState.Null:
                {
                    StopAnim();
                }
                break;
            case CardState.Idle:
                {
                    PlayAnim("Card-Turn-Idle");
                }
                break;
            case CardState.Turn:
                {
                    PlayAnim("Card-Turn");
                }
                break;
            case CardState.TurnLoop:
                {
                    // Switching the type to Open_TurnLoop also means the Turn completion check in
                    // UpdateCardState no longer matches.
                    SetType(CardType.Open_TurnLoop);
                    PlayAnim("Card-Turn-Loop");
                }
                break;
        }
    }
    void LeaveCardState()
    {
        switch (m_state)
        {
            case CardState.Null:
                {
                }
                break;
            case CardState.Idle:
                {
                }
                break;
            case CardState.Turn:
                {
                }
                break;
        }
    }

    /// <summary>
    /// Called from Update each frame with the frame time. Only Turn and TurnLoop have per-frame
    /// work.
    /// </summary>
    void UpdateCardState(float dt)
    {
        switch (m_state)
        {
            case CardState.Turn:
                {
                    // A Turn ends on its own only for Open_Trigger cards. It fires onEndTurnAnim
                    // once Card-Turn has stopped, then moves on to TurnLoop.
                    if (m_type == CardType.Open_Trigger)
                    {
                        if (!IsPlayingAnim("Card-Turn"))
                        {
                            onEndTurnAnim();
                            EnterCardState(CardState.TurnLoop);
                        }
                    }
                }
                break;
            case CardState.TurnLoop:
                {
                    if (m_loopTimer >= 0f)
                    {
                        // While any touch is held, the loop speeds up by the frame time every
                        // frame; releasing resets it to 2.
                        if (Input.touchCount > 0)
                        {
                            m_animation["Card-Turn-Loop"].speed += dt;
                        }
                        else
                        {
                            m_animation["Card-Turn-Loop"].speed = 2.0f;
                        }
                        // The timer drains at playback speed, so a 3-second budget lasts 1.5 real
                        // seconds at speed 2.
                        m_loopTimer -= dt * m_animation["Card-Turn-Loop"].speed;
                        // onEndTurnLoopAnim fires once: after this the timer is negative and the
                        // enclosing check skips further countdown.
                        if (m_loopTimer < 0f)
                        {
                            onEndTurnLoopAnim();
                        }
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Adds one copy unless the card already holds as many as the player's deck has of this element
    /// and card, then raises onDecCard whether or not the count changed.
    /// </summary>
    void EventTurnCycle()
    {
        if (m_cardInfo.count < PlayerProfile.gameData.deck.GetNumCards(m_cardInfo.actionPower.GetElement(), m_cardInfo.actionPower.GetCard()))
        {
            m_cardInfo.count++;
        }
        onDecCard();
    }
    #endregion

    #region HELPER METHODS
    /// <summary>
    /// Every clip started here plays at double speed. Without an Animation component the call does
    /// nothing.
    /// </summary>
    void PlayAnim(string name)
    {
        if (m_animation != null)
        {
            m_animation[name].speed = 2.0f;
            m_animation.Play(name);
        }
    }
    void StopAnim()
    {
        if (m_animation != null)
        {
            m_animation.Stop();
        }
    }
    /// <summary>
    /// Reports false when there is no Animation component, which would let a Turn end on the next
    /// frame.
    /// </summary>
    bool IsPlayingAnim(string name)
    {
        return m_animation != null ? m_animation.IsPlaying(name) : false;
    }
    /// <summary>
    /// Records the type and applies its entry behaviour. Open_FrontFake goes idle. Open_Trigger
    /// reports a click and then starts the turn. Picker_FrontFake hides the card's button. Other
    /// types only change m_type.
    /// </summary>
    void SetType(CardType type)
    {
        m_type = type;
        switch (type)
        {
            case CardType.Open_FrontFake:
                {
                    SetIdle();
                }
                break;
            case CardType.Open_Trigger:
                {
                    if (onCardClick != null)
                    {
                        onCardClick(this);
                    }
                    SetTurn();
                }
                break;
            case CardType.Picker_FrontFake:
                {
                    NGUITools.SetActive(m_selfButton.gameObject, false);
                }
                break;
        }
    }
    /// <summary>
    /// Reveals the card's first child, which Open_Chest setup hides, then plays the exit clip for
    /// index 0, 1 or 2. Any other index only reveals the child.
    /// </summary>
    public void PlayAnimOutOfChest(int index)
    {
        transform.GetChild(0).gameObject.SetActive(true);
        switch (index)
        {
            case 0:
                {
                    PlayAnim("Card-OutOfChest_C");
                }
                break;
            case 1:
                {
                    PlayAnim("Card-OutOfChest_B");
                }
                break;
            case 2:
                {
                    PlayAnim("Card-OutOfChest_A");
                }
                break;
        }
    }
    /// <summary>
    /// Reads the same first child that Open_Chest setup hides and PlayAnimOutOfChest shows again.
    /// </summary>
    public bool IsVisible()
    {
        return transform.GetChild(0).gameObject.activeSelf;
    }
    /// <summary>
    /// Prepares a placeholder card with an empty CardInfo and no new label; Open_FrontFake cards
    /// are also raised to panel depth 400.
    /// </summary>
    public void SetupCard(CardType type)
    {
        NGUITools.SetActive(m_newLabel.gameObject, false);
        m_cardInfo = new CardInfo(null, 0, 0);
        if (type == CardType.Open_FrontFake)
        {
            m_panel.depth = 400;
        }
        SetType(type);
    }
	/// <summary>
	/// Fills the card from info and then applies the type. loopCount sets how long TurnLoop runs,
	/// and coolDownDone chooses between the normal view and the cooldown overlay.
	/// </summary>
	public void SetupCard(CardInfo info, CardType type, int loopCount = 0, bool coolDownDone = true)
	{
        m_cardInfo = info;
        if (type == CardType.Open_Chest)
        {
            transform.GetChild(0).gameObject.SetActive(false);
            m_panel.depth = 400;
        }

        if (info.actionPower != null)
        {
            // The element palette is used only when the player owns copies and the cooldown is
            // done; otherwise the last, shared palette applies.
            SetColor((info.count > 0 && coolDownDone) ? m_cardColors[(int)info.actionPower.GetElement()] : m_cardColors[m_cardColors.Length-1]);
            m_icon.spriteName = m_iconNames[(int)info.actionPower.GetElement()];
            m_iconAnim.namePrefix = m_iconAnimNames[(int)info.actionPower.GetElement()];
            m_iconAnim.framesPerSecond = m_iconAnimTimes[(int)info.actionPower.GetElement()];
            m_icon.SetDirty();
            switch (info.actionPower.GetElement())
            {
                case Elemental.Fire:
                    {
                        m_portrait.mainTexture = GameColors.instance.m_cardTexturesFire[(int)info.actionPower.GetCard()];
                    }
                    break;
                case Elemental.Ice:
                    {
                        m_portrait.mainTexture = GameColors.instance.m_cardTexturesIce[(int)info.actionPower.GetCard()];
                    }
                    break;
                case Elemental.Magic:
                    {
                        m_portrait.mainTexture = GameColors.instance.m_cardTexturesMagic[(int)info.actionPower.GetCard()];
                    }
                    break;
            }
            m_name.text = Localization.Get("CardName_" + info.actionPower.GetCode());
            m_description.text = Localization.Get("CardDesc_" + info.actionPower.GetCode());
            // A card counts as new when its recorded usage is zero or less. The label appears only
            // on Deck cards the player actually owns.
            bool isNew = PlayerProfile.gameData.deck.GetUsageOfCards(info.actionPower.GetElement(), info.actionPower.GetCard()) <= 0;
            info.isNew = isNew;
            NGUITools.SetActive(m_newLabel.gameObject, type == CardType.Deck && isNew && info.count > 0);
            m_coolDownCount = info.actionPower.GetCooldown();
        }

        // This branch reads info.actionPower outside the null check above, so a card still on
        // cooldown must carry one.
        if (!coolDownDone)
        {
            int cd = info.actionPower.GetCooldown();
            int curr = info.actionPower.GetCurCooldown(ManagerGame.instance.m_currPlayerIndex);
            // A wait of more than one uses the plural text with the number inserted. The fill
            // ratio is remaining over total, so 2 of 4 gives 0.5.
            m_coolDownLabel.text = curr > 1 ? string.Format(Localization.Get("CardCooldown_Wait_plural"),curr): Localization.Get("CardCooldown_Wait");
            m_coolPercent =(float)curr /(float)cd;
        }
        NGUITools.SetActive(m_coolDownSet.gameObject, !coolDownDone);

        // A count of 3 shows "x3"; zero or less leaves the text empty and hides the label, which
        // also hides the count group through UpdateCounterVisibility.
        m_count.text = info.count > 0 ? "x" + Mathf.Max(0f, (float)info.count) : string.Empty;
        NGUITools.SetActive(m_count.gameObject, info.count > 0);
        
		// Loop time is one clip length for each loop after the first. With a 1.5-second clip,
		// loopCount 3 gives 3.0, while 0 or 1 gives 0, which ends TurnLoop on its first update.
		m_loopTimer = m_animation.GetClip("Card-Turn-Loop").length * Mathf.Max(0f, (float)(loopCount - 1));
		SetType(type);
    }
    /// <summary>
    /// Updates the stored count and its label, and plays a sound; unlike SetupCard it shows "x0"
    /// for zero rather than clearing the text.
    /// </summary>
    public void SetCardCount(int count)
    {
        m_cardInfo.count = count;
        m_count.text = "x" + count;
        ManagerSounds.Play("Arrow move");
    }
    public void SetIdle()
    {
        EnterCardState(CardState.Idle);
    }

    public void SetTurn()
    {
        EnterCardState(CardState.Turn);
    }

    /// <summary>
    /// Averages the container's four world corners to get its centre point.
    /// </summary>
    public Vector3 GetMyMiddle()
    {
        return 0.25f * (m_masterContainer.worldCorners[0] + m_masterContainer.worldCorners[1] + m_masterContainer.worldCorners[2] + m_masterContainer.worldCorners[3]);
    }
    #region DECK FX
    /// <summary>
    /// World distance from the panel centre that maps to an effect position of 1 on the curves
    /// below.
    /// </summary>
    float m_fxWidth = 4f;
    /// <summary>
    /// Curves evaluated at the card's effect position for slide, depth, scale and turn; the
    /// defaults map linearly from 0 to 1.
    /// </summary>
    public AnimationCurve m_cardPosition = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    public AnimationCurve m_cardDepth = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    public AnimationCurve m_cardScale = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    public AnimationCurve m_cardRotation = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
    /// <summary>
    /// For Deck cards, lays the card out on a curved strip by its slot distance from the panel
    /// centre. For picker cards, runs the counter pop started by PlayDecCounterAnim.
    /// </summary>
    private void LateUpdate()
    {
        if (m_type == CardType.Deck)
        {
            if (m_masterContainer.panel != null)
            {
                Vector3 leftChart = m_masterContainer.panel.worldCorners[0];
                Vector3 middleChart = 0.25f * (m_masterContainer.panel.worldCorners[0] + m_masterContainer.panel.worldCorners[1] + m_masterContainer.panel.worldCorners[2] + m_masterContainer.panel.worldCorners[3]);
                float chartDistToMiddle = Mathf.Abs(leftChart.x - middleChart.x);

                if (chartDistToMiddle > 0f)
                {
                    float MinScale = .75f;
                    float MaxScale = 1f;
                    float MinRotation = 0f;
                    float MaxRotation = 75f;

                    //fix rotation
                    if (Mathf.Abs(m_masterContainer.worldCorners[0].x - middleChart.x) > Mathf.Abs(m_masterContainer.worldCorners[2].x - middleChart.x))
                    {
                        // Reached when the card's left corner lies farther from the centre than
                        // its right corner, i.e. the card sits left of centre, so it turns the
                        // other way.
                        MaxRotation *= -1f;
                    }

                    Vector3 myMiddle = GetMyMiddle();
                    // Distance of the card centre from the panel centre as a fraction of half the
                    // panel width, clamped to between 0 and 1; only the centre-crossing check uses
                    // it.
                    float cardDistToMiddle = Mathf.Clamp(Mathf.Abs(myMiddle.x - middleChart.x) / Mathf.Abs(leftChart.x-middleChart.x), 0f, 1f);

                    // World position of this card's grid slot, from its deck index times the cell
                    // width.
                    Vector3 startXPos = m_masterContainer.panel.cachedTransform.TransformPoint(UIGridCards.m_cellWidth * (float)m_cardInfo.deckIndex, 0, 0);
                    // For example, a slot 2 world units from the centre gives 2 / 4 = 0.5. With
                    // the linear default curves, that scales the card to 0.875, turns it 37.5
                    // degrees, keeps it 2 units out and sets depth 0.5.
                    float fxSize = (Mathf.Abs((startXPos.x - middleChart.x)) / m_fxWidth);

                    m_masterContainer.transform.localScale = Vector3.Lerp(new Vector3(MaxScale, MaxScale, 1f),new Vector3(MinScale, MinScale, 1f),m_cardScale.Evaluate(fxSize));
                    m_masterContainer.transform.localRotation = Quaternion.Lerp(Quaternion.Euler(0f, MinRotation, 0f), Quaternion.Euler(0f, MaxRotation, 0f), m_cardRotation.Evaluate(fxSize));

                    // Re-places the card on the side of its slot, at a distance the position curve
                    // bends, so cards can bunch toward the edges.
                    startXPos.x = middleChart.x + (startXPos.x < middleChart.x ? -m_cardPosition.Evaluate(fxSize) : m_cardPosition.Evaluate(fxSize)) * m_fxWidth;
                    m_masterContainer.transform.localPosition = transform.InverseTransformPoint(new Vector3(startXPos.x, transform.position.y, m_cardDepth.Evaluate(fxSize)));

                    // Fires only on the frame the card crosses from 0.3 or more to below 0.3.
                    // m_lastDist starts at 0, so a card that begins centred does not fire until it
                    // leaves and returns.
                    if (cardDistToMiddle < 0.3f && m_lastDist >= 0.3f && OnDeckCenter != null) OnDeckCenter(this);
                    m_lastDist = cardDistToMiddle;
                }
            }
        }
        else if (m_type == CardType.Picker_FrontFake)
        {
            // A pending delay counts down, and the pop becomes active on the frame it drops below
            // zero; a delay of 0 starts it on the next frame.
            if (m_decAnimDelay >= 0)
            {
                m_decAnimDelay -= Time.deltaTime;
                if (m_decAnimDelay < 0)
                {
                    m_decAnimActive = true;
                }
            }
            if (m_decAnimActive)
            {
                // Eases the counter scale toward the target by a curve-given fraction each frame,
                // so it slows as it closes in.
                m_countSet.transform.localScale = Vector3.Lerp(m_countSet.transform.localScale, m_decAnimTgtScale, m_decAnimCurve.Evaluate(Time.deltaTime));
                if (Vector3.Distance(m_countSet.transform.localScale, m_decAnimTgtScale) < .01f)
                {
                    // Reaching scale 1 ends the pop. Reaching the enlarged target first reports
                    // the element, shows one copy fewer and sends the scale back to 1.
                    if (Vector3.Distance(m_decAnimTgtScale, Vector3.one) < .01f)
                    {
                        m_decAnimActive = false;
                    }
                    else
                    {
                        if (onCardPickerPlume != null)
                        {
                            onCardPickerPlume(m_cardInfo.actionPower.GetElement());
                        }
                        // Only the label drops by one; m_cardInfo.count stays as it was.
                        m_count.text = "x" + Mathf.Max(0f, (float)(m_cardInfo.count - 1));
                        NGUITools.SetActive(m_count.gameObject, m_cardInfo.count - 1 > 0);
                        m_decAnimTgtScale = Vector3.one;
                    }
                }
            }
        }
    }
    /// <summary>
    /// Previous centre distance fraction, kept for the crossing check in LateUpdate.
    /// </summary>
    float m_lastDist = 0f;
    /// <summary>
    /// Arms a counter pop: the scale grows to 1.5 after the delay, then returns to 1. Setting the
    /// active flag false restarts any pop already running.
    /// </summary>
    public void PlayDecCounterAnim(float delay = 0, CallbackCardPickerPlume callback = null)
    {
        onCardPickerPlume = callback;
        m_decAnimActive = false;
        m_decAnimTgtScale = Vector3.one * 1.5f;
        m_decAnimDelay = delay;
    }
    #endregion
    #endregion
    //Deck, Open
    #region BUTTON CALLBACKS
    public void ButtonPressSelf()
    {
		// Open_Chest and Deck cards report the press through onCardClick; other types ignore it.
		if (m_type == CardType.Deck)
        {
            if (onCardClick != null)
            {
                onCardClick(this);
            }
        }
		else if (m_type == CardType.Open_Chest)
		{
            if (onCardClick != null)
            {
                onCardClick(this);
            }
        }
    }
    #endregion
    #endregion
}

/// <summary>
/// Animation state of a card.
/// </summary>
public enum CardState
{
    /// <summary>
    /// Entering this state stops every animation on the card.
    /// </summary>
    Null,
    Idle,
    Turn,
    TurnLoop,
}
