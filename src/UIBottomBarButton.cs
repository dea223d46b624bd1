/*
 * Drives the visuals of a bottom-bar button: a countdown timer label, a counter label with an
 * optional "new" label, and an icon whose sprite, background color and animation rate come from
 * one index into parallel arrays. The property setters push each change to the widgets straight
 * away. Setting the timer rewrites the timer label, setting the counter refreshes label
 * visibility, and setting the color index reapplies the icon. Start applies visibility first and
 * then reads the framerate back from the animation component, replacing the serialized value. The
 * component also runs in edit mode.
 */
using UnityEngine;

using System;

[ExecuteInEditMode]
public class UIBottomBarButton : MonoBehaviour {
	[HeaderAttribute("Elements:")]
	[SerializeField]
	private UILabel		m_counterLabel;
	public UILabel		m_counterChestNotification;
	[SerializeField] 
	private UILabel		m_newLabel;
	[SerializeField]
	private UILabel		m_timerLabel;
	public UIButton		m_button;
	public UISprite		m_icon;
	public UISpriteAnimation	m_iconAnim;
	public UISprite		m_iconStatic;
	public Transform	m_iconCards;
	[HeaderAttribute("Data:")]
	public Color[]		m_backgroundColors;
	public string[]		m_animSprites;
	public int[]		m_animSpritesFramerate;
	
	
	[HeaderAttribute("Parameters:")]
	[SerializeField]
	private float		_timer = 0;
	[SerializeField]
	private string		_counter = "88";
	[SerializeField]
	private int			_framerate = 12;
	[SerializeField]
	private int			_color = 4;
	[HideInInspector]
	public bool			m_showNewLabel;
	
	
	public float m_timer { get { return _timer; } set { _timer = value; SetTimerVisibility(); }}
	/// <summary>
	/// Whole hours in the timer; for example, 3725 seconds gives 1.
	/// </summary>
	public float m_hours { get { return Mathf.Floor(_timer / (60.0f*60.0f)); }}
	/// <summary>
	/// Minutes left after the whole hours: floor(3725/60) = 62, minus 1*60, gives 2.
	/// </summary>
	public float m_minutes { get { return Mathf.Floor(_timer / 60.0f) - m_hours * 60.0f; }}
	/// <summary>
	/// Seconds left after the hours and minutes, keeping any fraction: 3725.4 - 2*60 - 1*3600 =
	/// 5.4.
	/// </summary>
	public float m_seconds { get { return (_timer) - m_minutes * 60.0f - m_hours * 60.0f * 60.0f; }}
	public string m_counter { get { return _counter; } set { _counter = value; SetVisibility(); }}
	public int m_framerate { get { return _framerate; } set { _framerate = value; if (m_iconAnim != null) m_iconAnim.framesPerSecond = _framerate; }}
	public int m_color { get { return _color; } set { _color = value; SetIcon(_color); }}
	
	
	/////
	// 
	// GENERAL
	/////
	void Start() {
		
		SetVisibility();
		
		if (m_iconAnim != null)
			_framerate = m_iconAnim.framesPerSecond;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	
	/////
	//
	// Main functions
	//
	/////
	public void SetTimerVisibility () {
		
		if (m_timerLabel == null)
			return;
		
		// The label shows only for a strictly positive timer; Approximately also hides tiny values
		// close to zero.
		NGUITools.SetActive(m_timerLabel.gameObject, _timer >= 0 && !Mathf.Approximately(_timer, 0));
		
		// The format depends on magnitude: one hour or more shows hours and minutes, one minute or
		// more shows minutes and seconds, and anything else shows floored seconds only.
		if (_timer >= 3600.0f) {
			m_timerLabel.text = string.Format(Localization.Get("Timer_HoursShort"), (int) m_hours, (int) m_minutes);
			return;
		}
		
		if (_timer >= 60.0f) {
			m_timerLabel.text = string.Format(Localization.Get("Timer_Minutes"), (int) m_minutes, (int) m_seconds);
			return;
		}
		
		m_timerLabel.text = string.Format(Localization.Get("Timer_Seconds"), Mathf.Floor(m_seconds));
	}
	
	public void SetVisibility () {
		
		if (m_newLabel != null)
			NGUITools.SetActive(m_newLabel.gameObject, m_showNewLabel);
		
		if (m_counterLabel != null) {
			// A null or empty counter hides the label entirely; UIButtonChat clears it this way.
			if (string.IsNullOrEmpty(_counter)) {
				NGUITools.SetActive(m_counterLabel.gameObject, false);
			} else {
				NGUITools.SetActive(m_counterLabel.gameObject, true);
				// Only a real text change triggers work: every child widget, inactive ones
				// included, is marked dirty and re-anchored so that it follows the new label size.
				if (m_counterLabel.text != _counter) {
					m_counterLabel.text = _counter;
					foreach (UIWidget w in m_counterLabel.GetComponentsInChildren<UIWidget>(true)) {
						w.SetDirty();
						w.UpdateAnchors();
					}
				}
			}
		}
	}
	
	
	/////
	// SPRITES
	/////
	[ContextMenu("Set Icon")]
	public void SetIcon () {
		SetIcon(_color);
	}
	
	public void SetIcon (Elemental elem) {
		SetIcon((int) elem);
	}
	
	/// <summary>
	/// The index selects from each array independently. A short array logs an error only for its
	/// own part, and the other parts are still applied. An empty sprite entry leaves the current
	/// sprite as it is.
	/// </summary>
	public void SetIcon (int elem) {
		
		if (m_iconAnim != null && m_animSprites != null) {
			if (m_animSprites.Length > elem) {
				if (!string.IsNullOrEmpty(m_animSprites[elem]))
					m_iconAnim.namePrefix = m_animSprites[elem];
			} else Console.LogError("UIBottomBarButton '" + name + "': vale " + elem + " is out of range for the set sprite anim name prefixes.");
		}
		
		if (m_iconStatic != null && m_animSprites != null) {
			if (m_animSprites.Length > elem) {
				if (!string.IsNullOrEmpty(m_animSprites[elem]))
					m_iconStatic.spriteName = m_animSprites[elem];
			} else Console.LogError("UIBottomBarButton '" + name + "': vale " + elem + " is out of range for the set sprite anim name prefixes.");
		}
		
		if (m_backgroundColors != null) {
			if (m_backgroundColors.Length > elem) {
				if (m_icon != null) {
					m_icon.color = m_backgroundColors[elem];
					// When the cards transform is set, the index of Elemental.NONE shows the
					// animated icon and hides the cards, and any other index does the reverse.
					if (m_iconCards != null) {
						NGUITools.SetActive(m_iconAnim.gameObject, elem == (int)Elemental.NONE);
						NGUITools.SetActive(m_iconCards.gameObject, !(elem == (int)Elemental.NONE));
					}
				}
			} else Console.LogError("UIBottomBarButton '" + name + "': vale " + elem + " is out of range for the set colors.");
		}
		
		if (m_animSpritesFramerate != null) {
			if (m_animSpritesFramerate.Length > elem) {
				if (m_iconAnim != null)
					m_iconAnim.framesPerSecond = m_animSpritesFramerate[elem];
			} else Console.LogError("UIBottomBarButton '" + name + "': vale " + elem + " is out of range for the set sprite anim framerates.");
		}
	}
}
