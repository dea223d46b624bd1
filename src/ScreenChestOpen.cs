/*
 * Runs a chest-opening screen as a state machine. SetVisible starts FadeIn, Update animates the
 * current state from m_stateTimer, and EnterState resets the timer and does each state's setup.
 * The flow runs FadeIn, then WaitOpen until ButtonPressedChest, then OpenChest, which spawns and
 * reveals three cards, then ChooseCard until CardChosen, then CardReward, which asks
 * ManagerNetwork to open the chest, then TapToExit. Null destroys the cards and hides the chest;
 * it is entered on disable, on exit and on a network error.
 */
using UnityEngine;

public class ScreenChestOpen : ScreenBase
{
	public enum OpenChestScreenState
	{
		Null,
		FadeIn,
		WaitOpen,
		OpenChest,
		ChooseCard,
		CardReward,
		TapToExit,
	}

	[Header("ScreenChestOpen:")]
	[SerializeField]private UICard m_cardPrefab;
	[SerializeField]private UILabel m_title;
	[SerializeField]private Transform[] m_cardPositions;
	[SerializeField]private UILabel[] m_cardCounters;
	[SerializeField]private GameObject m_chest;
	[SerializeField]private GameObject m_chestVisualTop;
	[SerializeField]private UIButton m_button;
	[SerializeField]private UILabel m_messageLabel;

	/// <summary>
	/// Changed only through EnterState, which also resets m_stateTimer.
	/// </summary>
	private OpenChestScreenState m_currState = OpenChestScreenState.Null;

	[Header("Animation Curves:")]
	[SerializeField]public AnimationCurve m_fadeInCurve;
	[SerializeField]public AnimationCurve m_chestEntryCurvature;
	[SerializeField]public AnimationCurve m_chosenCardFocusCurve;
	[SerializeField]public AnimationCurve m_rejectedCardsCurve;
	[SerializeField]public AnimationCurve m_chestLeaveCurve;


	/// <summary>
	/// Seconds since the last EnterState; the CardReward success callback also sets it back to
	/// zero.
	/// </summary>
	private float m_stateTimer = 0.0f;
	/// <summary>
	/// -1 means no card is chosen; CardChosen sets it and the Null state clears it.
	/// </summary>
	private int m_selectedCardIndex = -1;
	private UICard[] m_cards;
	public  bool m_usedTokens = false;

	[Header("Animation Vars:")]
	private float			m_chestOriginalScale;
	[HideInInspector]public	Vector3	m_chestFadeInPosition;
	private Vector3			m_chestTargetPosition;
	private Vector3			m_selectedCardOriginalPos;
	private Vector3			m_chestLeavePosition;
	/// <summary>
	/// Set true only in the network success callback, so the CardReward animation waits for the
	/// server reply.
	/// </summary>
	private bool m_playCardAnim = false;

	private void Awake()
	{
		m_chestTargetPosition = m_chest.transform.position;
		m_chestOriginalScale = m_chest.transform.localScale.x;
	}

	private void OnDisable()
	{
		// Disabling the screen destroys the spawned cards and hides the chest.
		EnterState(OpenChestScreenState.Null);
	}		
	
