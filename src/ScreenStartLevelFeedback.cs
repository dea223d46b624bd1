/*
 * Plays the after-match celebration on a copy of a stage's coat. The copy is scaled up, its wins
 * count from their old value to the new one, it turns gold if the stage is done, and it scales
 * back down. SetupLevelFeedback(coat) must run first; it clones the coat into the static m_coat
 * and snapshots its last state. Later, SetupLevelFeedback(coatUnlocked, callback) compares that
 * snapshot with the new progress and returns false when there is nothing to show, or starts the
 * Idle state. EnterLevelFeedbackState does each state's one-time entry work, and LateUpdate
 * advances timers and animations per frame. The usual flow is Idle, FadeIn, CountPoints, an
 * optional LevelComplete, FadeOut, then Null. Null hides and clears the static coats and fires
 * onDeleteCoat.
 */
using UnityEngine;

// CLASS Screen Start Level Feedback /////////////////////////////////////////////////////////
public class ScreenStartLevelFeedback : ScreenBase {
    // -- Public -------------------------
    public CallbackFeedback onFinishFeedback;
    /// <summary>
    /// Cleared by each setup and invoked once when the sequence reaches Null; another screen may
    /// assign it after setup to act once the coat is gone.
    /// </summary>
    public CallbackFeedback onDeleteCoat;
    public delegate void CallbackDeleteCoat();
    public delegate void CallbackFeedback();

    // VARIABLES AND PROPERTIES  ------------------------------------------------------------------
    // -- Private ------------------------
    LevelFeedbackState m_state;
    [Header("Elements:", order = 1)]
    public Transform m_coatContainer;
    public UIWindow m_darken;

    [HideInInspector]
    public static UICoatBase m_coat;
    [HideInInspector]
    public static UICoatBase m_coatUnlocked;

    /// <summary>
    /// Scale to grow to during FadeIn, computed in SetupLevelFeedback; m_startScale is both the
    /// clone's starting size and the size FadeOut returns to.
    /// </summary>
    Vector3  m_tgtScale = Vector3.zero;
    Vector3 m_startScale = Vector3.one;

    /// <summary>
    /// Kept as floats so the count can animate smoothly; the label shows the value truncated to an
    /// int.
    /// </summary>
    float m_curWinsValue;
    float m_tgtWinsValue;
    int  m_totalWinsStage;

    /// <summary>
    /// Negative means no countdown is running; states load it with 1 or 2 seconds.
    /// </summary>
    float  m_stateTimer = -1f;
    // -------------------------------------------------------------------------------------------

    protected override void OnEnable() {
        base.OnEnable();

        // Puts the coat's button back in its Normal look when the screen reappears.
        if (m_coat != null) {
            m_coat.m_button.SetState(UIButtonColor.State.Normal, true);
            m_coat.m_button.UpdateColor(true);
        }
    }
    // METHODS /////////////////////////////////////////////////////////////////////////////////
    public bool SetupLevelFeedback(UICoatBase coatUnlocked, CallbackFeedback callback = null) {
        // Requires m_coat from the other overload. A training coat has nothing to show when the
        // mango value already equals the tutorial's total.
        if (m_coat.m_stage.IsTrainingStage()) {
            if (UICoatTraining.m_winMangosValue == ManagerTutorial.instance.TotalWinMangos()) {
                return false;
            }
        }
        else {
            // Nothing to show if wins did not change since the snapshot, or for ranked stages.
            if (coatUnlocked.m_stage.m_curWins == m_coat.m_lastStateStage.m_curWins || m_coat.m_stage.m_type == StageType.Ranked) {
                return false;
            }

            // The main count label stays visible only for Qualifiers coats.
            NGUITools.SetActive(((UICoat)m_coat).m_elements.m_labelMain.gameObject, m_coat.m_stage.m_type == StageType.Qualifiers);
        }

        // Counting starts from the snapshot and ends at the new win count, e.g. 2 to 3 of a target
        // of 5.
        m_curWinsValue = m_coat.m_lastStateStage.m_curWins;
        m_tgtWinsValue = coatUnlocked.m_stage.m_curWins;
        m_totalWinsStage = coatUnlocked.m_stage.m_tgtWins;

        onFinishFeedback = callback;
        onDeleteCoat     = null;

        if (m_coatUnlocked != null) {
            m_coatUnlocked.m_button.SetState(UIButtonColor.State.Normal, true);
            m_coatUnlocked.m_button.UpdateColor(true);
            // The unlocked coat starts at zero scale, and FadeOut grows it to m_startScale.
            m_coatUnlocked.transform.localScale = Vector3.zero;
        }

        // With a start scale of 1, a Cup coat grows to 1.3 and every other type to 1.5.
        m_tgtScale = m_coat.transform.localScale * (m_coat.m_stage.m_type == StageType.Cup ? 1.3f : 1.5f);

        EnterLevelFeedbackState(LevelFeedbackState.Idle);
        return true;
    }

