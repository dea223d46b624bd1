/*
 * Lists power cards in a scrollable grid and routes taps to the card picker or to in-game power
 * activation. In the main menu it lists every card of the selected element; in game it lists only
 * the saved deck's cards, and cards still on cooldown stay inert. Each rebuild destroys the grid's
 * children and repositions the grid two frames later in Update. Update also closes the selector on
 * Escape, or on a touch that hits none of the selector's objects, outside a set of UI states. The
 * static selected element is shared with ScreenCardPicker, which reads and sets it.
 */
using UnityEngine;

public class ScreenCardSelector : ScreenBase {
    [Header("ScreenCardSelector:", order = 2)]
    public UIScrollView m_scrollview;
    public UIGridCards m_gridCards;
    public UIAtlas m_iconPowerAtlas;
    public UILabel m_tapLabel;
    public Collider m_colliderExit;

    /// <summary>
    /// Static and shared with ScreenCardPicker, which sets it before opening this window.
    /// </summary>
    public static Elemental m_selectedElemental = Elemental.Fire;
    private SelectorType m_selectorType;
    /// <summary>
    /// -1 means idle. FillCardsList sets it to 2, and Update repositions the grid when it reaches
    /// 0.
    /// </summary>
    private int m_repositionIgnoreFrame = -1;
    
    public void SetupWindow(Elemental elem, SelectorType selType)
    {
        // Only the main-menu type changes the selected element; in game the previous one is kept.
        if (selType == SelectorType.MainMenu) {
            m_selectedElemental = elem;
        }
        m_selectorType = selType;
        NGUITools.SetActive(m_tapLabel.gameObject, ManagerUIMain.instance.GetCurrUIState() == UIState.InGame);
    }
    
    /// <summary>
    /// The selector type is forced from the current UI state, overriding the one SetupWindow chose.
    /// In game the game's UI is blocked and the exit collider is shown.
    /// </summary>
    protected override void OnEnable() {
        NGUITools.SetActive(this.m_tapLabel.gameObject, ManagerUIMain.instance.GetCurrUIState() == UIState.InGame);
        if (ManagerUIMain.instance.GetCurrUIState() == UIState.InGame) {
            if (m_selectorType != SelectorType.InGame) {
                m_selectorType = SelectorType.InGame;
            }
            ManagerGame.instance.SetUIBlock(true);
        } else if (m_selectorType != SelectorType.MainMenu) {
            m_selectorType = SelectorType.MainMenu;
        }
        NGUITools.SetActive(this.m_colliderExit.gameObject, ManagerUIMain.instance.GetCurrUIState() == UIState.InGame);
        this.FillCardsList();
    }
    
    private void OnDisable() {
        // The block is released only if the state is still InGame.
        if (ManagerUIMain.instance.GetCurrUIState() == UIState.InGame) {
            ManagerGame.instance.SetUIBlock(false);
        }
    }

