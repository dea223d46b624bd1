/*
 * Lets the player spend level-up energy points across the colour bars and sends the result to the
 * server. SetupLevelUp must run first. It loads each bar from the profile energy and sets the
 * spendable points to the smaller of the per-level extra and the total room left under the
 * maximum. The plus and minus handlers move single points between that pool and the profile
 * energy, and Update redraws the labels and button states every frame. Confirm submits the energy.
 * Success replaces the profile values and starts a short exit timer. Failure rebuilds the bars
 * from the profile and shows the reconnect prompt.
 */
using UnityEngine;

public class ScreenLevelUp : ScreenBase
{
	#region Fields:

	[Header("ScreenLevelUp", order = 2)]

	public UILabel m_level;
	public Transform m_ringTransform;
	public Animation m_ringAnimation;
	public ParticleSystem m_ringParticles;
	public UILabel m_message;
	public UIButton m_confirmButton;
	public UILabel m_confirmButtonLabel;
	public UILabel m_midLevelCounter;
	public UILabel m_maxLevelCounter;
	public Transform m_barContainer;
	public UIIngameHUDBar[] m_bars;
	public UIButton[] m_plusButtons;
	public UIButton[] m_minusButtons;
	public UILabel[] m_counters;
	public UIHUDBarMarker m_markers;

	/// <summary>
	/// Points still to spend. Confirm sets it to -1, which keeps the confirm button hidden through
	/// UpdateButtons and leaves every plus button disabled.
	/// </summary>
	private int m_totalEnergyPoints;
	/// <summary>
	/// The point count UpdateButtons last acted on. The plus and minus buttons are re-evaluated
	/// only when the live count differs from it.
	/// </summary>
	private int m_totalEnergyValue;
	/// <summary>
	/// A negative value means no exit is pending. A successful level-up sets it to 2 seconds, and
	/// Update counts it down to the close.
	/// </summary>
	private float m_exitTimer = -1f;
	private UIState m_exitState = UIState.MainMenu;

	#endregion

	#region Methods:

	public void SetupLevelUp(UIState exitState = UIState.MainMenu)
	{
		m_exitState = exitState;
		m_ringAnimation.Play("LevelRingShow");

		ManagerSounds.Play("Level up activated");

		m_maxLevelCounter.text = PlayerProfile.gameData.gameVars.gameMaxEnergy.ToString();
		// The label shows the stored level plus two, so a stored level of 0 displays "2".
		m_level.text = (PlayerProfile.gameData.info.level + 2).ToString();
		int maxEnergyPossible = 0;

		for (int i = 0; i < m_bars.Length; i++)
		{
			m_bars[i].m_stacked = 0;
			m_bars[i].m_max = PlayerProfile.gameData.gameVars.gameMaxEnergy;
			m_bars[i].m_total = PlayerProfile.gameData.info.energy[i];
			m_bars[i].m_filled = PlayerProfile.gameData.info.energy[i];
			// Example: with a max of 10 and energies 8, 10 and 3, the room is 2 + 0 + 7 = 9. With
			// 5 extra per level, the pool becomes min(9, 5) = 5.
			maxEnergyPossible += Mathf.Max(0, PlayerProfile.gameData.gameVars.gameMaxEnergy - PlayerProfile.gameData.info.energy[i]);
		}

		m_totalEnergyPoints = Mathf.Min(maxEnergyPossible, PlayerProfile.gameData.gameVars.gameExtraEnergyPerLevel);
		m_totalEnergyValue = 0;

		if (ManagerTutorial.instance.IsTutorialOn() && PlayerProfile.gameData.info.level == 0)
		{
			ManagerTutorial.instance.ShowFirstLevelUp();
		}

		m_confirmButtonLabel.text = m_totalEnergyPoints > 0 ? Localization.Get("General_Confirm") : Localization.Get("General_Ok");
		// The bars are hidden when there is nothing to spend. The confirm button starts hidden,
		// and UpdateButtons shows it once the pool reaches zero, labelled "Ok" in that case.
		NGUITools.SetActive(m_barContainer.gameObject, m_totalEnergyPoints > 0);
		NGUITools.SetActive(m_confirmButton.gameObject, false);
	}

