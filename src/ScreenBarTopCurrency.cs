/*
 * Shows the token count and three seed counts in the top bar, each easing toward the profile value
 * so changes roll rather than jump. Start copies the current values so nothing counts up on first
 * show. Update then moves each displayed float toward its target and sets the Get Tokens button's
 * visibility and enabled state from the UI state. Seeds index 0, 1 and 2 feed the fire, ice and
 * magic labels.
 */
using UnityEngine;

public class ScreenBarTopCurrency : ScreenBase
{
	// To break job of increasing reward on GameOverScreen
	public static bool m_breakCount = false;

	[Header("ScreenBarTopCurrency:", order = 2)]
	public UIButton m_buttonGetTokens;
	public UILabel m_labelTokens;
	public UILabel m_labelMagic;
	public UILabel m_labelFire;
	public UILabel m_labelIce;
	public UISprite m_glyphTokens;
	public UISprite m_glyphMagic;
	public UISprite m_glyphFire;
	public UISprite m_glyphIce;
	public UIAnchorAnim m_anchorAnim;

	//volatile data
	private float m_tokensValue;
	private float m_magicValue;
	private float m_fireValue;
	private float m_iceValue;

    public void SetupBarTop(bool state)
    {
        m_anchorAnim.m_active = state;
	}

	private void Start()
	{
		m_tokensValue = Mathf.Max(0, PlayerProfile.gameData.pocket.tokens);
		m_magicValue = Mathf.Max(0, PlayerProfile.gameData.pocket.seeds[2]);
		m_fireValue = Mathf.Max(0, PlayerProfile.gameData.pocket.seeds[0]);
		m_iceValue = Mathf.Max(0, PlayerProfile.gameData.pocket.seeds[1]);
	}

	void Update()
	{
		int tokens = Mathf.Max(0, PlayerProfile.gameData.pocket.tokens);
		// Negative values show as 0. InterpolPoints runs only while the whole-number part of the
		// displayed value differs from the target.
		if(tokens != (int)m_tokensValue) m_tokensValue = g_Misc.InterpolPoints(m_tokensValue, tokens, 8.0f, Time.deltaTime, 1f);
		m_labelTokens.text = g_Misc.PointsToString((int)m_tokensValue);

		int magic = Mathf.Max(0, PlayerProfile.gameData.pocket.seeds[2]);
		// While the static m_breakCount is set, the three seed counters freeze at their displayed
		// values; tokens keep animating.
		if(magic != (int)m_magicValue && m_breakCount == false) m_magicValue = g_Misc.InterpolPoints(m_magicValue, magic, 8.0f, Time.deltaTime, 1f);
		m_labelMagic.text = g_Misc.PointsToString((int)m_magicValue);

		int fire = Mathf.Max(0, PlayerProfile.gameData.pocket.seeds[0]);
		if(fire != (int)m_fireValue && m_breakCount == false) m_fireValue = g_Misc.InterpolPoints(m_fireValue, fire, 8.0f, Time.deltaTime, 1f);
		m_labelFire.text = g_Misc.PointsToString((int)m_fireValue);

		int ice = Mathf.Max(0, PlayerProfile.gameData.pocket.seeds[1]);
		if(ice != (int)m_iceValue && m_breakCount == false) m_iceValue = g_Misc.InterpolPoints(m_iceValue, ice, 8.0f, Time.deltaTime, 1f);
		m_labelIce.text = g_Misc.PointsToString((int)m_iceValue);

		switch(ManagerUIMain.instance.GetCurrUIState())
		{
            // Menu-like states show and enable the button.
            case UIState.MainMenu:
            case UIState.MainMenuTutorial:
            case UIState.CardPicker:
            case UIState.EventList:
            case UIState.GetPacks:
                if (m_buttonGetTokens.isActiveAndEnabled == false)
                {
                    NGUITools.SetActive(m_buttonGetTokens.gameObject, true);
                }
                if (m_buttonGetTokens.isEnabled == false)
                {
                    m_buttonGetTokens.isEnabled = true;
                    m_buttonGetTokens.UpdateColor(true);
                }
                
                break;
			// The points counter hides and disables it. Any other state leaves visibility as it is
			// and only disables it.
			case UIState.PointsCounter:
				if(m_buttonGetTokens.isActiveAndEnabled == true)
				{
					NGUITools.SetActive(m_buttonGetTokens.gameObject, false);
				}

				if(m_buttonGetTokens.isEnabled == true)
				{
					m_buttonGetTokens.isEnabled = false;
					m_buttonGetTokens.UpdateColor(true);
				}
				break;
			default:
				if(m_buttonGetTokens.isEnabled == true)
				{
					m_buttonGetTokens.isEnabled = false;
					m_buttonGetTokens.UpdateColor(true);
				}
				break;
		}
	}

	/// <summary>
	/// Force addValue visually
	/// </summary>
	public void ForceAddValue(bool token, Elemental elem = Elemental.Fire)
	{
		// Adds one to a displayed value without touching the profile. Update keeps easing it
		// toward the profile value afterward, for seeds only while m_breakCount is clear.
		// Non-token calls other than Fire and Ice go to magic.
		if(token == true)
		{
			m_tokensValue+=1;
		}
		else
		{
			if(elem == Elemental.Fire)
			{
				m_fireValue += 1;
			}
			else if(elem == Elemental.Ice)
			{
				m_iceValue += 1;
			}
			else
			{
				m_magicValue += 1;
			}
		}
	}

	#region Events
	public void ButtonGetTokens()
	{
        // In the card picker the button does nothing once ScreenCardPicker.PlayerReady() is true.
        if (ManagerUIMain.instance.GetCurrUIState() == UIState.CardPicker)
        {
            if (ScreenCardPicker.PlayerReady() == true)
            {
                return;
            }
        }
		ManagerSounds.Play("Button click");
		ManagerUIMain.instance.EnterState(UIState.GetTokens);
	}
	#endregion
} //END OF CLASS
