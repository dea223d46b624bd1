/*
 * Implements a swap power that exchanges two targets on the board. A human taps one target, which
 * is lifted by shifting its z and grown through an animated scale, then taps a different one, and
 * both positions are recorded. GetMessage turns the first two recorded positions into six
 * comma-separated numbers, and DoAction parses them back, finds the target under each point, plays
 * trail effects and asks the game manager to swap the pair. For the computer, CoProcessAI looks
 * for the chain that a swap would improve most, picks a same-colored gem from elsewhere to bring
 * into it, and records the two positions and a score. The selection fields are shared by
 * CheckInput, Update and ResetSelectedVisual.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

public class PowerSwap : ActionPower
{
    public Transform m_cantTouchParticles;

    /// <summary>
    /// Target the human has currently picked, or null; its transform is altered while selected, so
    /// it must be released through ResetSelectedVisual.
    /// </summary>
    private ControlTarget m_selectedTarget;
    /// <summary>
    /// Scale captured at selection time; ResetSelectedVisual restores it and Update lerps from it.
    /// </summary>
    private Vector3 m_selectedTargetInitScale;
    /// <summary>
    /// Scale the selection grows toward, set to 1.5 times the initial scale.
    /// </summary>
    private Vector3 m_selectedTargetTgtScale;
    /// <summary>
    /// Growth progress from 0 to 1, reset on each new selection and advanced by Update.
    /// </summary>
    private float m_amount;

    /// <summary>
    /// Maps m_amount to the lerp factor between the initial and target scale.
    /// </summary>
    public AnimationCurve m_scaleAnimCurve;

    /// <summary>
    /// Trail prefabs chosen by gem color in CreateTrail; any color other than red, blue or yellow
    /// gets the rainbow one.
    /// </summary>
    public Transform m_redTrailPrefab;
    public Transform m_blueTrailPrefab;
    public Transform m_yellowTrailPrefab;
    public Transform m_rainbowTrailPrefab;

    public override PowerType GetPowerType()
    {
        return PowerType.Swap;
    }
    public override Card GetCard()
    {
        return Card.Card3;
    }
    public override Elemental GetElement()
    {
        return Elemental.Magic;
    }

    /// <summary>
    /// Undoes a selection by restoring the scale and adding 5 to z, reversing the -5 applied in
    /// CheckInput; does nothing when no target is selected.
    /// </summary>
    private void ResetSelectedVisual()
    {
        if (m_selectedTarget != null)
        {
            m_selectedTarget.transform.localScale = m_selectedTargetInitScale;
            m_selectedTarget.transform.position = new Vector3(m_selectedTarget.transform.position.x,
                m_selectedTarget.transform.position.y, m_selectedTarget.transform.position.z + 5);
            m_selectedTarget = null;
        }
    }

    public override bool CheckInput(ControlPlayerHuman player)
    {
        // Re-enabling the component keeps Update running so the selection scale animation plays.
        if (!isActiveAndEnabled)
        {
            enabled = true;
        }

        ControlTarget newTarget = null;
        Vector3 pos;
        ControlPlayerHuman.TouchResult res = player.GetPlayerSingleTouch(out pos);

        if (res == ControlPlayerHuman.TouchResult.InGame)
        {
            // Only colliders on the "Target" layer are considered here.
            Collider2D[] cols = Physics2D.OverlapPointAll(pos, LayerMask.GetMask("Target"));
            // Tapping empty board space drops the current selection.
            if (cols.Length <= 0 && m_selectedTarget)
            {
                ResetSelectedVisual();
            }

            // Hits are walked from last to first, and each one can change the selection or end the
            // call.
            for (int i = cols.Length - 1; i >= 0; i--)
            {
                newTarget = cols[i].GetComponent<ControlTarget>();
                if (newTarget)
                {
                    // A target that refuses this power shows the cant-touch particles, with at
                    // most one instance alive and each destroyed after 1 second, and rejects the
                    // tap.
                    if (!newTarget.CanApplyPower(GetPowerType()))
                    {
                        if (m_cantTouchParticles && (m_cantTouchParticleInstance == null))
                        {
                            m_cantTouchParticleInstance =
                                ManagerGame.InstantiateFX(m_cantTouchParticles,
                                    pos + new Vector3(0, 0, -4),
                                    Quaternion.LookRotation(Vector3.forward));
                            Destroy(m_cantTouchParticleInstance.gameObject, 1);
                        }
                        return false;
                    }
                    else if (m_selectedTarget != null && newTarget != m_selectedTarget)
                    {
                        // A second, different target completes a pair: its position is stored
                        // first and the selected one second, the order GetMessage later reads them
                        // in.
                        m_selectedPositions.Add(newTarget.transform.position);
                        m_selectedPositions.Add(m_selectedTarget.transform.position);
                        Console.Log(newTarget + " x " + m_selectedTarget);

                        // The selection is cleared after a pair, so the next tap starts a new
                        // selection.
                        ResetSelectedVisual();

                        // Ready once enough positions are stored; for example, with a minimum of
                        // 2, one pair is enough.
                        if (m_selectedPositions.Count >= m_minTargetCount)
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (m_selectedTarget)
                        {
                            // Tapping the already selected target again keeps the selection and
                            // changes nothing.
                            if (m_selectedTarget == newTarget)
                            {
                                return false;
                            }

                            ResetSelectedVisual();
                        }

                        // Play sfx 
                        ManagerSounds.Play("Scene set position");
                        m_selectedTarget = newTarget;
                        // The z shift of -5 here is exactly what ResetSelectedVisual adds back.
                        m_selectedTarget.transform.position = new Vector3(m_selectedTarget.transform.position.x,
                            m_selectedTarget.transform.position.y, m_selectedTarget.transform.position.z - 5);
                        // The initial scale is captured before any growth, and m_amount is reset
                        // so the animation restarts from it.
                        m_selectedTargetInitScale = m_selectedTarget.transform.localScale;
                        m_selectedTargetTgtScale = m_selectedTargetInitScale * 1.5f;
                        m_amount = 0;
                    }
                }
            }
        }
        else
        {
            // Any touch result other than an in-game touch discards the recorded positions.
            m_selectedPositions.Clear();
        }
        return false;
    }

    private void Update()
    {
        if (m_selectedTarget)
        {
            // Progress rises by 4 per second, so growth takes 0.25 s; at 60 fps each frame adds
            // about 0.067, and Min holds it at 1 afterwards.
            float timeDelta = Time.deltaTime * 4;
            m_amount = Mathf.Min(1, m_amount + timeDelta);
            m_selectedTarget.transform.localScale = Vector3.Lerp(m_selectedTargetInitScale,
                m_selectedTargetTgtScale, m_scaleAnimCurve.Evaluate(m_amount));
        }
    }

    public override bool DoAction(ControlPlayer player, string actionParams)
    {
        base.DoAction(player, actionParams);

        // Expects six invariant-culture floats, the first position then the second, in the form
        // GetMessage produces, such as "1.0, 2.0, 0.0, 3.0, 4.0, 0.0".
        string[] aux = actionParams.Split(',');
        Vector3 pos_one = new Vector3(float.Parse(aux[0], CultureInfo.InvariantCulture), float.Parse(aux[1], CultureInfo.InvariantCulture), float.Parse(aux[2], CultureInfo.InvariantCulture));
        Vector3 pos_two = new Vector3(float.Parse(aux[3], CultureInfo.InvariantCulture), float.Parse(aux[4], CultureInfo.InvariantCulture), float.Parse(aux[5], CultureInfo.InvariantCulture));

        ControlTarget tgtOne = null;
        ControlTarget tgtTwo = null;

        // No layer mask is used here; if several ControlTarget colliders overlap a point, the last
        // one in the array wins.
        Collider2D[] cols = Physics2D.OverlapPointAll(pos_one);
        foreach (Collider2D col in cols)
        {
            if (col.GetComponent<ControlTarget>())
            {
                tgtOne = col.GetComponent<ControlTarget>();
            }
        }
        cols = Physics2D.OverlapPointAll(pos_two);
        foreach (Collider2D col in cols)
        {
            if (col.GetComponent<ControlTarget>())
            {
                tgtTwo = col.GetComponent<ControlTarget>();
            }
        }

        // The swap happens only when both points hit a target; otherwise nothing plays and the
        // call returns false.
        if (tgtOne && tgtTwo)
        {
            ManagerSounds.Play("Target swap");
            CreateTrail(tgtOne);
            CreateTrail(tgtTwo);
            ManagerGame.instance.DoSwap(tgtOne, tgtTwo);
            return true;
        }

        return false;
    }

    /// <summary>
    /// Spawns a color-matched trail at the target, disables its ActionPowerTrailFX component,
    /// parents it to the target so it moves with it, and destroys it after 3 seconds.
    /// </summary>
    public void CreateTrail(ControlTarget target)
    {
        GameObject trailFX;
        switch (target.GetGem().m_color)
        {
            case GameColor.Red:
                trailFX = ManagerGame.InstantiateFX(m_redTrailPrefab, target.transform.position, Quaternion.identity).gameObject;
                break;
            case GameColor.Blue:
                trailFX = ManagerGame.InstantiateFX(m_blueTrailPrefab, target.transform.position, Quaternion.identity).gameObject;
                break;
            case GameColor.Yellow:
                trailFX = ManagerGame.InstantiateFX(m_yellowTrailPrefab, target.transform.position, Quaternion.identity).gameObject;
                break;
            default:
                trailFX = ManagerGame.InstantiateFX(m_rainbowTrailPrefab, target.transform.position, Quaternion.identity).gameObject;
                break;
        }
        trailFX.GetComponent<ActionPowerTrailFX>().enabled = false;
        trailFX.transform.parent = target.transform;
        Destroy(trailFX, 3.0f);
    }

    public override void ResetAction()
    {
        // The selected target is restored before the base reset runs.
        ResetSelectedVisual();
        base.ResetAction();
    }

    public override string GetMessage()
    {
        // With fewer than two positions the message is empty; otherwise each vector is stripped of
        // its parentheses, for example "(1.0, 2.0, 0.0)" becomes "1.0, 2.0, 0.0".
        if (m_selectedPositions.Count >= 2)
        {
            Vector3 origin = m_selectedPositions[0];
            Vector3 dest = m_selectedPositions[1];
            string message = origin.ToString().Trim(new char[] { '(', ')' })
            + ", " + dest.ToString().Trim(new char[] { '(', ')' });
            return message;
        }
        return string.Empty;
    }

    public override IEnumerator CoProcessAI(GameStateAI currState, float difficulty, float powerScale,
        float minThreshold, float maxThreshold, ProcessDoneCallback callback)
    {
        // The forced chain is copied first, so an early exit leaves it as m_chosenChain.
        m_chosenChain = currState.m_forceChain;
        if (currState.GetComputerScore() == null)
        {
            yield break;
        }
        // Rebuilds the state for the computer with full respawn; the best shoot possibility's
        // score becomes the baseline that every candidate swap is measured against.
        GameStateAI state = new GameStateAI(currState.m_computer, currState.m_enemy, currState.m_currTable,
            true, BoardAIFallMode.FullRespawn, true, currState.m_forceChain);

        PlayerScore firstScore = state.m_shootPossibilities[0].GetComputerScore();

        // One candidate bucket per GameColor value, indexed by the color's integer value; the last
        // bucket also serves as a fallback below.
        List<TargetPlaceAI>[] tgtPlacesByColor = new List<TargetPlaceAI>[System.Enum.GetValues(typeof(GameColor)).Length];
        for (int i = 0; i < tgtPlacesByColor.Length; i++)
        {
            tgtPlacesByColor[i] = new List<TargetPlaceAI>();
        }

        foreach (TargetPlaceAI tgtPlaceAux in state.m_currTable.m_boardPlaces)
        {
            if (tgtPlaceAux.m_gem != null)
            {
                // Only gems that can be taken and chained, and that are not smoke, stone or
                // frozen, can be swapped in.
                if (tgtPlaceAux.m_canBeTaken && tgtPlaceAux.m_canDoChain && !tgtPlaceAux.m_isSmoke
                    && !tgtPlaceAux.m_isStone && !tgtPlaceAux.m_isFrozen)
                {
                    tgtPlacesByColor[(int)tgtPlaceAux.m_gem.m_color].Add(tgtPlaceAux);
                }
            }
        }

        // For each place, its gem is temporarily made a colorless Cycle item so GetAllChains lists
        // the chains running through it, and the color and item are restored at the end of the
        // loop.
        BoardPossibility possibility = new BoardPossibility(state.m_currTable);

        List<TargetPlaceAIChain> chains = new List<TargetPlaceAIChain>();
        List<int> possibleChains = new List<int>();
        foreach (TargetPlaceAI tgtPlace in possibility.m_boardPlaces)
        {
            if (tgtPlace == null || tgtPlace.m_gem == null) continue;
            GameColor colorBackup = tgtPlace.m_gem.m_color;
            Item itemBackup = tgtPlace.m_gem.m_item;
            tgtPlace.m_gem.m_color = GameColor.Null;
            tgtPlace.m_gem.m_item = Item.Cycle;

            List<TargetPlaceAIChain> allPosChains = tgtPlace.GetAllChains();
            int[] diffs = new int[allPosChains.Count];
            // A chain is scored only if its color bucket or the last bucket has a candidate;
            // unscored entries stay 0.
            for (int i = 0; i < allPosChains.Count; i++)
            {
                // The color bucket is looked up by chain color.
                if (tgtPlacesByColor[(int)allPosChains[i].m_color].Count > 0 || tgtPlacesByColor[tgtPlacesByColor.Length - 1].Count > 0)
                {
                    PlayerScore posScore = state.m_currTable.GetPlayerPossibilityAfterMove(true, allPosChains[i]).m_playerScore;
                    diffs[i] = posScore.IsBetterThan(firstScore, 1, true);
                }
            }
            if (diffs.Length > 0)
            {
                // IndexOf on the maximum picks the first best chain, for example index 1 for {0,
                // 3, 3}, and it is kept only if IsChainObtainable approves it.
                int indexMax = System.Array.IndexOf(diffs, diffs.Max());
                if (allPosChains[indexMax].IsChainObtainable())
                {
                    chains.Add(allPosChains[indexMax]);
                    possibleChains.Add(diffs[indexMax]);
                }
            }
            tgtPlace.m_gem.m_color = colorBackup;
            tgtPlace.m_gem.m_item = itemBackup;
        }

        if (possibleChains.Count <= 0)
        {
            Console.LogError("Power Swap: Possible chains array is empty!");
            yield break;
        }

        // Picks the best chain over all places, again taking the first on ties.
        int bestChainIndex = System.Array.IndexOf(possibleChains.ToArray(), possibleChains.Max());
        TargetPlaceAIChain chainBestColor = chains[bestChainIndex];
        int colorIndex = (int)chainBestColor.m_color;

        // Gems already in the chosen chain are not candidates to swap in.
        for (int i = tgtPlacesByColor[colorIndex].Count - 1; i >= 0; i--)
        {
            if (chainBestColor.m_boardPlaces.Count > 0 && chainBestColor.m_boardPlaces.Any(tgtPlace => tgtPlace.m_id == tgtPlacesByColor[colorIndex][i].m_id))
            {
                tgtPlacesByColor[colorIndex].RemoveAt(i);
            }
        }
        // If no candidate of that color remains outside the chain, the last bucket is used; if
        // that is empty too, the coroutine ends without calling back.
        if (tgtPlacesByColor[colorIndex].Count <= 0)
        {
            if (tgtPlacesByColor[tgtPlacesByColor.Length - 1].Count > 0)
            {
                colorIndex = tgtPlacesByColor.Length - 1;
            }
            else
            {
                yield break;
            }
        }

        TargetPlaceAI tgtPlaceChosen = null;
        ControlTarget tgt = null;

        // Candidates carrying an item are preferred, and one is picked at random with the
        // computer's shared generator.
        List<TargetPlaceAI> itemTgtPlaces = new List<TargetPlaceAI>();
        foreach (TargetPlaceAI tgtPlaceAux in tgtPlacesByColor[colorIndex])
        {
            if(tgtPlaceAux.m_gem != null && tgtPlaceAux.m_gem.m_item != Item.Null)
            {
                itemTgtPlaces.Add(tgtPlaceAux);
            }
        }
        if (itemTgtPlaces.Count > 0)
        {
            tgtPlaceChosen = itemTgtPlaces[ComputerAI.m_randControlPlayerComputer.Next() % itemTgtPlaces.Count];
            tgt = tgtPlaceChosen.GetTargetInGame();
        }
        else if (tgtPlacesByColor[colorIndex].Count > 0)
        {
            tgtPlaceChosen = tgtPlacesByColor[colorIndex][ComputerAI.m_randControlPlayerComputer.Next()
            % tgtPlacesByColor[colorIndex].Count];
            tgt = tgtPlaceChosen.GetTargetInGame();
        }

        // Commits only on a positive gain: the chosen gem and the chain's first place become the
        // swap pair, and the predicted chain has its first place replaced by the chosen gem.
        int diffSwap = possibleChains[bestChainIndex];
        if (diffSwap > 0 && tgt != null && tgtPlaceChosen != null && chainBestColor.m_boardPlaces.Count > 0)
        {
            Vector3 chainPos = chainBestColor.m_boardPlaces[0].GetTargetInGame().transform.position;
            m_selectedPositions.Clear();
            m_selectedPositions.Add(tgt.transform.position);
            m_selectedPositions.Add(chainPos);

            List<TargetPlaceAI> places = new List<TargetPlaceAI>(chainBestColor.m_boardPlaces.ToArray());
            places[0] = tgtPlaceChosen;
            m_chosenChain = new TargetPlaceAIChain(places);
            // The score is capped at 1; for example, a gain of 3 over a divisor of 12 gives 0.25.
            m_scoreAI = Mathf.Min(1, diffSwap / currState.GetTargetsPercentage(0.25f));
            callback(true);
        }
    }
}