	private void Update()
	{
		// Mathf.Max keeps the -1 lock value from appearing in the message.
		m_message.text = string.Format(Localization.Get("LevelUp_Message"), Mathf.Max(0, m_totalEnergyPoints));

		for (int i = 0; i < m_counters.Length; i++)
		{
			m_counters[i].text = string.Empty;
		}

		UpdateButtons();

		if (m_exitTimer >= 0f)
		{
			m_exitTimer -= Time.deltaTime;
			if (m_exitTimer < 0f)
			{
				ButtonCloseClick();
			}
		}
	}

	private void AddPoints(GameColor color)
	{
		// Spending is ignored while the post-confirm exit timer is running.
		if (m_exitTimer > 0f)
		{
			return;
		}

		// A point moves only if the pool is not empty and the colour is below the maximum. The
		// profile energy itself is raised, so Confirm later reads it from there.
		if (m_totalEnergyPoints > 0 && PlayerProfile.gameData.info.energy[(int)color] < PlayerProfile.gameData.gameVars.gameMaxEnergy)
		{
			m_totalEnergyPoints--;
			m_bars[(int)color].m_stacked++;
			PlayerProfile.gameData.info.energy[(int)color]++;
		}
	}

	private void DecPoints(GameColor color)
	{
		if (m_exitTimer > 0f)
		{
			return;
		}

		// Removing is bounded only by gameMinEnergy, not by the energy the bar started with. Each
		// removal returns one point to the pool.
		if (PlayerProfile.gameData.info.energy[(int)color] > PlayerProfile.gameData.gameVars.gameMinEnergy)
		{
			m_totalEnergyPoints++;
			m_bars[(int)color].m_stacked--;
			PlayerProfile.gameData.info.energy[(int)color]--;
		}
	}

	private void UpdateButtons()
	{
		// The confirm button is visible exactly while the pool is zero. It stays hidden both while
		// points remain and at the -1 lock.
		if (!m_confirmButton.isActiveAndEnabled && m_totalEnergyPoints == 0)
		{
			NGUITools.SetActive(m_confirmButton.gameObject, true);
		}
		else if (m_confirmButton.isActiveAndEnabled && m_totalEnergyPoints != 0)
		{
			NGUITools.SetActive(m_confirmButton.gameObject, false);
		}

		if (m_totalEnergyValue != m_totalEnergyPoints)
		{
			m_totalEnergyValue = m_totalEnergyPoints;
			// The loop runs to the length of m_plusButtons and uses the same index into
			// m_minusButtons and the energy array, so both must be at least that long.
			for (int i = 0; i < m_plusButtons.Length; i++)
			{
				m_minusButtons[i].isEnabled = PlayerProfile.gameData.info.energy[i] > PlayerProfile.gameData.gameVars.gameMinEnergy;
				m_plusButtons[i].isEnabled = m_totalEnergyPoints > 0 && PlayerProfile.gameData.info.energy[i] < PlayerProfile.gameData.gameVars.gameMaxEnergy;
			}
		}
	}

	#endregion

	#region Buttons:

	public void ButtonPressedPlusYellow()
	{
		ManagerSounds.Play("Value increase");
		AddPoints(GameColor.Yellow);
	}

	public void ButtonPressedPlusRed()
	{
		ManagerSounds.Play("Value increase");
		AddPoints(GameColor.Red);
	}

	public void ButtonPressedPlusBlue()
	{
		ManagerSounds.Play("Value increase");
		AddPoints(GameColor.Blue);
	}

	public void ButtonPressedMinusYellow()
	{
		ManagerSounds.Play("Value decrease");
		DecPoints(GameColor.Yellow);
	}

