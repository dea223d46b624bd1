/*
 * Runs the pre-match versus screen, which shows both players' names, portraits, archer models and
 * selected power cards. SetupVersus resets every slot, hides the animated elements and sets
 * m_state to Waiting. Update refreshes the portraits every frame and then drives
 * UpdateVersusState. Waiting loops the idle clip until an opponent network status exists or the
 * stage is a training stage; Versus fills cards and models on one frame and starts the main clip
 * on the next. A short frame countdown then reveals the hidden elements, and training stages also
 * arm a timer that enters the in-game state.
 */
using UnityEngine;
using IgnoranceIsBliss.Text;

public class ScreenVersus : ScreenBase
{
	/// <summary>
	/// Waiting overlay. SetupVersus fills and shows it for non-training stages, and the Waiting
	/// step hides it once the match can be shown.
	/// </summary>
	public ScreenVersusOverlay m_versusOverlay;
	
	public UILabel m_title;

    [Header("ScreenVersus: Animation", order = 2)]
	public Animation m_animator;
	public AnimationClip m_animation;
	public AnimationClip m_animationIdle;
	
    [Header("WindowMatchIntro: Portraits and Avatars", order = 3)]
    public UITexture m_portraitP1;
    public UILabel m_nameP1;
    public Transform m_avatarSlotP1;    
    public UITexture m_portraitP2;
    public UILabel m_nameP2;
    public Transform m_avatarSlotP2;
    public Transform m_versusText;
    public Transform m_player1Container;
    public Transform m_player2Container;

    [Header("WindowMatchIntro: Models", order = 4)]
    public Transform[] m_modelsPrefabs;

    [Header("WindowMatchIntro: Cards", order = 5)]
    public UICard[] m_cardsP1;
    public Transform[] m_cardslotsP1;
    public UICard[] m_cardsP2;
    public Transform[] m_cardslotsP2;

    /// <summary>
    /// Placeholder portrait for player two, shown while the opponent's network status is still
    /// null.
    /// </summary>
    public Texture2D m_originalTex2D;
    public UIButton m_closeButton;

    /// <summary>
    /// True only for stages that are neither training nor Regular; it makes Update pull the
    /// opponent's name and portrait from the network status each frame.
    /// </summary>
    private bool m_loadOpponentStuff;

    /// <summary>
    /// Moves from Waiting to Versus to Null inside UpdateVersusState; only SetupVersus puts it back
    /// to Waiting.
    /// </summary>
    VersusState m_state;
    UnlockableStage m_stage;
	
	/// <summary>
	/// Set by SetupVersus so that the first Versus-state frame builds cards and models and the
	/// following frame starts the main animation.
	/// </summary>
	private bool m_initArchers = false;
    /// <summary>
    /// Seconds left before entering the in-game state; any negative value means no countdown is
    /// running.
    /// </summary>
    private float m_exitTimer = -1f;
	/// <summary>
	/// Frames to wait before revealing the hidden elements; a negative value means idle. It is set
	/// to 1 when the main clip starts, so Update takes it to 0 that frame and to -1 on the next,
	/// which shows the elements one frame after Play.
	/// </summary>
	private int m_elementsVisIgnore = -1;
	
	public void Start()
	{
		m_panel.transform.localScale = UIAppleFixer.GetVersusScreenScale();
	}
	