    public void SetupLevelFeedback(UICoatBase coat) {
        //ignore if ranked, no coat to show
        if (coat.m_stage.m_type == StageType.Ranked) {
            // Returns before clearing the container, so any previous m_coat stays in place for
            // ranked stages.
            return;
        }
        foreach (Transform item in m_coatContainer) {
            // Destroy is deferred to the end of the frame, so old coats still exist until then.
            GameObject.Destroy(item.gameObject);
        }

        m_coat = NGUITools.AddChild(m_coatContainer.gameObject, coat.gameObject).GetComponent<UICoatBase>();
        m_coat.transform.localPosition = Vector3.zero;
        m_coat.m_stage = coat.m_stage;
        // Snapshot of the stage state that the other overload and the level selector compare
        // against the new progress.
        m_coat.CloneLastState();
        m_coat.m_button.defaultColor = coat.m_button.defaultColor;

        m_coat.m_button.SetState(UIButtonColor.State.Normal, true);
        m_coat.m_button.UpdateColor(true);
        m_coat.transform.localScale = m_startScale;

        if (m_coat.m_container.GetComponent<TweenPosition>() != null) {
            // Stops the bobbing tween that was copied from the source coat.
            m_coat.m_container.GetComponent<TweenPosition>().enabled = false;
        }
    }

