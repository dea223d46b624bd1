/*
 * Seed slot screen for one garden side. Each frame it refreshes the seed button's state and, if a
 * collect was requested, sends one collect call to the server. On success it stores the returned
 * pocket and garden and opens the collect view. Button presses and the confirmation dialog only
 * set flags, and Update makes the actual call. The flower shown follows the plant screen's plant
 * event for the matching side.
 */
using UnityEngine;
using System;

public class ScreenStartSeeds : ScreenBase
{

    [SerializeField]
    public ScreenElementSide m_slotSide;

    [Header("Button:", order = 2)]
    [SerializeField]
    public UIButtonSeed m_button;

    /// <summary>
    /// Set by ButtonCollect or the dialog callback, and cleared in Update before the call, so each
    /// request sends exactly one server call.
    /// </summary>
    private bool m_collectSeedRequest = false;
    /// <summary>
    /// True when collecting early by paying tokens; sent to the server with the request.
    /// </summary>
    private bool m_collectSeedToken = false;

    void Start()
    {
        // Shows the seed type already planted in this slot at start, and again whenever the plant
        // screen fires for this side.
        ManagerUIMain.instance.m_screenSeedPlant.onButtonPlantClick += UpdatePlantedFlowerType;
        UpdatePlantedFlowerType(m_slotSide);
    }

    void Update()
    {
        m_button.UpdateSeedStates(m_slotSide);
        if (m_collectSeedRequest)
        {
            m_collectSeedRequest = false;
            // The slot is sent one-based: a side with value 0 goes out as slot 1.
            ManagerNetwork.instance.m_clientPlayerProfile.PlayerCollectSeeds(PlayerProfile.gameData.login.id, PlayerProfile.gameData.login.passcode, (int)m_slotSide + 1, m_collectSeedToken, (int collectedSeedsCount, Elemental collectedSeedsType, Pocket pocket, Garden garden) =>
            {
                ScreenBarTopCurrency.m_breakCount = true;
                PlayerProfile.gameData.pocket = pocket;
                PlayerProfile.gameData.garden = garden;
                ManagerUIMain.instance.SetupCollectSeeds(collectedSeedsCount, collectedSeedsType);
            }, (string errorCode) =>
            {
                // On failure the error is logged and the screen closes.
                Console.LogError("Player Collect Seed Error!: " + errorCode);
                ButtonCloseClick();
            },3,string.Empty);
        }
    }

    private void UpdatePlantedFlowerType(ScreenElementSide side)
    {
        if (side == m_slotSide)
        {
            m_button.m_flower.SetElemental(PlayerProfile.gameData.garden.seedType[(int)m_slotSide]);
        }
    }

    public void ButtonCollect()
    {
        // Both flags are cleared first, so any request still pending from an earlier press is
        // dropped.
        m_collectSeedToken = false;
        m_collectSeedRequest = false;

        if (m_button.m_state == UIButtonSeed.UIButtonSeedStates.PlantASeed)
        {
            ManagerUIMain.instance.SetupSeedsPlant(m_slotSide);
        }
        else if (m_button.m_state == UIButtonSeed.UIButtonSeedStates.CollectNow)
        {
            ManagerUIMain.instance.ShowDialogGeneric(DialogType.Confirmation,
               Localization.Get("Start_Seeds_CollectNow"),
               string.Format (Localization.Get ("SeedsPlant_DialogCollectNow"), Localization.Get("General_Qt_Token_single")),
               (bool yes) =>
               {
                    if (yes)
                   {
                       // The paid collect is sent only if the player holds at least the get-now
                       // token price; otherwise no request is made and the token purchase state
                       // opens.
                       m_collectSeedToken = PlayerProfile.gameData.pocket.tokens >= PlayerProfile.gameData.prices.plantTokensGetNow;
                        m_collectSeedRequest = m_collectSeedToken;
                        if (!m_collectSeedToken)
                       {
                           ManagerUIMain.instance.EnterState(UIState.GetTokens);
                       }	
                   }},
               false);
        }
        else
        {
            // Any other button state collects at once without spending tokens.
            m_collectSeedRequest = true;
        }
    }

    public void ButtonPlant()
    {
        Console.Log("ScreenStartSeeds.ButtonPlant() called by " + name + ".");
        ManagerUIMain.instance.EnterState(UIState.SeedsPlant);
    }

}
