/*
 * Shows or hides the power windows every frame from the game manager's current player and game
 * state, and handles two button callbacks that open the dialog or close it and return to the main
 * menu.
 */
using UnityEngine;

public class TestUI : MonoBehaviour
{
    public UIWindow m_windowDialog;
    public UIWindow m_windowDialogOnline;
    public UIWindow m_windowPowerButtons;
    public UIWindow m_windowPowerSelect;
    public UIWindow m_windowEsc;

	// Use this for initialization
	void Start ()
    {
	
	}
	
	// Update is called once per frame
	void Update ()
    {
        // For a human player the power buttons window is shown only during GameState.PlayerTurn;
        // in any other state both power windows are hidden.
        if (ManagerGame.instance.m_players[ManagerGame.instance.m_currPlayerIndex] is ControlPlayerHuman)
        {
            if (ManagerGame.instance.m_gameState == GameState.PlayerTurn)
            {
                m_windowPowerButtons.ShowWindow(false);
            }
            else
            {
                if (m_windowPowerButtons.isActiveAndEnabled)
                {
                    m_windowPowerButtons.HideWindow(false);
                }
                if (m_windowPowerSelect.isActiveAndEnabled)
                {
                    m_windowPowerSelect.HideWindow(false);
                }
            }
        }
        else if (!(ManagerGame.instance.m_players[ManagerGame.instance.m_currPlayerIndex] is ControlPlayerHuman))
        {
            // For a non-human player both power windows are hidden, with HideWindow called only on
            // windows that are still active.
            if (m_windowPowerButtons.isActiveAndEnabled)
            {
                m_windowPowerButtons.HideWindow(false);
            }
            if (m_windowPowerSelect.isActiveAndEnabled)
            {
                m_windowPowerSelect.HideWindow(false);
            }
        }
    }

    public void ButtonWindowBackground()
    {
        m_windowDialog.ShowWindow(true);
    }

    public void ButtonWindowEsc()
    {
        m_windowDialog.HideWindow(false);
        m_windowEsc.HideWindow(false);
        ManagerUIMain.instance.EnterState(UIState.MainMenu);
    }
}
