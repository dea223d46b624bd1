/*
 * Plays the end-of-turn score sequence for one player. ShowFeedback stores the player's gem
 * collection and tray and enters Start; Update then drives a timed state machine whose state
 * lengths are set by EnterState. Start fades the panel in. Each combination then runs S1 (its
 * hexagons leave the tray for a centered row and the points label pops in), S2 (points count up
 * and the combo description shows) and S3 (the text fades, the hexagons move to the final position
 * and explode), looping back to S1 until every combination is shown. End fades the panel out, and
 * Null marks completion, which callers poll through IsFeedbackComplete.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITurnEndFeedback : MonoBehaviour
{
    public ManagerInGameHUD m_managerHUD;
    public ComboInfo m_comboInfo;
    public UILabel m_lblPoints;
    public UISprite m_fadePanel;
    public AnimationCurve m_descrCurve;
    public UILabel m_descrText;
    public UILabel m_sameColorText;
    /// <summary>
    /// The points value currently shown. S1 sets it to the combo's plain score, and S2 counts it up
    /// toward m_ptsTgtVal.
    /// </summary>
    [HideInInspector] public float m_ptsCurrVal;

    private UITray m_playerTray;
    private GemCollection m_playerGemCollection;
    /// <summary>
    /// The current combination's GetScore(true), which is the end value of the S2 count-up.
    /// </summary>
    private float m_ptsTgtVal;

    // States
    UITurnEndFeedbackState m_currState;
    /// <summary>
    /// Used as Start's length only when the collection holds no combinations, so the panel fades in
    /// over 8 seconds and then closes at once.
    /// </summary>
    const float m_totalDuration = 8.0f;
    /// <summary>
    /// Seconds spent in the current state. EnterState resets it to 0, and each Update divides it by
    /// m_currStateDuration to get progress t.
    /// </summary>
    float m_currStateTimer;
    float m_currStateDuration;
    /// <summary>
    /// Seconds since Start was entered, logged when End is left.
    /// </summary>
    private float m_debugTotalDuration = 0f;
    private enum UITurnEndFeedbackState
    {
        Null,
        Start,
        S1, // One combo is being presented, "X pts" shows up
        S2,
        S3,
        S4,
        End 
    }

    /// <summary>
    /// Per-sequence data: m_index selects the combination in m_combinations, and m_uiHexagons holds
    /// the tray hexagons moved out for it.
    /// </summary>
    public class ComboInfo
    {
        public int m_playerIndex = 0;
        public int m_index = 0;
        public GemCombination m_gemCombination;
        public List<UITarget> m_uiHexagons;

        public ComboInfo()
        {
            Init();
        }

        /// <summary>
        /// Any hexagons still listed are destroyed, last to first, before the list is replaced, so
        /// reinitializing leaves none of them behind.
        /// </summary>
        public void Init()
        {
            m_playerIndex = 0;
            m_index = 0;
            m_gemCombination = new GemCombination();
            if (m_uiHexagons != null)
            {
                for (int i = m_uiHexagons.Count - 1; i >= 0; --i)
                {
                    Destroy(m_uiHexagons[i].gameObject);
                }
            }
            m_uiHexagons = new List<UITarget>();
        }
    }

    void Start()
    {
        m_lblPoints.text = "0";
        m_descrText.text = string.Empty;
        m_currState = UITurnEndFeedbackState.Null;
    }

    /// <summary>
    /// Returns to Null, so IsFeedbackComplete reports true right away. The current combo's hexagons
    /// are destroyed through ComboInfo.Init.
    /// </summary>
    public void Init()
    {
        m_ptsCurrVal = 0;
        m_ptsTgtVal = 0;
        m_currState = UITurnEndFeedbackState.Null;

        if (m_comboInfo != null)
        {
            m_comboInfo.Init();
        }
    }

	void Update()
    {
        float dt = Time.deltaTime;
        m_currStateTimer += dt;
        // Progress is clamped at 1, and every state moves on once t reaches 1. End's duration is
        // 0, so on its first frame the ratio is infinite and clamps to 1, making End last a single
        // frame.
        float t = Mathf.Min(m_currStateTimer / m_currStateDuration, 1f);
        m_debugTotalDuration += Time.deltaTime;
        switch (m_currState)
        {
            // While idle, the labels are kept hidden every frame until ShowFeedback starts a
            // sequence.
            case UITurnEndFeedbackState.Null:
                m_descrText.gameObject.SetActive(false);
                m_sameColorText.gameObject.SetActive(false);
                m_lblPoints.gameObject.SetActive(false);
                break;

            case UITurnEndFeedbackState.Start:
                // Panel fades in
                m_fadePanel.alpha = t;

                // Send to end?
                if (t >= 1f)
                {
                    // A collection without combinations skips straight to End.
                    if (m_playerGemCollection.m_combinations.Count > 0)
                    {
                        EnterState(UITurnEndFeedbackState.S1);
                    }
                    else
                    {
                        EnterState(UITurnEndFeedbackState.End);
                    }
                }
                break;

            // Show "X pts" text
            case UITurnEndFeedbackState.S1:
                m_fadePanel.alpha = 1f;

                // Points
                m_lblPoints.alpha = t;
                // The X scale starts at 31 and shrinks to 1 by t = 1/3. The Y scale starts at
                // 1.005 and settles by t = 1/13. Together these snap the label in while it fades
                // in.
                m_lblPoints.transform.localScale = new Vector3(1f + 30f * (1f - Mathf.Min(1f, t * 3f)), 1f + 0.005f * (1f - Mathf.Min(t * 13f, 1f)), 1f);

                // Send to end?
                if (t >= 1f)
                {
                    EnterState(UITurnEndFeedbackState.S2);
                }
                break;

            // Show contribution from first group of gems
            case UITurnEndFeedbackState.S2:
                // For a combination of type None, only the points label fades in; no count-up or
                // description runs.
                if(m_comboInfo.m_gemCombination.m_type != GemCombinationType.None)
                {
                    // The value grows by m_ptsTgtVal per second and is capped at the target.
                    // Starting from 0 or above, it arrives within one second.
                    m_ptsCurrVal = Mathf.Min(m_ptsCurrVal + (dt * m_ptsTgtVal), m_ptsTgtVal);

                    // Points
                    m_lblPoints.transform.localScale = Vector3.Lerp(Vector3.one * 1.5f, Vector3.one, Mathf.Min(2f * t, 1f));
                    m_lblPoints.text = (int)m_ptsCurrVal + " pts";

                    // Descriptive text rule
                    float val = m_descrCurve.Evaluate(Mathf.Min(1f, t * 2.25f));
                    m_descrText.transform.localScale = Vector3.Lerp(Vector3.one * 1.5f, Vector3.one, val);
                    m_descrText.alpha = Mathf.Lerp(0f, 1f, val);

                }
                // The points label fades in over the first quarter of the state.
                m_lblPoints.alpha = Mathf.Lerp(0f, 1f, Mathf.Min(t * 4, 1f));

                // Send to end?
                if (t >= 1f)
                {
                    EnterState(UITurnEndFeedbackState.S3);
                }
                break;

            // Fade out points and descriptive text
            case UITurnEndFeedbackState.S3:
                // Points
                m_lblPoints.alpha = 1f - Mathf.Min(t * 6f, 1f);
                m_lblPoints.transform.localScale = new Vector3(1f + 30f * Mathf.Min(1f, t * 3f), 1f - 0.5f * Mathf.Min(t * 13f, 1f), 1f);

                // Descriptive text rule
                float val3 = m_descrCurve.Evaluate(Mathf.Min(1f, t * 1.25f));
                // The description fades out and grows to 1.25× along the curve, finishing at t =
                // 0.8.
                m_descrText.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.25f, val3);
                m_descrText.alpha = Mathf.Lerp(1f, 0f, val3);

                // Points
                m_lblPoints.transform.localScale = Vector3.Lerp(Vector3.one, Vector3.one * 1.25f, Mathf.Min(2f * t, 1f));
                // The points label grows to 1.25× and is fully faded by t = 0.5.
                m_lblPoints.alpha = Mathf.Lerp(1f, 0f, Mathf.Min(2f * t, 1f)); 

                // Send to end?
                if (t >= 1f)
                {
                    // The index advances before the end check. S1 already removed these hexagons
                    // from the tray, and LeaveState(S3) clears this list after they explode.
                    m_comboInfo.m_index++;
                    // Explode the current slots
                    for (int i = 0; i < m_comboInfo.m_uiHexagons.Count; ++i)
                    {
                        m_comboInfo.m_uiHexagons[i].Explode(0.05f);
                    }
                    // With 3 combinations, the third pass through S3 raises the index to 3 and
                    // ends the loop.
                    if (m_comboInfo.m_index >= m_playerGemCollection.m_combinations.Count)
                    {
                        EnterState(UITurnEndFeedbackState.End);
                    }
                    else
                    {
                        EnterState(UITurnEndFeedbackState.S1);
                    }
                }
                break;

            case UITurnEndFeedbackState.End:
                // With End's 0 duration, t is 1 on its first frame, so the panel's alpha drops to
                // 0 at once.
                m_fadePanel.alpha = 1f - t;
                // Send to end?
                if (t >= 1f)
                {
                    EnterState(UITurnEndFeedbackState.Null);
                }
                break;
        }
	}

    // Outside control methods
    public void ShowFeedback(int playerIndex, GemCollection playerGems, int playerPoints, ref UITray playerTrayVisual)
    {
        // Initialize stuff
        m_playerGemCollection = playerGems;
        // A fresh ComboInfo starts at combination 0 with an empty hexagon list.
        m_comboInfo = new ComboInfo();
        m_comboInfo.m_playerIndex = playerIndex;
        m_ptsCurrVal = playerPoints;
        m_playerTray = playerTrayVisual;

        // Get started
        m_fadePanel.alpha = 0;
        m_fadePanel.enabled = true;

        // The tray is shown before the fade-in, because S1 takes its hexagons from it.
        m_playerTray.Show();
        EnterState(UITurnEndFeedbackState.Start);
    }

    public bool IsFeedbackComplete()
    {
        // Also true before the first ShowFeedback, since Start() sets the state to Null.
        if (m_currState == UITurnEndFeedbackState.Null)
        {
            return true;
        }
        return false;
    }

    // State handling methods
    private void EnterState(UITurnEndFeedbackState newState)
    {
        // Clean from the previous state
        LeaveState();

        // Set current state
        m_currState = newState;
        m_currStateTimer = 0;

        // Init this new state
        switch (m_currState)
        {
            case UITurnEndFeedbackState.Start:
                // Set duration
                m_debugTotalDuration = 0;
                // With combinations, Start is a 0.5 s fade-in; without any, it takes
                // m_totalDuration.
                if (m_playerGemCollection.m_combinations.Count > 0)
                {
                    m_currStateDuration = 0.5f; // Custom duration
                }
                else
                {
                    m_currStateDuration = m_totalDuration;
                }
                break;

            case UITurnEndFeedbackState.S1:
                // Set duration
                m_currStateDuration = 0.35f;

                // Get power (for now)
                m_comboInfo.m_gemCombination = m_playerGemCollection.m_combinations[m_comboInfo.m_index];

                m_ptsCurrVal = m_comboInfo.m_gemCombination.GetScore();
                m_lblPoints.text = ((int)m_ptsCurrVal) + " pts";

                // Get the necessary gems
                m_comboInfo.m_uiHexagons = new List<UITarget>();
                // For each gem, the first tray hexagon holding it moves from the tray list to the
                // combo list. The break is required because the tray list was just modified and
                // the inner foreach cannot continue over it.
                foreach (Gem g in m_comboInfo.m_gemCombination.m_gems)
                {
                    foreach (UITarget h in m_playerTray.m_hexagons)
                    {
                        if (h.m_gem == g)
                        {
                            m_comboInfo.m_uiHexagons.Add(h);
                            m_playerTray.m_hexagons.Remove(h);
                            break;
                        }
                    }
                }

                // Set animation data
                Vector3 desiredPos = Vector3.zero;
                // Hexagons shrink to 0.55 on multiplayer trays and stay at 1 on single-player
                // ones.
                float newScale = m_playerTray.m_isSinglePlayer ? 1f : 0.55f;

                // even number of elements
                if ((m_comboInfo.m_uiHexagons.Count % 2) == 0)
                {
                    desiredPos = new Vector3(
                        m_playerTray.m_comboPosition.position.x + (m_comboInfo.m_uiHexagons.Count / 2) * -m_playerTray.m_offSet * newScale + m_playerTray.m_offSet * newScale / 2.0f,
                        m_playerTray.m_comboPosition.position.y,
                        m_playerTray.m_comboPosition.position.z);
                }
                else
                {
                    desiredPos = new Vector3(
                        m_playerTray.m_comboPosition.position.x + (m_comboInfo.m_uiHexagons.Count / 2) * -m_playerTray.m_offSet * newScale,
                        m_playerTray.m_comboPosition.position.y,
                        m_playerTray.m_comboPosition.position.z);
                }

                // Each hexagon i is placed one scaled offset to the right of the previous one. The
                // last argument grows by 0.05 per hexagon: 0.25, 0.30, 0.35 for three.
                for (int i = 0; i < m_comboInfo.m_uiHexagons.Count; ++i)
                {
                    // Outline + scale clear
                    m_comboInfo.m_uiHexagons[i].SetOutline(true);
                    m_comboInfo.m_uiHexagons[i].SetPosAndScale(
                        newScale,
                        new Vector3(
                            desiredPos.x + m_playerTray.m_offSet * newScale * i,
                            desiredPos.y,
                            desiredPos.z),
                        i,
                        0.25f + i * 0.05f);
                }

                break;

            case UITurnEndFeedbackState.S2:
                // Set duration
                float z = (2.5f - (((float)m_playerGemCollection.m_combinations.Count * 0.45f) + ((float)(m_playerGemCollection.m_combinations.Count - 1) * 0.0625f))) / (float)m_playerGemCollection.m_combinations.Count;
                if (z < 0.00001f)
                {
                    z = 0f;
                }
                float explodeDuration = z / (float)m_comboInfo.m_uiHexagons.Count;
                float deltaDuration = 5.0f / (float)m_playerGemCollection.m_gems.Count;

                // For a non-empty list, count × explodeDuration equals z, so the duration is count
                // × (5 / gem count) + z. For example, 3 hexagons, 10 gems and 2 combinations give
                // 1.5 + 0.76875 = 2.26875 s.
                m_currStateDuration = (m_comboInfo.m_uiHexagons.Count * deltaDuration) + (m_comboInfo.m_uiHexagons.Count * explodeDuration);

                m_ptsTgtVal = m_comboInfo.m_gemCombination.GetScore(true);

                m_lblPoints.gameObject.SetActive(true);
                m_lblPoints.alpha = 0f;
                if (m_comboInfo.m_gemCombination.m_type != GemCombinationType.None)
                {
                    foreach (UITarget h in m_comboInfo.m_uiHexagons)
                    {
                        // Gems with no color (GameColor.Null) take the combination's color for
                        // display.
                        if (h.m_gem.m_color == GameColor.Null)
                        {
                            h.SetColor(m_comboInfo.m_gemCombination.GetComboColor());
                        }
                    }

                    m_descrText.gameObject.SetActive(true);
                    m_sameColorText.gameObject.SetActive(true);
                    m_descrText.alpha = 0f;
                    m_sameColorText.alpha = 0f;
                    m_descrText.text = m_playerGemCollection.m_combinations[m_comboInfo.m_index].GetDetailsString();
                }
                break;

            case UITurnEndFeedbackState.S3:
                // Set duration
                m_currStateDuration = 0.1f;

                // Move to final position
                for (int i = 0; i < m_comboInfo.m_uiHexagons.Count; ++i)
                {
                    // Every hexagon is sent toward m_finalposition with a third argument of 0.1,
                    // while the state itself lasts 0.1 s.
                    m_comboInfo.m_uiHexagons[i].SetPos(m_playerTray.m_finalposition.position, i, 0.1f);
                }

                break;

            case UITurnEndFeedbackState.S4:
                // Set duration
                m_currStateDuration = 0.0625f;

                break;

            case UITurnEndFeedbackState.End:
                // Set duration
                m_currStateDuration = 0;
                break;
        }
    }

    private void LeaveState()
    {
        switch (m_currState)
        {
            case UITurnEndFeedbackState.Start:
                // The index is reset to 0 so the first S1 reads combination 0, and the panel is
                // pinned fully opaque.
                m_comboInfo.m_index = 0;
                m_fadePanel.alpha = 1;
                break;

            case UITurnEndFeedbackState.S1:
                break;

            case UITurnEndFeedbackState.S2:
                break;

            case UITurnEndFeedbackState.S3:
                // Clears lists
                m_comboInfo.m_uiHexagons.Clear();
                m_lblPoints.gameObject.SetActive(false);
                m_descrText.gameObject.SetActive(false);
                m_sameColorText.gameObject.SetActive(false);
                break;

            case UITurnEndFeedbackState.End:
                // The fade panel is disabled after End; ShowFeedback enables it again for the next
                // sequence.
                m_fadePanel.enabled = false;
                Console.Log("Duration = " + m_debugTotalDuration);
                break;
        }
    }
}
