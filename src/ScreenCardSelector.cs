using UnityEngine;

public class ScreenCardSelector : ScreenBase {
    [Header("ScreenCardSelector:", order = 2)]
    public UIScrollView m_scrollview;
    public UIGridCards m_gridCards;
    public UIAtlas m_iconPowerAtlas;
    public UILabel m_tapLabel;
    public Collider m_colliderExit;

    /// <summary>
    /// Static so the picker can read and change the current element without a reference to this
    /// screen.
    /// </summary>
    public static Elemental m_selectedElemental = Elemental.Fire;
    private SelectorType m_selectorType;
    /// <summary>
    /// -1 is idle. FillCardsList sets it to 2 so the grid repositions two frames after the children
    /// are rebuilt.
    /// </summary>
    private int m_repositionIgnoreFrame = -1;
    
    public void SetupWindow(Elemental elem, SelectorType selType)
    {
        if (selType == SelectorType.MainMenu) {
            m_selectedElemental = elem;
        }
        m_selectorType = selType;
        NGUITools.SetActive(m_tapLabel.gameObject, ManagerUIMain.instance.GetCurrUIState() == UIState.InGame);
    }
    
    protected override void OnEnable() {
        NGUITools.SetActive(this.m_tapLabel.gameObject, ManagerUIMain.instance.GetCurrUIState() == UIState.InGame);
        // In-game use forces InGame mode and blocks game input. OnDisable releases the block only
        // if the state is still InGame.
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
        if (ManagerUIMain.instance.GetCurrUIState() == UIState.InGame) {
            ManagerGame.instance.SetUIBlock(false);
        }
    }

