/*
 * Runs the bottom bar's cards and chest buttons in two modes, Menu and InGame. EnterBarState
 * decides which buttons may appear and how the cards button looks. Showing them waits for Update,
 * which activates them once the window's show counter is positive. Update also watches the UI
 * state and switches mode when the game starts or ends, animates the keys counter in the menu, and
 * in game blocks the cards button while input is busy. ButtonCards opens the card picker from the
 * menu or the card selector in game; OpenChestButton chooses between opening the chest, a
 * not-enough-keys notice and a token prompt.
 */
using UnityEngine;

public class ScreenBarBottom : ScreenBase
{
	/// <summary>
	/// OnEnable picks a mode only while this equals None, so later enables keep the current mode.
	/// </summary>
	private BarState m_state;

	[Header("ScreenBarBottom:", order = 2)]
	public UIBottomBarButton m_chestButton;
	public UIBottomBarButton m_cardsButton;

	//volatile data
	private bool m_showCardsButton;
	/// <summary>
	/// This flag and m_showCardsButton mean a button is waiting to be shown. Update activates it
	/// once the window's show counter is positive and clears the flag, so it happens once per mode
	/// entry.
	/// </summary>
	private bool m_showChestButton;
	private bool m_chatButtonEnable = true;
	/// <summary>
	/// Gates ButtonCards. It is set from the cards visibility on entering Menu and recomputed every
	/// InGame frame from the input-busy test.
	/// </summary>
	private bool m_cardsButtonEnable = true;
	/// <summary>
	/// Colour indices for the cards button; UpdateButtonSprite toggles it between m_skill1Color (3)
	/// and m_closeColor (4).
	/// </summary>
	private int m_closeColor = 4;
	private int m_skill1Color = 3;
	private int m_skill2Color = 2;
	private int m_skill3Color = 1;
	private int m_skill4Color;
	/// <summary>
	/// Displayed key count, eased toward the pocket value in Update so the counter rolls instead of
	/// jumping.
	/// </summary>
	private float m_keysValue;

	private void Awake()
	{
		m_cardsButton.m_color = m_skill1Color;
	}

	/// <summary>
	/// Does not call the base OnEnable, so ScreenBase's panel activation is not run for this bar.
	/// The new label and the cards counter are refreshed only here, on each enable, not per frame.
	/// </summary>
	protected override void OnEnable()
	{
		if(m_state == BarState.None)
		{
			SetupBarBottom((ManagerUIMain.instance.GetCurrUIState() == UIState.InGame) ? BarState.InGame : BarState.Menu);
		}

		UpdateNewLabel();
		UpdateCardsCount();
	}

	public void SetupBarBottom(BarState state)
	{
		EnterBarState(state);
	}

	private void OnDisable()
	{

	}