    //
    void LateUpdate() {
        var deltaTime = Time.deltaTime;

        switch (m_state) {
            case LevelFeedbackState.Null:
                break;

            case LevelFeedbackState.Idle:
                // Idle waits the 1 second set on entry, then moves to FadeIn.
                if (m_stateTimer >= 0f) {
                    m_stateTimer -= deltaTime;
                    if (m_stateTimer < 0f)
                        EnterLevelFeedbackState(LevelFeedbackState.FadeIn);
                }
                break;

            case LevelFeedbackState.FadeIn:
                // Slerp with a factor of 2 * deltaTime only eases toward the target, and FadeIn
                // ends after 1 second whether the target was reached or not.
                m_coat.transform.localScale = Vector3.Slerp(m_coat.transform.localScale, m_tgtScale, 2f * deltaTime);
                m_stateTimer -= deltaTime;
                if (m_stateTimer < 0f) {
                    EnterLevelFeedbackState(LevelFeedbackState.CountPoints);
                }
                break;

            case LevelFeedbackState.FadeOut:
                if (m_coatUnlocked != null)
                {
                    m_coatUnlocked.transform.localScale = Vector3.Slerp(m_coatUnlocked.transform.localScale, m_startScale, 6f * deltaTime);
                    // The callback can fire on several frames in a row while the scale stays
                    // within 0.01, until the 1-second timer moves the state to Null.
                    if(Vector3.Distance(m_coatUnlocked.transform.localScale, m_startScale) < 0.01f && onFinishFeedback != null)
                    {
                        onFinishFeedback();
                    }
                }
                else
                {
                    m_coat.transform.localScale = Vector3.Slerp(m_coat.transform.localScale, m_startScale, 6f * deltaTime);
                    if(Vector3.Distance(m_coat.transform.localScale, m_startScale) < 0.01f && onFinishFeedback != null)
                    {
                        onFinishFeedback();
                    }
                }
                if (m_stateTimer >= 0f) {
                    m_stateTimer -= deltaTime;
                    if (m_stateTimer < 0f)
                        EnterLevelFeedbackState(LevelFeedbackState.Null);
                }
                break;

            case LevelFeedbackState.CountPoints:
                // On entry the timer is still negative from FadeIn, so counting runs first; a
                // positive timer means the count is finished and FadeOut is pending.
                if (m_stateTimer >= 0f)
                {
                    m_stateTimer -= deltaTime;
                    if (m_stateTimer < 0f)
                        EnterLevelFeedbackState(LevelFeedbackState.FadeOut);
                }
                else if (m_coat.m_stage.IsTrainingStage()) {
                    // A training coat completes only at tutorial step Menu5; otherwise it waits 1
                    // second and fades out.
                    if (ManagerTutorial.instance.GetCurStep() == TutorialStep.Menu5) {
                        EnterLevelFeedbackState(LevelFeedbackState.LevelComplete);
                    } else {
                        m_stateTimer = 1f;
                    }
                }
                else { 
                    // Eases toward the target and snaps to it within 0.1. The label and meter then
                    // show e.g. "2/5" with fill 0.4.
                    m_curWinsValue = g_Misc.InterpolReal(m_curWinsValue, m_tgtWinsValue, 4f, deltaTime);
                    if (Mathf.Abs(m_tgtWinsValue - m_curWinsValue) < 0.1f) {
                        m_curWinsValue = m_tgtWinsValue;
                        // Reaching the stage total (e.g. 3 of 3) completes the level; otherwise it
                        // waits 1 second and fades out.
                        if ((int)m_curWinsValue == m_totalWinsStage) {
                            EnterLevelFeedbackState(LevelFeedbackState.LevelComplete);
                        }
                        else {
                            m_stateTimer = 1f;
                        }
                    }

                    ((UICoat)m_coat).m_elements.m_labelMain.text = ((int)m_curWinsValue) + "/" + m_totalWinsStage;
                    ((UICoat)m_coat).m_elements.m_stripeMeter.fillAmount = m_curWinsValue / m_totalWinsStage;
                }

                break;

            case LevelFeedbackState.LevelComplete:
                if (m_stateTimer >= 0f) {
                    m_stateTimer -= deltaTime;
                    if (m_stateTimer < 0f)
                        EnterLevelFeedbackState(LevelFeedbackState.FadeOut);
                }
                break;
        }
    }
    //
    void EnterLevelFeedbackState(LevelFeedbackState newState) {
        m_state = newState;
        switch (m_state) {
            case LevelFeedbackState.Null:
                if (m_coatUnlocked != null){
                    NGUITools.SetActive(m_coatUnlocked.gameObject, false);
                }
                // After this, m_coat is null, and the Null branch of LateUpdate does nothing, so
                // no other state touches it.
                NGUITools.SetActive(m_coat.gameObject, false);
                m_coat = null;
                m_coatUnlocked = null;
                SetVisible(false, false, false, false);

                if (onDeleteCoat != null) {
                    onDeleteCoat();
                }

                break;

            case LevelFeedbackState.Idle:
                m_stateTimer = 1f;
                break;

            case LevelFeedbackState.FadeIn:
                // Darkens the background behind the coat while it is enlarged.
                m_darken.ShowWindow(false, false);
                m_stateTimer = 1f;
                ManagerSounds.Play("Coat fadein", 0, 1, 0, 1);
                break;

            case LevelFeedbackState.FadeOut:
                m_darken.HideWindow(false);
                m_stateTimer = 1f;
                break;

            case LevelFeedbackState.CountPoints:
                // Training coats reveal their next mango as counting begins.
                if (m_coat.m_stage.IsTrainingStage()) {
                    ((UICoatTraining)m_coat).UnlockNextMango();
                }

                ManagerSounds.Play("Coat points", 0, 1, 0, 1);
                break;

            case LevelFeedbackState.LevelComplete:
                // Hides the coat's buttons so the finished coat cannot be tapped during the gold
                // effect.
                NGUITools.SetActive(m_coat.m_button.gameObject, false);
                NGUITools.SetActive(m_coat.m_buttonBaseElement.gameObject, false);
                NGUITools.SetActive(m_coat.m_buttonElement.gameObject, false);

                if (m_coat.m_stage.IsTrainingStage()) {
                    ((UICoatTraining)m_coat).TurnGold();
                }
                else {
                    m_coat.m_glyph.spriteName = "Emoticon_Checkmark";
                    ((UICoat)m_coat).SetColors(((UICoat)m_coat).m_colorsGold);
                }
                m_coat.m_goldParticles.Play(true);
                ManagerSounds.Play("Cup win", 0, 1, 0, 1);
                // The gold effect runs for 2 seconds before FadeOut.
                m_stateTimer = 2f;
                break;
        }
    }
}

/// <summary>
/// Step of the level feedback animation.
/// </summary>
public enum LevelFeedbackState
{
    /// <summary>
    /// The declared order is not the playing order. Null is the field's default, so LateUpdate
    /// stays idle until a setup call.
    /// </summary>
    Null,
    FadeIn,
    Idle,
    CountPoints,
    LevelComplete,
    FadeOut,
}
