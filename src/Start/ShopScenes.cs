using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Scene data of the shop, garden, chest and deck screens of the Base scene that the engine's placeholder
/// rules can't give: array sizes, the button numbers that pick each offer, the right vase's side, and objects
/// deeper than the placeholders reach. Everything else on these screens is left to those rules.
/// </summary>
public static class ShopScenes
{
	/// <summary>
	/// Fills in the screens of ManagerUIMain before the Base scene loads.
	/// </summary>
	public static void Build(ManagerUIMain main)
	{
		// The offer buttons read their offer by number (1-based) from the server's price lists.
		for (int i = 1; i <= 4; i++)
		{
			Set(main.m_windowPackOffers, "m_buttonOffer" + i, Child<UIBuyButtonPacks>(main.m_windowPackOffers, "m_buttonOffer" + i)).m_buttonNum = i;
			Set(main.m_windowTokenOffers, "m_buttonOffer" + i, Child<UIBuyButtonTokens>(main.m_windowTokenOffers, "m_buttonOffer" + i)).m_buttonNum = i;
		}

		// The pack animation with its five state clips (Idle, Zoom, Open, OpenLoop, End), on the pack opening
		// window, as the offers window closes when the opening starts. One pack: the window closes as soon as
		// any of its packs is idle, so each pack number (clamped to the array) plays this one.
		WindowPackAnims anims = Child<WindowPackAnims>(main.m_windowOpenPacks, "m_animPacks");
		main.m_windowPackOffers.m_animPacks = anims;
		UICardPack pack = Child<UICardPack>(anims, "Pack");
		pack.m_animations = new AnimationClip[5];
		for (int c = 0; c < pack.m_animations.Length; c++)
		{
			pack.m_animations[c] = new AnimationClip { name = "Pack_" + c };
		}
		anims.m_packs = new[] { pack };

		// The garden: the right vase is slot 2; each vase's flower (below the placeholders' reach) has a
		// particle material per Elemental.
		main.m_screenStartSeedsRight.m_slotSide = ScreenElementSide.Right;
		foreach (ScreenStartSeeds seeds in new[] { main.m_screenStartSeedsLeft, main.m_screenStartSeedsRight })
		{
			seeds.m_button = Child<UIButtonSeed>(seeds, "m_button");
			seeds.m_button.m_flower = Flower(seeds.m_button);
		}
		main.m_screenSeedsReward.m_flower = Flower(main.m_screenSeedsReward);

		// The power card prefab of the card selector, the card picker and the chest: a colour set per
		// Elemental it paints (Fire, Ice, Magic) and the last one for a card with none left.
		GameObject card = Resources.Load<GameObject>("Start/PowerCard");
		UICard power = card.GetComponent<UICard>();
		if (power.m_cardColors.Length == 0)
		{
			power.m_cardColors = new[] { new UICard.UICardColors(), new UICard.UICardColors(), new UICard.UICardColors(), new UICard.UICardColors() };
			// The ice effect is sized from the anchored widget of the effects' position set, and drawn by a
			// mesh with its material.
			power.m_fxPosition = Child<UIPositionWidgets>(power, "m_fxPosition");
			power.m_fxPosition.m_widget = Child<UIWidget>(power.m_fxPosition, "m_widget");
			// Its positions: the rest one, then one per Elemental whose card is used (UISelectedPower.AnimateCard).
			power.m_fxPosition.m_positionList = new[] { "Rest", "Fire", "Ice", "Magic" };
			power.m_fxPosition.PopulateAnchors();
			power.m_fxSetIceMeshRenderer = Child<MeshRenderer>(power, "m_fxSetIceMeshRenderer");
			power.m_fxSetIceMeshRenderer.sharedMaterial = new Material() { name = "CardIce" };
			// The card's own button picks it (card selector, chest).
			UIWidget face = Child<UIWidget>(power, "ButtonSelf");
			face.depth = 10;
			power.m_selfButton = face.gameObject.AddComponent<UIButton>();
			SceneClick.Link(power.m_selfButton, power, "ButtonPressSelf");
			// The card picker's counter swells, then shrinks back, a quarter of the way each frame.
			power.m_decAnimCurve = new AnimationCurve(new Keyframe(0f, 0.25f), new Keyframe(1f, 0.25f));
		}
		main.m_powerCardPrefab = card.transform;
		main.m_windowCardPicker.m_prefab = power;
		Set(main.m_screenChestOpen, "m_cardPrefab", power);
		// The cards that fly into the picker's slots and turn over in the pack opening are such cards.
		main.m_windowCardPicker.m_cardAnim = Card(card, main.m_windowCardPicker, "m_cardAnim");
		main.m_windowOpenPacks.m_cardFrontFake = Card(card, main.m_windowOpenPacks, "m_cardFrontFake");
		main.m_windowOpenPacks.m_cardFrontAnim = Card(card, main.m_windowOpenPacks, "m_cardFrontAnim");
		// The pack opening's upgrade offer, a set that the window keeps hidden, with its buttons.
		WindowOpenPacks open = main.m_windowOpenPacks;
		open.m_upgradeSet = Node(open, "m_upgradeSet");
		open.m_upgradeButton = Child<UIButton>(open.m_upgradeSet, "m_upgradeButton");
		open.m_upgradeBuyButton = Child<UIBuyButtonPacks>(open.m_upgradeSet, "m_upgradeBuyButton");
		open.m_upgradeSet.gameObject.SetActive(false);

		// The card selector's list: a grid of cards in a scroll view (its panel clips the list); the card
		// nearest the middle is the one a tap picks.
		ScreenCardSelector selector = main.m_windowCardSelector;
		selector.m_scrollview = Child<UIScrollView>(selector, "m_scrollview");
		if (selector.m_scrollview.GetComponent<UIPanel>() == null)
		{
			selector.m_scrollview.gameObject.AddComponent<UIPanel>();
		}
		selector.m_gridCards = Child<UIGridCards>(selector.m_scrollview, "m_gridCards");

		// The collections' sticker strip: a centring grid in a scroll view (its panel), listing the exchange
		// button and a sticker stack per figure; each one's button calls its ButtonPressed.
		ScreenCollections collections = main.m_screenCollections;
		UIScrollView strip = Set(collections, "m_scrollviewCaps", Child<UIScrollView>(collections, "m_scrollviewCaps"));
		if (strip.GetComponent<UIPanel>() == null)
		{
			strip.gameObject.AddComponent<UIPanel>();
		}
		Set(collections, "m_gridCaps", Child<UIGrid>(strip, "m_gridCaps")).gameObject.AddComponent<UICenterOnChild>();
		Set(collections, "m_prefabCap", CapPrefab<UICapItem>("Start/CapItem", "ButtonSticker"));
		Set(collections, "m_prefabFirstButton", CapPrefab<UICapFirstButton>("Start/CapFirstButton", "ButtonExchange"));

		// The event carousel's page dots (their scroll bar's widgets lie below the placeholders' reach).
		main.m_screenStartEventSelector.m_dots = Child<UIPageDotsScrollBar>(main.m_screenStartEventSelector, "m_dots");
		main.m_screenStartEventSelector.m_noEventsLabel = Child<UILabel>(main.m_screenStartEventSelector, "m_noEventsLabel");
		main.m_screenStartEventSelector.m_noEventsLabel.gameObject.AddComponent<UILocalize>().key = "Events_NoEvents";
		// The event carousel's and the event list's entries are prefabs, not entries of the screens.
		UIEventStartElement element = Resources.Load<GameObject>("Start/EventStartElement").GetComponent<UIEventStartElement>();
		main.m_screenStartEventSelector.m_prefab = element;
		// The carousel's entry is a button that calls its ButtonPressed (the screen's play path).
		if (element.GetComponents<UIButton>().Length == 0)
		{
			SceneClick.Link(element.gameObject.AddComponent<UIButton>(), element, "ButtonPressed");
		}
		Set(main.m_screenEvents, "m_prefab", Resources.Load<GameObject>("Start/EventItem").GetComponent<UIEventItem>());

		// The card picker's three slots (Fire, Ice, Magic), each with its plume of cards used: hidden until
		// PlayPlumeCounter plays its tweens (it rises, grows and fades), then CallbackPlume puts it away.
		ScreenCardPicker picker = main.m_windowCardPicker;
		picker.m_cardSlots = new Transform[3];
		picker.m_plumes = new Transform[3];
		for (int i = 0; i < picker.m_cardSlots.Length; i++)
		{
			picker.m_cardSlots[i] = Node(picker, "CardSlot" + (Elemental)i);
			picker.m_plumes[i] = Node(picker, "Plume" + (Elemental)i);
			GameObject plume = picker.m_plumes[i].gameObject;
			TweenPosition rise = plume.AddComponent<TweenPosition>();
			rise.to = new Vector3(0f, 150f, 0f);
			EventDelegate.Add(rise.onFinished, () => picker.CallbackPlume(plume));
			TweenScale grow = plume.AddComponent<TweenScale>();
			grow.to = Vector3.one * 2f;
			TweenAlpha fade = plume.AddComponent<TweenAlpha>();
			fade.to = 0f;
			rise.enabled = grow.enabled = fade.enabled = false;
			plume.SetActive(false);
		}

		// The chest's three cards to choose from (ScreenChestOpen deals three): their places, left to right, and
		// counters. The card's clips Card-OutOfChest_C, _B and _A move cards 0, 1 and 2 from the chest (at the
		// origin) out to their places.
		Transform[] places = new Transform[3];
		UILabel[] counters = new UILabel[3];
		AnimationClip[] clips = new AnimationClip[3];
		for (int i = 0; i < places.Length; i++)
		{
			places[i] = Node(main.m_screenChestOpen, "CardPosition" + i);
			places[i].localPosition = new Vector3(300f * (i - 1), 0f, 0f);
			clips[i] = new AnimationClip { name = "Card-OutOfChest_" + "CBA"[i] };
			clips[i].SetCurve("", typeof(Transform), "localPosition.x", new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(0.5f, places[i].localPosition.x)));
			counters[i] = Child<UILabel>(main.m_screenChestOpen, "CardCounter" + i);
		}
		Set(power.m_animation = card.GetComponent<Animation>(), "m_Animations", clips);
		Set(main.m_screenChestOpen, "m_cardPositions", places);
		Set(main.m_screenChestOpen, "m_cardCounters", counters);
		// The chest, whose model's Animator takes the triggers "Reset" and "OpenChest".
		Child<Animator>(Set(main.m_screenChestOpen, "m_chest", Node(main.m_screenChestOpen, "m_chest").gameObject).transform, "Model");

