/*
 * Builds the main-menu carousel of stage coats from the player's progress groups on enable, and
 * launches the stage whose centered coat is tapped. FillStagesGridMainMenu destroys the old coats
 * and applies visibility rules to each group's stages: locked ranked stages appear only in debug
 * builds, tutorial gating applies, and only the first coat may be a training coat. It places the
 * coats, remembers where to scroll, and checks each one against ScreenStartLevelFeedback.m_coat to
 * decide whether a feedback animation is pending. Two frames later, Update lays out the grid,
 * restores the scroll position and starts the feedback, with FinishFeedback as the callback.
 * PlaySelectedStage sends a tap to a tutorial step or the card picker, then clones the coat into
 * the feedback screen.
 */
using UnityEngine;
using System.Collections.Generic;

// CLASS Screen Start Level Selector /////////////////////////////////////////////////////////
public class ScreenStartLevelSelector: ScreenBase {
    // VARIABLES AND PROPERTIES  ------------------------------------------------------------------

    [Header("ScreenStartLevelSelector:", order = 2)]
    public UILabel      m_title;
    public UIScrollView m_scrollview;                                                           
    public UIGrid       m_grid;
    /// <summary>
    /// Horizontal grid offset to scroll back to; set while filling and whenever a coat becomes
    /// centered.
    /// </summary>
    float m_lastScroll_x;

    bool m_showFeedback;
    UICoatBase m_feedbackCoat;
    UICoatBase m_tweenCoat;

    public AnimationCurve m_tweenCurve;

    /// <summary>
    /// -1 means idle; set to 2 after filling so the layout runs on the second following Update.
    /// </summary>
    int  m_repositionIgnoreFrame = -1;
    public static bool m_refreshRankingCoat = false;
    // -------------------------------------------------------------------------------------------
                                              
    // PUBLIC METHODS ///////////////////////////////////////////////////////////////////////////
    void Start() {        
    }
    //
    protected override void OnEnable() {    
        FillStagesGridMainMenu();
    }

    void OnDisable() {
        // Leaving this screen hides a visible loading overlay, unless the UI is moving to the PVP
        // list.
        if (ManagerUIMain.instance.m_loadingOverlay.IsVisible() && ManagerUIMain.instance.GetCurrUIState() != UIState.PVPList) {
            ManagerUIMain.instance.HideLoadingOverlay();
        }
    }