	public void ButtonPressedMinusRed()
	{
		ManagerSounds.Play("Value decrease");
		DecPoints(GameColor.Red);
	}

	public void ButtonPressedMinusBlue()
	{
		ManagerSounds.Play("Value decrease");
		DecPoints(GameColor.Blue);
	}

	public void ButtonPressedConfirm()
	{
		ManagerSounds.Play("Button click");

		if (m_totalEnergyPoints > 0)
		{
			// Can't confirm level up with remaining points
			return;
		}

		// Lock confirm button
		m_totalEnergyPoints = -1;

		// The first three energy values are copied into a separate array that is sent to the
		// server, while the profile keeps counting on its own array.
		int[] tempEnergy = { PlayerProfile.gameData.info.energy[0], PlayerProfile.gameData.info.energy[1], PlayerProfile.gameData.info.energy[2] };
		ManagerNetwork.instance.m_clientPlayerProfile.PlayerLevelUp(PlayerProfile.gameData.login.id, PlayerProfile.gameData.login.passcode, tempEnergy,
			// This is the PlayerLevelUpOk function
			(PlayerInfo playerInfo) =>
			{
				// Update the client player data
				PlayerProfile.gameData.info.level = playerInfo.level;
				PlayerProfile.gameData.info.xp= playerInfo.xp;
				PlayerProfile.gameData.info.energy = playerInfo.energy;
				PlayerProfile.gameData.info.powers = playerInfo.powers;

				Console.Log("Player Level Up OK!");

				ManagerNetwork.m_refreshPlayerRankings = true;
				PlayerProfile.SaveGame(true);	// Save immediately

				// The bars are reset to the energy returned by the server, with nothing stacked,
				// and shake as feedback before the timer closes the screen.
				for (int i = 0; i < m_bars.Length; i++)
				{
					m_bars[i].m_stacked = 0;
					m_bars[i].m_total = PlayerProfile.gameData.info.energy[i];
					m_bars[i].m_filled = PlayerProfile.gameData.info.energy[i];
					m_bars[i].ShakeBar();
				}

				// Timer for animation
				m_exitTimer = 2F;

				Firebase.Analytics.FirebaseAnalytics.LogEvent(Firebase.Analytics.FirebaseAnalytics.EventLevelUp,
					GameData.GetFirebaseParams(new Firebase.Analytics.Parameter[] { new Firebase.Analytics.Parameter(Firebase.Analytics.FirebaseAnalytics.ParameterLevel, (long)playerInfo.level) }));
			},
			// This is the PlayerLevelUpError function
			(string errorCode) =>
			{
				Console.LogError("Player Level Up Error!: " + errorCode);

				// On failure the bars are rebuilt from the profile energy, which still includes
				// the points spent locally.
				for (int i = 0; i < m_bars.Length; i++)
				{
					m_bars[i].m_stacked = 0;
					m_bars[i].m_max = PlayerProfile.gameData.gameVars.gameMaxEnergy;
					m_bars[i].m_total = PlayerProfile.gameData.info.energy[i];
					m_bars[i].m_filled = PlayerProfile.gameData.info.energy[i];
				}

				ManagerUIMain.instance.SetupTryConnection(true);
			},
			3, string.Empty
		);
	}

	public override void ButtonCloseClick()
	{
		// During the tutorial's first level-up, closing leads to the game-over setup instead of
		// the exit state. The flag is cleared, so this path is taken once.
		if (ManagerTutorial.instance.IsTutorialOn() && ManagerTutorial.instance.m_firstLevelUp)
		{
			ManagerTutorial.instance.m_firstLevelUp = false;
			ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.None, WiseyState.Information);
			ManagerUIMain.instance.SetupGameOver();
		}
		else
		{
			ManagerUIMain.instance.EnterState(m_exitState);
		}
	}

	#endregion
}