	private void EnterBarState(BarState newState)
	{
		LeaveBarState();

		m_state = newState;

		switch(m_state)
		{
			case BarState.Menu: //redirect point when inGame and on Card Picker
                // Menu mode never shows a ready-card count, so the counter is cleared on entry.
                m_cardsButton.m_counter = string.Empty;
				
                m_showChestButton = ManagerTutorial.instance.ShowChestButton();
                // The cards button appears only after the tutorial has passed the Cup step; the
                // same value decides whether it is clickable.
                m_showCardsButton = ManagerTutorial.instance.GetCurStepIndex() > (int)TutorialStep.Cup;
                m_cardsButtonEnable = m_showCardsButton;

				// Buttons not allowed here are hidden now. Allowed ones stay as they are until
				// Update reveals them.
				if(m_showChestButton == false)
				{
					NGUITools.SetActive(m_chestButton.gameObject, false);
				}
				if(m_showCardsButton == false)
				{
					NGUITools.SetActive(m_cardsButton.gameObject, false);
				}
				// Turns clicks back on for a button the InGame branch turned off; SetState and
				// UpdateColor refresh its look right away.
				if(m_cardsButton.m_button.isEnabled == false)
				{
					m_cardsButton.m_button.isEnabled = true;
					m_cardsButton.m_button.SetState(UIButtonColor.State.Disabled, true);
					m_cardsButton.m_button.UpdateColor(true);
				}
				break;
			case BarState.InGame:
				// True when the player whose turn it is, taken from m_currPlayerIndex, is a
				// ControlPlayerHuman.
				bool activeIsHuman = ManagerGame.instance.m_players[ManagerGame.instance.m_currPlayerIndex] is ControlPlayerHuman;
				// The cards button is queued only for a human turn with the fire power button
				// allowed by the tutorial; otherwise it is hidden at once.
				m_showCardsButton = ManagerTutorial.instance.ShowPowerButton(Elemental.Fire) && activeIsHuman;
                if (activeIsHuman == false || ManagerTutorial.instance.ShowPowerButton(Elemental.Fire) == false)
                {
					NGUITools.SetActive(m_cardsButton.gameObject, false);
				}
				// The chest button is always hidden in game.
				NGUITools.SetActive(m_chestButton.gameObject, false);

                // With no selected cards the button is disabled. The isEnabled checks make
                // SetState and UpdateColor run only when the enabled flag actually changes.
                if (PlayerProfile.gameData.info.GetSelCardCount() <= 0)
				{
					if(m_cardsButton.m_button.isEnabled == true)
					{
						m_cardsButton.m_button.isEnabled = false;
						m_cardsButton.m_button.SetState(UIButtonColor.State.Disabled, true);
						m_cardsButton.m_button.UpdateColor(true);
					}
				}
				else
				{
					if(m_cardsButton.m_button.isEnabled == false)
					{
						m_cardsButton.m_button.isEnabled = true;
						m_cardsButton.m_button.SetState(UIButtonColor.State.Normal, true);
						m_cardsButton.m_button.UpdateColor(true);
					}
				}
				break;
		}
	}

	/// <summary>
	/// Both cases are empty, so leaving a mode keeps every flag and button as it was.
	/// </summary>
	private void LeaveBarState()
	{
		switch(m_state)
		{
			case BarState.Menu: //redirect point when inGame and on Card Picker
				break;
			case BarState.InGame:
				break;
		}
	}

	void Update()
	{
		switch(m_state)
		{
			case BarState.Menu: //redirect point when inGame and on Card Picker
				// Queued buttons wait until the window's show counter is above zero.
				if(m_uiWindow.m_currShowCounter > 0)
				{
					if(m_showCardsButton == true)
					{
						m_showCardsButton = false;
						NGUITools.SetActive(m_cardsButton.gameObject, true);
					}

					if(m_showChestButton == true)
					{
						m_showChestButton = false;
						NGUITools.SetActive(m_chestButton.gameObject, true);
					}
				}

				// Negative pocket keys count as 0. InterpolPoints runs only while the whole-number
				// part of the displayed value differs from the target.
				int keys = Mathf.Max(0, PlayerProfile.gameData.pocket.keys);
				if(keys != (int)m_keysValue) m_keysValue = g_Misc.InterpolPoints(m_keysValue, keys, 8.0f, Time.deltaTime, 1f);
				m_chestButton.m_counter = g_Misc.PointsToString((int)m_keysValue);

				if(m_chestButton.m_counterChestNotification != null)
				{
					// The badge shows how many chests the displayed keys pay for, e.g. 25 keys at
					// 10 per chest shows 2. Max(1, ...) keeps a zero price from dividing by zero,
					// and the badge hides when the quotient is 0.
					NGUITools.SetActive(m_chestButton.m_counterChestNotification.gameObject, ((int)m_keysValue / Mathf.Max(1, PlayerProfile.gameData.gameVars.keysToOpenChest)) > 0);
					m_chestButton.m_counterChestNotification.text = ((int)m_keysValue / Mathf.Max(1, PlayerProfile.gameData.gameVars.keysToOpenChest)).ToString();
				}
				// The chest timer uses the real key count, not the animated one, and is -1 when
				// there are not enough keys.
				m_chestButton.m_timer = PlayerProfile.gameData.gameVars.keysToOpenChest <= PlayerProfile.gameData.pocket.keys ? PlayerProfile.gameData.chest.GetRemainingSeconds() : -1;

				// Switches mode as soon as the UI state becomes InGame; the InGame case below does
				// the reverse.
				if(ManagerUIMain.instance.GetCurrUIState() == UIState.InGame)
				{
					EnterBarState(BarState.InGame);
				}
				break;
			case BarState.InGame:
				if(m_uiWindow.m_currShowCounter > 0)
				{
					if(m_showCardsButton == true)
					{
						m_showCardsButton = false;
						NGUITools.SetActive(m_cardsButton.gameObject, true);
					}

					// Hides the cards button when the turn passes to a non-human player.
					bool activeIsHuman = ManagerGame.instance.m_players[ManagerGame.instance.m_currPlayerIndex] is ControlPlayerHuman;
					if(m_cardsButton.isActiveAndEnabled == true && activeIsHuman == false)
					{
						NGUITools.SetActive(m_cardsButton.gameObject, false);
					}
				}

				// Input counts as busy while an arrow is flying, while it is blocked outside the
				// player's turn, during the tutorial's timer step, or while the current player has
				// a power action pending.
				bool inputDisable = (ManagerGame.instance.m_singlePlayer.m_arrowStatus == ArrowStatus.Shooting) ||
							  (ManagerGame.instance.m_singlePlayer.m_arrowStatus == ArrowStatus.Blocked && ManagerGame.instance.m_gameState != GameState.PlayerTurn) || 
							  (ManagerTutorial.instance.GetCurInGameStep() == TutorialInGameStep.Timer) || 
							  (ManagerGame.instance.m_players[ManagerGame.instance.m_currPlayerIndex].m_currPowerAction != null);
				m_chatButtonEnable = !inputDisable;
				m_cardsButtonEnable = !inputDisable;

				if(ManagerUIMain.instance.GetCurrUIState() != UIState.InGame) //going back to menu
				{
					EnterBarState(BarState.Menu);
				}
				break;
		}
	}

