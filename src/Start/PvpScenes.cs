using UnityEngine;

/// <summary>
/// The scene data of the PvP list and its dialogs that the engine's placeholder rules can't give: the status
/// colours of a player card (indexed as its status tags), the card and add-friends prefabs with the buttons
/// their inspector wires, the list's clipped scroll view and grid, the challenge dialog's answer buttons, the
/// in-game chat menu's entries and the label of the add-friend field.
/// </summary>
public static class PvpScenes
{
	/// <summary>
	/// Fills the PvP screen, the challenge dialog and the add-friend dialog of ManagerUIMain, after its screens are made.
	/// </summary>
	public static void Build(ManagerUIMain main)
	{
		ScreenPVP pvp = main.m_screenPVP;
		pvp.m_mainPlayer = Item(Add<PlayerInfoItem>(pvp.m_panel.transform, "m_mainPlayer"));
		pvp.m_scrollview = Add<UIScrollView>(pvp.m_panel.transform, "m_scrollview");
		pvp.m_scrollview.gameObject.AddComponent<UIPanel>();
		pvp.m_grid = Add<UIGrid>(pvp.m_scrollview.transform, "m_grid");
		pvp.m_prefab = Item(Resources.Load<PlayerInfoItem>("Start/PvpPlayerItem"));
		PlayerInfoAddFriends add = Resources.Load<PlayerInfoAddFriends>("Start/PvpAddFriends");
		SceneClick.Link(add.m_fbButton, add, "ButtonFBPressed");
		SceneClick.Link(Add<UIButton>(add.m_container.transform, "ButtonFriendPressed"), add, "ButtonFriendPressed");
		pvp.m_prefabAddFriends = add;

		// The challenge dialog: the answer buttons are in the container shown to the challenged player only
		// (beside the dialog's other objects, as activating a panel whose children are all hidden shows them all).
		DialogPvP dialog = main.m_dialogPvP;
		dialog.m_receiveContainer = new GameObject("m_receiveContainer").transform;
		dialog.m_receiveContainer.SetParent(dialog.transform, false);
		dialog.m_yes = Add<UIButton>(dialog.m_receiveContainer, "m_yes");
		dialog.m_no = Add<UIButton>(dialog.m_receiveContainer, "m_no");
		dialog.m_close = Add<UIButton>(dialog.transform, "m_close");
		SceneClick.Link(dialog.m_yes, dialog, "ButtonYesPressed");
		SceneClick.Link(dialog.m_no, dialog, "ButtonNoPressed");
		SceneClick.Link(dialog.m_close, dialog, "ButtonCloseClick");

		// The in-game chat menu: an entry per message (Null aside), its button calling the entry's ThisPressed,
		// its label the message's text.
		DialogInGameChat chat = main.transform.parent.Find("ManagerInGameHUD").GetComponent<ManagerInGameHUD>().m_dialogChat;
		chat.m_grid = Add<UIGrid>(chat.m_panel.transform, "m_grid");
		foreach (ChatItemType type in System.Enum.GetValues(typeof(ChatItemType)))
		{
			if (type == ChatItemType.Null) continue;
			ChatMenuItem item = Add<ChatMenuItem>(chat.m_grid.transform, type.ToString());
			item.m_type = type;
			item.m_button = item.gameObject.AddComponent<UIButton>();
			item.gameObject.AddComponent<BoxCollider>();
			EventDelegate.Add(item.m_button.onClick, new EventDelegate(item, "ThisPressed"));
			item.m_label = Add<UILabel>(item.transform, "m_label");
			item.m_label.gameObject.AddComponent<UILocalize>().key = "Chat_" + type;
		}

		main.m_dialogAddFriend.m_friendID = Add<UIInput>(main.m_dialogAddFriend.m_panel.transform, "m_friendID");
		Add<UILabel>(main.m_dialogAddFriend.m_friendID.transform, "Label");
	}

	/// <summary>
	/// A player card: its status colours (online, unavailable, offline) and its play and go on/offline
	/// buttons wired to the card's handlers.
	/// </summary>
	static PlayerInfoItem Item(PlayerInfoItem item)
	{
		item.m_colorSet = new[] { new Color(0.2f, 0.85f, 0.2f, 1f), new Color(1f, 0.65f, 0.1f, 1f), new Color(0.5f, 0.5f, 0.5f, 1f) };
		// The prefab's placeholder buttons are made when it is loaded, the scene card's only when the scene loads.
		if (item.m_buttonPlay == null)
		{
			item.m_buttonPlay = Add<UIButton>(item.transform, "m_buttonPlay");
			item.m_buttonGoOnline = Add<UIButton>(item.transform, "m_buttonGoOnline");
			item.m_buttonGoOffline = Add<UIButton>(item.transform, "m_buttonGoOffline");
		}
		SceneClick.Link(item.m_buttonPlay, item, "ButtonPlayPressed");
		SceneClick.Link(item.m_buttonGoOnline, item, "ButtonGoOnlinePressed");
		SceneClick.Link(item.m_buttonGoOffline, item, "ButtonGoOfflinePressed");
		return item;
	}

	/// <summary>
	/// A new child object of parent carrying a T.
	/// </summary>
	static T Add<T>(Transform parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go.AddComponent<T>();
	}
}
