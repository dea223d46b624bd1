/*
 * Implements a fire power that shuffles every live target on the board. Any in-game tap records
 * its position and completes input at once. DoAction gives each live target a random depth and
 * delay, shuffles them and swaps them in consecutive pairs, then plays a burst effect and starts a
 * 2-second camera rumble that Update fades out. The computer's scoring favors the shuffle when its
 * best color has many targets but only a short existing chain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

public class PowerVolcanoShuffle : ActionPower
{
    public Transform m_volcanoBurstFx;

    /// <summary>
    /// Seconds of rumble left; Update scales the rumble strength by it, so the rumble fades as it
    /// runs down.
    /// </summary>
    private float m_vulcanTimer = 0;

    /// <summary>
    /// UI targets destroyed on each ResetAction, after which the list is recreated empty.
    /// </summary>
    private List<UITarget> m_hexagons;

    public override PowerType GetPowerType()
    {
        return PowerType.VolcanoShuffle;
    }
    public override Card GetCard()
    {
        return Card.Card4;
    }
    public override Elemental GetElement()
    {
        return Elemental.Fire;
    }

    public override bool CheckInput(ControlPlayerHuman player)
    {
        if (!isActiveAndEnabled)
        {
            enabled = true;
        }
        Vector3 pos;
        ControlPlayerHuman.TouchResult res = player.GetPlayerSingleTouch(out pos);

        // Any in-game touch is enough, and its position becomes the message.
        if (res == ControlPlayerHuman.TouchResult.InGame)
        {
            m_selectedPositions.Add(pos);
            return true;
        }
        return false;
    }

    public override bool DoAction(ControlPlayer player, string actionParams)
    {
        base.DoAction(player, actionParams);

        string[] aux = actionParams.Split(',');
        Vector3 pos = new Vector3(float.Parse(aux[0], CultureInfo.InvariantCulture), float.Parse(aux[1], CultureInfo.InvariantCulture), float.Parse(aux[2], CultureInfo.InvariantCulture));
        List<ControlTarget> targets = new List<ControlTarget>();
        foreach (ControlTarget tgt in ControlTarget.m_allTargets)
        {
            if (tgt.IsTargetAlive())
            {
                targets.Add(tgt);
            }
        }
        // Random.Range with int arguments gives depths 10 to 49, and the float overload gives
        // delays from 0 to 2 seconds.
        for (int i = 0; i < targets.Count; i++)
        {
            targets[i].m_depth = Random.Range(10, 50);
            targets[i].m_timeToMove = Random.Range(0, 2.0f);
        }
        if (targets.Count > 0)
        {
            // Ordering by random keys from ControlTarget's generator shuffles the list.
            targets = targets.OrderBy(x => ControlTarget.GetRandGenerator().Next()).ToList();
        }
        // Swaps pairs (0,1), (2,3) and so on over 0.75 s, each starting after the smaller of its
        // two delays; with 5 targets, index 4 is left in place.
        for (int i = 0; i < targets.Count; i += 2)
        {
            if (i + 2 > targets.Count || i + 1 > targets.Count)
                break;
            targets[i].SwapPosition(targets[i + 1], 0.75f, Mathf.Min(targets[i].m_timeToMove, targets[i + 1].m_timeToMove), false);
        }
        if (m_volcanoBurstFx)
        {
            // The burst is placed at a fixed world position, enlarged 1.5 times and destroyed
            // after 4 seconds.
            GameObject burst = ManagerGame.InstantiateFX(m_volcanoBurstFx).gameObject;
            burst.transform.position = new Vector3(0, -27.5f);
            burst.transform.localScale *= 1.5f;
            Destroy(burst, 4);
        }
        m_vulcanTimer = 2;
        ManagerSounds.Play("Scene earthquake");
        // The action resets as soon as the shuffle is issued.
        ResetAction();
        return true;
    }

    private void Update()
    {
        // Starting from 2, the low-frequency rumble begins at 10 and the high-frequency one at 2,
        // and both fall each frame until the timer reaches zero.
        if (m_vulcanTimer > 0)
        {
            float timeSlice = Time.deltaTime;
            CameraMan.DoRumbleLF(5 * m_vulcanTimer);
            CameraMan.DoRumbleHF(1 * m_vulcanTimer);
            m_vulcanTimer -= timeSlice;
        }
    }

    public override void ResetAction()
    {
        base.ResetAction();

        if (m_hexagons != null)
        {
            // Any tracked objects are destroyed from last to first before a new empty list
            // replaces the old one.
            for (int i = m_hexagons.Count - 1; i >= 0; i--)
            {
                Destroy(m_hexagons[i].gameObject);
            }
        }
        m_hexagons = new List<UITarget>();
    }

    public override string GetMessage()
    {
        // Only the first position is used, without parentheses, for example "1.0, 2.0, 0.0".
        string message = (m_selectedPositions.Count > 0) ? m_selectedPositions[0].ToString().Trim(new char[] { '(', ')' }) : string.Empty;
        return message;
    }

    //simula o poder no gameboard e devolve um game state com o resultado
    public GameStateAI ApplyPowerAI(GameStateAI currStateAI)
    {
        // Copies the board places, shuffles the copies with TargetPlaceAI's generator and hands
        // their gems, in the new order, to the places of a fresh possibility, so places keep their
        // positions and only gems move; if the counts differ, an error is logged and the gems are
        // not reassigned.
        BoardPossibility possibility = new BoardPossibility(currStateAI.m_currTable);
        List<TargetPlaceAI> boardPlaces = TargetPlaceAI.GetBoardPlacesCopy(currStateAI.m_currTable.m_boardPlaces);

        if (boardPlaces.Count > 0)
        {
            boardPlaces = boardPlaces.OrderBy(x => TargetPlaceAI.m_randTargetPlaceIA.Next()).ToList();
        }

        if (possibility.m_boardPlaces.Count == boardPlaces.Count)
        {
            for (int i = 0; i < possibility.m_boardPlaces.Count; i++)
            {
                possibility.m_boardPlaces[i].m_gem = boardPlaces[i].m_gem;
            }
        }
        else
        {
            Console.LogError("Power Volcano Shuffle AI Sim ERROR: List sizes are different!");
        }

        GameStateAI resultAI = new GameStateAI(currStateAI.m_computer, currStateAI.m_enemy, possibility, currStateAI.m_isComputerTurn,
            BoardAIFallMode.FullRespawn, true, null);

        return resultAI;
    }

    public override IEnumerator CoProcessAI(GameStateAI currState, float difficulty, float powerScale,
        float minThreshold, float maxThreshold, ProcessDoneCallback callback)
    {
        // Does nothing while a chain is forced.
        if (currState.m_forceChain != null)
        {
            yield break;
        }
        List<TargetPlaceAIChain> chains = TargetPlaceAI.GetAllChains(currState.m_currTable.m_boardPlaces, true);
        int[] targetAmout = currState.m_currTable.GetTargetAmount();
        // Keeps only chains of the computer's best color and finds the longest one.
        GameColor bestColor = currState.GetBestColorForComputer();
        for(int i = chains.Count - 1; i >= 0; i--)
        {
            if(chains[i].m_color != bestColor)
            {
                chains.RemoveAt(i);
            }
        }
        int longestChainforComputer = 0;
        int colorTgts = targetAmout[(int)bestColor] + targetAmout[3]; // slot 3 counts the cycle items (GetTargetAmount)
        if (chains.Count > 0)
        {
            foreach (TargetPlaceAIChain chain in chains)
            {
                if (longestChainforComputer < chain.m_boardPlaces.Count)
                    longestChainforComputer = chain.m_boardPlaces.Count;
            }
        }
        // For example, with 12 of 40 targets in that color plus cycles and a longest chain of 3,
        // the score is (1 - 3/12) * (12/40) = 0.225; Max(0.01) avoids division by zero.
        m_scoreAI = (1 - ((float)longestChainforComputer / Mathf.Max(0.01f, colorTgts))) * ((colorTgts / Mathf.Max(0.01f, targetAmout.Sum())));
        m_selectedPositions.Clear();
        // A zero position is used because DoAction's shuffle does not use the parsed position.
        m_selectedPositions.Add(new Vector3(0, 0, 0));
        callback(true);
    }
}
