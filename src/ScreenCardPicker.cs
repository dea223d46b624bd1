/*
 * Stages a three-card deck with one card per element slot, and commits it when a stage is started.
 * SetupCardPicker fills the slots from the profile's saved ids, clears any card the deck no longer
 * holds, and copies the ids into the staging array. PutCard and RemoveCard then edit the slots and
 * that array; PutCard can fly a copy of the card to its slot over a quarter second driven by
 * Update. SetupStage saves the deck, may ask to confirm an incomplete one, then plays one counter
 * animation per filled slot. It runs the stage-start callback once the static exit timer (one
 * second per selected card) runs out, and while that timer is positive most handlers return at
 * once.
 */
using UnityEngine;

/// <summary>
/// Deck-building screen with one slot per element, indexed by the Elemental value (0 fire, 1 ice, 2
/// magic, as the per-element button handlers show). Edits are staged in m_tempSelCards and only
/// reach the profile (and the server) through SaveDeck.
/// </summary>
public class ScreenCardPicker : ScreenBase {
    public delegate void DecCardsCallback();
    public delegate void PutCardAnimCallback();
    /// <summary>
    /// Stage-start action handed to SetupStage; it runs when the exit countdown ends, or straight
    /// away when the profile has no selected card.
    /// </summary>
    private ScreenCardPicker.DecCardsCallback onDecCards;
    /// <summary>
    /// Slot update built by PutCard; it runs directly or from Update when the fly-in ends, and each
    /// PutCard replaces the previous one.
    /// </summary>
    private ScreenCardPicker.PutCardAnimCallback onPutCard;
    
	[Header("ScreenCardPicker:", order = 2)]
    public Transform m_plumePanel;
    /// <summary>
    /// Indexed by element in PlayPlumeCounter, so the order must match the Elemental values.
    /// </summary>
    public Transform[] m_plumes;
    public Transform[] m_handSlots;
    public Transform[] m_cardSlots;
    public UIWidget[] m_emptySlots;
    public UIButton[] m_buttonSlots;

    public UICard m_prefab;
    /// <summary>
    /// The one flying card reused by every PutCard, which is why PutCard refuses while
    /// m_cardAnimActive is set.
    /// </summary>
    public UICard m_cardAnim;
    public UILabel m_timerLabel;
    public AnimationCurve m_cardAnimCurve;

    private Vector3 m_cardAnimTarget;
    private bool m_cardAnimActive;
    private float m_animTime;
    /// <summary>
    /// Staged card codes per element index; "0" marks an empty slot, the same marker the profile
    /// uses.
    /// </summary>
    private string[] m_tempSelCards;
    /// <summary>
    /// Static, so it is shared by every instance and outlives disabling the screen. -1 means idle;
    /// a positive value means the deck is being spent and input is blocked.
    /// </summary>
    private static float m_exitTimer = -1f;
    private bool m_confirmDeckEnable;
    /// <summary>
    /// Seconds left in the PVP countdown; -1 means no countdown is shown.
    /// </summary>
    private float m_timeout;

    public UILabel m_title;
    /// <summary>
    /// Frames left in the lockout after a slot press; LateUpdate counts it down to 0.
    /// </summary>
    private int m_ignoreFrame;
    private Vector3 m_cardAnimStartPos;
    /// <summary>
    /// Remembered so that a later ConfirmDeckPlayStage call with null reuses the last coat or
    /// stage.
    /// </summary>
    private UICoatBase m_coat;
    private UnlockableStage m_stage;

    public ScreenCardPicker()
    {
        // All three slots start empty.
        this.m_tempSelCards = new string[] {
            "0",
            "0",
            "0"
        };
        this.m_timeout = -1f;
    }

