/*
 * Builds a scrollable list with one tab per available language and applies the one the player
 * picks. Start hooks the blocker widget to closing and builds the tabs. Picking a tab stores its
 * index in the player's config, refreshes the selected state of every tab, and closes the screen.
 * Closing hides the screen and asks several main-menu windows to refresh their text, lists or card
 * picker, so they show the new language.
 */
using UnityEngine;

public class ScreenLanguages : ScreenBase
{
	#region Fields:

	[Header("Language Screen:", order = 2)]

	public UIScrollView m_scrollview;
	public UIGrid m_grid;
	public UIWidget m_content;
	public UILanguageButtonTab m_prefab;
	public UIWidget m_dialogContainer;
	public UICenterOnChild m_centerOnChild;

	/// <summary>
	/// Upper bound for the list content height. With a cell height of 100 and 20 languages the
	/// content would be 2000, so it is clamped to 1472.
	/// </summary>
	public int m_maxHeight = 1472;

	#endregion

	#region Methods:

	private void Start()
	{
		m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
		SetupLanguages();
	}

	private void LateUpdate()
	{
		// Escape closes the screen only when no modal dialog is open, and only in the Windows or
		// macOS standalone players.
		if (m_modalDialogActiveCounter == 0)
		{
			if (Application.platform == RuntimePlatform.WindowsPlayer || Application.platform == RuntimePlatform.OSXPlayer)
			{
				if (Input.GetKeyDown(KeyCode.Escape))
				{
					ButtonCloseClick();
					return;
				}
			}
		}
	}

	private void SetupLanguages()
	{
		// Destroy old tabs
		foreach (Transform child in m_grid.transform)
		{
			// Destroy takes effect at the end of the frame, so the old tabs are still children
			// while the new ones are added.
			Destroy(child.gameObject);
		}

		// Update scroll
		m_content.height = Mathf.Min(m_maxHeight, g_Globals.m_languagesCount * Mathf.RoundToInt(m_grid.cellHeight));

		// Create a new tab for each language available
		for (int i = 0; i < g_Globals.m_languagesCount; i++)
		{
			string text = Localization.Get("General_Language_" + g_Globals.m_availableLanguages[i]);
			// The stored language index is a position in g_Globals.m_availableLanguages, so the
			// tab built at that same position starts selected.
			bool isOn = PlayerProfile.gameData.config.GetLanguageIndex() == i;
			Transform go = NGUITools.AddChild(m_grid.gameObject, m_prefab.gameObject).transform;
			// The new tab takes the prefab's local position until the grid repositions it.
			go.localPosition = m_prefab.transform.localPosition;
			UILanguageButtonTab tab = go.GetComponent<UILanguageButtonTab>();
			tab.SetupTab(text, i, isOn, ButtonSelect);
		}

		// Reposition
		m_grid.repositionNow = true;
		m_scrollview.ResetPosition();
	}

	private void UpdateTabs(int index)
	{
		// Update setting
		PlayerProfile.gameData.config.SetLanguageIndex(index);

		// Update each tab
		foreach (Transform child in m_grid.transform)
		{
			// Update sprite
			UILanguageButtonTab tab = child.GetComponent<UILanguageButtonTab>();
			// Tabs are matched by the index handed to SetupTab, not by their order among the
			// grid's children.
			tab.UpdateTab(tab.m_index == index);
		}
		m_grid.repositionNow = true;
		m_scrollview.ResetPosition();
	}

	#endregion

	#region Buttons:

	private void ButtonSelect(int index)
	{
		UpdateTabs(index);
		ButtonCloseClick();
	}

	public override void ButtonCloseClick()
	{
		SetVisible(false, false, false, false);
		ManagerUIMain.instance.m_windowLevelSelector.RefreshCenteredCoatName();
		ManagerUIMain.instance.m_screenStartEventSelector.UpdateLocalization();
		ManagerUIMain.instance.m_windowCardSelector.FillCardsList();
		ManagerUIMain.instance.m_windowCardPicker.SetupCardPicker(false, false);
	}

	#endregion
}