    void Update() {
        // Trace: 2 becomes 1 on the first frame and 0 on the second, which runs the layout. By
        // then coats removed with the deferred Destroy are gone.
        if (m_repositionIgnoreFrame > 0) {
            --m_repositionIgnoreFrame;
            if(m_repositionIgnoreFrame == 0)
            {
                m_grid.repositionNow = true;
                // Moves the panel and its clip offset in opposite directions so the view lands on
                // m_lastScroll_x without shifting content. The spring target is updated too, so a
                // running spring does not pull the view back.
                m_scrollview.transform.localPosition = new Vector3(-m_lastScroll_x, m_scrollview.transform.localPosition.y, m_scrollview.transform.localPosition.z);
                m_scrollview.GetComponent<UIPanel>().clipOffset = new Vector2(m_lastScroll_x, m_scrollview.GetComponent<UIPanel>().clipOffset.y);
                SpringPanel spring = m_scrollview.GetComponent<SpringPanel>();
                if (spring != null) {
                    spring.target = new Vector2(-m_lastScroll_x, m_scrollview.GetComponent<UIPanel>().clipOffset.y);
                }

                if (m_showFeedback) {
                    m_showFeedback = false;
                    // If the feedback screen declines, it never stores the callback, so the hidden
                    // coat is shown again here instead of in FinishFeedback.
                    if (!ManagerUIMain.instance.SetupLevelFeedback(m_feedbackCoat, FinishFeedback))
                        NGUITools.SetActive(m_feedbackCoat.m_masterContainer.gameObject, true);
                }
            }
        }
    }
    //
    public void FillStagesGridMainMenu() {
        // remove all coats
        foreach(Transform item in m_grid.transform)
            GameObject.Destroy(item.gameObject);

        int childCount = 0;
        m_tweenCoat = null;
        m_showFeedback = false;
        foreach (KeyValuePair<string, StagesGroup> group in PlayerProfile.gameData.progress.m_groups) {
            UnlockableStage lastStage = null;
            foreach (UnlockableStage stage in group.Value.m_stages) {
                // In release builds, locked ranked stages are left out of the carousel.
                if (!Debug.isDebugBuild && stage.m_type == StageType.Ranked && !stage.m_unlocked) {
                    continue;
                }

                // Training stages use the training coat prefab; a stage type with no prefab gets
                // no coat.
                GameObject coatPrefab = stage.IsTrainingStage() ? ManagerUIMain.instance.m_coatTraningPrefab.gameObject : ManagerUIMain.instance.GetCoatPrefab(stage.m_type);
                if (coatPrefab == null) {
                    continue;
                }
                                 
                // True once current wins reach or pass the target.
                bool allWinsCollected = stage.m_tgtWins <= stage.m_curWins;

                if (ManagerTutorial.instance.ShowOnlyTrainingCoat() && stage.IsTrainingStage()) {
                    // While only the training coat is shown, tutorial steps Menu1 to Menu4 each
                    // admit just one stage id ("L002" to "L005"), and other training stages are
                    // skipped.
                    if ((ManagerTutorial.instance.GetCurStep() == TutorialStep.Menu1 && stage.m_id != "L002") ||
                        (ManagerTutorial.instance.GetCurStep() == TutorialStep.Menu2 && stage.m_id != "L003") ||
                        (ManagerTutorial.instance.GetCurStep() == TutorialStep.Menu3 && stage.m_id != "L004") ||
                        (ManagerTutorial.instance.GetCurStep() == TutorialStep.Menu4 && stage.m_id != "L005")) {
                        continue;
                    }
                } else {
                    // Outside that mode, a training stage is shown only if it would be the first
                    // coat.
                    if (stage.IsTrainingStage() && childCount > 0) {
                        continue;
                    }

                    if (stage.m_type == StageType.Cup && lastStage != null) {
                        if (lastStage.m_unlocked && lastStage.m_tgtWins > lastStage.m_curWins) {
                            continue;
                        }
                    }
                }

                if (stage.m_unlocked && !m_showFeedback) {
                    // Each unlocked coat placed before a feedback coat is found overwrites the
                    // offset, e.g. the third coat (index 2) with a cell width of 400 gives 800.
                    m_lastScroll_x = childCount * m_grid.cellWidth; 
                }

                Transform coatTransform = NGUITools.AddChild(m_grid.gameObject, coatPrefab).transform;
                // "D3" pads the index, e.g. 2 gives "002_" followed by the group key and stage id.
                coatTransform.name = childCount.ToString("D3") + "_" + group.Key + "_" + stage.m_id;
                childCount += 1;
                coatTransform.localPosition = coatPrefab.transform.localPosition;

                UICoatBase coat = coatTransform.GetComponent<UICoatBase>();
                coat.onCenterButton += OnChangeCenteredElement;
                coat.SetupUICoat(Localization.Get(group.Key), stage, PlaySelectedStage);

                if (ScreenStartLevelFeedback.m_coat != null && ScreenStartLevelFeedback.m_coat.m_stage != null) {
                    // Two training coats with different ids: this coat is hidden and takes the
                    // played stage, so the feedback plays where the tutorial's current training
                    // coat sits.
                    if (ScreenStartLevelFeedback.m_coat.m_stage.IsTrainingStage() && coat.m_stage.IsTrainingStage()) {
                        if (ScreenStartLevelFeedback.m_coat.m_stage.m_id != coat.m_stage.m_id) {
                            NGUITools.SetActive(coat.m_masterContainer.gameObject, false);
                            m_feedbackCoat = coat;
                            m_feedbackCoat.m_stage = ScreenStartLevelFeedback.m_coat.m_stage;
                            m_showFeedback = true;
                        }
                    } else if (ScreenStartLevelFeedback.m_coat.m_stage.m_id == coat.m_stage.m_id) {
                        // The same non-training stage with a changed win count: the coat is hidden
                        // until FinishFeedback shows it again.
                        if (ScreenStartLevelFeedback.m_coat.m_lastStateStage.m_curWins != coat.m_stage.m_curWins) {
                            NGUITools.SetActive(coat.m_masterContainer.gameObject, false);
                            m_feedbackCoat = coat;
                            m_showFeedback = true;
                        }   
                    } else if (lastStage != null && ScreenStartLevelFeedback.m_coat.m_stage.m_id == lastStage.m_id && ScreenStartLevelFeedback.m_coat.m_lastStateStage.m_curWins != lastStage.m_curWins) {
                        NGUITools.SetActive(coat.m_masterContainer.gameObject, false);
                        m_feedbackCoat = coat;
                        m_showFeedback = true;
                    }
                } else {
                    // With no cloned coat pending, every coat is shown.
                    NGUITools.SetActive(coat.m_masterContainer.gameObject, true);
                }

                // Unlocked, unfinished non-training stages, and training stages before the Cup
                // tutorial step, bob 30 units up in a 2-second loop after 5 seconds. The bob stays
                // off while feedback is pending, and m_tweenCoat keeps only the last such coat.
                if ((!stage.IsTrainingStage() && stage.m_unlocked && !allWinsCollected) || (stage.IsTrainingStage() && ManagerTutorial.instance.GetCurStepIndex() < (int)TutorialStep.Cup)) {
                    TweenPosition tween = coat.m_container.gameObject.AddComponent<TweenPosition>();
                    tween.from = Vector3.zero;
                    tween.to = new Vector3(0, 30, 0);
                    tween.animationCurve = m_tweenCurve;
                    tween.duration = 2;
                    tween.delay = 5;
                    tween.style = UITweener.Style.Loop;
                    tween.enabled = !m_showFeedback;
                    m_tweenCoat = coat;
                }

                // In training-only mode the first placed coat ends the fill, so at most one coat
                // is created.
                if (ManagerTutorial.instance.ShowOnlyTrainingCoat()) {
                    m_repositionIgnoreFrame = 2;
                    return;
                }
            }
        }

        m_repositionIgnoreFrame = 2;
    }
    //
    public void OnChangeCenteredElement(UICoatBase coat) {
        if (coat != null && coat.GetComponent<UICoatBase>() != null) {
            // Remembers the centered coat's x so a refill scrolls back to it, and titles it with
            // its group name plus a Qualifiers suffix when relevant.
            m_lastScroll_x = coat.transform.localPosition.x;
            m_title.text = coat.GetComponent<UICoatBase>().GetGroupName();
            if (coat.m_stage.m_type == StageType.Qualifiers) {
                m_title.text += " " + Localization.Get("General_Qualifiers");
            }
        }
    }
    //
    public void RefreshCenteredCoatName() {
        foreach(Transform trans in m_grid.transform) {
            // Every grid child is expected to carry a UICoatBase here.
            trans.GetComponent<UICoatBase>().m_onCenter = false;
        }
    }
    void FinishFeedback() {

        if (m_feedbackCoat != null) {
            // Runs as the feedback screen's finish callback: shows the coat again and restarts the
            // pending bob tween.
            NGUITools.SetActive(m_feedbackCoat.m_masterContainer.gameObject, true);

            if (m_tweenCoat != null && m_tweenCoat.m_container.GetComponent<TweenPosition>() != null) {
                m_tweenCoat.m_container.GetComponent<TweenPosition>().enabled = true;
            }

            // When the stage is finished, or a training stage is past Menu5, the loop finds the
            // coat's position in the grid; if no child matches, index ends at the child count.
            if (m_feedbackCoat.m_stage.m_curWins >= m_feedbackCoat.m_stage.m_tgtWins|| (m_feedbackCoat.m_stage.IsTrainingStage() && ManagerTutorial.instance.GetCurStepIndex() > (int)TutorialStep.Menu5)) {
                int index = 0;
                foreach (Transform trans in m_grid.transform) {
                    UICoatBase coat;
                    if ((coat = trans.GetComponent<UICoatBase>()) != null && coat.m_stage.m_id == m_feedbackCoat.m_stage.m_id) {
                        break;
                    }

                    ++index;
                }

                // Only when a next coat exists: recentering waits until the feedback reaches Null
                // and fires onDeleteCoat, and it uses the captured index.
                if (m_grid.transform.childCount > index + 1) {
                    ManagerUIMain.instance.m_windowLevelFeedback.onDeleteCoat = delegate {
                        m_grid.GetComponent<UICenterOnChild>().CenterOn(m_grid.transform.GetChild(index + 1));
                    };
                }
            }
        }

        // After the feedback, the Packs and PVP tutorial steps point the helper box and highlight
        // at the shop or PVP button, each with its own highlight size.
        if (ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.Packs) {
            ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.JoinMultiplayer, WiseyState.Information);
            ManagerUIMain.instance.m_screenTutorialHighlight.m_highlight.widgetFollow = ManagerUIMain.instance.m_screenStartButtonShop.m_button.GetComponent<UIWidget>();
            ManagerUIMain.instance.m_screenTutorialHighlight.m_highlight.scale = new Vector3(5f, 1.5f, 1f);
            ManagerUIMain.instance.m_screenTutorialHighlight.m_showHighlight = true;
        } else if (ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.PVP) {
            ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.PVP, WiseyState.Information);
            ManagerUIMain.instance.m_screenTutorialHighlight.m_highlight.widgetFollow = ManagerUIMain.instance.m_screenStartPvp.m_button.GetComponent<UIWidget>();
            ManagerUIMain.instance.m_screenTutorialHighlight.m_highlight.scale = new Vector3(3.6f, 1.5f, 1f);
            ManagerUIMain.instance.m_screenTutorialHighlight.m_showHighlight = true;
        }
    }
    //
    void PlaySelectedStage(UICoatBase coat, bool onCenter) {
        // Acts only on the centered coat, and only in the main menu, main-menu tutorial or event
        // list states.
        if (!onCenter || (ManagerUIMain.instance.GetCurrUIState() != UIState.MainMenuTutorial && ManagerUIMain.instance.GetCurrUIState() != UIState.MainMenu && ManagerUIMain.instance.GetCurrUIState() != UIState.EventList)) {
            return;
        }
        if (coat != null) {
            bool playable = coat.m_stage.m_tgtWins > coat.m_stage.m_curWins;
            // Reads as ((unlocked or training) and playable) or ranked, so a ranked stage passes
            // even when locked or complete.
            if ((coat.m_stage.m_unlocked || coat.m_stage.IsTrainingStage()) && playable || coat.m_stage.m_type == StageType.Ranked) {
                // During the tutorial, except at the Cup, Ranked and PVP steps, a tap either opens
                // the profile at the Profile menu step or shows a loading overlay and advances the
                // tutorial.
                if (ManagerTutorial.instance.IsTutorialOn() && ManagerTutorial.instance.GetCurStep() != TutorialStep.Cup && ManagerTutorial.instance.GetCurStep() != TutorialStep.Ranked && ManagerTutorial.instance.GetCurStep() != TutorialStep.PVP) {
                    if (ManagerTutorial.instance.GetCurMenuStep() == TutorialMenuStep.Profile) {
                        ManagerTutorial.instance.m_firstMultiplayerMatch = coat;
                        ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.PurchasePacks, WiseyState.Information);
                        ManagerUIMain.instance.EnterState(UIState.PlayerProfile);
                    } else {
                        ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.Loading);
                        ManagerTutorial.instance.UpdateNextTutorialStep(false, false);
                    }
                } else if (coat.m_stage.m_type == StageType.Cup && ManagerTutorial.instance.GetCurStep() == TutorialStep.Cup ||
                    coat.m_stage.m_type == StageType.Ranked && ManagerTutorial.instance.GetCurStep() == TutorialStep.Ranked) {
                    ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.Loading);
                    ManagerUIMain.instance.SetupIntroCupTutorial(coat);
                    ManagerTutorial.instance.UpdateNextTutorialStep(coat.m_stage.m_type == StageType.Cup, coat.m_stage.m_type == StageType.Ranked);
                } else {
                    ManagerUIMain.instance.SetupCardPicker( false, true, false,( bool op ) =>
                    { 
                        if( op ) {
                            ManagerUIMain.instance.m_windowCardPicker.ConfirmDeckPlayStage( coat, GameMode.OnlineMultiplayer );
                        }
                    } );
                }
                // Every launch path ends here, so the feedback screen holds a snapshot of this
                // coat for the next refill to compare against.
                ManagerUIMain.instance.m_screenUnlockGeneral.Reset();
                ManagerUIMain.instance.m_windowLevelFeedback.SetupLevelFeedback(coat);
            } else {
                Console.LogError("STAGE " + coat.m_stage.m_id + " IS LOCKED!!!");
            }
        } else {
            Console.LogError("COAT IS NULL!!!");
        }
    }
}