	/// <summary>
	/// Prepares the screen for stage and leaves it in Waiting. coat is only used for stages that
	/// are neither training nor Regular, where it is shown on the overlay, and timeToExit only arms
	/// the exit timer on training stages.
	/// </summary>
	public void SetupVersus(UnlockableStage stage, UICoatBase coat, float timeToExit)
	{
		if(stage == null)
		{
			Console.LogError("STAGE IS NULL!");
		}

		// Hides the title, versus text and both player containers; they reappear only after the
		// main clip has started.
		SetVisibleElements(false);
		
		m_stage = stage;
		m_initArchers = true;
		m_animator.Stop();
		
		// Removes archer models left by an earlier call, since SetupArcherModels adds new children
		// to these slots.
		foreach( Transform slot in m_avatarSlotP1 )
		{
			Destroy(slot.gameObject);
		}

		foreach( Transform slot in m_avatarSlotP2 )
		{
			Destroy(slot.gameObject);
		}
		
		m_title.text = ManagerInGameHUD.CreateStageTitlePlumeFX(stage);
		NGUITools.SetActive(m_title.gameObject, false);

		// Every card is hidden and given a null-power CardInfo, which marks all slots as free for
		// SetupCards.
		foreach( UICard card in m_cardsP1 )
		{
			NGUITools.SetActive(card.gameObject, false);
			ActionPower power = null;
			CardInfo selectedCardInfo = new CardInfo(power, 1);
			card.SetupCard(selectedCardInfo, CardType.VS_Screen);
		}
		
		foreach( UICard card in m_cardsP2 )
		{
			NGUITools.SetActive(card.gameObject, false);
			ActionPower power = null;
			CardInfo selectedCardInfo = new CardInfo(power, 1);
			card.SetupCard(selectedCardInfo, CardType.VS_Screen);
		}
		
        NGUITools.SetActive(m_closeButton.gameObject, false);

        m_loadOpponentStuff = false;
		m_nameP1.text = stage.IsTrainingStage() ? Localization.Get("Tutorial_PlayerName") : PlayerProfile.gameData.info.gameName;

  		// Training and Regular stages face a boss, whose localized name and portrait are set here
  		// with nothing read from the network; other stages wait for the opponent through the
  		// overlay and Update.
  		if(stage.IsTrainingStage() || stage.m_type==StageType.Regular)
		{
			m_nameP2.text = Localization.Get("Collection_Item_"+ stage.GetStageBossLocalizeTag());
			m_portraitP2.mainTexture = UIPortrait.GetBossPortrait(stage.GetStageBossType());
			
			if(stage.IsTrainingStage())
			{
				m_exitTimer = timeToExit;
				m_state = VersusState.Waiting;
			}
			else
			{
				m_versusOverlay.SetupVersusOverlay( stage );
				m_versusOverlay.SetVisible( true );
				m_state =  VersusState.Waiting;
			}

		}
		else
		{
			// The overlay shows the event coat, and m_loadOpponentStuff lets Update fill player
			// two once the network reports them.
			m_versusOverlay.SetupVersusOverlay( stage, coat );
			m_versusOverlay.SetVisible( true );
			m_loadOpponentStuff = true;
        		m_state =  VersusState.Waiting;
		}
	}

    /// <summary>
    /// Rewinds the main clip and hides the elements, so the next showing starts hidden and
    /// unplayed.
    /// </summary>
    void OnDisable()
    {
        m_animator.Rewind("VS_Screen_Anim");
        SetVisibleElements(false);
    }
	
	/// <summary>
	/// Advances the state machine once per Update. Null has no case, so after the main clip starts
	/// nothing happens here until SetupVersus sets Waiting again.
	/// </summary>
	void UpdateVersusState()
	{
        switch (m_state)
        {
            case VersusState.Waiting:
                {
                    // Does nothing while the stage is missing or the animator is disabled;
                    // otherwise it restarts the idle clip whenever it is not playing.
                    if (m_stage != null && m_animator != null && m_animator.isActiveAndEnabled)
                    {
                        if (!m_animator.IsPlaying("VS_Screen_Anim_Idle"))
                        {
                            m_animator.Play("VS_Screen_Anim_Idle");
                        }

                        // The match is shown once the local player has an opponent network status,
                        // or at once on a training stage, which has no network opponent.
                        if (ManagerNetwork.instance.m_player.m_playerNetworkStatus != null
                            || m_stage.IsTrainingStage())
                        {
                            if (m_versusOverlay.isActiveAndEnabled)
                            {
                                m_versusOverlay.SetVisible(false);
                            }

                            m_state = VersusState.Versus;

                            ManagerSounds.Play("Versus whoosh", 0.5f);
                            ManagerSounds.Play("Versus sword", 1f);
                            ManagerSounds.Play("Versus whoosh", 1.5f);
                            ManagerSounds.Play("Versus sword", 2f);

                        }
                    }
                    break;
                }
            case VersusState.Versus:
                {
                    // Split over two frames: the first Versus frame builds cards and models, and
                    // the next one starts the main clip.
                    if(m_initArchers)
                    {
                        m_initArchers = false;
                        SetupCards();
						SetupArcherModels();
                    }
                    else
                    {
                        // Resetting time to 0 makes the clip play from its start even if it ran
                        // before.
                        m_animator["VS_Screen_Anim"].time = 0;
                        m_animator.Play( "VS_Screen_Anim" );
                        m_elementsVisIgnore = 1;
						
                        m_state = VersusState.Null;
                    }

                    break;
                }
        }
	}
	
