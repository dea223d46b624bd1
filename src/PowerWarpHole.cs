/*
 * Implements a magic power that places a warp on the board. A human tap is snapped to the board
 * and converted to board coordinates; a tap that cannot be snapped shows a cant-touch effect and
 * blocks input for 0.5 s. DoAction parses the position back, turns it into a world position, plays
 * a touch effect and creates the warp for the player 0.75 s later. For the computer, CoProcessAI
 * tries up to ten random spots above the arrow origin, briefly creating a real warp to simulate
 * shots, and keeps the first spot that does not lower its score.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;

public class PowerWarpHole : ActionPower
{
    public Transform m_cantTouchParticles;

    public AnimationCurve m_warpAnimCurve;

    public float m_warpAnimTime = 0.5f;
    private float m_warpAnimTimer;

    public override PowerType GetPowerType()
    {
        return PowerType.WarpHole;
    }
    public override Card GetCard()
    {
        return Card.Card4;
    }
    public override Elemental GetElement()
    {
        return Elemental.Magic;
    }

    private bool createdTouchFX = false;

    /// <summary>
    /// Cooldown in seconds after a rejected tap, counted down in CheckInput and cleared by
    /// ResetAction.
    /// </summary>
    private float m_effectTimer;

    private bool actionCompleted;

    public override bool CheckInput(ControlPlayerHuman player)
    {
        if (!isActiveAndEnabled)
        {
            enabled = true;
        }

        // The timer is counted down on every call, before the cooldown is checked.
        m_effectTimer -= Time.deltaTime;

        if (m_effectTimer > 0)
        {
            return false;
        }

        Vector3 pos;
        ControlPlayerHuman.TouchResult res = player.GetPlayerSingleTouch(out pos);
        Vector3? worldPos = ManagerGame.instance.m_board.AlignWorldPosToBoard(pos, true);
        // Taps are accepted only while fewer than m_minTargetCount positions are stored; for
        // example, with a minimum of 1, further taps are ignored until a reset.
        if (res == ControlPlayerHuman.TouchResult.InGame && m_minTargetCount - m_selectedPositions.Count > 0)
        {
            // A null world position means the tap could not be snapped to the board; if snapping
            // works but board conversion fails, the call returns false without feedback.
            if (worldPos != null && worldPos.HasValue)
            {
                Vector3? boardPos = ManagerGame.instance.m_board.WorldPosToBoardPos(worldPos.Value);
                if (boardPos != null && boardPos.HasValue)
                {
                    m_selectedPositions.Add(boardPos.Value);
                    return true;
                }
            }
            else
            {
                m_effectTimer = 0.5f;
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
        }
        return false;
    }

    private void Update()
    {
        float timeSlice = Time.deltaTime;
    }

    public override bool DoAction(ControlPlayer player, string actionParams)
    {
        base.DoAction(player, actionParams);
        // GetMessage keeps Vector3's parentheses, so the first and last characters are dropped,
        // for example "(3.0, 5.0, 0.0)" becomes "3.0, 5.0, 0.0".
        string[] aux = actionParams.Substring(1, actionParams.Length - 2).Split(',');
        Vector3 pos = new Vector3(float.Parse(aux[0], CultureInfo.InvariantCulture), float.Parse(aux[1], CultureInfo.InvariantCulture), float.Parse(aux[2], CultureInfo.InvariantCulture));

        Vector3? actionPos = ManagerGame.instance.m_board.BoardPosToWorldPos(pos, false);
        if (actionPos == null || !actionPos.HasValue)
        {
            return false;
        }

        CreateTouchFX(actionPos.Value, Vector3.forward, 0.75f, 2.0f, false); //sem rumble

        // The warp is created after the same 0.75 s delay passed to CreateTouchFX, and the lambda
        // keeps the player and position for that later call.
        ManagerGame.instance.ExecDelayed(0.75f, () =>
        {
            player.m_playerWarp = ManagerGame.instance.CreateWarp(actionPos.Value);
        });

        // The action resets right away, before the delayed warp exists.
        ResetAction();

        return true;
    }

    public override void ResetAction()
    {
        // Clearing the cooldown lets the next use accept taps at once.
        m_effectTimer = 0;
        base.ResetAction();
    }

    public override string GetMessage()
    {
        string message = (m_selectedPositions.Count > 0) ? m_selectedPositions[0].ToString() : string.Empty;
        return message;
    }
    
    public override IEnumerator CoProcessAI(GameStateAI currState, float difficulty, float powerScale, 
        float minThreshold, float maxThreshold, ProcessDoneCallback callback)
    {
        // Cleared first so that no early exit leaves a stale chain behind.
        m_chosenChain = null;
        if (currState.m_shootPossibilities.Count <= 0)
        {
            Console.Log("ERROR: NO SHOOT POSSIBILITIES!");
            yield break;
        }
        if(currState.GetComputerScore() == null)
        {
            yield break;
        }
        PlayerScore currStateScore = currState.m_shootPossibilities[0].GetComputerScore();
        if(currStateScore == null)
        {
            yield break;
        }
        Vector3? arrowOriginPos = ManagerGame.instance.m_board.WorldPosToBoardPos(ControlPlayer.m_arrowOrigin);
        if(!arrowOriginPos.HasValue)
        {
            yield break;
        }
        Vector3? chosenPos = null;
        Vector3 chosenBoardPos = Vector3.zero;
        // Integer offsets give X from -5 to 4 and Y from 3 to 6 board cells above the arrow
        // origin, over at most ten tries.
        for (int tries = 0; tries < 10; tries++)
        {
            int randX = Random.Range(-5, 5);
            int randY = Random.Range(3, 7);
            Vector3 step = new Vector3(randX, randY);
            chosenBoardPos = arrowOriginPos.Value + step;
            Vector3? warpPos = ManagerGame.instance.m_board.BoardPosToWorldPos(chosenBoardPos, true);
            if (warpPos != null && warpPos.HasValue)
            {
                // A real warp is briefly attached to the computer so that GenerateAngles and the
                // new state include it; it is disabled, destroyed and detached after each try.
                ControlWarp warp = ManagerGame.instance.CreateWarp(warpPos.Value);
                currState.m_computer.m_playerWarp = warp;
                BoardPossibility resultBoardPossibility = new BoardPossibility(currState.m_currTable);
                TargetPlaceGame.GenerateAngles(currState.m_computer, resultBoardPossibility.m_boardPlaces);
                GameStateAI warpState = new GameStateAI(currState.m_computer, currState.m_enemy, resultBoardPossibility, currState.m_isComputerTurn,
                    BoardAIFallMode.FullRespawn, true, currState.m_forceChain);
                if (warpState.m_shootPossibilities.Count <= 0)
                {
                    warp.gameObject.SetActive(false);
                    DestroyImmediate(warp.gameObject);
                    currState.m_computer.m_playerWarp = null;
                    continue;
                }
                PlayerScore res = warpState.m_shootPossibilities[0].m_computer.m_playerScore;
                TargetPlaceAIChain warpChain = warpState.m_shootPossibilities[0].m_lastChain;
                int deltaScore = res.IsBetterThan(currState.GetComputerScore(), 1, true);
                currState.m_computer.m_playerWarp.gameObject.SetActive(false);
                DestroyImmediate(currState.m_computer.m_playerWarp.gameObject);
                currState.m_computer.m_playerWarp = null;
                // The first try that does not lower the score wins; a tie is rescored with the
                // extra 1.5 argument, and the result is divided by powerScale and clamped to 0 to
                // 1, so a gain of 2 with powerScale 4 gives 0.5.
                if (deltaScore >= 0)
                {
                    if (deltaScore == 0)
                    {
                        deltaScore = res.IsBetterThan(currState.GetComputerScore(), 1, true, 1.5f);
                    }
                    m_scoreAI = deltaScore / powerScale;
                    m_scoreAI = Mathf.Max(0, Mathf.Min(1, m_scoreAI));
                    chosenPos = chosenBoardPos;
                    m_chosenChain = warpChain;
                    break;
                }
                // A rejected try waits one frame before the next.
                yield return null;
            }
        }
        // The callback runs only when a spot was found; otherwise the coroutine ends silently.
        if(chosenPos != null && chosenPos.HasValue)
        {
            m_selectedPositions.Clear();
            m_selectedPositions.Add(chosenPos.Value);
            callback(true);
        }
    }
}