	private void UpdateNewLabel()
	{
		if(m_state == BarState.InGame)
		{
			m_cardsButton.m_showNewLabel = false;
		}
		else
		{
			// Walks the Card enum by index 0 to count-1 and sets the new label if any card, in
			// fire, ice or magic, is owned but has no recorded usage. The loop stops at the first
			// hit, so the flag ends false only when no card matches.
			int numCards = System.Enum.GetNames(typeof(Card)).Length;
			for(int i = 0; i < numCards; i++)
			{

                m_cardsButton.m_showNewLabel = PlayerProfile.gameData.deck.GetNumCards(Elemental.Fire, (Card)i) > 0 && PlayerProfile.gameData.deck.GetUsageOfCards(Elemental.Fire, (Card)i) <= 0 ||
                                               PlayerProfile.gameData.deck.GetNumCards(Elemental.Ice, (Card)i) > 0 && PlayerProfile.gameData.deck.GetUsageOfCards(Elemental.Ice, (Card)i) <= 0 ||
                                               PlayerProfile.gameData.deck.GetNumCards(Elemental.Magic, (Card)i) > 0 && PlayerProfile.gameData.deck.GetUsageOfCards(Elemental.Magic, (Card)i) <= 0;

				if(m_cardsButton.m_showNewLabel == true) break;
			}
		}
	}

    /// <summary>
    /// In game, counts the selected cards whose power cooldown is done for the current player. Ids
    /// equal to "0" are skipped, and an id with no power is logged and not counted. In Menu the
    /// count stays 0, so the counter is blank.
    /// </summary>
    void UpdateCardsCount()
	{
		int numCardsReady = 0;
		if(m_state == BarState.InGame)
		{
			for(int i = 0; i < PlayerProfile.gameData.info.selCardIds.Length; ++i)
			{
				string selCardId = PlayerProfile.gameData.info.selCardIds[i];
				if(selCardId == "0")
				{
					continue;
				}

				ActionPower selPower = ManagerGame.instance.GetPower(selCardId);
				if(selPower == null)
				{
					Console.LogError("POWER IS NULL! ID: " + selCardId);
				}
				else if(selPower.IsCooldownDone(ManagerGame.instance.m_currPlayerIndex) == true)
				{
					numCardsReady++;
				}
			}
		}

		m_cardsButton.m_counter = (numCardsReady > 0) ? numCardsReady.ToString() : string.Empty;
	}

