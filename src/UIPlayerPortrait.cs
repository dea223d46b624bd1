/*
 * Drives a player portrait widget, also in edit mode. Each LateUpdate pulls xp, available
 * level-ups, progress to the next level and the level from PlayerProfile. Each Update eases the
 * displayed xp, fill and notification count toward those targets and pushes them into labels and
 * the fill widget's anchor. The portrait uses the Facebook picture once it loads, else a
 * color-indexed default from GameColors. A scrolling, fading slider effect runs while the bar is
 * full, and LateUpdate also plays a sound on new level-ups and enables the button by UI state.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIPlayerPortrait : MonoBehaviour {

	// fill between 0f-1f
	[Header("Parameters:")]
	[Range(0f, 1f)]

	public float m_fill = 0.9f;
	/// <summary>
	/// m_xp, m_notifications and m_fill are overwritten from PlayerProfile in every LateUpdate, so
	/// inspector values only matter before the first one.
	/// </summary>
	public int m_xp = 8888888;
	public int m_notifications = 0;

	// extra
	public Color m_sliderFXColor = Color.white;
	public string m_playerName = string.Empty;
	public bool m_showXPBar = true;

	// set this parameter to zero to let the values change instantaneously, otherwise, they will change every frame interpolating between original and target values
	[Header("Animation (0 for no animation):")]

	public float m_speedXP = 0f;
	public float m_speedFill = 4f;
	public float m_notificationSpeed = 0f;
	public float m_sliderFXSpeed = 1f;
	public float m_sliderFXTiling = 0.25f;

	// Alpha and Offset curves
	public AnimationCurve m_sliderFXAlpha  = new AnimationCurve (new Keyframe (0f, 0f), new Keyframe (1f, 1f));
	public AnimationCurve m_sliderFXOffset = new AnimationCurve (new Keyframe (0f, 0f), new Keyframe (1f, 1f));

	[Header("Other Elements:")]
	public UITexture  m_portrait;
	[SerializeField]
	private UILabel   m_xpLabel;
	public UILabel    m_levelLabel;
	[SerializeField]
	private UIWidget  m_fillWidget;
	[SerializeField]
	private UILabel   m_notificationLabel;
	[SerializeField]
	private UITexture m_sliderFXtexture;
	[SerializeField]
	private UIWidget  m_xpBar;
	[SerializeField]
	private UILabel   m_playerNameLabel;

	/// <summary>
	/// Displayed values trailing the targets; Start seeds them from the targets so nothing animates
	/// on the first frame.
	/// </summary>
	private float     m_xpAnim;
	private float     m_fillAnim;
	private float     m_notificationAnim;
	private float     m_sliderFXAnim;
	private float     m_deltaAnim;

	void Start () {
		m_xpAnim 			= m_xp;
		m_fillAnim 			= m_fill;
		m_notificationAnim 	= m_notifications;
		m_originalTex2D 	= (Texture2D)m_portrait.mainTexture;
		m_portrait.mainTexture = m_originalTex2D;

		// Get fb data
		m_getFBPortrait = (PlayerProfile.gameData.info.GetFbUser() != null);
	}

	private Texture2D m_originalTex2D;
	private UIButton m_button;
	
	void Update () {
		m_deltaAnim = Time.deltaTime;

		SetPortraitRect();

		// Polls each frame until the Facebook picture is non-null, then assigns it once; with no
		// Facebook user the default is reassigned every frame, its index wrapped by modulo over
		// the color list.
		if (m_getFBPortrait) {
			// we ignore the button and we do get the portrait from Facebook
			var fbTexture = PlayerProfile.gameData.info.GetFbUser().GetPictureTex2D();
			if (fbTexture != null) {
				m_getFBPortrait = false;	// we already have it
				m_portrait.mainTexture = fbTexture;
			}
		} else if (PlayerProfile.gameData.info.GetFbUser() == null && GameColors.instance != null) {
			// set default portrait
			m_portrait.mainTexture = GameColors.instance.m_playerBoAndKikkiColors[PlayerProfile.gameData.info.gameColor % GameColors.instance.m_playerBoAndKikkiColors.Length].m_selectorTex;
		}

		m_playerNameLabel.text = m_playerName;

		// The name label and the xp label are mutually exclusive: a non-empty name hides the xp
		// text.
		NGUITools.SetActive(m_playerNameLabel.gameObject, m_playerName.Length > 0);
		NGUITools.SetActive(m_xpLabel.gameObject, m_playerName.Length <= 0);
		NGUITools.SetActive(m_xpBar.gameObject, m_showXPBar);

		if (Mathf.Approximately (m_speedXP, 0f)) {
			m_xpAnim 		= m_xp;
		} else {
			// Exponential ease: each frame closes deltaTime*speed of the gap, e.g. from 0 toward
			// 100 at speed 4 and dt 0.02 it adds 8, then 7.36; it snaps to the target once
			// approximately equal.
			m_xpAnim 		+= (m_xp - m_xpAnim) * m_deltaAnim * m_speedXP;
			if (Mathf.Approximately (m_xpAnim, m_xp)) {
				m_xpAnim 	= m_xp;
			}
		}

		if (Mathf.Approximately (m_speedFill, 0f)) {
			m_fillAnim   	= m_fill;
		} else {
			m_fillAnim 	 	+= (m_fill - m_fillAnim) * m_deltaAnim * m_speedFill;
			if (Mathf.Approximately (m_fillAnim, m_fill)) {
				m_fillAnim 	= m_fill;
			}
		}

		if (Mathf.Approximately (m_notificationSpeed, 0f)) {
			m_notificationLabel.text = m_notifications.ToString();
			NGUITools.SetActive(m_notificationLabel.gameObject, m_notifications != 0);
		} else {
			m_notificationAnim 	+= (m_notifications - m_notificationAnim) * m_deltaAnim * m_notificationSpeed;
			// With animation the label stays visible while the rounded value is non-zero, e.g.
			// falling from 3 to a target of 0 it shows until the value drops below 0.5.
			NGUITools.SetActive(m_notificationLabel.gameObject, (m_notifications != 0 || (m_notificationAnim >= 0.5f || m_notificationAnim <= -0.5f)));
			m_notificationLabel.text = Mathf.RoundToInt(m_notificationAnim).ToString();
		}

		// Update Animation
		if (m_fill >= 1f || Mathf.Approximately(m_fill, 1f)) {
			NGUITools.SetActive(m_sliderFXtexture.gameObject, true);
			m_sliderFXAnim += m_deltaAnim * m_sliderFXSpeed;
			// Wraps the phase back into 0..1 for either sign of m_sliderFXSpeed.
			if (m_sliderFXAnim < 0f) m_sliderFXAnim++;
			if (m_sliderFXAnim > 1f) m_sliderFXAnim--;

			// Set Alpha
			m_sliderFXtexture.color = new Color (m_sliderFXColor.r, m_sliderFXColor.g, m_sliderFXColor.b, 
			                                     m_sliderFXAlpha.Evaluate(Mathf.Lerp(
																			m_sliderFXAlpha.keys[0].time, 
																			m_sliderFXAlpha.keys[m_sliderFXAlpha.keys.Length-1].time, 
			                                                                m_sliderFXAnim)));

			// Set Offset
			m_sliderFXtexture.uvRect = new Rect (
				m_sliderFXOffset.Evaluate(Mathf.Lerp(
															m_sliderFXOffset.keys[0].time, 
															m_sliderFXOffset.keys[m_sliderFXOffset.keys.Length-1].time, 
			                                                                (1f-m_sliderFXAnim))), 0f, m_sliderFXTiling, 1f);

			// Alpha follows the phase across the alpha curve's first-to-last key times, while the
			// U offset uses 1 minus the phase on the offset curve with width m_sliderFXTiling;
			// SetDirty makes NGUI rebuild the widget.
			m_sliderFXtexture.SetDirty();
		} else {
			NGUITools.SetActive(m_sliderFXtexture.gameObject, false);
		}

		// Update Labels
		m_xpLabel.text = g_Misc.PointsToString(Mathf.RoundToInt(m_xpAnim));
		// The animated fill sets the right anchor's relative position, so 0.5 puts the bar's right
		// edge halfway.
		m_fillWidget.rightAnchor.relative = m_fillAnim;
		m_fillWidget.SetDirty();
	}

	void LateUpdate() {
		// Targets read here after Update are only displayed on the next frame.
		m_xp = PlayerProfile.gameData.info.xp;
		m_notifications = PlayerProfile.gameData.info.LevelUpsAvail();
		m_fill = PlayerProfile.gameData.info.GetAmountToNextPlayerLevelUp();
		m_levelLabel.text = (PlayerProfile.gameData.info.level + 1).ToString();

		// The sound plays only on an increase; prevLevelUpsAvail starts at 0, so the first
		// LateUpdate with any level-ups available plays it.
		if (m_notifications > prevLevelUpsAvail) {
			ManagerSounds.Play("Level up available");
		}
		prevLevelUpsAvail = m_notifications;

		// The first pass only fetches the button; from then on it is disabled in PointsCounter,
		// enabled in MainMenu, and left as is in other states.
		if (m_button == null) {
			m_button = this.GetComponent<UIButton>();
		} else if (ManagerUIMain.instance != null) {
			switch (ManagerUIMain.instance.GetCurrUIState()) {
				case UIState.PointsCounter:
				if (m_button.isEnabled) {
					m_button.isEnabled = false;
					m_button.UpdateColor(true);
				}
				break;
				case UIState.MainMenu:
				if (!m_button.isEnabled) {
					m_button.isEnabled = true;
					m_button.UpdateColor(true);
				}
				break;
			}
		}
	}

	

	// show portrait as aspect fill instead of stretch
	private void SetPortraitRect() {
		// Crops UVs to fill the widget: a 200x100 widget gives ratio 0.5 and rect (0, 0.25, 1,
		// 0.5), the middle half of the texture vertically.
		bool isLandscape = m_portrait.height <= m_portrait.width;
		float ratio = isLandscape ? (float)m_portrait.height / (float)m_portrait.width : (float)m_portrait.width / (float)m_portrait.height;
		m_portrait.uvRect = new Rect(
			isLandscape ? 0.0f : (1f-ratio) * 0.5f, 
			isLandscape ? (1f-ratio) * 0.5f : 0f,
			isLandscape ? 1f : ratio,
			isLandscape ? ratio : 1f
			);
	}

	private int prevLevelUpsAvail;
	private bool m_getFBPortrait;
}
