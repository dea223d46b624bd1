/*
 * Shows one close button while a power is being aimed; pressing it reopens the card selector for
 * that power's element and cancels the power mode and its HUD label.
 */
using UnityEngine;

public class ScreenBarBottomClosePower : ScreenBase
{
    [Header("ScreenBarBottomClosePower:", order = 2)]
	public UIBottomBarButton m_closeButton;

    //volatile data
    private bool m_buttonEnable = true;

	private void Start()
	{
        m_closeButton.m_color = 4;
	}

    protected override void OnEnable()
	{
        SetupBarBottomClosePower();
    }
		
	public void SetupBarBottomClosePower()
	{
		m_closeButton.m_counter = string.Empty;

		NGUITools.SetActive(m_closeButton.gameObject, true);

        // Re-armed on every enable, so ButtonClose acts once per showing even if tapped again.
        m_buttonEnable = true;        
	}

	#region events
	public void ButtonClose()
	{
		if(m_buttonEnable == true)
		{
			m_buttonEnable = false;
			ManagerSounds.Play("Button close");

            // The element is read before SetPlayerPowerMode clears the active power mode.
            Elemental elem = ((ControlPlayerHuman)ManagerGame.instance.m_singlePlayer).GetActivePowerMode().GetElement();
            ManagerUIMain.instance.ShowCardSelector(elem, false, SelectorType.InGame);
            ManagerGame.instance.m_singlePlayer.UnfocusCardAnimation();
			ManagerGame.instance.SetPlayerPowerMode(PowerType.None);
			ManagerGame.instance.m_managerHUD.CancelPowerLabel();
		}
	}
	#endregion
} //END OF CLASS