	/// <summary>
	/// Runs each frame. When GetFbUser is null, player one's portrait is picked by gameColor modulo
	/// the palette length; for example, gameColor 5 with 4 colors uses index 1. The state machine
	/// runs before the two countdowns, so a reveal count set this frame is already decremented
	/// once.
	/// </summary>
	void Update()
	{
        //Opponent pictures & stuff
        if (PlayerProfile.gameData.info.GetFbUser() != null)
        {
            // While this picture is still null, the previous portrait stays on screen.
            Texture2D pic = PlayerProfile.gameData.info.GetFbUser().GetPictureTex2D();
            if (pic != null)
                m_portraitP1.mainTexture = pic;
        }
        else
            m_portraitP1.mainTexture = GameColors.instance.m_playerBoAndKikkiColors[PlayerProfile.gameData.info.gameColor % GameColors.instance.m_playerBoAndKikkiColors.Length].m_selectorTex;
		
        // Shows "?" until the opponent's network status exists.
        if (m_loadOpponentStuff)
        {
            m_nameP2.text = ManagerNetwork.instance.m_player.m_playerNetworkStatus != null ? ManagerNetwork.instance.m_player.m_playerNetworkStatus.m_opponentName : "?";
        }
        if (m_loadOpponentStuff)
        {
            // Uses the opponent's picture, or their color texture by the same modulo rule, or
            // m_originalTex2D before any status exists.
            if (ManagerNetwork.instance.m_player.m_playerNetworkStatus != null)
            {
                if (ManagerNetwork.instance.m_player.m_playerNetworkStatus.GetFbOpponentUser() != null)
                {
                    Texture2D pic = ManagerNetwork.instance.m_player.m_playerNetworkStatus.GetFbOpponentUser().GetPictureTex2D();

                    if (pic != null)
                        m_portraitP2.mainTexture = pic;
                }
                else
                    m_portraitP2.mainTexture = GameColors.instance.m_playerBoAndKikkiColors[ManagerNetwork.instance.m_player.m_playerNetworkStatus.m_opponentColor % GameColors.instance.m_playerBoAndKikkiColors.Length].m_selectorTex;
            }
            else
                m_portraitP2.mainTexture = m_originalTex2D;
        }

        UpdateVersusState();

        // After crossing below zero, the timer stays negative, so the state change fires once per
        // arming.
        if (m_exitTimer >= 0)
        {
            m_exitTimer -= Time.deltaTime;
            if(m_exitTimer < 0)
            {                
                ManagerUIMain.instance.EnterState(UIState.InGame);
            }
        }
		
		if (m_elementsVisIgnore >= 0)
		{
			m_elementsVisIgnore -= 1;
			if(m_elementsVisIgnore < 0)
			{
				SetVisibleElements(true);
			}
		}
	}

