/*
 * Runs a chat toggle button through its UIBottomBarButton color index: the WIND index is the
 * normal look and the NONE index is the close look. SetupButtonChat hides the button until the
 * tutorial is past the Menu5 step, and Update reveals it once the window's show counter is
 * positive. ButtonChat toggles the chat window during gameplay and swaps the icon.
 */
using UnityEngine;


public class UIButtonChat : ScreenBase {
	[HeaderAttribute("ButtonChat:", order = 2)]
	public UIBottomBarButton	m_chatButton;

	bool	m_showChatButton;
	int		m_closeColor = (int)Elemental.NONE;
	int		m_skill1Color = (int)Elemental.WIND;

	/////
	//
	// SCREENBASE INHERITED
	//
	/////
	private void Awake () {
		m_chatButton.m_color = m_skill1Color;
		m_chatButton.m_counter = string.Empty;
	}
	
	public void SetupButtonChat (BarState state) {
		ResetChatButtonSprite();
		// The flag stays true only until Update has activated the button once.
		m_showChatButton = ManagerTutorial.instance.GetCurStepIndex() > (int)TutorialStep.Menu5;
		if (!m_showChatButton)
			NGUITools.SetActive(m_chatButton.gameObject, false);
		
		// The button is made clickable but forced into the Disabled visual state, with an
		// immediate color refresh.
		if (m_showChatButton && !m_chatButton.m_button.isEnabled) {
			m_chatButton.m_button.isEnabled = true;
			m_chatButton.m_button.SetState(UIButtonColor.State.Disabled, true);
			m_chatButton.m_button.UpdateColor(true);
		}
	}
	
	/////
	//
	// MAIN FUNCTIONS
	//
	/////
	void OnDisable () {}
	
	void Update() {
		// Clearing the flag makes this activation happen only once.
		if (m_uiWindow.m_currShowCounter > 0 && m_showChatButton) {
			m_showChatButton = false;
			NGUITools.SetActive(m_chatButton.gameObject, true);
		}
	}
	
	
	/////
	//
	// CALLBACKS
	//
	/////
	public void ButtonChat () {
		bool show = (
			(
				ManagerTutorial.instance.GetCurInGameStep() != TutorialInGameStep.UsePower
				&& ManagerTutorial.instance.GetCurInGameStep() != TutorialInGameStep.Timer
			) && ManagerGame.instance.m_gameState != GameState.None
			  && ManagerGame.instance.m_gameState != GameState.Wait
			  && ManagerUIMain.instance.GetCurrUIState() == UIState.InGame
		);
		
		if (show) {
			// A true result resets the icon and plays the close sound; false switches the icon to
			// the close index.
			if (ManagerUIMain.instance.m_managerHUD.SetupChatWindow()) {
				ResetChatButtonSprite();
				ManagerSounds.Play("Button close");
			} else {
				m_chatButton.m_color = m_closeColor;
				ManagerSounds.Play("Button click");
			}
		}
	}
	
	
	/////
	//
	// AUXILIAR
	//
	/////
	public void ResetChatButtonSprite () {
		m_chatButton.m_color = m_skill1Color;
	}
}
