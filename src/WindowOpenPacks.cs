using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

/// <summary>
/// WindowOpenPacks:
/// (Window dedicated to animation the opening of packs - small, medium, large or xlarge - granted by Spellboard User Actions)
/// </summary>
public class WindowOpenPacks : ScreenBase 
{
	/// <summary>
	/// Scene references for the reveal: the front card spot, the pack spot and the card prefab.
	/// </summary>
	[Header("WindowOpenPacks:", order = 2)]
	public Transform m_cardFrontPosition;	
	public Transform m_cardPackPosition;
	public Transform m_cardPrefab;

	[Header(" ", order = 3)]	
	public Transform m_packSet;	
	public UILabel m_packTitle;
	public UILabel m_packActionMessage;

	[Header(" ", order = 4)]	
	public Transform m_cardsSet;	
	public UILabel m_cardsUnlocked;
	public UILabel m_cardsActionMessage;
	public UILabel m_packCardCounter;
	public TweenScale m_packCardCounterTween;

	[Header(" ", order = 5)]	
	public Transform m_upgradeSet;	
	public UIButton m_upgradeButton;
	public UIBuyButtonPacks m_upgradeBuyButton;

	//Animation card FX:
	public UICard m_cardFrontFake;
	public UICard m_cardFrontAnim;	
	
	public Transform m_cardNewPanel;
	public TweenAlpha m_cardNewTweenAlpha;
	public TweenScale m_cardNewTweenScale;
	public ParticleSystem m_cardNewParticles;

	public UIButton m_closeButton;
	[SerializeField] private Transform m_capPackPosition;
	[SerializeField] private Transform m_prefabCapFX;

	/// <summary>
	/// Set only through EnterOpenPacksAnimState, so the Leave handler of the old state always runs
	/// before the new state takes over.
	/// </summary>
	[HideInInspector]	             public OpenPacksAnimState m_animState;
	private OpenPacksAnimState m_nextAnimState;
	private PackInfo m_openPackInfo;
	private int m_currCardCount;
	private int m_currCardTotal;
	private int m_currTotalCardsToShow;
	private int m_currCapCount;
	private int m_currCapTotal;
	/// <summary>
	/// A negative value means no feedback countdown is running.
	/// </summary>
	private float m_feedbackTimer = -1;
	
	/// <summary>
	/// MonoBehaviour methods:
	/// </summary>
	void Start()
	{
		// The four handlers hooked up here drive the reveal: a click starts the count, each
		// decrement adds one to the counter, and the end of the turn and loop animations move the
		// state on.
		m_cardFrontFake.SetupCard(CardType.Open_FrontFake);		
		m_cardFrontAnim.onCardClick += StartCardsCount;
		m_cardFrontAnim.onEndTurnAnim += SpawnFrontFakeCard;
		m_cardFrontAnim.onEndTurnLoopAnim += DeleteBackFakeCard;
		m_cardFrontAnim.onDecCard += UpdateCardCount;
	}

	void Update()
	{
		//Update Anims:
		UpdateOpenPacksAnimState(Time.deltaTime);

		//Esc Key:
		if (m_modalDialogActiveCounter == 0)
		{			
			if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
			{
				// Escape does nothing during AnimPack, so the pack animation can't be cut short by
				// the back key.
				if (Input.GetKeyDown(KeyCode.Escape) && m_animState != OpenPacksAnimState.AnimPack)
				{
					ButtonCloseClick();
					return;	
				}												
			}						
		}
	}	
	
	/// <summary>
	/// Initialization.
	/// </summary>
	public void SetupPackInfo(PackInfo packInfo)
	{
		// Keeps a reference to the given PackInfo. SetupAnimCards later zeroes card entries in
		// m_cards as it shows them, so the caller's Deck is changed too.
		m_openPackInfo = packInfo;

		//Erase caps:
		foreach (Transform child in m_capPackPosition)
		{
			Destroy(child.gameObject);
		}
		//Index:
		NGUITools.SetActive(m_packActionMessage.gameObject, false);
		NGUITools.SetActive(m_cardsActionMessage.gameObject, false);
		ResetNewTween();
		// Falls back to the TweenScale on the counter label when none is assigned in the
		// inspector.
		if (m_packCardCounterTween == null)
		{
			m_packCardCounterTween = m_packCardCounter.GetComponent<TweenScale>();
		}
		m_packCardCounterTween.ResetToBeginning();		
		m_packCardCounterTween.enabled = false;
		EnterOpenPacksAnimState(OpenPacksAnimState.AnimPack);
	}

