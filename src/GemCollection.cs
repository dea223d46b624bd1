/*
 * Keeps a hand of gems grouped into scoring runs, where each run is either equal values or
 * consecutive rising values. AddGem appends a gem, then GetBestCollection tries every ordering of
 * the hand and keeps the one with the highest total score. GetCombinations both scores an ordering
 * and rewrites the gem list in place into its grouped, best-first order, so any code that permutes
 * the list must restore it afterwards.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GemCollection
{
	public GemCollection()
	{
		m_gems = new List<Gem>();
		m_combinations = new List<GemCombination>();
	}

	public GemCollection(GemCollection other)
	{
		m_gems = new List<Gem>(other.m_gems);
		m_combinations = new List<GemCombination>(other.m_combinations);
		m_score = other.m_score;
	}

	/// <summary>
	/// Stores the caller's list itself rather than a copy, and UpdateCombinations reorders that
	/// list in place; with updateCombinations false, m_combinations stays null until something
	/// computes it.
	/// </summary>
	public GemCollection(List<Gem> gems, bool updateCombinations = true)
	{
        m_gems = gems;
		if(updateCombinations)
		{
			UpdateCombinations();
		}
	}

	public GemCollection GetCopy()
	{
        return new GemCollection(this);
    }

	public void AddGem(Gem gem)
	{
		m_gems.Add(gem);
		GemCollection bestCollection = null;
		// The temporary collection shares m_gems with this one. Because the list is non-empty
		// here, at least one ordering is evaluated, so bestCollection is set before it is read
		// below.
		GetBestCollection(new GemCollection(m_gems), m_gems.Count, 0, ref bestCollection);
		m_gems = bestCollection.m_gems;
		m_combinations = bestCollection.m_combinations;
		m_score = bestCollection.m_score;
	}

	/// <summary>
	/// Builds permutations by swapping each later gem into position index, recursing and swapping
	/// back. A hand of 3 gems reaches 6 leaf orderings, so the work grows factorially with hand
	/// size.
	/// </summary>
	static void GetBestCollection(GemCollection current, int size, int index, ref GemCollection bestCollection)
	{
		if (index >= size - 1)
		{
			// Scoring reorders current.m_gems, so the permutation is saved here and restored
			// below; without that, the caller's swap-back would act on a reshuffled list.
			List<Gem> order = new List<Gem>(current.m_gems);
			current.UpdateCombinations();
			if(bestCollection == null || current.m_score > bestCollection.m_score)
			{
				bestCollection = current.GetCopy();
			}
			else if(current.m_score == bestCollection.m_score)
			{
				// On equal totals, current replaces the best if its combination at any shared
				// position scores higher than the best's combination at that position.
				for (int i = 0; i < Mathf.Min(bestCollection.m_combinations.Count, current.m_combinations.Count); i++)
				{
					if(current.m_combinations[i].GetScore(true) > bestCollection.m_combinations[i].GetScore(true))
					{
						bestCollection = current.GetCopy();
						break;
					}
				}
			}
			current.m_gems.Clear();
			current.m_gems.AddRange(order);
		}
		else
		{
			GetBestCollection(current, size, index + 1, ref bestCollection);
			for (int i = index + 1; i < size; ++i)
			{
				Gem t = current.m_gems[index];
				current.m_gems[index] = current.m_gems[i];
				current.m_gems[i] = t;
				GetBestCollection(current, size, index + 1, ref bestCollection);
				t = current.m_gems[index];
				current.m_gems[index] = current.m_gems[i];
				current.m_gems[i] = t;
			}
		}
	}

	public void UpdateCombinations()
	{
		m_combinations = GetCombinations(m_gems, out m_score);
	}

	public void ClearCollection()
	{
		m_gems.Clear();
		if(m_combinations != null)
		{
			m_combinations.Clear();
		}
	}

	static List<GemCombination> GetCombinations(List<Gem> gems, out int score)
	{
		List<GemCombination> combinations = new List<GemCombination>();

		if (gems.Count <= 0)
		{
			score = 0;
			return combinations;
		}

		GemCombination combination = new GemCombination();
		combination.m_gems.Add(gems[0]);

		if (gems.Count == 1)
		{
			combinations.Add(combination);
			score = combination.GetScore();
			return combinations;
		}

		score = 0;

		for (int i = 1; i < gems.Count; i++)
		{
			// Trace for values 3,4,5,5: 3 and 4 form a Sequence and 5 extends it. The second 5
			// matches the last value, but a Sequence cannot become a Repetition, so {3,4,5} is
			// closed and {5} starts. Scores are 12×3=36 and 5×1=5, for a total of 41.
			if (combination.m_gems.Count > 0 && combination.m_gems[combination.m_gems.Count - 1].m_value == gems[i].m_value
				&& combination.m_type != GemCombinationType.Sequence)
			{
				combination.m_type = GemCombinationType.Repetition;
				combination.m_gems.Add(gems[i]);
			}
			else if (combination.m_gems.Count > 0 && (combination.m_gems[combination.m_gems.Count - 1].m_value + 1 == gems[i].m_value)
				&& combination.m_type != GemCombinationType.Repetition)
			{
				combination.m_type = GemCombinationType.Sequence;
				combination.m_gems.Add(gems[i]);
			}
			else
			{
				combinations.Add(combination);
				combination = new GemCombination();
				combination.m_gems.Add(gems[i]);
			}

			if (i == gems.Count - 1)
			{
				combinations.Add(combination);
			}
		}

		foreach (GemCombination c in combinations)
		{
			score += c.GetScore();
		}

		// This is necessary due to how this collection collects its gems
		combinations.Sort((GemCombination c1, GemCombination c2) => { return c2.GetScore().CompareTo(c1.GetScore()); } );
		gems.Clear();
		foreach(GemCombination comb in combinations)
		{
			gems.AddRange(comb.m_gems);
		}

		return combinations;
	}

	public void DebugPrint(string prefix = "")
	{
		string gemString = string.Empty;
		for (int i = 0; i < m_combinations.Count; i++)
		{
			for (int j = 0; j < m_combinations[i].m_gems.Count; j++)
			{
				gemString += (j + i) > 0 ? " " : string.Empty;
				gemString += m_combinations[i].m_gems[j].ToString();
			}
		}
		Console.Log(prefix + gemString + ", score: " + m_score);
	}

	public List<Gem>			m_gems;
	public List<GemCombination>	m_combinations;
	public int					m_score;
}
