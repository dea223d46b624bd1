/*
 * Screen showing a player portrait; its level-up button plays a click sound and opens the player
 * profile state.
 */
using UnityEngine;

public class ScreenStartPlayer : ScreenBase
{

    [Header("Elements:", order = 2)]
    public UIPlayerPortrait m_uiPlayerPortrait;

    void Update()
    {
    }

    public void ButtonLevelUp()
    {
        ManagerSounds.Play("Button click");
        ManagerUIMain.instance.EnterState(UIState.PlayerProfile);
    }

}
