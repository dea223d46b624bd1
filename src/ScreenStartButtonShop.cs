/*
 * Shows the shop button with a badge of how many whole first-offer packs the player's seeds could
 * cover. Each frame, each element's seed count is divided by that element's cost in the first pack
 * offer, with the cost clamped to at least 1, and the smallest result is shown. The button is
 * enabled only in the main menu states.
 */
using UnityEngine;

public class ScreenStartButtonShop : ScreenBase
{
	[Header("ScreenStartButtonShop")]
	public UIButton m_button;
	public UILabel m_label;
	public Vector3 m_targetPos;
	public Transform m_notifications;
	public UILabel m_notificationsLabel;
	
	private void Update()
	{
		// Starts high so the first element sets the minimum. For example, seeds 10, 4 and 7
		// against costs 3, 2 and 5 give 3, 2 and 1 packs, so the badge shows 1.
		int seedsPacks = 9999;
		
		// get minimum amount of seedpacks from all elementals.
		for (int eachElemental = 0; eachElemental < System.Enum.GetValues(typeof(Elemental)).Length; eachElemental++)
		{
			int eachSeedsPack = PlayerProfile.gameData.pocket.seeds[eachElemental] / Mathf.Max(1, PlayerProfile.gameData.prices.packOffers[0].seeds[eachElemental]);
			seedsPacks = Mathf.Min(seedsPacks, eachSeedsPack);
		}
		m_notificationsLabel.text = seedsPacks.ToString();
		
		// is visible?
		NGUITools.SetActive(m_notificationsLabel.gameObject, seedsPacks > 0);
		
		switch (ManagerUIMain.instance.GetCurrUIState())
		{
		case UIState.MainMenu:
		case UIState.MainMenuTutorial:
			if (!m_button.isEnabled)
			{
				m_button.isEnabled = true;
				m_button.UpdateColor(true);
			}
			break;
		default:
			if (m_button.isEnabled)
			{
				m_button.isEnabled = false;
				m_button.UpdateColor(true);
			}
			break;
		}
	}
	
	/// <summary>
	/// Puts the button at m_targetPos in the tutorial and at the origin otherwise, writing the same
	/// value into the window's on-screen position.
	/// </summary>
	public void UpdatePosition(bool tutorial)
	{
		transform.localPosition = tutorial ? m_targetPos : Vector3.zero;
		m_uiWindow.m_onScreen.m_position = tutorial ? m_targetPos : Vector3.zero;
	}
	
	public void ButtonPressed()
	{
        ManagerSounds.Play("Button click", 0f, 1f, 0f, 1f, -1);
		ManagerUIMain.instance.SetupGetPacks();
	}
	
	public override void ButtonCloseClick()
	{
		// Plays the close sound before the base close.
		ManagerSounds.Play("Button close", 0f, 1f, 0f, 1f, -1);
		base.ButtonCloseClick();
	}
}
