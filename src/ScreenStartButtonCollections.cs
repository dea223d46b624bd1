/*
 * Shows the collections button with a badge counting stickers still to do plus repeated stickers.
 * OnEnable sets the badge once. Update recomputes it every frame in the main menu states,
 * rewriting the label only when the total changes, and enables the button there while disabling it
 * in every other UI state.
 */
using UnityEngine;

public class ScreenStartButtonCollections : ScreenBase
{
	[Header("ScreenStartButtonCollections")]
	[SerializeField] private UIButton m_button;
	[SerializeField] private UILabel m_notificationsLabel;
	private int m_stickersTodoValue;
	
	protected override void OnEnable ()
	{
		base.OnEnable();
		
		m_stickersTodoValue = PlayerProfile.gameData.collection.GetStickersToDo() + PlayerProfile.gameData.collection.repeatedStickers;
		m_notificationsLabel.text = m_stickersTodoValue.ToString();
		// The badge is hidden when the total is zero or below.
		NGUITools.SetActive(m_notificationsLabel.gameObject, m_stickersTodoValue > 0);
	}
	
	// Update is called once per frame
	void Update ()
	{
		switch (ManagerUIMain.instance.GetCurrUIState())
		{
		case UIState.MainMenu:
		case UIState.MainMenuTutorial:
			int recalcStickersTodoValue = PlayerProfile.gameData.collection.GetStickersToDo() + PlayerProfile.gameData.collection.repeatedStickers;

			if (m_stickersTodoValue != recalcStickersTodoValue)
			{
				m_stickersTodoValue = PlayerProfile.gameData.collection.GetStickersToDo() + PlayerProfile.gameData.collection.repeatedStickers;
				m_notificationsLabel.text = m_stickersTodoValue.ToString();
				NGUITools.SetActive(m_notificationsLabel.gameObject, m_stickersTodoValue > 0);
			}

			// UpdateColor runs only when the enabled state flips, not every frame.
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
	
	public void ButtonPressed()
	{
        ManagerSounds.Play("Button click", 0f, 1f, 0f, 1f, -1);
		ManagerUIMain.instance.SetupCollections();
	}
}