    private void Start() {
        // Gives the flying card a placeholder setup and records its scene position, which is the
        // start of every fly-in and where the card returns afterwards. It stays hidden until
        // PutCard shows it.
        CardInfo cardInfo = new CardInfo(null, 1, 0, false);
        this.m_cardAnim.SetupCard(cardInfo, CardType.Picker_FrontFake, 0, true);
        this.m_cardAnimStartPos = this.m_cardAnim.transform.position;
        NGUITools.SetActive(this.m_cardAnim.gameObject, false);
    }
    protected override void OnEnable()
    {
        base.OnEnable();
        // Dragging is turned off by SetupDecCardAnim once the deck is spent, so it is turned back
        // on each time the screen opens.
        DragAndDropCard.m_enableDrag = true;
    }
    public void SetupCardPicker(bool isTutorial, bool isPVP)
    {
        if (isTutorial)
        {
            if (ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.CardPicker)
            {
                if (!ManagerUIMain.instance.m_screenTutorialBox.isActiveAndEnabled)
                {
                    ManagerUIMain.instance.m_screenTutorialBox.SetVisible(true, false, false, false);
                }
                ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.LevelUp, WiseyState.Information);
            }
            // In the tutorial the fire selector is opened at once.
            this.ButtonSlotPressed(Elemental.Fire);
        }
        NGUITools.SetActive(this.m_title.gameObject, !isTutorial);
        for (int i = 0; i < this.m_cardSlots.Length; i++)
        {
            // A saved id whose card the deck holds 0 copies of is cleared from both the slot and
            // the profile. For an id that is already "0", only the slot is emptied, since the
            // profile needs no change.
            string selCardId = PlayerProfile.gameData.info.selCardIds[i];
            if (selCardId == "0")
            {
                if (this.m_cardSlots[i].childCount > 0)
                {
                    this.RemoveCard((Elemental) i, false);
                }
            }
            else
            {
                ActionPower power = ManagerGame.instance.GetPower(selCardId);
                int numCards = PlayerProfile.gameData.deck.GetNumCards(power.GetElement(), power.GetCard());
                if (numCards > 0)
                {
                    // An existing child is reused instead of adding another, so each slot holds at
                    // most one card.
                    Transform transform = (this.m_cardSlots[i].childCount <= 0) ? NGUITools.AddChild(this.m_cardSlots[i].gameObject, this.m_prefab.gameObject).transform : this.m_cardSlots[i].GetChild(0);
                    transform.localScale = Vector3.one;
                    UICard component = transform.GetComponent<UICard>();
                    CardInfo info = new CardInfo(power, numCards, 0, false);
                    component.SetupCard(info, CardType.Picker_FrontFake, 0, true);
                }
                else
                {
                    if (this.m_cardSlots[i].childCount > 0)
                    {
                        this.RemoveCard((Elemental) i, true);
                    }
                    PlayerProfile.gameData.info.SetSelCardId(i, "0");
                }
            }
        }
        // Copied after the loop so the staging array also gets ids that were cleared above.
        for (int j = 0; j < this.m_tempSelCards.Length; j++)
        {
            this.m_tempSelCards[j] = PlayerProfile.gameData.info.selCardIds[j];
        }
        NGUITools.SetActive(this.m_timerLabel.gameObject, isPVP);
        // LateUpdate counts this down and shows it.
        this.m_timeout = !isPVP ? -1f : 30f;
    }
    
    private void OnDisable() {
        if (ManagerUIMain.instance.m_loadingOverlay.IsVisible()) {
            ManagerUIMain.instance.HideLoadingOverlay();
        }
        // Each slot card is set up again with its own power and count, which resets its deck
        // position to 0.
        for (int i = 0; i < this.m_cardSlots.Length; i++) {
            if (this.m_cardSlots[i].childCount > 0) {
                UICard component = this.m_cardSlots[i].GetChild(0).GetComponent<UICard>();
                CardInfo info = new CardInfo(component.m_cardInfo.actionPower, component.m_cardInfo.count, 0, false);
                component.SetupCard(info, CardType.Picker_FrontFake, 0, true);
            }
        }
    }

    private void LateUpdate()
    {
        if (this.m_ignoreFrame > 0)
        {
            this.m_ignoreFrame--;
        }
        if (this.m_timeout >= 0f)
        {
            // The float is rounded to two digits, e.g. 29.6 shows "30s" and 5.2 shows "05s".
            // Counting stops once the value drops below 0.
            this.m_timerLabel.text = this.m_timeout.ToString("00") + "s";
            this.m_timeout -= Time.deltaTime;
        }
    }

    public void ButtonSlotPressed(Elemental elem) {
        // Pressing the element that is already selected, or pressing during the exit countdown,
        // does nothing. Because of this return, refresh below is always true.
        if (ScreenCardSelector.m_selectedElemental == elem || m_exitTimer > 0f) {
            return;
        }
        if (this.m_ignoreFrame == 0) {
            bool refresh = ScreenCardSelector.m_selectedElemental != elem;
            ScreenCardSelector.m_selectedElemental = elem;
            ManagerUIMain.instance.ShowCardSelector(elem, refresh, SelectorType.MainMenu);
            ManagerSounds.Play("Button click", 0f, 1f, 0f, 1f, -1);
            // Further slot presses are ignored for the next 20 frames.
            this.m_ignoreFrame = 20;
        }
    }

    public void ButtonSlotPressedFire() {
        if (m_exitTimer > 0f) {
            return;
        }
        // A tap on a filled slot whose element is already selected takes the card out. Any other
        // tap switches the selector to that element.
        if (this.m_cardSlots[(int)Elemental.Fire].childCount > 0 && ScreenCardSelector.m_selectedElemental == Elemental.Fire) {
            this.RemoveCard(Elemental.Fire, false);
        } else {
            this.ButtonSlotPressed(Elemental.Fire);
        }
    }

    public void ButtonSlotPressedMagic() {
        if (m_exitTimer > 0f) {
            return;
        }
        // Same rule as the fire slot.
        if (this.m_cardSlots[(int)Elemental.Magic].childCount > 0 && ScreenCardSelector.m_selectedElemental == Elemental.Magic) {
            this.RemoveCard(Elemental.Magic, false);
        } else {
            this.ButtonSlotPressed(Elemental.Magic);
        }
    }

    public void ButtonSlotPressedIce() {
        if (m_exitTimer > 0f) {
            return;
        }
        // Same rule as the fire slot.
        if (this.m_cardSlots[(int)Elemental.Ice].childCount > 0 && ScreenCardSelector.m_selectedElemental == Elemental.Ice) {
            this.RemoveCard(Elemental.Ice, false);
        } else {
            this.ButtonSlotPressed(Elemental.Ice);
        }
    }

    public void PutCard(UICard card, bool doAnim = true)
    {
        // Ignored while the incomplete-deck dialog is open, while another fly-in is running, or
        // during the exit countdown. A card with 0 copies goes to SetupGetPacks instead of a slot.
        if (this.m_confirmDeckEnable || this.m_cardAnimActive || (m_exitTimer > 0f))
        {
            return;
        }
        if (card.m_cardInfo.count == 0)
        {
            ManagerUIMain.instance.SetupGetPacks();
            return;
        }
        Elemental element = card.m_cardInfo.actionPower.GetElement();
        ManagerSounds.Play("Card use", 0f, 1f, 0f, 1f, -1);
        g_Misc.HapticFeedback(HapticFeedbackType.Strong);
        // The closure captures card and element. It fills the slot's existing child, or adds one
        // if the slot is empty.
        this.onPutCard = delegate {
            if (this.m_cardSlots[(int) element].childCount == 0)
            {
                Transform transform = NGUITools.AddChild(this.m_cardSlots[(int) element].gameObject, this.m_prefab.gameObject).transform;
                transform.localScale = Vector3.one;
                UICard component = transform.GetComponent<UICard>();
                component.SetupCard(card.m_cardInfo, CardType.Picker_FrontFake, 0, true);
            }
            else
            {
                UICard component = this.m_cardSlots[(int) element].GetChild(0).GetComponent<UICard>();
                component.transform.localScale = Vector3.one;
                component.SetupCard(card.m_cardInfo, CardType.Picker_FrontFake, 0, true);
                NGUITools.SetActive(component.gameObject, true);
            }
        };
        if (doAnim)
        {
            // Places the flying card at its start point, re-projected onto the viewport depth of
            // the world origin.
            Vector3 position = UICamera.currentCamera.WorldToViewportPoint(this.m_cardAnimStartPos);
            position.z = UICamera.currentCamera.WorldToViewportPoint(Vector3.zero).z;
            this.m_cardAnim.transform.position = UICamera.currentCamera.ViewportToWorldPoint(position);
            this.m_cardAnimTarget = this.m_cardSlots[(int) element].position;
            this.m_cardAnim.SetupCard(card.m_cardInfo, CardType.Picker_FrontFake, 0, true);
            NGUITools.SetActive(this.m_cardAnim.gameObject, true);
            this.m_cardAnimActive = true;
            this.m_animTime = 0f;
        }
        else
        {
            this.onPutCard();
        }
        // Staging is updated at once, even though the slot only shows the card when the animation
        // ends.
        this.m_tempSelCards[(int) element] = card.m_cardInfo.actionPower.GetCode();
    }
    
    /// <summary>
    /// Expects the slot to have a child; GetChild(0) throws on an empty slot, so callers check
    /// childCount first. With removeProfile false, the profile keeps the old id until SaveDeck.
    /// </summary>
    private void RemoveCard(Elemental elem, bool removeProfile = false)
    {
        ManagerSounds.Play("Card select", 0f, 1f, 0f, 1f, -1);
        g_Misc.HapticFeedback(HapticFeedbackType.Light);
        Destroy(this.m_cardSlots[(int) elem].GetChild(0).gameObject);
        this.m_tempSelCards[(int) elem] = "0";
        if (removeProfile)
        {
            PlayerProfile.gameData.info.SetSelCardId((int) elem, "0");
        }
    }

    /// <summary>
    /// Acts only in the CardPicker UI state. The deck is saved first so that GetSelCardCount sees
    /// the staged cards.
    /// </summary>
    public void SetupStage(UnlockableStage stage, DecCardsCallback callback) {
        if (this.m_cardAnimActive || m_exitTimer > 0f) {
            return;
        }
        if (ManagerUIMain.instance.GetCurrUIState() == UIState.CardPicker) {
            this.onDecCards = callback;
            this.SaveDeck();
            // A non-PvP stage with fewer than 3 cards asks for confirmation; on cancel the deck
            // stays saved but the callback never runs. A null stage skips the dialog.
            if (PlayerProfile.gameData.info.GetSelCardCount() < 3 && stage != null && stage.m_type != StageType.PvP) {
                this.m_confirmDeckEnable = true;
                ManagerUIMain.instance.ShowDialogGeneric(DialogType.Confirmation, string.Empty, Localization.Get("CardPicker_IncompleteDeck"), delegate (bool op) {
                    if (op) {
                        this.SetupDecCardAnim();
                    }
                    this.m_confirmDeckEnable = false;
                }, true);
            } else {
                this.SetupDecCardAnim();
            }
        }
    }

    public void ConfirmDeckPlayStage(UICoatBase coat, GameMode mode) {
        // Unity's bool conversion of an object, which is false for null or destroyed objects.
        if (coat)
            m_coat = coat;
        if(m_coat == null) {
            Console.LogError("COAT IS NULL!");
            return;
        }
        SetupStage(m_coat.m_stage, delegate () {
            ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.Loading);
            ManagerGame.instance.SetGameMode(mode, m_coat.m_stage);
            ManagerUIMain.instance.SetupIntroMatch(m_coat.m_stage, m_coat, -1f);
        });
    }
    
    public void ConfirmDeckPlayStage(UnlockableStage stage, GameMode mode) {
        if (stage != null)
            m_stage = stage;
        if (m_stage == null) {
            Console.LogError("STAGE IS NULL!");
            return;
        }
        SetupStage(stage, delegate () {
            ManagerGame.instance.SetGameMode(mode, m_stage);
            ManagerUIMain.instance.SetupIntroMatch(m_stage, null, -1f);
        });
    }

    /// <summary>
    /// Hides the top currency bars and the bottom confirm bar. Each filled slot then starts its
    /// counter animation 0.5 s after the previous one, e.g. three cards start at 0, 0.5 and 1.0 s.
    /// With no selected card, the callback runs immediately.
    /// </summary>
    private void SetupDecCardAnim()
    {
        DragAndDropCard.m_enableDrag = false;
        int selCardCount = PlayerProfile.gameData.info.GetSelCardCount();
        if (selCardCount > 0)
        {
            if (ManagerUIMain.instance.m_screenBarTopCurrency.IsVisible())
            {
                ManagerUIMain.instance.m_screenBarTopCurrency.SetVisible(false, false, false, false);
                ManagerUIMain.instance.m_screenBarTopCurrencyBG.SetVisible(false, false, false, false);
            }
            if (ManagerUIMain.instance.m_screenBarBottomConfirm.IsVisible())
            {
                ManagerUIMain.instance.m_screenBarBottomConfirm.SetVisible(false, false, false, false);
            }
            int slotIndex = 0;
            foreach (Transform transform in this.m_cardSlots)
            {
                if (transform.childCount > 0)
                {
                    transform.GetChild(0).GetComponent<UICard>().PlayDecCounterAnim(slotIndex * 0.5f, this.PlayPlumeCounter);
                    slotIndex++;
                }
            }
            // E.g. 3 cards make Update call onDecCards about 3 s later; until then PlayerReady is
            // true and the handlers are blocked.
            m_exitTimer = selCardCount;
        }
        else
        {
            this.onDecCards();
        }
    }

    private void PlayPlumeCounter(Elemental elem)
    {
        // Resets and replays the alpha, scale and position tweens of the plume for that element.
        // CallbackPlume undoes this by resetting and disabling the tweens and hiding the object.
        Transform transform = this.m_plumes[(int) elem];
        NGUITools.SetActive(transform.gameObject, true);
        transform.GetComponent<TweenAlpha>().enabled = true;
        transform.GetComponent<TweenAlpha>().ResetToBeginning();
        transform.GetComponent<TweenScale>().enabled = true;
        transform.GetComponent<TweenScale>().ResetToBeginning();
        transform.GetComponent<TweenPosition>().enabled = true;
        transform.GetComponent<TweenPosition>().ResetToBeginning();
        transform.GetComponent<TweenScale>().PlayForward();
        transform.GetComponent<TweenAlpha>().PlayForward();
        transform.GetComponent<TweenPosition>().PlayForward();
        ManagerSounds.Play("Sticker exchange", 0f, 1f, 0f, 1f, -1);
    }

    public void CallbackPlume(GameObject go)
    {
        go.GetComponent<TweenAlpha>().ResetToBeginning();
        go.GetComponent<TweenAlpha>().enabled = false;
        go.GetComponent<TweenScale>().ResetToBeginning();
        go.GetComponent<TweenScale>().enabled = false;
        go.GetComponent<TweenPosition>().ResetToBeginning();
        go.GetComponent<TweenPosition>().enabled = false;
        NGUITools.SetActive(go, false);
    }

    private void Update() {
        float deltaTime = Time.deltaTime;
        // onDecCards fires only on the frame the timer crosses below 0; after that the timer stays
        // negative, so it does not fire again.
        if (m_exitTimer >= 0f) {
            m_exitTimer -= deltaTime;
            if (m_exitTimer < 0f) {
                this.onDecCards();
            }
        }
        if (this.m_cardAnimActive) {
            // At 4 units per second the fly-in lasts 0.25 s. The clamp makes the curve be
            // evaluated at exactly 1 on the last frame.
            this.m_animTime += deltaTime * 4f;
            this.m_animTime = Mathf.Min(1f, this.m_animTime);
            this.m_cardAnim.transform.position = Vector3.Lerp(this.m_cardAnimStartPos, this.m_cardAnimTarget, this.m_cardAnimCurve.Evaluate(this.m_animTime));
            // For every element the scale goes toward the local scale of slot 0.
            this.m_cardAnim.transform.localScale = Vector3.Lerp(Vector3.one, this.m_cardSlots[0].localScale, this.m_cardAnimCurve.Evaluate(this.m_animTime));
            if (this.m_animTime >= 1f) {
                // The slot update runs before the flying card is hidden and moved back to its
                // start.
                if (onPutCard != null) {
                    this.onPutCard();
                }
                this.m_cardAnimActive = false;
                this.m_cardAnim.transform.position = this.m_cardAnimStartPos;
                this.m_cardAnim.transform.localScale = Vector3.one;
                NGUITools.SetActive(this.m_cardAnim.gameObject, false);
            }
        }
    }
    
    public void SaveDeck()
    {
        // Writes every staged id into the profile, then sends the whole info with the login id and
        // passcode.
        for (int i = 0; i < this.m_tempSelCards.Length; i++)
        {
            PlayerProfile.gameData.info.SetSelCardId(i, this.m_tempSelCards[i]);
        }
        // The server keeps the deck, as each sign-in replaces the info with its copy.
        ManagerNetwork.instance.m_clientPlayerProfile.SetPlayerInfo(PlayerProfile.gameData.login.id, PlayerProfile.gameData.login.passcode, PlayerProfile.gameData.info, null, null);
    }

    /// <summary>
    /// True only during the exit countdown.
    /// </summary>
    public static bool PlayerReady()
    {
        return m_exitTimer > 0f;
    }
}
