/*
 * Ice power that freezes every target on the board. A human player triggers it with one in-game
 * touch after a short delay. DoAction reads that position back from a comma-separated string and
 * turns targets to snow row by row from the top, with a freeze sound for each row. It also plays
 * blizzard particles and sets a rumble time that Update counts down. CoProcessAI rates, for the
 * computer, how much the opponent's next best move depends on this turn, and stores that rating in
 * m_scoreAI.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Globalization;

public class PowerBlizzard : ActionPower {

    public Transform m_blizzardParticles;

    /// <summary>
    /// Time since the input phase began; it is reset in ResetAction.
    /// </summary>
    private float m_effectTimer;

    /// <summary>
    /// Seconds of camera rumble left; Update rumbles while it is positive.
    /// </summary>
    private float m_rumbleTimer;

    public override PowerType GetPowerType()
    {
        return PowerType.Blizzard;
    }

    public override Card GetCard()
    {
        return Card.Card5;
    }

    public override Elemental GetElement()
    {
        return Elemental.Ice;
    }

    public override bool CheckInput(ControlPlayerHuman player) {
        m_effectTimer += Time.deltaTime;

		// Take a little bit of time to start (looks better)
        if (m_effectTimer < 0.5f)
        {
            return false;
        }

        Vector3 pos;
        ControlPlayerHuman.TouchResult res = player.GetPlayerSingleTouch(out pos);
        if (res == ControlPlayerHuman.TouchResult.InGame) {
            m_selectedPositions.Add(pos);
            return true;
        }

        return false;
    }

    public override bool DoAction(ControlPlayer player, string actionParams)
    {
        base.DoAction(player, actionParams);
        string[] posSplit = actionParams.Split(',');
        // Expects "x,y,z" in invariant culture, the form GetMessage produces by trimming the
        // parentheses from Vector3.ToString.
        Vector3 pos = new Vector3(float.Parse(posSplit[0], CultureInfo.InvariantCulture), float.Parse(posSplit[1], CultureInfo.InvariantCulture), float.Parse(posSplit[2], CultureInfo.InvariantCulture));

        float innerPowerTime = player == ManagerGame.instance.m_singlePlayer ? 0.65f : 1.0f;

        float timer = 0.7f;
        float distBetweenSounds = 0.2f;


        // Targets are sorted by ascending y and walked from the end, so the highest targets freeze
        // first.
        List<ControlTarget> target = ControlTarget.m_allTargets.OrderBy(x => x.transform.position.y).ToArray().ToList();
        float lastY = float.MaxValue;
        for (int i = target.Count - 1; i >= 0; i--)
        {
            ControlTarget t = target[i];
            // A new row starts when the rounded y drops below the previous row's. For example,
            // with y values 3.1, 3.0 and 1.9 the timer is 0.9 for the first two and 1.1 for the
            // third.
            if ((Mathf.Round(t.transform.position.y) < Mathf.Round(lastY)))
            {
                lastY = t.transform.position.y;
                timer += distBetweenSounds;
                ManagerSounds.Play("Target freeze", timer, 1.0f, 0.0f, 1.0f);
            }
            // Each target freezes with its row's delay, so rows turn to snow in turn with their
            // sounds.
            t.TurnToSnow(player, ManagerGame.instance.m_playerTurnCounter, timer);
        }

        if (m_blizzardParticles)
        {
            Transform currBlizzard = ManagerGame.InstantiateFX(m_blizzardParticles);
            // After the last row's delay the particles stop and are destroyed two seconds later,
            // unless the instance no longer exists.
            ManagerGame.instance.ExecDelayed(timer, delegate() {
				if (currBlizzard != null) {
					currBlizzard.GetComponent<ParticleSystem>().Stop();
					Destroy(currBlizzard.gameObject, 2.0f);
				}
            });
        }

        // After 0.75s the rumble runs for the full freeze duration, counted down in Update.
        ManagerGame.instance.ExecDelayed(0.75f, delegate() {
            m_rumbleTimer = timer;
        });

        CreateTouchFX(pos, Vector3.forward, 0.75f, 2.0f, false);

        ManagerSounds.Play("Scene blizzard");
        // ResetAction also zeroes m_effectTimer, so the next use waits 0.5s for input again.
        ResetAction();
        return true;
    }

    private void Update() {
        if (m_rumbleTimer > 0) {
            float dt = Time.deltaTime;
            m_rumbleTimer -= dt;

            CameraMan.DoRumbleHF(1);
            CameraMan.DoRumbleLF(0.5f);
        }
    }

    public override void ResetAction()
    {
        m_effectTimer = 0.0f;
        base.ResetAction();
    }

    public override string GetMessage()
    {
        string message = m_selectedPositions.Count > 0 ? m_selectedPositions[0].ToString().Trim(new char[] { '(', ')' }) : string.Empty;
        return message;
    }

    public override IEnumerator CoProcessAI(GameStateAI currState, float difficulty, float powerScale, float minThreshold, float maxThreshold, ProcessDoneCallback callback)
	{
        // m_chosenChain starts as the forced chain; each early exit below returns without calling
        // the callback.
        m_chosenChain = currState.m_forceChain;

        if (!currState.m_computer.m_score.IsAlive()) {
            yield break;
        }

        PlayerScore currStateScore = currState.GetComputerScore();

        if (currStateScore == null) {
            yield break;
        }

		// Any hidden place on the board aborts the evaluation.
		foreach (TargetPlaceAI place in currState.m_currTable.m_boardPlaces) {
			if (place.m_isHidden) {
				yield break;
			}
		}


		// The opponent's predicted next state; its move results are read below at indexes 0 and 1,
		// so it must have at least two.
		GameStateAI nextState = currState.GetNextBestState(true, BoardAIFallMode.NoItems);
		if (nextState == null) {
			yield break;
		}
		GameStateAI nextStateComputer = new GameStateAI(nextState.m_computer, nextState.m_enemy, nextState.m_currTable, true, BoardAIFallMode.FullRespawn, true, null);

		yield return null;

		TargetPlaceAIChain bestOpponentChain = nextState.GetMoveResult(0).m_lastChain;
		TargetPlaceAIChain bestComputerChain = nextStateComputer.GetMoveResult(0).m_lastChain;

		// Adds 0.3 when the opponent's best chain is also the computer's best.
		float sameChainScore = (bestOpponentChain.IsEquals(bestComputerChain)) ? 0.3f : 0.0f;

        PlayerScore nextOpponentBestScore = nextState.GetMoveResult(0).m_enemy.m_playerScore;
		PlayerScore nextOpponentOtherScore = nextState.GetMoveResult(1).m_enemy.m_playerScore;
		// The points gap between the opponent's best and second-best outcomes, showing how much
		// the opponent relies on that best move.
		int pointsDelta = nextOpponentBestScore.IsBetterThan(nextOpponentOtherScore, 1, true, 1.0f);

        m_selectedPositions.Clear();
        // In DoAction the position only places the touch effect, because every target freezes
        // regardless.
        m_selectedPositions.Add(Vector3.one);

		// For example, a gap of 6 divided by a targets percentage of 10 gives 0.6.
		float bestChainScore = pointsDelta / (float)currState.GetTargetsPercentage(0.75f);

		int[] computerMaxScore = currStateScore.GetMaxEnergy();
        int[] opponentColorsScoreNext = nextOpponentBestScore.GetColorsScoreNext();
        int[] opponentColorsScore = nextOpponentBestScore.GetColorsScore();

        int urgencyFactor = 0;
        // Computer may lose is attack color is taken by the enemy
        for (int i = 0; i < 3; i++) {
            // Urgent when some color's opponent score is below the computer's maximum now but
            // would reach it after the opponent's best move.
            if (opponentColorsScore[i] < computerMaxScore[i] && opponentColorsScoreNext[i] >= computerMaxScore[i]) {
                urgencyFactor = 1;
                break;
            }
        }

        // Clamped to 0 to 1; for example 0.6 * 0.6 + 0.1 + 0.3 = 0.76.
        m_scoreAI = Mathf.Min(1f, Mathf.Max(0f, bestChainScore * 0.6f + 0.1f * urgencyFactor + sameChainScore));
        callback(true);

    }
}
