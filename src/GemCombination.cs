/*
 * Holds one run of gems with its kind and scores it as the sum of gem values times the gem count,
 * caching that bonus score in m_score.
 */
using System.Collections.Generic;

public class GemCombination
{
	public GemCombination()
	{
		m_gems = new List<Gem>();
		m_type = GemCombinationType.None;
	}

	public bool HaveJokers()
	{
		for(int i = 0; i < m_gems.Count; i++)
		{
			if(m_gems[i].m_item == Item.Rainbow)
			{
				return true;
			}
		}

		return false;
	}

	public GameColor GetComboColor()
	{
		return GameColor.Null;
	}

	/// <summary>
	/// A negative m_score means the score is not yet computed. Once cached, it is returned
	/// unchanged even if m_gems grows. Without bonus the call returns the plain sum, so 3,4,5 give
	/// 12, or 36 with bonus.
	/// </summary>
	public int GetScore(bool withBonus = true)
	{
		if(!withBonus || m_score < 0)
		{
			int gemsScore = 0;
			foreach(Gem g in m_gems)
			{
				gemsScore += g.m_value;
			}

			if(withBonus)
			{
				gemsScore *= m_gems.Count;
			}

			if(withBonus)
			{
				m_score = gemsScore;
			}

			return gemsScore;
		}
		else
		{
			return m_score;
		}
	}

	public string GetDetailsString()
	{
		string details = string.Empty;
		if(m_type != GemCombinationType.None)
		{
			details += m_type.ToString();
			details = details + "(" + m_gems.Count + "x)";
		}
		else
		{
			details += "No Bonus";
		}
		return details;
	}

	public List<Gem>	  m_gems;
	public GemCombinationType	      m_type;
	public int			m_score = -1;
}
