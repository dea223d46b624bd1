/*
 * Shows the number of online PvP players on the start screen's PvP button each frame and opens the
 * PvP screen when pressed.
 */
using UnityEngine;

// CLASS Screen Start PVP /////////////////////////////////////////////////////////
public class ScreenStartPVP: ScreenBase {
    // VARIABLES AND PROPERTIES  ------------------------------------------------------------------
		public UILabel m_notificationsLabel;
        public UIButton          m_button;
        // -------------------------------------------------------------------------------------------
    void Start() {
    }
    //
    void Update() {
			// Polled every frame; the badge is hidden when no players are online.
			int notifications = PlayerProfile.gameData.GetNumOnlinePlayersPvP();
			m_notificationsLabel.text = notifications.ToString();
			NGUITools.SetActive(m_notificationsLabel.gameObject,notifications>0);
    }
    //
    public void ButtonPressed() {
        // At the PvP step of the tutorial, pressing the button also dismisses the helper box
        // before the PvP screen opens.
        if (ManagerTutorial.instance.GetCurStep() == TutorialStep.PVP && ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.PVP) {
            ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.None, WiseyState.Information);
        }

        ManagerSounds.Play("Button click", 0, 1, 0, 1);
        ManagerUIMain.instance.SetupPVP();
    }
}
