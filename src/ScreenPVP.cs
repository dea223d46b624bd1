/*
 * Shows the PvP player list with a friends/frenemies filter and two ways to add friends. Start
 * clears the grid except its ender object and adds one add-friend tab. When PvP is active,
 * SetupPVP shows a loading overlay with a 10-second timeout. LateUpdate then fills the list once
 * the public static m_refreshFriendsList flag turns true, or gives up when the timer runs out.
 * Filling rebuilds one item per ranking entry, sorts them, and resets the scroll position a few
 * frames later. Facebook login and friend-code entry both lead back to a refreshed list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Facebook.Unity;

public class ScreenPVP : ScreenBase
{
	#region Fields:

	private enum FilterType
	{
		Friends = 0,
		Frenemies = 1,
		All = 2
	}

	[Header("Screen PvP basics:", order = 2)]

	public UILabel m_title;
	public UIButton m_backButton;
	public PlayerInfoItem m_mainPlayer;
	public UIButton m_friendsButton;
	public UIButton m_frenemiesButton;
	public UIWidget m_friendsCheck;
	public UIWidget m_frenemiesCheck;

	[Header("Populate PvP:", order = 2)]

	public UIScrollViewEnder m_ender;
	public UIGrid m_grid;
	public PlayerInfoItem m_prefab;
	public PlayerInfoAddFriends m_prefabAddFriends;
	public UIScrollView m_scrollview;

	/// <summary>
	/// When this is true and the list is not yet filled, the next LateUpdate consumes it and
	/// rebuilds the list.
	/// </summary>
	public static bool m_refreshFriendsList = false;

	private FilterType m_filterType = FilterType.All;
	/// <summary>
	/// Decremented once per LateUpdate. After being set to 2, the reposition runs on the third
	/// decrement, when it drops below zero.
	/// </summary>
	private int m_repositionFrame = -1;
	/// <summary>
	/// Seconds left to wait for the list. A negative value means no wait is running.
	/// </summary>
	private float m_timeout = -1F;
	private List<PlayerInfoItem> m_gridPlayers = new List<PlayerInfoItem>();
	private bool m_isFriendsListFilled = false;
	private PlayerInfoAddFriends m_addFriendsTab;

	#endregion

	#region Methods:

	private void Start()
	{
		g_Misc.SetLayer(m_scrollview.transform, g_Globals.m_layerUI);

		// Default filter: all
		m_filterType = FilterType.All;

		// Destroy old tabs
		foreach (Transform child in m_grid.transform)
		{
			// The ender object is kept across every rebuild, and FillFriendsList also keeps the
			// add-friend tab.
			if (child.name != "Z_EnderObject")
			{
				Destroy(child.gameObject);
			}
		}

		Transform go = NGUITools.AddChild(m_grid.gameObject, m_prefabAddFriends.gameObject).transform;
		go.name = "_AddFriend";
		m_addFriendsTab = go.GetComponent<PlayerInfoAddFriends>();
		m_addFriendsTab.SetupPlayerInfoAddFriends(AddFriendFB, AddFriendID);

		m_grid.repositionNow = true;
	}

	public void SetupPVP()
	{
		if (ManagerTutorial.instance.GetCurStep() == TutorialStep.PVP && ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.PVP)
		{
			ManagerTutorial.instance.UpdateNextTutorialStep(true, false);
		}

		// The overlay and timeout start only when PvP is available and pvpStatus is 1. Otherwise
		// the list still fills whenever the refresh flag arrives.
		if (ManagerNetwork.instance.IsPVPAvailable() && PlayerProfile.gameData.info.pvpStatus == 1)
		{
			ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.Loading);
			m_timeout = 10F;
		}

		m_mainPlayer.SetupPlayerInfoItem();
		NGUITools.SetActive(m_friendsCheck.gameObject, m_filterType != FilterType.Frenemies);
		NGUITools.SetActive(m_frenemiesCheck.gameObject, m_filterType != FilterType.Friends);

		// Clearing this lets the next refresh flag rebuild the list.
		m_isFriendsListFilled = false;
	}

	private void FillFriendsList()
	{
		// Destroy old tabs
		foreach (Transform child in m_grid.transform)
		{
			if (child.name != "Z_EnderObject" && child.name != "_AddFriend")
			{
				Destroy(child.gameObject);
			}
		}

		m_gridPlayers.Clear();

		// Create a new tab for each player in the rankings
		for (int i = 0; i < PlayerProfile.gameData.rankings.Count; i++)
		{
			PlayerInfoRankings playerInfo = PlayerProfile.gameData.rankings[i];

			// We don't want ourselves
			if (playerInfo.token == PlayerProfile.gameData.info.token)
			{
				continue;
			}

			// Filter
			if (m_filterType == FilterType.Friends && playerInfo.isFriend == false ||
				m_filterType == FilterType.Frenemies && playerInfo.isFriend == true)
			{
				continue;
			}

			Transform go = NGUITools.AddChild(m_grid.gameObject, m_prefab.gameObject).transform;
			PlayerInfoItem item = go.GetComponent<PlayerInfoItem>();
			item.SetupPlayerInfoItem(ref playerInfo, SortGridList);
			m_gridPlayers.Add(go.GetComponent<PlayerInfoItem>());
			NGUITools.SetActive(item.m_widget.gameObject, false);
		}
		
		if (m_addFriendsTab != null)
		{
			m_addFriendsTab.SetupPlayerInfoAddFriends(AddFriendFB, AddFriendID);
		}

		SortGridList();
		// The scroll reset is delayed a few frames so the grid can lay out the new items first.
		m_repositionFrame = 2;
	}

	private void LateUpdate()
	{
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

		// No response from friends list yet?
		if (m_timeout >= 0F)
		{
			m_timeout -= Time.deltaTime;
			// The timeout acts only if no reply flag arrived and the list is still empty. It then
			// hides the overlay and shows the reconnect prompt instead of filling.
			if (m_timeout < 0F && !m_refreshFriendsList && !m_isFriendsListFilled)
			{
				// Timeout, no response...
				ManagerUIMain.instance.HideLoadingOverlay();
				ManagerUIMain.instance.SetupTryConnection(true);
				return;
			}
		}

		// Did we get a friend list response?
		if (m_refreshFriendsList && !m_isFriendsListFilled)
		{
			ManagerUIMain.instance.HideLoadingOverlay();
			m_timeout = -1F;
			m_refreshFriendsList = false;
			m_isFriendsListFilled = true;
			m_mainPlayer.SetupPlayerInfoItem();
			FillFriendsList();
			// The scroll view moves to the front UI layer once filled. The add-friend flows move
			// it back to the plain UI layer while their dialogs are shown.
			g_Misc.SetLayer(m_scrollview.transform, g_Globals.m_layerUIFront);
		}

		// Reposition
		if (m_repositionFrame >= 0)
		{
			m_repositionFrame--;
			if (m_repositionFrame < 0f)
			{
				m_grid.repositionNow = true;
				// The scroll view's y position and the panel clip offset are reset to the top, and
				// any spring panel target is set to match so it does not pull the list back.
				m_scrollview.transform.localPosition = new Vector3(m_scrollview.transform.localPosition.x, 0, m_scrollview.transform.localPosition.z);
				m_scrollview.GetComponent<UIPanel>().clipOffset = new Vector2(m_scrollview.GetComponent<UIPanel>().clipOffset.x, 0f);
				SpringPanel panel = m_scrollview.GetComponent<SpringPanel>();
				if (panel != null)
				{
					panel.target = new Vector2(m_scrollview.GetComponent<UIPanel>().clipOffset.x, 0f);
				}
			}
		}
	}

	private void ChangeFilter(FilterType type)
	{
		// Example: from All, pressing Friends gives Frenemies alone and pressing Frenemies gives
		// Friends alone. From Friends, pressing Friends gives Frenemies and pressing Frenemies
		// returns to All. The Frenemies case mirrors this.
		if (m_filterType == type || (m_filterType == FilterType.All && m_filterType != type))
		{
			type = (type == FilterType.Frenemies) ? FilterType.Friends : FilterType.Frenemies;
		}
		else
		{
			type = FilterType.All;
		}

		m_filterType = type;
		NGUITools.SetActive(m_friendsCheck.gameObject, m_filterType != FilterType.Frenemies);
		NGUITools.SetActive(m_frenemiesCheck.gameObject, m_filterType != FilterType.Friends);

		FillFriendsList();
	}

	private void SortGridList()
	{
		if (m_gridPlayers != null && m_gridPlayers.Count > 0)
		{
			// Entries with a higher pvpStatus come first, with ties ordered by gameName.
			m_gridPlayers = m_gridPlayers.OrderByDescending(PlayerInfoItem => (int)PlayerInfoItem.m_playerInfo.pvpStatus).ThenBy(PlayerInfoItem => PlayerInfoItem.m_playerInfo.gameName).ToList();
			int index = 0;
			foreach (PlayerInfoItem item in m_gridPlayers)
			{
				// Zero-padded names such as "000_friendTab" and "001_friendTab" make the
				// alphabetical order of the names follow the sorted order.
				item.name = index.ToString("D3") + "_friendTab";
				index++;
			}

			m_grid.repositionNow = true;
		}
	}

	#endregion

	#region Buttons:

	public void ButtonFriendsPressed()
	{
		ManagerSounds.Play("Button click");
		ChangeFilter(FilterType.Friends);
	}

	public void ButtonFrenemiesPressed()
	{
		ManagerSounds.Play("Button click");
		ChangeFilter(FilterType.Frenemies);
	}

	private void AddFriendFB()
	{
		// Nothing happens when already logged in or mid-login; the loading overlay shows only for a
		// login that starts here, whose callbacks or friends list reply hide it.
		if (!ManagerFacebook.IsLoggedIn() && !ManagerFacebook.IsLoggingIn())
		{			
			ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.Loading);
			g_Misc.SetLayer(m_scrollview.transform, g_Globals.m_layerUI);
			ManagerFacebook.LogIn(
				// This is the FacebookLoginOk function
				() =>
				{
					// Clearing both flags means the list is rebuilt the next time
					// m_refreshFriendsList turns true.
					m_refreshFriendsList = false;
					m_isFriendsListFilled = false;
				},
				// This is the FacebookLoginError function
				() =>
				{
					// The error dialog appends the last error message to the localized text, and
					// dismissing it brings the scroll view back to the front layer.
					ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("Facebook_ConnectionError") + g_Misc.GetLastErrorMsg(), (bool op) =>
					{
						g_Misc.SetLayer(m_scrollview.transform, g_Globals.m_layerUIFront);
					}, false);
					ManagerUIMain.instance.HideLoadingOverlay();
				}
			);
		}
	}

	private void AddFriendID()
	{
		g_Misc.SetLayer(m_scrollview.transform, g_Globals.m_layerUI);
		ManagerUIMain.instance.ShowDialogAddFriend(
			(string id, bool ok) =>
			{
				// Codes shorter than six characters are treated like an empty field; ok separates
				// a confirm from a cancel, which adds no friend.
				if (ok && !string.IsNullOrEmpty(id) && id.Length >= 6)
				{
					ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.Loading);
					ManagerNetwork.instance.AddPVPFriend(id, true,
						// This is the AddPVPFriendOk function
						(List<PlayerInfoRankings> newPVPFriends) =>
						{
							ManagerUIMain.instance.HideLoadingOverlay();
							// The list is rebuilt from the profile rankings, not from the
							// newPVPFriends argument.
							FillFriendsList();
							ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("PlayerVersus_FriendAdded"), (bool op) =>
							{
								g_Misc.SetLayer(m_scrollview.transform, g_Globals.m_layerUIFront);
							}, false);
						},
						// This is the AddPVPFriendError function
						(string errorCode) =>
						{
							ManagerUIMain.instance.HideLoadingOverlay();
							string message = "Error";
							// Only error codes containing "E04" get the invalid-ID message; any
							// other error shows the plain "Error" text.
							if (errorCode.Contains("E04"))
							{
								message = Localization.Get("PlayerVersus_InvalidID");
							}
							ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, message, (bool op) =>
							{
								g_Misc.SetLayer(m_scrollview.transform, g_Globals.m_layerUIFront);
							}, false);
						}
					);
				}
				else if (ok)
				{
					ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("PlayerVersus_EmptyField"), (bool op) =>
					{
						g_Misc.SetLayer(m_scrollview.transform, g_Globals.m_layerUIFront);
					}, false);
				}
				else
				{
					// A cancelled dialog adds nothing and only restores the front layer.
					g_Misc.SetLayer(m_scrollview.transform, g_Globals.m_layerUIFront);
				}
			}
		);
	}

	public override void ButtonCloseClick()
	{
		ManagerSounds.Play("Button click");
		// Closing always returns to the main menu.
		ManagerUIMain.instance.EnterState(UIState.MainMenu);
	}

	#endregion
}