	#region Events
	public void ButtonCards()
	{
		if(m_cardsButtonEnable == false) return;

		if(m_state == BarState.Menu)
		{
			ManagerSounds.Play("Button click");
            // In Menu mode only the main menu opens the card picker; from other states the click
            // just plays its sound.
            if (ManagerUIMain.instance.GetCurrUIState() == UIState.MainMenu)
            {
                // The callback saves the deck only on confirm, and returns to the main menu either
                // way.
                ManagerUIMain.instance.SetupCardPicker(false, false, false, (bool op) =>
                {
                    if (op == true)
                    {
                        ManagerUIMain.instance.m_windowCardPicker.SaveDeck();
                    }
                    ManagerUIMain.instance.EnterState(UIState.MainMenu);
                });
            }
			
		}
		else
		{
			this.ButtonSkill();
		}
       
	}

	public void OpenChestButton()
	{
		ManagerSounds.Play("Button click");

		// Three cases: enough keys with the chest timer finished opens it free; too few keys shows
		// how many are needed; enough keys with time left offers an early open for the token
		// price.
		if(PlayerProfile.gameData.gameVars.keysToOpenChest <= PlayerProfile.gameData.pocket.keys && PlayerProfile.gameData.chest.GetRemainingSeconds() <= 0)
		{
			ManagerUIMain.instance.SetupOpenChest(false);
		}
		else if(PlayerProfile.gameData.gameVars.keysToOpenChest > PlayerProfile.gameData.pocket.keys)
		{
			ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, string.Format(Localization.Get("Chest_NotEnoughKeys"), PlayerProfile.gameData.gameVars.keysToOpenChest), null);
		}
		else
		{
			ManagerUIMain.instance.ShowDialogGeneric(DialogType.Confirmation, string.Empty, string.Format(Localization.Get("Chest_OpenNowWithTokens"), PlayerProfile.gameData.prices.chestTokensOpenNow), delegate(bool option)
				                                         {
					if(option == true)
					{
						// Tokens are checked only after the player confirms. If short, accepting
						// the notice goes to the Get Tokens screen.
						if(PlayerProfile.gameData.pocket.tokens >= PlayerProfile.gameData.prices.chestTokensOpenNow)
						{
							ManagerUIMain.instance.SetupOpenChest(true);
						}
						else
						{
							ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("General_NotEnoughTokens") + "!", delegate(bool op)
								                                         {
								if(op == true)
								{
									ManagerUIMain.instance.EnterState(UIState.GetTokens);
								}
							});
						}
					}
				});
		}
	}
		
	/// <summary>
	/// Toggles the cards button colour between 3 and 4. With reset the colour is first set to 3, so
	/// the result is always 4.
	/// </summary>
	public void UpdateButtonSprite(Elemental elem, bool reset = false)
	{
		if(reset == true) 
			ResetButtonSprite();
		
		m_cardsButton.m_color = (m_cardsButton.m_color == m_skill1Color) ? m_closeColor : m_skill1Color;
	}
	
	public void ResetButtonSprite()
	{
		m_cardsButton.m_color = m_skill1Color;
	}

	private void ButtonSkill()
	{
		// Tutorial steps advance here: the Cards menu step ends, and the UsePower in-game step
		// moves to RainbowFeather on the Match4 step or to MagicPower otherwise.
		if(ManagerTutorial.instance.IsTutorialOn() == true)
		{
			if(ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.Cards)
			{
				ManagerTutorial.instance.SetTutorialMenuStep(TutorialMenuStep.Null);
			}
			else if(ManagerTutorial.instance.GetCurInGameStep() == TutorialInGameStep.UsePower)
			{
				if(ManagerTutorial.instance.GetCurStep() == TutorialStep.Match4)
				{
					ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.RainbowFeather);
				}
				else
				{
					ManagerTutorial.instance.SetTutorialInGameStep(TutorialInGameStep.MagicPower);
				}
			}
		}

		// Any power already being aimed is cancelled before the selector opens.
		if(ManagerGame.instance.GetCurrPlayer().m_currPowerAction != null)
		{
			ManagerGame.instance.SetPlayerPowerMode(PowerType.None);
		}

		// The sound follows ShowCardSelector's result: a click when it returns true, the close
		// sound when false.
		if(ManagerUIMain.instance.ShowCardSelector(Elemental.Fire, false, (ManagerUIMain.instance.GetCurrUIState() == UIState.InGame) ? SelectorType.InGame : SelectorType.Main) == true)
		{
			ManagerSounds.Play("Button click");
		}
		else
		{
			ManagerSounds.Play("Button close");
		}
	}
	#endregion
} //END OF CLASS