    private void Update() {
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
        if (this.IsVisible() && ManagerUIMain.instance.GetCurrUIState() != UIState.CardPicker && ManagerUIMain.instance.GetCurrUIState() != UIState.GetTokens && ManagerUIMain.instance.GetCurrUIState() != UIState.GetPacks && ManagerUIMain.instance.GetCurrUIState() != UIState.OpenPacks && ManagerUIMain.instance.GetCurrUIState() != UIState.Settings && ManagerUIMain.instance.GetCurrUIState() != UIState.FirstPurchaseOffer && ManagerUIMain.instance.GetCurrUIState() != UIState.Credits) {
            // Back key closes the selector on Android or in the Windows editor, unless a modal
            // dialog is open.
            if (m_modalDialogActiveCounter == 0 && ((Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) && Input.GetKeyDown(KeyCode.Escape))) {
                this.ButtonCloseClick();
            } else {
                foreach (Touch touch in Input.touches) {
                    Vector3 position = touch.position;
                    // Any touch whose rays hit nothing, or hit only colliders other than the
                    // listed names, closes the selector. ButtonSkill closes it without the close
                    // sound.
                    Ray ray = GameObject.Find("Camera_front").GetComponent<Camera>().ScreenPointToRay(position);
                    bool flag = true;
                    foreach (RaycastHit hit in Physics.RaycastAll(ray, float.PositiveInfinity)) {
                        if (ManagerUIMain.instance.GetCurrUIState() == UIState.CardPicker) {
                            flag = false;
                            break;
                        }
                        if (hit.collider.name == "ButtonSkill") {
                            this.CloseDeck();
                            break;
                        }
                        // Stops at the first selector or cards-button hit. Later hits cannot
                        // reopen the close decision.
                        flag = !(hit.collider.name == "Container_Main_ElementCardSelector" || hit.collider.name == "ButtonCards");
                        if (!flag) {
                            break;
                        }
                    }
                    if (flag) {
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
        int num = 0;
        int num2 = 0;
        if (m_selectorType == SelectorType.MainMenu) {
            if (m_selectedElemental == Elemental.Fire) {
                num = PlayerProfile.gameData.deck.fire.Length;
            } else if (m_selectedElemental == Elemental.Ice) {
                num = PlayerProfile.gameData.deck.ice.Length;
            } else if (m_selectedElemental == Elemental.Magic) {
                num = PlayerProfile.gameData.deck.magic.Length;
            }
            for (int i = 0; i < num; i++) {
                int numCards = PlayerProfile.gameData.deck.GetNumCards(m_selectedElemental, (Card)i);
                // Always true when counts are non-negative. Cards with zero copies are still
                // listed, and PutCard redirects them to packs.
                if (numCards >= 0) {
                    ActionPower power = ManagerGame.instance.GetPower(m_selectedElemental, (Card)i);
                    Transform transform2 = NGUITools.AddChild(m_gridCards.gameObject, ManagerUIMain.instance.m_powerCardPrefab.gameObject).transform;
                    // The name is the zero-padded card number plus the element, for example
                    // "03_Ice".
                    transform2.name = ((int) power.GetCard()).ToString("D2") + "_" + m_selectedElemental.ToString();
                    UICard component = transform2.GetComponent<UICard>();
                    CardInfo info = new CardInfo(power, PlayerProfile.gameData.deck.GetNumCards(m_selectedElemental, (Card)i), num2, false);
                    int index = ManagerGame.instance.m_singlePlayer.m_index;
                    if (power) {
                        component.OnDeckCenter = ChangeCenteredCard;
                        if (m_selectorType == SelectorType.InGame) {
                            component.onCardClick += ActivatePower;
                        } else {
                            component.onCardClick += click;
                        }
                    }
                    component.SetupCard(info, CardType.Deck, 0, true);
                    num2++;
                }
            }
        } else {
            // Outside main-menu mode, lists only the equipped cards. Cards on cooldown are shown
            // but receive no click handler.
            for (int j = 0; j < PlayerProfile.gameData.info.selCardIds.Length; j++) {
                if (PlayerProfile.gameData.info.GetSelCardId(j) != "0") {
                    ActionPower power2 = ManagerGame.instance.GetPower(PlayerProfile.gameData.info.GetSelCardId(j));
                    int numCards2 = PlayerProfile.gameData.deck.GetNumCards(power2.GetElement(), power2.GetCard());
                    Transform transform3 = NGUITools.AddChild(m_gridCards.gameObject, ManagerUIMain.instance.m_powerCardPrefab.gameObject).transform;
                    transform3.name = ((int) power2.GetCard()).ToString("D2") + "_" + power2.GetElement().ToString();
                    UICard component2 = transform3.GetComponent<UICard>();
                    // Shows at least 1 so an equipped card never displays as empty.
                    CardInfo info2 = new CardInfo(power2, Mathf.Max(numCards2, 1), num2, false);
                    int index2 = ManagerGame.instance.m_singlePlayer.m_index;
                    bool isCooldownDone = power2.IsCooldownDone(index2);
                    if (power2 && isCooldownDone) {
                        component2.OnDeckCenter = ChangeCenteredCard;
                        if (m_selectorType == SelectorType.InGame) {
                            component2.onCardClick += ActivatePower;
                        } else {
                            component2.onCardClick += click;
                        }
                    }
                    component2.SetupCard(info2, CardType.Deck, 0, isCooldownDone);
                    num2++;
                }
            }
        }
        // Waits two frames before repositioning the grid. See Update.
        m_repositionIgnoreFrame = 2;
    }

    private void ChangeCenteredCard(UICard card) {
        // Sound and haptics play only while the selector rests at y about 0, that is, fully on
        // screen.
        if (Mathf.Abs(this.transform.position.y) < 0.001f) {
            ManagerSounds.Play("Card change", 0f, 1f, 0f, 1f, -1);
            g_Misc.HapticFeedback(HapticFeedbackType.Tiny);
        }
    }

    private void ActivatePower(UICard card) {
        if (ManagerUIMain.instance.GetCurrUIState() != UIState.InGame) {
            return;
        }
        // Only the card at deck position 0 responds to clicks.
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
        ManagerSounds.Play("Button close", 0f, 1f, 0f, 1f, -1);
        this.CloseDeck();
    }
}