	private void Update()
	{
		float dt = Time.deltaTime;

		m_stateTimer += dt;

		switch(m_currState)
		{
			case OpenChestScreenState.FadeIn:
			{
				// lt stops at 1, so the entry animation holds its last pose from 1s until the
				// state changes at 2s.
				float lt = Mathf.Min (1.0f, m_stateTimer);

				m_chest.transform.localScale = Vector3.one * m_fadeInCurve.Evaluate(lt) * m_chestOriginalScale;

				Vector3 pos = Vector3.Lerp (m_chestFadeInPosition, m_chestTargetPosition, m_fadeInCurve.Evaluate(lt));

				// Adds an arc on y, scaled by 0.4 world units, on top of the straight lerp.
				pos.y += m_chestEntryCurvature.Evaluate(lt) * 0.4f;

				m_title.alpha = m_fadeInCurve.Evaluate(lt) * 0.75f;

				m_chest.transform.position = pos;

				if (m_stateTimer >= 2.0f)
				{
					EnterState (OpenChestScreenState.WaitOpen);
				}



			}break;

			case OpenChestScreenState.WaitOpen:
			{
			

			}break;

			case OpenChestScreenState.OpenChest:
			{
				// The first 0.5s shows no cards, which leaves time for the chest-open animation.
				if( m_stateTimer >= 0.5f)
				{
					
					// Card i appears once lt >= i/n. With three cards that happens at lt 0, 0.333
					// and 0.667. Its counter alpha is lt - i/n, capped at 0.75; for example, card
					// 1 at lt = 0.5 gets about 0.167. The state moves on at lt 1.5, which is 2s
					// into this state.
					float lt = Mathf.Min (1.5f, m_stateTimer - 0.5f);
					for (int i = 0; i < m_cards.Length; i++)
					{
						if (lt >= ((float)i *  (1.0f/((float)m_cards.Length))))
						{
							// PlayAnimOutOfChest is called only while the card reports it is not
							// visible.
							if(!m_cards[i].IsVisible())
							{
								m_cards [i].PlayAnimOutOfChest (i);
							}
							m_cardCounters [i].alpha = Mathf.Min (0.75f, lt - (i * (1.0f / ((float)m_cards.Length))));
						}
					}

					if (lt>=1.5f)
					{
						EnterState (OpenChestScreenState.ChooseCard);
					}
				}


			}break;

			case OpenChestScreenState.ChooseCard:
			{
			


			}break;

			case OpenChestScreenState.CardReward:
			{
				// Nothing moves until the network reply sets m_playCardAnim.
				if (m_playCardAnim)
				{
					float lt = Mathf.Min (1.0f, m_stateTimer);

					for (int i = 0; i < m_cards.Length; i++)
					{
						if (i == m_selectedCardIndex)
						{
							// The chosen card grows by up to 0.25 on each axis over its slot
							// scale. It also slides to x = 0, 250 units below where it started.
							m_cards[i].transform.localScale = m_cardPositions [i].transform.localScale + (Vector3.one*0.25f) * m_chosenCardFocusCurve.Evaluate (lt);
							m_cards[i].transform.localPosition = Vector3.Lerp (m_selectedCardOriginalPos, new Vector3 (0.0f, m_selectedCardOriginalPos.y - 250.0f, m_selectedCardOriginalPos.z), lt);
						}
						else
						{
							// The other cards scale from their slot size by m_rejectedCardsCurve.
							m_cards[i].transform.localScale = m_cardPositions [i].transform.localScale * m_rejectedCardsCurve.Evaluate (lt);
						}

						m_cardCounters [i].alpha = m_rejectedCardsCurve.Evaluate (lt);
						m_cardCounters [i].text = "x" + PlayerProfile.gameData.gameVars.cardsPerChest;

						m_title.alpha = m_rejectedCardsCurve.Evaluate (lt);
					}

					// The chest moves toward m_chestLeavePosition, which the success callback sets
					// 2048 units below.
					m_chest.transform.localPosition = Vector3.Lerp (m_chestTargetPosition, m_chestLeavePosition, m_chestLeaveCurve.Evaluate (lt));

					if (lt >= 1.0f)
					{
						EnterState (OpenChestScreenState.TapToExit);
					}
				}

			}break;

			case OpenChestScreenState.TapToExit:
			{
				// A mouse-button release or any active touch leaves the screen.
				if (Input.GetMouseButtonUp(0) || Input.touches.Length>0)
				{
					ExitScreen ();
				}

			}break;

			default:
			break;
		}


	}





