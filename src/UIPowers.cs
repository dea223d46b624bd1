/*
 * Controls the per-element power button windows and the power selector that each one opens.
 * ShowPowerButtons enables or disables each element's button from the current player's power lock,
 * then shows every window. ButtonPowerSelect toggles the selector for an element and remembers it
 * in m_currElementalIndex. HidePowerButtons hides everything and forgets the selection. Both
 * arrays are indexed by the element's integer value, so they need one entry per Elemental value,
 * in enum order.
 */
using UnityEngine;

public class UIPowers : MonoBehaviour
{
    public UIWindow[] m_windowPowerButtons = new UIWindow[System.Enum.GetNames(typeof(Elemental)).Length];

    public UIPowerSelector[] m_powerSelectors = new UIPowerSelector[System.Enum.GetNames(typeof(Elemental)).Length];

    /// <summary>
    /// -1 means no selector is open; otherwise it holds the integer value of the open element.
    /// </summary>
    int m_currElementalIndex = -1;

    public void ShowPowerButtons()
    {
        ControlPlayer player = ManagerGame.instance.GetCurrPlayer();

        for (int i = 0; i < System.Enum.GetNames(typeof(Elemental)).Length; i++)
        {
            // A locked element gets a disabled, non-clickable button, and its label is reset to
            // the element name with Powers on a second line.
            if (player.CheckPowerLock((Elemental)i))
            {
                if (m_windowPowerButtons[i].GetComponentInChildren<UIButton>() != null)
                {
                    m_windowPowerButtons[i].GetComponentInChildren<UIButton>().enabled = false;
                    m_windowPowerButtons[i].GetComponentInChildren<UIButton>().SetState(UIButtonColor.State.Disabled, true);
                    m_windowPowerButtons[i].GetComponentInChildren<UIButton>().GetComponentInChildren<UILabel>().text = (Elemental)i + "\nPowers";
                }
            }
            else if (m_windowPowerButtons[i].GetComponentInChildren<UIButton>() != null)
            {
                m_windowPowerButtons[i].GetComponentInChildren<UIButton>().enabled = true;
                m_windowPowerButtons[i].GetComponentInChildren<UIButton>().SetState(UIButtonColor.State.Normal, true);
            }
            
            // Every window is shown, whether or not its element is locked.
            m_windowPowerButtons[i].ShowWindow();
        }
    }

    public void HidePowerButtons()
    {
        m_currElementalIndex = -1;
        for (int i = 0; i < System.Enum.GetNames(typeof(Elemental)).Length; i++)
        {
            if (m_windowPowerButtons[i].isActiveAndEnabled)
            {
                if (m_windowPowerButtons[i].GetComponentInChildren<UIButton>() != null)
                {
                    m_windowPowerButtons[i].GetComponentInChildren<UIButton>().GetComponentInChildren<UILabel>().text = (Elemental)i + "\nPowers";
                }

                m_windowPowerButtons[i].HideWindow();
            }

            if (m_powerSelectors[i].isActiveAndEnabled)
            {
                m_powerSelectors[i].m_window.HideWindow();
            }
        }
    }

    public void ButtonPowerSelect(Elemental element)
    {
        // Outside the in-game UI state, a press is ignored entirely.
        if (ManagerUIMain.instance.GetCurrUIState() != UIState.InGame)
        {
            return;
        }

        m_windowPowerButtons[(int)element].GetComponentInChildren<UIButton>().GetComponentInChildren<UILabel>().text = element + "\nPowers";

        // Pressing the element that is already open toggles it off and sets the player's power
        // mode back to None.
        if (m_currElementalIndex == (int)element)
        {
            ManagerGame.instance.SetPlayerPowerMode(PowerType.None);
            // Also cleared when the power buttons hide.
            m_currElementalIndex = -1;
        }
        else
        {
            m_currElementalIndex = (int)element;
            // Counts are refreshed before the window opens so the buttons match the current deck,
            // and the game manager's UI block is switched on at the same time.
            m_powerSelectors[(int)element].UpdateSelector();

            ManagerGame.instance.SetUIBlock(true);
            m_powerSelectors[(int)element].m_window.ShowWindow(true);
        }
    }
}
