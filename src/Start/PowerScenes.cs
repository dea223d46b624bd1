using UnityEngine;

/// <summary>
/// Scene data of the match's powers and chat that the engine's placeholder rules can't give: the HUD's card
/// of the armed power (a copy of the power card prefab), the bottom bars' button colours and the match's chat
/// button. Built after MatchScenes, whose HUD bar it fills in (the chat menu's entries are PvpScenes').
/// </summary>
public static class PowerScenes
{
	/// <summary>
	/// Fills in the HUD and the bottom bars of the Base scene before it loads.
	/// </summary>
	public static void Build(ManagerUIMain main)
	{
		ManagerInGameHUD hud = main.transform.parent.Find("ManagerInGameHUD").GetComponent<ManagerInGameHUD>();

		// The armed power's card on the HUD bar: a card of the prefab that shrinks into place, with its label.
		ScreenInGameHUDBar bar = hud.m_ingameHUDBar;
		UISelectedPower selected = Child<UISelectedPower>(bar.m_panel, "m_p1SelectedPower");
		bar.m_p1SelectedPower = selected;
		selected.m_cardPosition = Child<Transform>(selected, "m_cardPosition");
		GameObject fake = Object.Instantiate(main.m_powerCardPrefab.gameObject, selected.m_cardPosition);
		fake.name = "m_cardFake";
		selected.m_cardFake = fake.GetComponent<UICard>();
		selected.m_powerLabel = Child<UILabel>(selected, "m_powerLabel");
		// The armed power's instruction shows with the human's label, and goes when the card is used or dropped.
		bar.m_p1InstructionPowerLabel = Child<UILabel>(selected.m_powerLabel, "m_p1InstructionPowerLabel");
		selected.gameObject.SetActive(false);

		// The in-game card selector's card area (its collider): a touch on it drags the cards, any other touch closes it.
		// It spans the screen's width (720 by 400 of the 720 by 1280 pixels, in the root's 2048 units of height).
		GameObject area = new GameObject("Container_Main_ElementCardSelector");
		area.transform.SetParent(main.m_windowCardSelector.transform, false);
		area.AddComponent<BoxCollider>().size = new Vector3(1152f, 640f, 1f);

		// The power prefabs: how many places a power's touches pick before it can be used (the swap takes a
		// pair, every other power one place).
		foreach (System.Type type in typeof(ActionPower).Assembly.GetTypes())
		{
			if (type.IsSubclassOf(typeof(ActionPower)) && !type.IsAbstract)
			{
				((ActionPower)Resources.Load("Prefabs/Powers/" + type.Name, type)).m_minTargetCount = type == typeof(PowerSwap) ? 2 : 1;
			}
		}

		// The bottom bars' buttons show a colour per Elemental and the close colour (the last one).
		Colours(Child<UIBottomBarButton>(main.m_screenBarBottom, "m_cardsButton"), main.m_screenBarBottom, "m_cardsButton");
		Colours(main.m_screenBarBottom.m_chestButton, null, null);
		Colours(Child<UIBottomBarButton>(main.m_screenBarBottomClosePower, "m_closeButton"), main.m_screenBarBottomClosePower, "m_closeButton");

		// The chat button of the match lies on the HUD bar and shows with it (nothing shows a window of its
		// own); its handler button ButtonChat is added with the screens' handlers.
		UIButtonChat chatButton = Child<UIButtonChat>(bar.m_panel, "m_buttonChat");
		chatButton.m_uiWindow = bar.m_uiWindow;
		chatButton.m_panel = bar.m_panel;
		hud.m_buttonChat = chatButton;
		Colours(Child<UIBottomBarButton>(chatButton, "m_chatButton"), chatButton, "m_chatButton");
	}

	/// <summary>
	/// Gives a bottom bar button its button and colour sets (Fire, Ice, Magic, Wind, the close colour), and
	/// puts it in owner's field when one is named.
	/// </summary>
	static void Colours(UIBottomBarButton button, Component owner, string field)
	{
		button.m_backgroundColors = new[] { new Color(1f, 0.3f, 0f, 1f), new Color(0.3f, 0.8f, 1f, 1f), new Color(0.7f, 0.2f, 1f, 1f), new Color(0.3f, 0.9f, 0.3f, 1f), Color.white };
		button.m_animSprites = new[] { "Fire_", "Ice_", "Magic_", "Wind_", "Close_" };
		button.m_animSpritesFramerate = new[] { 12, 12, 12, 12, 12 };
		if (button.m_button == null)
		{
			button.m_button = Child<UIButton>(button, "m_button");
		}
		if (owner != null)
		{
			owner.GetType().GetField(field).SetValue(owner, button);
		}
	}

	/// <summary>
	/// A new child object of the parent, named name, carrying a T.
	/// </summary>
	static T Child<T>(Component parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}
}
