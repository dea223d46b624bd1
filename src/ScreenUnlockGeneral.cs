/*
 * Shows a match's unlock rewards one at a time. SetupUnlockGeneral fills two queues from the
 * finished stage, then shows and removes the head entry. Unlocked power cards are shown first,
 * then unlocked stages. On close, if entries remain, the screen is reopened through the main UI
 * manager with m_showAgain set, so OnEnable shows the next one; otherwise the game-over screen
 * follows. The queues persist between shows until Reset clears them.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenUnlockGeneral : ScreenBase
{
    [Header("ScreenUnlockGeneral")]
    [SerializeField]
    private Transform m_spawnPoint;
    [SerializeField]
    private UILabel m_title;
    [SerializeField]
    private UILabel m_description;
    [SerializeField]
    private UILabel m_counter;

    /// <summary>
    /// Set on close while unlocks remain, so the next OnEnable shows the following one.
    /// </summary>
    private bool m_showAgain = false;

    private List<UnlockableStage> m_unlockStages = new List<UnlockableStage>();
    private List<UnlockableItem> m_unlockItems = new List<UnlockableItem>();

    void Start()
    {
        // Clicking the blocker behind the screen closes it the same way as the close button.
        m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
    }

    /// <summary>
    /// Reopening after a close shows the next queued unlock from the last match results; when none is
    /// shown (a skipped stage is left), the sequence goes on to the next screen on the next frame, once
    /// this show has counted.
    /// </summary>
    protected override void OnEnable()
    {
        base.OnEnable();
        if (m_showAgain)
        {
            m_showAgain = false;
            if (!SetupUnlockGeneral(ManagerUIMain.instance.m_lastMatchResults)) ManagerUIMain.instance.Invoke("SetupGameOver", 0f);
        }
    }

    public bool SetupUnlockGeneral(EndOfMatchResults results)
    {
        // Returns false, showing nothing, when there are no results, no stage, no unlocks, or a
        // match that was neither won nor marked the stage done.
        if (results == null) return false;
        if (results.m_stage == null) return false;
        if (results.m_stage.m_unlockItems.Count == 0 &&
            results.m_stage.m_unlockStages.Count == 0) return false;
        if (!(results.m_isWinner || results.m_stageDone)) return false;

		NGUITools.SetActive(m_counter.gameObject, false);
        // The queues are filled only when both are empty, so a reopen continues the current
        // sequence instead of reloading it.
        if (m_unlockItems.Count == 0 &&
            m_unlockStages.Count == 0)
        {
			// Only one coat at Training challenge.
			if (results.m_stage.m_id == "L001" || !ManagerTutorial.instance.ShowOnlyTrainingCoat() || !ManagerTutorial.instance.IsTutorialOn()) {
				// Stage unlocks are skipped when the stage is not L001, the tutorial is on and
				// only the training coat is to be shown. Otherwise they are cloned into the queue,
				// so removing from the queue leaves the stage's own list intact.
				foreach (UnlockableStage stage in results.m_stage.m_unlockStages) {
					UnlockableStage newStage = new UnlockableStage(stage.m_id);
					newStage.CloneUnlockableStage(stage);
					m_unlockStages.Add(newStage);
				}
			}
            // Items are not copied: this field now refers to the stage's own list, so RemoveAt
            // below also removes from results.m_stage.m_unlockItems.
            m_unlockItems = results.m_stage.m_unlockItems;
        }
        // Destroys the previous reward display before the next one is spawned.
        foreach (Transform t in m_spawnPoint)
        {
            GameObject.Destroy(t.gameObject);
        }
        if (m_unlockItems.Count > 0)
        {
            Elemental element;
            Card card;
            // The first character of the item id is dropped before parsing it as a power code. An
            // id that fails to parse is still removed from the queue, with no card shown.
            string s = m_unlockItems[0].m_id.Substring(1);
            if (Deck.ParsePowerCode(s, out element, out card))
            {
                Transform instance = NGUITools.AddChild(m_spawnPoint.gameObject, ManagerUIMain.instance.m_powerCardPrefab.gameObject).transform;
                instance.name = m_unlockItems[0].m_id;
                instance.localPosition = Vector3.zero;
                ActionPower power = ManagerGame.instance.GetPower(element, card);
                // The card shows how many of that card the player's deck currently holds.
                CardInfo cardInfo = new CardInfo(power, PlayerProfile.gameData.deck.GetNumCards(element, card), 0, false);
                instance.GetComponent<UICard>().SetupCard(cardInfo, CardType.Unlock_FrontFake, 0, true);
                NGUITools.SetActive(instance.GetComponent<UICard>().m_selfButton.gameObject, false);
                m_description.text = Localization.Get("CardName_" + cardInfo.actionPower.GetCode());
            }
            m_unlockItems.RemoveAt(0);
            ManagerSounds.Play("Unlock item", 0.5f);
        }
        else if (m_unlockStages.Count > 0)
        {
            // For qualifier or cup stages, stage unlocks count only when the stage is done;
            // otherwise the queue is emptied and nothing is shown.
            if (results.m_stage.m_type == StageType.Qualifiers || results.m_stage.m_type == StageType.Cup)
            {
                if (!results.m_stageDone) { m_unlockStages.Clear(); return false; }
            }

            // A regular non-training stage is shown only if its id appears in the available
            // challenges. Otherwise it is removed, and if it was the last entry the method returns
            // false. After one removal, the next entry is shown without repeating this check.
            if (m_unlockStages[0].m_type == StageType.Regular &&
                !m_unlockStages[0].IsTrainingStage()) {
                int hasChallenge = 0;
                for (int i = 0; i < g_Globals.m_availableChallenges.Length; i++) {
                    if (m_unlockStages[0].m_id == g_Globals.m_availableChallenges[i]) {
                        hasChallenge++;
                        break;
                    }
                }
                if (hasChallenge == 0) {
                    if (m_unlockStages.Count == 1) { m_unlockStages.RemoveAt(0); return false; }
                    m_unlockStages.RemoveAt(0);
                }
            }

            m_description.text = m_unlockStages[0].m_type == StageType.PvP ? Localization.Get("PlayerVersus_Title") : Localization.Get(m_unlockStages[0].m_group.m_id);
            if (m_unlockStages[0].m_type == StageType.Qualifiers) {
                m_description.text += " " + Localization.Get("General_Qualifiers");
            }
            // Training, boss and PvP stages use the round portrait. Other stages use the coat
            // prefab for their type, with its element buttons and glyph hidden.
            GameObject prefab = m_unlockStages[0].IsTrainingStage() || m_unlockStages[0].IsBossStage() || m_unlockStages[0].m_type == StageType.PvP ? ManagerUIMain.instance.m_portraitRoundPrefab.gameObject : ManagerUIMain.instance.GetCoatPrefab(m_unlockStages[0].m_type);
            Transform instance = NGUITools.AddChild(m_spawnPoint.gameObject, prefab).transform;
            instance.name = m_unlockStages[0].m_id;
            instance.localPosition = Vector3.zero;
            if (m_unlockStages[0].IsTrainingStage() || m_unlockStages[0].IsBossStage() || m_unlockStages[0].m_type == StageType.PvP)
            {
                UIPortrait portrait = instance.GetComponent<UIPortrait>();
                portrait.SetupPortrait(m_unlockStages[0].GetStageBossType());
            }
            else
            {
                UICoatBase uiCoat = instance.GetComponent<UICoatBase>();
                uiCoat.SetupUICoat(Localization.Get (m_unlockStages[0].m_group.m_id), m_unlockStages[0], null);
                NGUITools.SetActive(uiCoat.m_buttonBaseElement.gameObject, false);
                NGUITools.SetActive(uiCoat.m_buttonElement.gameObject, false);
                NGUITools.SetActive(uiCoat.m_glyphBase.gameObject, false);
            }
            m_unlockStages.RemoveAt(0);
            ManagerSounds.Play("Unlock cup", 0.5f);
        }
        else
        {
            return false;
        }
        return true;
    }

    /// <summary>
    /// The base close is not called: the flow goes either to the next unlock or to the game-over
    /// screen.
    /// </summary>
    public override void ButtonCloseClick()
    {
        if (m_unlockItems.Count > 0 ||
            m_unlockStages.Count > 0)
        {
            m_showAgain = true;
            ManagerUIMain.instance.SetupUnlocksGeneral(true);
        }
        else
        {
            ManagerUIMain.instance.SetupGameOver();
        }
    }

    public override void SetVisible(bool vis, bool isModal = false, bool isOnTop = false, bool showAgain = false)
    {
        base.SetVisible(vis, isModal, isOnTop, showAgain);
        // The confetti particles are switched on and off with the screen's visibility.
        ManagerUIMain.instance.ToggleConfetiParticle(vis);
    }

    public void Reset()
    {
        // Empties both queues, so the next SetupUnlockGeneral fills them again from the stage.
        m_unlockStages.Clear();
        m_unlockItems.Clear();
    }
}
