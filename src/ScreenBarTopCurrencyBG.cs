/*
 * Shows and enables the settings button in the main menu and card picker, hides it during the
 * points counter, and only disables it elsewhere, checking each frame.
 */
using UnityEngine;

public class ScreenBarTopCurrencyBG : ScreenBase
{
	[Header("ScreenBarTopCurrencyBG:", order = 2)]
	public UIButton m_buttonSettings;

	void Update()
	{
		switch(ManagerUIMain.instance.GetCurrUIState())
		{
			case UIState.MainMenu:
            case UIState.MainMenuTutorial:
			case UIState.CardPicker:
				if(m_buttonSettings.isActiveAndEnabled == false)
				{
					NGUITools.SetActive(m_buttonSettings.gameObject, true);
				}

				if(m_buttonSettings.isEnabled == false)
				{
					m_buttonSettings.isEnabled = true;
					m_buttonSettings.UpdateColor(true);
				}
				break;
			// Here the button is hidden, but its enabled flag is left unchanged.
			case UIState.PointsCounter:
				if(m_buttonSettings.isActiveAndEnabled == true)
				{
					NGUITools.SetActive(m_buttonSettings.gameObject, false);
				}
				break;
			default:
				if(m_buttonSettings.isEnabled == true)
				{
					m_buttonSettings.isEnabled = false;
					m_buttonSettings.UpdateColor(true);
				}
				break;
		}
	}

	#region Events
	public void ButtonSettings()
    {
        // Once the card picker player is ready, settings cannot be opened.
        if (ManagerUIMain.instance.GetCurrUIState() == UIState.CardPicker)
        {
            if (ScreenCardPicker.PlayerReady() == true)
            {
                return;
            }
        }
        ManagerSounds.Play("Button click");
		ManagerUIMain.instance.SetupSettings();
	}
	#endregion
} //END OF CLASS