	public void EnterState(OpenChestScreenState state)
	{
		// LeaveState runs before the switch; none of its cases does anything yet.
		LeaveState (m_currState);

		m_currState = state;

		m_stateTimer = 0.0f;

		switch (m_currState)
		{
			case OpenChestScreenState.Null:
			{
				if (m_cards != null)
				{
					// Each card's GameObject is destroyed and its slot set to null; the array
					// itself is kept.
					for (int i = m_cards.Length-1; i >= 0; i--)
					{
						if (m_cards [i] != null) 
						{
							if (m_cards [i].gameObject != null) 
							{
								Object.Destroy (m_cards [i].gameObject);
								m_cards [i] = null;
							}
						}
					}
				}

				m_selectedCardIndex = -1;

				m_chest.transform.localPosition = m_chestTargetPosition;
				m_chest.transform.localScale = Vector3.one * m_chestOriginalScale;
				// The Reset trigger and a zero top rotation put the chest back in its closed look.
				m_chest.GetComponentInChildren<Animator>().SetTrigger("Reset");
				m_chestVisualTop.transform.localRotation = Quaternion.Euler(Vector3.zero);
				m_chest.SetActive (false);

				ManagerUIMain.instance.ToggleConfetiParticle(false);

			}break;

			case OpenChestScreenState.FadeIn:
			{
				NGUITools.SetActive(m_messageLabel.gameObject, false);
				m_chest.SetActive (true);
				m_title.alpha = 0.0f;
				m_chest.transform.localScale = m_chest.transform.localScale * 0.35f;
				for (int i = 0; i < m_cardCounters.Length; i++)
				{
					m_cardCounters [i].alpha = 0.0f;
				}

			}break;

			case OpenChestScreenState.WaitOpen:
			{
				
			}break;

			case OpenChestScreenState.OpenChest:
			{
				ManagerSounds.Play("Chest open", 0, 1.0f, 0.0f, 1.0f, -1);
				g_Misc.HapticFeedback (HapticFeedbackType.Strong);
				// The count is fixed at three. Card i uses chest.options[i], is parented to
				// m_widget, takes its slot's scale and starts at the chest's position.
				m_cards = new UICard[3];
				for (int i = 0; i < m_cards.Length; i++)
				{
					m_cards [i] = Instantiate (m_cardPrefab) as UICard;
					ActionPower ap = ManagerGame.instance.GetPower (PlayerProfile.gameData.chest.options [i]);
					CardInfo ci = new CardInfo (ap, PlayerProfile.gameData.gameVars.cardsPerChest, 0, false);
					m_cards [i].SetupCard (ci, CardType.Open_Chest, 0, true);

					m_cards [i].transform.parent = m_widget.transform;
					m_cards [i].transform.localScale = m_cardPositions [i].localScale;
					m_cards [i].transform.localPosition = m_chest.transform.localPosition;
				}
				m_chest.GetComponentInChildren<Animator>().SetTrigger("OpenChest");

			}break;

			case OpenChestScreenState.ChooseCard:
			{
				NGUITools.SetActive(m_title.gameObject, true);

				for (int i = 0; i < m_cards.Length; i++)
				{
					// Cards are recreated on every OpenChest, so each card gets exactly one
					// handler.
					m_cards [i].onCardClick += new UICard.CallbackClick (CardChosen);
				}

			}break;

			case OpenChestScreenState.CardReward:
			{
				// The overlay stays until one of the two callbacks hides it.
				ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.PleaseWait);

				ManagerNetwork.instance.OpenChest(m_selectedCardIndex, m_usedTokens,
					(Pocket pocket, Deck deck, Chest chest) =>
					{
						ManagerSounds.Play("Card pop special", 0, 1.0f, 0.0f, 1.0f, -1);
						g_Misc.HapticFeedback (HapticFeedbackType.Strong);
						m_playCardAnim = true;

						// The timer is reset here so the reward animation starts from zero when
						// the reply arrives, not when the request was sent.
						m_stateTimer = 0.0f;

						ManagerUIMain.instance.ToggleConfetiParticle(true);
						// The start position is captured now because the animation lerps from it.
						m_selectedCardOriginalPos = m_cards[m_selectedCardIndex].transform.localPosition;
						m_chestLeavePosition = new Vector3(m_chest.transform.localPosition.x, m_chest.transform.localPosition.y-2048.0f, m_chest.transform.localPosition.z);

						ManagerUIMain.instance.HideLoadingOverlay();
					},
					(string errorCode) =>
					{
						Console.LogError("ERROR OPEN CHEST! " + errorCode);
						ManagerUIMain.instance.HideLoadingOverlay();
						// On failure, a connection retry is offered and the screen resets to Null.
						ManagerUIMain.instance.SetupTryConnection(true);
						EnterState(OpenChestScreenState.Null);
					});


			}break;

			case OpenChestScreenState.TapToExit:
			{
				// Stops the CardReward animation once it has finished.
				m_playCardAnim = false;
				NGUITools.SetActive(m_messageLabel.gameObject, true);

			}break;

			default:
			break;
		}
	}

	public void LeaveState(OpenChestScreenState state)
	{

		switch (state)
		{
			case OpenChestScreenState.FadeIn:
			{

			}break;

			case OpenChestScreenState.WaitOpen:
			{

			}break;

			case OpenChestScreenState.OpenChest:
			{
					
			}break;

			case OpenChestScreenState.ChooseCard:
			{

			}break;

			case OpenChestScreenState.CardReward:
			{
				
			}break;

			case OpenChestScreenState.TapToExit:
			{

			}break;

			default:
			break;
		}
	}

	public override void SetVisible(bool vis, bool isModal = false, bool isOnTop = false, bool showAgain = false)
	{
		base.SetVisible (vis, isModal, isOnTop, showAgain);

		// Whatever the value of vis, the title is hidden, the chest is moved to the world origin
		// and FadeIn starts.
		NGUITools.SetActive(m_title.gameObject, false);

		m_chest.transform.position = Vector3.zero;
		// FadeIn then lerps the chest from m_chestFadeInPosition to the position cached in Awake.
		EnterState (OpenChestScreenState.FadeIn);

	}

	public void ButtonPressedChest()
	{
		Console.Log("(ScreenChestOpen) '" + name + "'.ButtonPressedChest() called by " + UIButton.current.name + ".");

		// Presses in any other state are ignored, so the chest opens only once.
		if (m_currState == OpenChestScreenState.WaitOpen)
		{
			EnterState (OpenChestScreenState.OpenChest);
		}
	}

	private void CardChosen(UICard card)
	{
		m_playCardAnim = false;
		
		if (m_currState == OpenChestScreenState.ChooseCard)
		{
			// Every card button is disabled so later taps do nothing. The index comes from
			// matching the card reference; if nothing matches, the index stays -1 and the state
			// does not change.
			for (int i = 0; i < m_cards.Length; i++)
			{
				m_cards[i].m_selfButton.isEnabled = false;

				if (m_cards [i] == card)
				{
					m_selectedCardIndex = i;
				}
			}

			if (m_selectedCardIndex != -1)
			{
				EnterState (OpenChestScreenState.CardReward);
			}
		}

	}

	private void ExitScreen()
	{
		// Returns to the main menu first, then resets this screen to Null.
		ManagerUIMain.instance.m_screenBarBottom.SetupBarBottom (BarState.Menu);
		ManagerUIMain.instance.EnterState (UIState.MainMenu);
		EnterState (OpenChestScreenState.Null);

	}
}