    /// <summary>
    /// Loads both archer prefabs from Resources by "Archers/" plus the model name and places them
    /// in the avatar slots. It resets each one's local transform, puts it on the UI layer and
    /// starts its versus animation. It needs SetupVersus to have emptied the slots and set m_stage.
    /// </summary>
    void SetupArcherModels()
    {
        GameObject modelP1 = (GameObject)Resources.Load("Archers/" + ManagerGame.instance.m_singlePlayer.m_archerModel.ToString());
        Transform model1 = NGUITools.AddChild(m_avatarSlotP1.gameObject, modelP1).transform;

		model1.localRotation = new Quaternion(0f, 0f, 0f, 1f);
		model1.localPosition = Vector3.zero;
		model1.localScale = Vector3.one;

        g_Misc.SetLayer(model1.transform, g_Globals.m_layerUI);

        ControlArcher archer1 = model1.GetComponent<ControlArcher>();
        // Only this archer type takes a color, here the profile's gameColor.
        if (archer1 is ControlArcherBoAndKikki)
            (archer1 as ControlArcherBoAndKikki).SetArcherColor((ArcherColor)PlayerProfile.gameData.info.gameColor);
        
        archer1.PlayVersusAnimation();
        
        // Training and Regular stages use the computer player's model; other stages use the second
        // entry of ManagerGame's players.
        string modelP2 = (m_stage.m_type == StageType.Regular || m_stage.IsTrainingStage()) ? ManagerGame.instance.m_playerComputer.m_archerModel.ToString() : ManagerGame.instance.m_players[1].m_archerModel.ToString();
        GameObject modelP2Prefab = (GameObject)Resources.Load("Archers/" + modelP2);
        Transform model2 = NGUITools.AddChild(m_avatarSlotP2.gameObject, modelP2Prefab).transform;
		
		model2.localRotation = new Quaternion(0f, 0f, 0f, 1f);
		model2.localPosition = Vector3.zero;
		model2.localScale = Vector3.one;
		
        g_Misc.SetLayer(model2.transform, g_Globals.m_layerUI);

		  
        ControlArcher archer2 = model2.GetComponent<ControlArcher>();
		// Mirrors player two's slot on x (scale -1) for every archer type except
		// ControlArcherBoAndKikki, which keeps scale 1.
		m_avatarSlotP2.localScale = new Vector3(archer2 is ControlArcherBoAndKikki ? 1f : -1f,1f,1f);
		
        archer2.m_archerModel = ManagerGame.instance.m_playerComputer.m_archerModel;
        
        // Player two's color comes from the opponent's network status.
        if (archer2 is ControlArcherBoAndKikki)
            (archer2 as ControlArcherBoAndKikki).SetArcherColor((ArcherColor)ManagerNetwork.instance.m_player.m_playerNetworkStatus.m_opponentColor);

        archer2.PlayVersusAnimation();
    }
    /// <summary>
    /// For each player, walks the card ids in order, skips "0" and puts each power into the first
    /// card still holding a null power. For example, ids {"A","0","B"} fill card 0 with A and card
    /// 1 with B. Ids beyond the number of widgets are dropped, because no free card remains.
    /// </summary>
    void SetupCards()
    {
        for (int index = 0; index < PlayerProfile.gameData.info.selCardIds.Length; ++index)
        {
            string cardId = PlayerProfile.gameData.info.GetSelCardId(index);
            if (cardId == "0")
                continue;

            foreach (UICard card in m_cardsP1)
            {
                if (card.m_cardInfo.actionPower == null)
                {
                    NGUITools.SetActive(card.gameObject, true);

                    ActionPower power = ManagerGame.instance.GetPower(cardId);
                    CardInfo selectedCardInfo = new CardInfo(power, 1);
                    card.SetupCard(selectedCardInfo, CardType.VS_Screen);
                    break;
                }
            }
        }
		
		// Opponent ids are the boss's powers on training and Regular stages, and the opponent's
		// selected cards from the network status otherwise.
		foreach (string cardId in m_stage.IsTrainingStage() || m_stage.m_type == StageType.Regular ? ComputerAI.GetBossPowers(m_stage.GetStageBossType()) : ManagerNetwork.instance.m_player.m_playerNetworkStatus.m_opponentSelCardIds)
        {
            if (cardId == "0")
                continue;

            foreach (UICard card in m_cardsP2)
            {
                if (card.m_cardInfo.actionPower == null)
                {
                    NGUITools.SetActive(card.gameObject, true);

                    ActionPower power = ManagerGame.instance.GetPower(cardId);
                    CardInfo selectedCardInfo = new CardInfo(power, 1);
                    card.SetupCard(selectedCardInfo, CardType.VS_Screen);
                    break;
                }
            }
        }

    }
	/// <summary>
	/// Toggles the four animated elements as a group: hidden at setup and on disable, shown after
	/// the main clip starts.
	/// </summary>
	private void SetVisibleElements(bool vis)
	{
	     NGUITools.SetActive( m_versusText.gameObject, vis );
		 NGUITools.SetActive( m_title.gameObject, vis );
		 NGUITools.SetActive( m_player1Container.gameObject, vis );
		 NGUITools.SetActive( m_player2Container.gameObject, vis );
	}

    /// <summary>
    /// Leaves the current match before the base close behaviour runs.
    /// </summary>
    public override void ButtonCloseClick()
    {
		ManagerGame.instance.LeaveMatch(true);
		base.ButtonCloseClick();
    }
}

/// <summary>
/// Step of the versus screen: waiting for the opponent, then showing both.
/// </summary>
public enum VersusState
{
    /// <summary>
    /// Reached after the main clip starts; UpdateVersusState does nothing in it.
    /// </summary>
    Null,
    /// <summary>
    /// The idle clip loops until the opponent is known or the stage is a training stage.
    /// </summary>
    Waiting,
    /// <summary>
    /// Two-frame step that first builds cards and models, then starts the main clip.
    /// </summary>
    Versus,
}