	public override void SetVisible(bool vis, bool isModal = false, bool isOnTop = false, bool showAgain = false)
	{
		base.SetVisible(vis, isModal, isOnTop, showAgain);
	}

	private void PlayNewTween()
	{
		NGUITools.SetActive(m_cardNewPanel.gameObject, true);
		m_cardNewTweenAlpha.enabled = true;
		m_cardNewTweenAlpha.ResetToBeginning();
		m_cardNewTweenAlpha.PlayForward();

		m_cardNewTweenScale.enabled = true;
		m_cardNewTweenScale.ResetToBeginning();
		m_cardNewTweenScale.PlayForward();
	}

	private void ResetNewTween()
	{
		NGUITools.SetActive(m_cardNewPanel.gameObject, false);
		m_cardNewTweenAlpha.ResetToBeginning();
		m_cardNewTweenAlpha.enabled = false;
		m_cardNewTweenScale.ResetToBeginning();
		m_cardNewTweenScale.enabled = false;
	}

	public void CallbackFeedback()
	{
		// Play SFX:
		ManagerSounds.Play("Card new");
		
		// Play Particles:
		m_cardNewParticles.Play();
	}

	//
	// Anims:
	//
	private void UpdateOpenPacksAnimState(float dt)
	{
		switch (m_animState)
		{	
		case OpenPacksAnimState.AnimPack:
			// The "tap" prompt appears only while the pack itself reports TapToOpen.
			NGUITools.SetActive(m_packActionMessage.gameObject, m_openPackInfo.m_cardPack.GetState() == PackState.TapToOpen);
			break;	
		case OpenPacksAnimState.FeedbackDeck:
			// FeedbackDeck waits for the timer set on entry, then goes to m_nextAnimState. The
			// check for >= 0 keeps it from firing again once the timer has run out.
			if (m_feedbackTimer >= 0)
			{
				m_feedbackTimer -= dt;
				if (m_feedbackTimer < 0)
				{
					EnterOpenPacksAnimState(m_nextAnimState);
				}
			}
			break;
		case OpenPacksAnimState.TapToShow:
			//Mobile touch input:
			foreach (Touch touch in Input.touches)
			{
				Vector3 point = touch.position;
				// Any touch whose ray hits any collider counts as a tap. The inner break makes
				// sure one touch starts only one change of state.
				Ray ray = GameObject.Find("Camera_front").GetComponent<Camera>().ScreenPointToRay(point);
				RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity);
				foreach (RaycastHit hit in hits)
				{
					// At this point m_currTotalCardsToShow already excludes the card just shown.
					// Zero means every card has been shown, so the caps come next.
					if (m_currTotalCardsToShow == 0)
					{
						EnterOpenPacksAnimState(OpenPacksAnimState.ShowCaps);
					}
					else
					{
						EnterOpenPacksAnimState(OpenPacksAnimState.ShowDeck);
					}
					break;
				}				
			}
			break;		
		case OpenPacksAnimState.TapToExit:
			//Mobile touch input:
			foreach (Touch touch in Input.touches)
			{
				Vector3 point = touch.position;
				Ray ray = GameObject.Find("Camera_front").GetComponent<Camera>().ScreenPointToRay(point);
				RaycastHit[] hits = Physics.RaycastAll(ray, Mathf.Infinity);
				foreach (RaycastHit hit in hits)
				{
					ButtonCloseClick();
					break;	//Only 1 touch in current frame.
				}				
			}
			break;		
		}
	}
	
	public void EnterOpenPacksAnimState(OpenPacksAnimState newState)
	{
		// Clean up the outgoing state first, because some Leave steps (closing messages, resetting
		// tweens) would undo what the new state sets up if they ran afterwards.
		LeaveOpenPacksAnimState();
		m_animState = newState;
		switch (newState)
		{
		case OpenPacksAnimState.Null:
			break;
		case OpenPacksAnimState.AnimPack:
			ManagerSounds.Play("Pack open");
			//UI:
			NGUITools.SetActive(m_upgradeSet.gameObject, false);
			//Cards:
			NGUITools.SetActive(m_cardFrontFake.gameObject, false);
			NGUITools.SetActive(m_cardFrontAnim.gameObject, false);
			NGUITools.SetActive(m_closeButton.gameObject, false);
			break;
		case OpenPacksAnimState.ShowDeck:
			// Play SFX:
			ManagerSounds.Play("Card pop normal");
			
			//Get the number of cards to show:
			//	If there is a card available we know that it was a new or upgraded card: this value will be 1:
			m_currTotalCardsToShow = m_openPackInfo.m_cards.GetNumCards(Elemental.Fire) + 
									 m_openPackInfo.m_cards.GetNumCards(Elemental.Ice) + 
									 m_openPackInfo.m_cards.GetNumCards(Elemental.Magic);
			m_currCardCount = 0;

			//Setup cards:
			SetupAnimCards(m_currTotalCardsToShow > 1);	//If false then there's only 1 card to show.
			break;
		case OpenPacksAnimState.ShowCaps:
			//Cards:
			NGUITools.SetActive(m_cardFrontFake.gameObject, false);
			NGUITools.SetActive(m_cardFrontAnim.gameObject, false);

			//Unite repeated stickers (only once different sticker for each sticker family):
			Dictionary<int, int> packsToShow = new Dictionary<int, int>();
			for (int i=0; i<m_openPackInfo.m_stickers.Length; i++)
			{
				int index =  PlayerProfile.gameData.collection.GetStickerIndexById(m_openPackInfo.m_stickers[i].id);
				if (!packsToShow.ContainsKey(index))
				{
					packsToShow.Add(index, m_openPackInfo.m_stickers[i].cs);
				}
			}
						
			int capCounter = 0;
			foreach (var pair in packsToShow)
			{				
				//Instantiate Caps prefabs:				
				Transform tmpCap = NGUITools.AddChild(m_capPackPosition.gameObject, m_prefabCapFX.gameObject).transform;		
				// Each cap is scaled to 1 plus this window's scale on each axis. Example: a window
				// scale of 1 gives caps at scale 2.
				tmpCap.localScale = new Vector3(1.0f + transform.localScale.x, 1.0f + transform.localScale.y, 1.0f + transform.localScale.z);
				CapOpenPackFX capPack = tmpCap.GetComponent<CapOpenPackFX>();
				
				//Setup Caps States:
				float startDelay = Random.Range(0.0f, 1.0f);
				capPack.onEndCapPlume = UpdateCapsCount;
				capPack.Init(startDelay, capCounter, pair.Key, pair.Value, packsToShow.Count);		

				//Update next cap:
				capCounter ++;
			}
			// UpdateCapsCount compares against this total, so it must match the number of caps
			// spawned. With no stickers it is 0 and no cap ever calls back.
			m_currCapTotal = packsToShow.Count;
			break;	
		case OpenPacksAnimState.FeedbackDeck:
			//Get the number of cards to show:
			//	If there is a card available we know that it was a new or upgraded card: this value will be 1:
			m_currTotalCardsToShow = m_openPackInfo.m_cards.GetNumCards(Elemental.Fire) + 
									 m_openPackInfo.m_cards.GetNumCards(Elemental.Ice) + 
									 m_openPackInfo.m_cards.GetNumCards(Elemental.Magic);
			
			//Setup Next Animation State:			
			if (m_currTotalCardsToShow == 0)
			{
				if (m_openPackInfo.m_stickers.Length > 0)
				{
					m_nextAnimState = OpenPacksAnimState.TapToShow;	//Only caps.
				}
				else
				{
					m_nextAnimState = OpenPacksAnimState.TapToExit;	//Only Gold coins.
				}
			}
			else
			{
				m_nextAnimState = OpenPacksAnimState.TapToShow;	//Show cards.
			}
			
			//Setup FX:
			if (m_cardFrontFake.m_cardInfo.isNew)
			{				
				//We can delay a bit more the next state as there's a card particle effect:
				PlayNewTween();
				m_feedbackTimer = 1.0f;
			}
			else
			{
				m_feedbackTimer = 0.1f;				
			}
			break;
		case OpenPacksAnimState.TapToExit:
			NGUITools.SetActive(m_cardsActionMessage.gameObject, true);
			break;
		}
	}
	
	private void LeaveOpenPacksAnimState()
	{
		switch (m_animState)
		{	
		case OpenPacksAnimState.AnimPack:
			NGUITools.SetActive(m_packActionMessage.gameObject, false);
			NGUITools.SetActive(m_closeButton.gameObject, true);
			break;	
		case OpenPacksAnimState.FeedbackDeck:
			break;
		case OpenPacksAnimState.TapToShow:
			NGUITools.SetActive(m_packCardCounter.gameObject, false);
			ResetNewTween();
			break;		
		case OpenPacksAnimState.TapToExit:
			NGUITools.SetActive(m_packCardCounter.gameObject, false);
			ResetNewTween();
			NGUITools.SetActive(m_cardsActionMessage.gameObject, false);
			break;		
		}
	}

	//
	// Card Animation:
	//
	private void SetupAnimCards(bool showBackDeck)
	{	
		//Get anim card:
		NGUITools.SetActive(m_cardFrontAnim.gameObject, true);
		int numCards = 0;
		CardInfo cardInfo = null;
		if (m_openPackInfo.m_cards.GetNumCards(Elemental.Fire) > 0)
		{
			Elemental elemental = Elemental.Fire;
			for (int i=0; i<m_openPackInfo.m_cards.fire.Length; i++)
			{
				// Only the first slot with a count is shown. Zeroing it below means the next call
				// moves on to the next card.
				int pack_card_num = m_openPackInfo.m_cards.GetNumCards(elemental, (Card)i);
				if (pack_card_num > 0)
				{
					numCards = pack_card_num;					
					// Reads the deck count minus the cards just won. The Max clamps only the deck
					// count, so the result can go negative; the Abs below makes it positive for
					// display.
					m_currCardTotal = Mathf.Max(0, PlayerProfile.gameData.deck.GetNumCards(elemental, (Card)i)) - pack_card_num;					
					cardInfo = new CardInfo(ManagerGame.instance.GetPower(elemental, (Card)i), Mathf.Abs(m_currCardTotal), i, false);
					m_openPackInfo.m_cards.SetNumCards(elemental, (Card)i, 0);
					break;
				}
			}
		}
		else if (m_openPackInfo.m_cards.GetNumCards(Elemental.Ice) > 0)
		{
			Elemental elemental = Elemental.Ice;
			for (int i=0; i<m_openPackInfo.m_cards.ice.Length; i++)
			{
				int pack_card_num = m_openPackInfo.m_cards.GetNumCards(elemental, (Card)i);
				if (pack_card_num > 0)
				{
					numCards = pack_card_num;					
					m_currCardTotal = Mathf.Max(0, PlayerProfile.gameData.deck.GetNumCards(elemental, (Card)i)) - pack_card_num;					
					cardInfo = new CardInfo(ManagerGame.instance.GetPower(elemental, (Card)i), Mathf.Abs(m_currCardTotal), i, false);
					m_openPackInfo.m_cards.SetNumCards(elemental, (Card)i, 0);
					break;
				}
			}
		}
		else if (m_openPackInfo.m_cards.GetNumCards(Elemental.Magic) > 0)
		{
			Elemental elemental = Elemental.Magic;
			for (int i=0; i<m_openPackInfo.m_cards.magic.Length; i++)
			{
				int pack_card_num = m_openPackInfo.m_cards.GetNumCards(elemental, (Card)i);
				if (pack_card_num > 0)
				{
					numCards = pack_card_num;					
					m_currCardTotal = Mathf.Max(0, PlayerProfile.gameData.deck.GetNumCards(elemental, (Card)i)) - pack_card_num;					
					cardInfo = new CardInfo(ManagerGame.instance.GetPower(elemental, (Card)i), Mathf.Abs(m_currCardTotal), i, false);
					m_openPackInfo.m_cards.SetNumCards(elemental, (Card)i, 0);
					break;
				}
			}
		}

		//Setup card:
		if (cardInfo != null)
		{
			//Check card quantity:
			if (cardInfo.count == 0)
			{
				//Patch: there must be a card deck index for that card, and it's quantity must be at least 1:
				cardInfo.count ++;
			}

			//Setup card info:
			m_cardFrontAnim.SetupCard(cardInfo, CardType.Open_Trigger, numCards, true);	//IMPORTANT: BEFORE using the dragger we must set this value properly.
		}
	}
	
	private void StartCardsCount(UICard card)
	{
		//Setup anim state to dec open cards counter:
		EnterOpenPacksAnimState(OpenPacksAnimState.CountCards);
	}

	private void SpawnFrontFakeCard()
	{
		// The fake card takes a copy of the animated card's info, so later changes to the animated
		// card don't reach it.
		CardInfo newCardInfo = new CardInfo(m_cardFrontAnim.m_cardInfo.actionPower, m_cardFrontAnim.m_cardInfo.count, m_cardFrontAnim.m_cardInfo.deckPos, m_cardFrontAnim.m_cardInfo.isNew);
		m_cardFrontFake.SetupCard(newCardInfo, CardType.Open_FrontFake, 0, true);				//IMPORTANT: BEFORE using the dragger we must set this value properly.
		NGUITools.SetActive(m_cardFrontFake.gameObject, true);
	}
	
	private void DeleteBackFakeCard()
	{		
		//Hide animated card:
		NGUITools.SetActive(m_cardFrontAnim.gameObject, false);

		//Next anim state:
		EnterOpenPacksAnimState(OpenPacksAnimState.FeedbackDeck);
	}

	private void UpdateCardCount()
	{
		m_currCardCount ++;
		// Each decrement shows the count before the pack plus the cards counted so far. Example: a
		// total of 3 after 2 decrements shows 5.
		m_cardFrontFake.SetCardCount(m_currCardCount + m_currCardTotal);
		g_Misc.HapticFeedback(HapticFeedbackType.Tiny);

		//Update card counter:
		m_packCardCounter.text = "x" + m_currCardCount;
		NGUITools.SetActive(m_packCardCounter.gameObject, true);
		m_packCardCounterTween.enabled = true;
		m_packCardCounterTween.ResetToBeginning();		
		m_packCardCounterTween.PlayForward();
	}

	private void UpdateCapsCount(int index)
	{
		// Index is the cap's order from the ShowCaps loop. Only the last cap (index equal to total
		// minus 1) ends the screen.
		if (index+1 == m_currCapTotal)
		{
			EnterOpenPacksAnimState(OpenPacksAnimState.TapToExit);
			// ButtonCloseClick right after entering TapToExit closes the screen as soon as the
			// last cap finishes.
			ButtonCloseClick();
		}
	}

	//
	// UI:
	//	
	public override void ButtonCloseClick()
	{
		//Delete fake front card:
		NGUITools.SetActive(m_cardFrontFake.gameObject, false);

		//Delete back anim card:
		NGUITools.SetActive(m_cardFrontAnim.gameObject, false);

		//Delete card counter:
		NGUITools.SetActive(m_packCardCounter.gameObject, false);

		//Delete tap to skip message:
		NGUITools.SetActive(m_packActionMessage.gameObject, false);

		//Delete new card tween feedback:
		ResetNewTween();

		// back state
		EnterOpenPacksAnimState(OpenPacksAnimState.Null);

		//Setup game bar buttons:
		ManagerUIMain.instance.m_screenBarBottom.SetupBarBottom(BarState.Menu);	// IMPORTANT: Set before menu state event call...

		//IMPORTANT: SetupBarBottom must be called before UIState Update event call !!!!
		if (ManagerTutorial.instance.IsTutorialOn() && ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.Packs)
		{
			// During the Packs tutorial step, closing moves the tutorial on to Profile instead of
			// going back to the menu that opened the packs.
			ManagerUIMain.instance.RemoveTutorialStack ();
			ManagerTutorial.instance.SetTutorialMenuStep (TutorialMenuStep.Profile);
		}
		else
		{
			//Card picker was called while opening packs => fetch cards and show if coming from card picker button, shop if otherwise:
			if (ManagerUIMain.instance.m_getPacksCalledState == UIState.CardPicker)
			{
				ManagerUIMain.instance.m_windowCardSelector.FillCardsList ();
				ManagerUIMain.instance.m_windowCardPicker.SetupCardPicker (false, false);
			}
			ManagerUIMain.instance.EnterState (ManagerUIMain.instance.m_getPacksCalledState);
		}
	}
	
	public void ButtonUpgradePack()
	{
		Console.Log("WindowOpenPacks.ButtonUpgradePack() called by button.");
	}	
}