    private void Update() {
        // Waits two frames so that the deferred Destroy calls of FillCardsList have taken effect
        // before the grid repositions.
        if (m_repositionIgnoreFrame > 0) {
            m_repositionIgnoreFrame--;
            if (m_repositionIgnoreFrame == 0) {
                m_gridCards.repositionNow = true;
                if (m_selectorType == SelectorType.MainMenu) {
                    m_gridCards.UpdateScrollPos(m_selectedElemental);
                } else {
                    m_gridCards.UpdateScrollPos();
                }
            }
        }
        // In these states the selector stays open.
        if (this.IsVisible() && ManagerUIMain.instance.GetCurrUIState() != UIState.CardPicker && ManagerUIMain.instance.GetCurrUIState() != UIState.GetTokens && ManagerUIMain.instance.GetCurrUIState() != UIState.GetPacks && ManagerUIMain.instance.GetCurrUIState() != UIState.OpenPacks && ManagerUIMain.instance.GetCurrUIState() != UIState.Settings && ManagerUIMain.instance.GetCurrUIState() != UIState.FirstPurchaseOffer && ManagerUIMain.instance.GetCurrUIState() != UIState.Credits) {
            if (m_modalDialogActiveCounter == 0 && ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) && Input.GetKeyDown(KeyCode.Escape))) {
                this.ButtonCloseClick();
            } else {
                // Every touch on every frame is tested. A ray from the object named "Camera_front"
                // starts with closeSelector true, so a touch that hits nothing closes the
                // selector.
                foreach (Touch touch in Input.touches) {
                    Vector3 position = touch.position;
                    Ray ray = GameObject.Find("Camera_front").GetComponent<Camera>().ScreenPointToRay(position);
                    bool closeSelector = true;
                    foreach (RaycastHit hit in Physics.RaycastAll(ray, float.PositiveInfinity)) {
                        if (ManagerUIMain.instance.GetCurrUIState() == UIState.CardPicker) {
                            closeSelector = false;
                            break;
                        }
                        // A ButtonSkill hit closes the deck; closeSelector is still true after the
                        // break, so ButtonCloseClick runs as well.
                        if (hit.collider.name == "ButtonSkill") {
                            this.CloseDeck();
                            break;
                        }
                        // Hits on the selector container or on ButtonCards keep the selector open.
                        closeSelector = !(hit.collider.name == "Container_Main_ElementCardSelector" || hit.collider.name == "ButtonCards");
                        if (!closeSelector) {
                            break;
                        }
                    }
                    if (closeSelector) {
                        this.ButtonCloseClick();
                    }
                }
            }
        }
    }
    
    public void FillCardsList() {
        foreach (Transform transform in m_gridCards.transform) {
            Destroy(transform.gameObject);
        }
        int cardCount = 0;
        int slotIndex = 0;
        // Main menu lists every card of the element, including ones with 0 copies, since the check
        // is >= 0. PutCard sends those zero-copy cards to SetupGetPacks.
        if (m_selectorType == SelectorType.MainMenu) {
            if (m_selectedElemental == Elemental.Fire) {
                cardCount = PlayerProfile.gameData.deck.fire.Length;
            } else if (m_selectedElemental == Elemental.Ice) {
                cardCount = PlayerProfile.gameData.deck.ice.Length;
            } else if (m_selectedElemental == Elemental.Magic) {
                cardCount = PlayerProfile.gameData.deck.magic.Length;
            }
            for (int i = 0; i < cardCount; i++) {
                int numCards = PlayerProfile.gameData.deck.GetNumCards(m_selectedElemental, (Card)i);
                if (numCards >= 0) {
                    ActionPower power = ManagerGame.instance.GetPower(m_selectedElemental, (Card)i);
                    Transform cardTransform = NGUITools.AddChild(m_gridCards.gameObject, ManagerUIMain.instance.m_powerCardPrefab.gameObject).transform;
                    // Zero-padded name, e.g. card 7 of Fire gives "07_Fire".
                    cardTransform.name = ((int) power.GetCard()).ToString("D2") + "_" + m_selectedElemental.ToString();
                    UICard uiCard = cardTransform.GetComponent<UICard>();
                    // slotIndex becomes deckPos; click and ActivatePower act only when deckPos is
                    // 0.
                    CardInfo cardInfo = new CardInfo(power, PlayerProfile.gameData.deck.GetNumCards(m_selectedElemental, (Card)i), slotIndex, false);
                    int playerIndex = ManagerGame.instance.m_singlePlayer.m_index;
                    if (power) {
                        uiCard.OnDeckCenter = ChangeCenteredCard;
                        if (m_selectorType == SelectorType.InGame) {
                            uiCard.onCardClick += ActivatePower;
                        } else {
                            uiCard.onCardClick += click;
                        }
                    }
                    uiCard.SetupCard(cardInfo, CardType.Deck, 0, true);
                    slotIndex++;
                }
            }
        } else {
            // In game only the saved deck is listed, and each card shows at least 1 copy.
            for (int j = 0; j < PlayerProfile.gameData.info.selCardIds.Length; j++) {
                if (PlayerProfile.gameData.info.GetSelCardId(j) != "0") {
                    ActionPower power = ManagerGame.instance.GetPower(PlayerProfile.gameData.info.GetSelCardId(j));
                    int numCards = PlayerProfile.gameData.deck.GetNumCards(power.GetElement(), power.GetCard());
                    Transform cardTransform = NGUITools.AddChild(m_gridCards.gameObject, ManagerUIMain.instance.m_powerCardPrefab.gameObject).transform;
                    cardTransform.name = ((int) power.GetCard()).ToString("D2") + "_" + power.GetElement().ToString();
                    UICard uiCard = cardTransform.GetComponent<UICard>();
                    CardInfo cardInfo = new CardInfo(power, Mathf.Max(numCards, 1), slotIndex, false);
                    int playerIndex = ManagerGame.instance.m_singlePlayer.m_index;
                    bool isCooldownDone = power.IsCooldownDone(playerIndex);
                    // Cards still on cooldown get no click handlers and are set up with the last
                    // argument false.
                    if (power && isCooldownDone) {
                        uiCard.OnDeckCenter = ChangeCenteredCard;
                        if (m_selectorType == SelectorType.InGame) {
                            uiCard.onCardClick += ActivatePower;
                        } else {
                            uiCard.onCardClick += click;
                        }
                    }
                    uiCard.SetupCard(cardInfo, CardType.Deck, 0, isCooldownDone);
                    slotIndex++;
                }
            }
        }
        // Update repositions the grid two frames after this rebuild.
        m_repositionIgnoreFrame = 2;
    }

    private void ChangeCenteredCard(UICard card) {
        // The sound and haptic play only when the selector's y is within 0.001 of 0.
        if (Mathf.Abs(this.transform.position.y) < 0.001f) {
            ManagerSounds.Play("Card change", 0f, 1f, 0f, 1f, -1);
            g_Misc.HapticFeedback(HapticFeedbackType.Tiny);
        }
    }

    private void ActivatePower(UICard card) {
        if (ManagerUIMain.instance.GetCurrUIState() != UIState.InGame) {
            return;
        }
        // Only the card at deckPos 0 activates. It hides its container and the tap label, closes
        // the selector, then hands the power type to ManagerGame.
        if (card.m_cardInfo.deckPos == 0) {
            NGUITools.SetActive(card.m_masterContainer.gameObject, false);
            NGUITools.SetActive(this.m_tapLabel.gameObject, false);
            ManagerUIMain.instance.HideCardSelector(true);
            if (!card.m_cardInfo.actionPower) {
                Console.LogError("ActivatePower: Action power NULL!!!");
            } else {
                ManagerGame.instance.SetUIBlock(false);
                ManagerGame.instance.SetPlayerPowerMode(card.m_cardInfo.actionPower.GetPowerType());
            }
        }
    }

    private void click(UICard card) {
        // Forwards the card at deckPos 0 to the picker, with the fly-in animation.
        if (ManagerUIMain.instance.GetCurrUIState() == UIState.CardPicker && card.m_cardInfo.deckPos == 0) {
             ManagerUIMain.instance.m_windowCardPicker.PutCard(card, true);
        }
    }

    private void CloseDeck()
    {
        NGUITools.SetActive(this.m_tapLabel.gameObject, false);
        ManagerUIMain.instance.HideCardSelector(false);
    }

    public override void ButtonCloseClick()
    {
        // Plays the close sound, then hides the selector.
        ManagerSounds.Play("Button close", 0f, 1f, 0f, 1f, -1);
        this.CloseDeck();
    }
}
