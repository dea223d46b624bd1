/*
 * Holds one match's outcome: stage, rewards, unlocks, XP, stars and flags. Set stores caller
 * values and RandResults fills random sample values; both finish by deriving m_result from the
 * flags, so m_result reflects the flags only after one of them runs. Reset restores the empty
 * state, in which IsValid reports false.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class EndOfMatchResults
{
	public enum MatchResult
	{
		Victory,
		Defeat,
		Draw
	}

	public MatchResult m_result;
	public UnlockableStage m_stage;
	public Rewards m_rewards;
	public string[] m_unlocks;
	public int m_earnedStars;
	public GameColor[] m_earnedStarColors;
	public int[] m_opponentMaxEnergy;
	public int m_earnedXP;
	public bool m_isWinner;
	public bool m_isDraw;
	public bool m_stageDone;
	public bool m_opponentHasQuit;

	public EndOfMatchResults()
	{
		Reset();
	}

	public void Set(UnlockableStage stage, Rewards rewards, string[] unlocks, int earnedXP, int earnedStars, GameColor[] earnedStarColors, int[] opponentMaxEnergy, bool isWinner, bool isDraw, bool stageDone, bool opponentHasQuit)
	{
		m_stage = stage;
		m_rewards = rewards;
		m_unlocks = unlocks;
		m_earnedXP = earnedXP;
		m_earnedStars = earnedStars;
		m_earnedStarColors = earnedStarColors;
		m_opponentMaxEnergy = opponentMaxEnergy;
		m_isWinner = isWinner;
		m_isDraw = isDraw;
		m_stageDone = stageDone;
		m_opponentHasQuit = opponentHasQuit;
		CalcMatchResult();
	}

	private void CalcMatchResult()
	{
		// Opponent quitting outranks everything, then the draw flag, then the winner flag; so
		// isDraw and isWinner both true gives Draw.
		m_result = m_opponentHasQuit ? MatchResult.Victory : m_isDraw ? MatchResult.Draw : m_isWinner ? MatchResult.Victory : MatchResult.Defeat;
	}

	public void Reset()
	{
		// The empty state reads as a Draw until Set or RandResults recomputes it.
		m_result = MatchResult.Draw;
		m_stage = null;
		m_rewards = null;
		m_unlocks = null;
		m_earnedXP = 0;
		m_earnedStars = 0;
		m_earnedStarColors = null;
		m_opponentMaxEnergy = null;
		m_isWinner = false;
		m_isDraw = false;
		m_stageDone = false;
		m_opponentHasQuit = false;
	}

	public bool IsValid()
	{
		return m_stage != null;
	}

	public bool RandResults()
	{
		GameColor[] colors = new GameColor[] { GameColor.Red, GameColor.Blue, GameColor.Yellow };
		List<GameColor> allColors = colors.ToList();
		// The integer upper bound is exclusive, so this is always 3, and the loop below deals all
		// three colours in shuffled order without repeats.
		m_earnedStars = Random.Range(3, 4);
		m_earnedStarColors = new GameColor[m_earnedStars];
		for (int i = 0; i < m_earnedStarColors.Length; ++i)
		{
			int index = Random.Range(0, allColors.Count);
			m_earnedStarColors[i] = allColors[index];
			allColors.RemoveAt(index);
		}
		// Integer range gives 15 to 30 inclusive.
		m_rewards = new Rewards(Random.Range(15, 31));
		m_opponentMaxEnergy = new int[3];
		for (int i = 0; i < m_opponentMaxEnergy.Length; ++i)
		{
			m_opponentMaxEnergy[i] = Random.Range(20, 101);
			// Adds to the current m_earnedXP rather than replacing it; from zero, the total lands
			// between 60 and 300.
			m_earnedXP += m_opponentMaxEnergy[i];
		}
		// With three stars this is always true, so the draw roll below always yields false.
		m_isWinner = (m_earnedStars == 3);
		m_isDraw = (!m_isWinner && Random.Range(0, 2) == 1);
		m_stageDone = (Random.Range(0, 2) == 1);
		m_opponentHasQuit = (Random.Range(0, 2) == 1);
		CalcMatchResult();
		
		return true;
	}
}