		// The chest button of the bottom bar opens the chest.
		main.m_screenBarBottom.m_chestButton = Child<UIBottomBarButton>(main.m_screenBarBottom, "m_chestButton");
		main.m_screenBarBottom.m_chestButton.m_button = Child<UIButton>(main.m_screenBarBottom.m_chestButton, "m_button");
		SceneClick.Link(main.m_screenBarBottom.m_chestButton.m_button, main.m_screenBarBottom, "OpenChestButton");

		// The harvest's icon and seed plumes, by Elemental (Fire, Ice, Magic).
		ScreenSeedsReward reward = main.m_screenSeedsReward;
		reward.m_seedIconSpriteName = new[] { "Seed_Fire", "Seed_Ice", "Seed_Magic" };
		reward.m_seedsPlumeFX = new ItemPlumeFX[3];
		for (int i = 0; i < reward.m_seedsPlumeFX.Length; i++)
		{
			reward.m_seedsPlumeFX[i] = Child<ItemPlumeFX>(reward, "SeedPlume_" + (Elemental)i);
		}
	}

	/// <summary>
	/// A flower with its particles and a particle material per Elemental.
	/// </summary>
	static UIFlower Flower(Component parent)
	{
		UIFlower flower = Child<UIFlower>(parent, "m_flower");
		flower.m_particles = Child<ParticleSystem>(flower, "m_particles");
		flower.m_particles.gameObject.AddComponent<ParticleSystemRenderer>();
		Material[] materials = new Material[Enum.GetValues(typeof(Elemental)).Length];
		for (int i = 0; i < materials.Length; i++)
		{
			materials[i] = new Material() { name = "Seeds_" + (Elemental)i };
		}
		Set(flower, "m_particleMaterials", materials);
		return flower;
	}

	/// <summary>
	/// A sticker strip prefab (a T) whose button, named button, calls its ButtonPressed.
	/// </summary>
	static T CapPrefab<T>(string path, string button) where T : UICapItemBase
	{
		GameObject prefab = Resources.Load<GameObject>(path);
		T item = prefab.GetComponent<T>();
		if (item.m_button == null || item.m_button.name != button)
		{
			item.m_button = Child<UIWidget>(item, button).gameObject.AddComponent<UIButton>();
			SceneClick.Link(item.m_button, item, "ButtonPressed");
		}
		return item;
	}

	/// <summary>
	/// A copy of the card prefab in the scene, under parent.
	/// </summary>
	static UICard Card(GameObject prefab, Component parent, string name)
	{
		GameObject go = UnityEngine.Object.Instantiate(prefab, parent.transform);
		go.name = name;
		return go.GetComponent<UICard>();
	}

	/// <summary>
	/// A new empty child object of the parent, named name.
	/// </summary>
	static Transform Node(Component parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.transform;
	}

	/// <summary>
	/// A new child object of the parent, named name, carrying a T.
	/// </summary>
	static T Child<T>(Component parent, string name) where T : Component
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		return go.AddComponent<T>();
	}

	/// <summary>
	/// Sets a serialized field (public or private) as the scene file does; gives the value back.
	/// </summary>
	static T Set<T>(object target, string field, T value)
	{
		target.GetType().GetField(field, BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance).SetValue(target, value);
		return value;
	}
}
