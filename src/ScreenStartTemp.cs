/*
 * Start screen with buttons for tokens, settings, level select and card packs. The token, settings
 * and pack handlers each switch the main UI state, and the cup handler opens the level selector
 * window.
 */
using UnityEngine;

public class ScreenStartTemp : ScreenBase
{

    [Header("ScreenStartTemp:", order = 2)]
    public UIButton m_buttonBuyTokens;
    public UIButton m_buttonSettings;
    public UIButton m_buttonVase1;
    public UIButton m_buttonVase2;
    public UIButton m_buttonSpecialEvent;
    public UIButton m_buttonProfile;
    public UIButton m_buttonClan;
    public UIButton m_buttonCup;
    public UIButton m_buttonCardTypeFire;
    public UIButton m_buttonCardTypeIce;
    public UIButton m_buttonCardTypeMagic;
    public UIButton m_buttonBuyCards;

    public void ButtonBuyTokens()
    {
        ManagerUIMain.instance.EnterState(UIState.GetTokens);
    }

    public void ButtonSettings()
    {
        ManagerUIMain.instance.EnterState(UIState.Settings);
    }

    public void ButtonVase1()
    {
        Console.Log("ButtonVase1();");
    }

    public void ButtonVase2()
    {
        Console.Log("ButtonVase2();");
    }

    public void ButtonSpecialEvent()
    {
        Console.Log("ButtonSpecialEvent();");
    }

    public void ButtonProfile()
    {
        Console.Log("ButtonProfile();");
    }

    public void ButtonClan()
    {
        Console.Log("ButtonClan();");
    }

    public void ButtonCup()
    {
        // The cup button opens the level selector window directly instead of changing the UI
        // state.
        ManagerUIMain.instance.m_windowLevelSelect.ShowLevelSelector();
    }

    public void ButtonCardTypeFire()
    {
    }

    public void ButtonCardTypeIce()
    {
    }

    public void ButtonCardTypeMagic()
    {
    }

    public void ButtonBuyCards()
    {
        ManagerUIMain.instance.EnterState(UIState.GetPacks);
    }

    public void ButtonOpenPacks()
    {
        // Not tied to any of the button fields above; it enters the debug pack-opening state.
        ManagerUIMain.instance.EnterState(UIState.OpenPacksDebug);
    }
}
