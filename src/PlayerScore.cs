/*
 * Keeps one side's score in a two-player duel over colored gems. Each side's remaining energy per
 * color is its own max energy minus the points the opponent has dealt in that color. Points are
 * staged in m_colorsScoreNext during a round and committed to m_colorsScore by EndRound. A combo
 * multiplier is tracked twice: the Temp fields change during a move through BeginCombo and
 * ApplyItem, and EndCombo commits them. Many methods dereference the opponent without a check, so
 * LinkOpponentScore must be called first. GetCopy clones both linked sides so that outcomes can be
 * compared with IsBetterThan.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class PlayerScore
{
	private PlayerScore m_opponentScore = null;
	/// <summary>
	/// Upper bound on the combo multiplier; EndCombo increments only while below it.
	/// </summary>
	public const int m_maxCombo = 3;
	private int m_curCombo = 1;
	private GameColor? m_comboColor = null;
	private Gem m_lastComboGem = null;
	/// <summary>
	/// Pending counterparts of m_curCombo/m_comboColor, returned by the getters; EndCombo
	/// overwrites them with the committed values.
	/// </summary>
	private int m_curComboTemp = 1;
	private GameColor? m_comboColorTemp = null;
	public const int m_healthPoints = 5;
	
	/// <summary>
	/// All three arrays are indexed by (int)GameColor. m_colorsScore holds committed points and
	/// m_colorsScoreNext also includes the current round.
	/// </summary>
	private int[] m_maxEnergy = new int[Gem.m_numGemTypes];
	private int[] m_colorsScore = new int[Gem.m_numGemTypes];
	private int[] m_colorsScoreNext = new int[Gem.m_numGemTypes];
	
	public List<Gem> m_allGems = new List<Gem>();
		
	public int m_scoreGems;
	public int m_scoreBonuses;
	public int m_keys;	
	
	public List<int> m_stickers = new List<int>();
	
	/// <summary>
	/// Makes BeginCombo act once per move until EndCombo resets it.
	/// </summary>
	bool comboBegan = false;
	
	public PlayerScore()
	{
		// Tutorial levels use a fixed max energy of 15; other levels take it from the profile.
		SetMaxEnergy(ManagerTutorial.instance.IsTutorialLevel() ? new int[] {15,15,15} : PlayerProfile.gameData.info.energy);
		m_colorsScore = new int[Gem.m_numGemTypes];
		m_colorsScoreNext = new int[Gem.m_numGemTypes];
	}
	
	public PlayerScore(PlayerScore other)
	{
		// The field initializers have already allocated the arrays that CopyVars copies into.
		CopyVars(other);
	}
	
	public void LinkOpponentScore(PlayerScore opponentScore)
	{
		m_opponentScore = opponentScore;
	}
	
	/// <summary>
	/// Fraction of own energy left, e.g. max {10,10,10} and remaining {5,10,0} give 15/30 = 0.5.
	/// </summary>
	public float GetNormalizedScore()
	{
		float max = m_maxEnergy.Sum();
		float sum = GetVisualScore().Sum();
		
		return (sum / max);
	}
	
	public int GetCurrRoundPoints()
	{
		int temp = 0;
		for(int i = 0; i < m_colorsScore.Length; i++)
		{
			temp += m_colorsScore[i];
		}
		
		int temp2 = 0;
		for(int i = 0; i < m_colorsScoreNext.Length; i++)
		{
			temp2 += m_colorsScoreNext[i];
		}
		
		// Points gained this round, e.g. committed {2,0,1} and next {5,0,1} give 3.
		return (temp2 - temp);
	}
	
	/// <summary>
	/// Gems are copied through GetCopy; the opponent link and comboBegan keep this object's values,
	/// and GetCopy relinks the copies.
	/// </summary>
	public virtual void CopyVars(PlayerScore other)
	{				
		other.m_colorsScore.CopyTo(m_colorsScore, 0);
		other.m_maxEnergy.CopyTo(m_maxEnergy, 0);
		other.m_colorsScoreNext.CopyTo(m_colorsScoreNext, 0);
		
		m_curCombo = other.m_curCombo;
		m_comboColor = other.m_comboColor;
		m_lastComboGem = (other.m_lastComboGem != null ? other.m_lastComboGem.GetCopy() : null);
		m_curComboTemp = other.m_curComboTemp;
		m_comboColorTemp = other.m_comboColorTemp;
		
		m_allGems.Clear();
		foreach(Gem gem in other.m_allGems)
		{
			m_allGems.Add(gem.GetCopy());
		}
		
		m_scoreGems = other.m_scoreGems;
		m_scoreBonuses = other.m_scoreBonuses;
		m_keys = other.m_keys;
				
		m_stickers = new List<int>(other.m_stickers);
	}
	
	/// <summary>
	/// Resets committed combo and totals, but leaves the color arrays, max energy and Temp combo as
	/// they are.
	/// </summary>
	public virtual void ClearScore()
	{
		m_curCombo = 1;
		m_comboColor = null;
		
		m_allGems.Clear();
		m_scoreGems = 0;
		m_scoreBonuses = 0;
		m_keys = 0;
		
		m_stickers.Clear();
	}
	
	public void SetMaxEnergy(int[] maxEnergy)
	{
		for(int i = 0; i < Gem.m_numGemTypes; i++)
		{
			m_maxEnergy[i] = maxEnergy[i];
		}
	}
	
	/// <summary>
	/// Returns the live array, so changes by the caller alter this score.
	/// </summary>
	public int[] GetMaxEnergy()
	{
		return m_maxEnergy;
	}
	
	public int[] GetOpponentMaxEnergy()
	{
		if(m_opponentScore != null)
			return m_opponentScore.GetMaxEnergy();
		else
			return null;
	}
	
	/// <summary>
	/// Builds new objects for both sides and links them to each other, so moves simulated on the
	/// copy do not touch the originals.
	/// </summary>
	public virtual PlayerScore GetCopy()
	{
		PlayerScore copyScore = new PlayerScore(this);
		if(m_opponentScore != null)
		{
			PlayerScore copyOpponentScore = new PlayerScore(m_opponentScore);
			copyScore.LinkOpponentScore(copyOpponentScore);
			copyOpponentScore.LinkOpponentScore(copyScore);
		}
		return copyScore;
	}
	
	public int GetCurrComboMul()
	{
		return m_curComboTemp;
	}
	
	public GameColor? GetComboColor()
	{
		return m_comboColorTemp;
	}
	
	/// <summary>
	/// Breaks the pending multiplier back to 1 when the gem's color differs from the pending combo
	/// color, then records this gem as the combo's last.
	/// </summary>
	public void BeginCombo(Gem gem)
	{
		if(!comboBegan)
		{
			if(IsComboBreaker(gem, m_comboColorTemp))
			{
				m_curComboTemp = 1;
			}
			
			m_comboColorTemp = gem.m_color;
			m_lastComboGem = gem.GetCopy();
			
			comboBegan = true;
		}
	}
	
	/// <summary>
	/// Commits the move. For example, a committed combo of 1 on Red followed by a Red gem rises to
	/// 2 if the opponent's Red is still alive, and falls to 0 if it is dead. A last gem of Null
	/// color clears the combo color and sets the maximum. m_lastComboGem must already be set.
	/// </summary>
	public void EndCombo()
	{
		if(IsComboBreaker(m_lastComboGem))
		{
			m_curCombo = 1;
		}
		
		if(m_lastComboGem.m_color == GameColor.Null)
		{
			m_comboColor = null;
		}
		else
		{
			m_comboColor = m_lastComboGem.m_color;
		}
		
		if(m_curCombo < m_maxCombo)
		{
			if(m_comboColor != null)
			{
				if(m_opponentScore == null)
				{
					m_curCombo++;
				}
				else
				{
					bool[] opponentDeadColors;
					m_opponentScore.GetDeadColors(out opponentDeadColors);
					if(!opponentDeadColors[(int)m_comboColor])
					{
						m_curCombo++;
					}
					else
					{
						m_curCombo = 0;
					}
				}
			}
			else
			{
				m_curCombo = m_maxCombo;
			}
		}
		
		comboBegan = false;
		m_curComboTemp = m_curCombo;
		m_comboColorTemp = m_comboColor;
	}
	
	/// <summary>
	/// True only when a combo color is set and the gem's color differs; with no combo color,
	/// nothing breaks it.
	/// </summary>
	private bool IsComboBreaker(Gem gem, GameColor? tempComboColor)
	{
		return  (tempComboColor != null && (gem.m_color != tempComboColor || tempComboColor == null));
	}
	
	public bool IsComboBreaker(Gem gem)
	{
		return (m_comboColor != null && (gem.m_color != m_comboColor || m_comboColor == null));
	}
	
	public int AddBonus(int value)
	{
		int addedBonus = value;
		m_scoreBonuses += addedBonus;
		return addedBonus;
	}
	
	/// <summary>
	/// Example: value 4, combo 2, not a breaker, opponent Red max 10, own Red next 7: min(4, 3) =
	/// 3, times 2 = 6. A breaker yields 3, and without considerMaxPoints the result is 8. Colors at
	/// or after Rainbow skip the clamp.
	/// </summary>
	public int GetGemPoints(Gem gem, bool considerMaxPoints, bool useTempComboColor = false)
	{
		bool comboBreaker = ((useTempComboColor && m_comboColorTemp != null) ? IsComboBreaker(gem, m_comboColorTemp) : IsComboBreaker(gem));
		int comboCount = (useTempComboColor && m_comboColorTemp != null) ? m_curComboTemp : m_curCombo;
		
		if(m_opponentScore != null && considerMaxPoints && gem.m_color < GameColor.Rainbow)
		{
			return (!comboBreaker ? Mathf.Min(gem.m_value, Mathf.Max(0, m_opponentScore.m_maxEnergy[(int)gem.m_color] - m_colorsScoreNext[(int)gem.m_color])) * comboCount : Mathf.Min(gem.m_value, Mathf.Max(0, m_opponentScore.m_maxEnergy[(int)gem.m_color] - m_colorsScoreNext[(int)gem.m_color])));
		}
		else
		{
			return (!comboBreaker ? gem.m_value * comboCount : gem.m_value);
		}
	}
	
	/// <summary>
	/// Stores a gem copy whose value is the points awarded. Only colors before Rainbow add to the
	/// color totals and the return value. Negative values lower the totals, which are clamped to
	/// between 0 and the opponent's max when clampScore is set.
	/// </summary>
	public virtual int AddGem(Gem gem, bool useTempCombo = false, bool useComboMul = true, bool holyWaterActive = false, bool clampScore = true)
	{
		Gem gemCopy = gem.GetCopy();
		int addedScore = (useComboMul ? GetGemPoints(gemCopy, false, useTempCombo) : gemCopy.m_value);
		m_scoreGems += addedScore;
		gemCopy.m_value = addedScore;
		m_allGems.Add(gemCopy);
		
		int scoreAdded = 0;
		if(gem.m_color < GameColor.Rainbow)
		{
			if(m_opponentScore != null)
			{
				if(clampScore)
					m_colorsScoreNext[(int)gem.m_color] = Mathf.Max(0, Mathf.Min(m_opponentScore.m_maxEnergy[(int)gem.m_color], m_colorsScoreNext[(int)gem.m_color] + addedScore));
				else
					m_colorsScoreNext[(int)gem.m_color] = Mathf.Max(0, m_colorsScoreNext[(int)gem.m_color] + addedScore);
			}
			else
				m_colorsScoreNext[(int)gem.m_color] += addedScore;
			scoreAdded = addedScore;
		}
		
		if(holyWaterActive && m_opponentScore != null)
		{
			int holyWaterPoints = GetHolyWaterPoints(gem.m_color, 1);
			if(holyWaterPoints > 0)
			{
				// useComboMul is false, so the negative value is applied as is, without a
				// multiplier.
				m_opponentScore.AddGem(new Gem(-holyWaterPoints, gem.m_color, Item.None), false, false);
			}
		}

		return scoreAdded;
	}
	
	/// <summary>
	/// Returns min(addPoints, opponent's next score) when the opponent has points in this color and
	/// its committed score is below this side's max; e.g. 1 and 3 give 1.
	/// </summary>
	public int GetHolyWaterPoints(GameColor gemColor, int addPoints)
	{
		if(m_opponentScore != null)
		{
			int[] opponentColorsScore = m_opponentScore.GetColorsScore();
			int[] opponentColorsScoreNext = m_opponentScore.GetColorsScoreNext();
			if(opponentColorsScoreNext[(int)gemColor] > 0 && opponentColorsScore[(int)gemColor] < m_maxEnergy[(int)gemColor])
			{
				return Mathf.Min(addPoints, opponentColorsScoreNext[(int)gemColor]);
			}
		}
		return 0;
	}
	
	public void AddSticker(int stickerIndex)
	{
		m_stickers.Add(stickerIndex);
	}
	
	public void AddKey()
	{
		m_keys += 1;
	}
		
	/// <summary>
	/// Rainbow sets the pending combo to the maximum and blanks the last gem's color, so EndCombo
	/// clears the combo color. Health removes up to 5 points from the opponent's next score in the
	/// gem's color and returns the amount removed, or -1 when there is nothing to remove.
	/// </summary>
	public virtual int ApplyItem(Gem gem)
	{
		int holyWaterPoints = 0;
		if(gem.m_item == Item.Rainbow)
		{
			m_comboColorTemp = null;
			m_curComboTemp = m_maxCombo;
			m_lastComboGem.m_color = GameColor.Null;
		}
		if(gem.m_item == Item.Health && m_opponentScore != null)
		{
			int[] opponentColorsScore = m_opponentScore.GetColorsScore();
			int[] opponentColorsScoreNext = m_opponentScore.GetColorsScoreNext();
			if(opponentColorsScore[(int)gem.m_color] < m_maxEnergy[(int)gem.m_color] && opponentColorsScoreNext[(int)gem.m_color] > 0)
			{
				holyWaterPoints = Mathf.Min(m_healthPoints, opponentColorsScoreNext[(int)gem.m_color]);
				if(holyWaterPoints > 0)
				{
					m_opponentScore.AddGem(new Gem(-holyWaterPoints, gem.m_color, Item.None), false, false, false, true);
				}
				else
				{
					return -1;
				}
			}
			else
			{
				return -1;
			}
		}
		
		return holyWaterPoints;
	}
	
	public int GetNumGems()
	{
		return m_allGems.Count;
	}
	
	public int GetRemainingPointsSum()
	{
		// The sum of the opponent's remaining energy.
		int[] temp = m_opponentScore.GetVisualScore();
		return temp.Sum();
	}
	
	/// <summary>
	/// Positive when this side is ahead. mult scales only this side, e.g. 10 and 8 with mult 1.5
	/// give 15 − 8 = 7.
	/// </summary>
	public virtual int IsBetterThan(PlayerScore other, int comboWeight = 1, bool useCombo = true, float mult = 1f)
	{
		int valueThis = GetComparativeScore(comboWeight);
		int valueOther = other.GetComparativeScore(comboWeight);
		
		if(mult != 1f)
		{
			valueThis = Mathf.RoundToInt( (float)valueThis * mult );
		}
		
		return ( valueThis - valueOther );
	}
	
	public int[] GetColorsScore()
	{
		return m_colorsScore;
	}
	
	public int[] GetColorsScoreNext()
	{
		return m_colorsScoreNext;
	}
	
	public int[] GetOpponentColorsScore()
	{
		if(m_opponentScore != null)
			return m_opponentScore.m_colorsScore;
		else
			return null;
	}
	
	public int[] GetOpponentColorsScoreNext()
	{
		if(m_opponentScore != null)
			return m_opponentScore.m_colorsScoreNext;
		else
			return null;
	}
	
	/// <summary>
	/// Commits the round. The combo then drops to 0 if its color is now dead for the opponent,
	/// judged by next scores.
	/// </summary>
	public void EndRound()
	{
		m_colorsScoreNext.CopyTo(m_colorsScore, 0);
		
		if(m_comboColor != null && m_comboColor != null && m_comboColor != GameColor.Null)
		{
			bool[] opponentDeadColors;
			m_opponentScore.GetDeadColors(out opponentDeadColors, true);
			if(opponentDeadColors[(int)m_comboColor])
			{
				m_curComboTemp = 0;
				m_curCombo = 0;
			}
		}
	}
	
	public bool IsAlive()
	{
		int[] opponentScore = m_opponentScore.GetColorsScoreNext();
		for(int i = 0; i < Gem.m_numRegularColorTypes; i++)
		{
			// Alive while the opponent's points fall short of this side's max in any regular
			// color.
			if(Mathf.Max(0, m_maxEnergy[i] - opponentScore[i]) > 0)
				return true;
		}
		return false;
	}
	
	public bool IsColorAlive(int colorIndex)
	{
		bool[] deadColors = new bool[Gem.m_numRegularColorTypes];
		// Judged on committed scores, since useScoreNext defaults to false.
		GetDeadColors(out deadColors);
		return !deadColors[colorIndex];
	}
	
	public bool IsOpponentColorAlive(int colorIndex)
	{
		if(m_opponentScore != null)
			return m_opponentScore.IsColorAlive(colorIndex);
		else
			return true;
	}
	
	public int GetDeadColors(bool useScoreNext = false)
	{
		bool[] deadColors = new bool[Gem.m_numRegularColorTypes];
		return GetDeadColors(out deadColors, useScoreNext);
	}

	public int GetDeadColors(out bool[] deadColors, bool useScoreNext = false)
	{
		int counter = 0;
		deadColors = new bool[Gem.m_numRegularColorTypes];
		int[] opponentScore = (useScoreNext ? m_opponentScore.GetColorsScoreNext() : m_opponentScore.GetColorsScore());
		for(int i = 0; i < Gem.m_numRegularColorTypes; i++)
		{
			// Dead when the opponent's score reaches the max, e.g. max 10 and opponent 12 give
			// max(0, −2) = 0. The return value counts the dead colors.
			if(Mathf.Max(0, m_maxEnergy[i] - opponentScore[i]) <= 0)
			{
				counter++;
				deadColors[i] = true;
			}
			else
			{
				deadColors[i] = false;
			}
		}
		return counter;
	}
	
	public int[] GetVisualScore()
	{
		// Without an opponent the remaining energy equals max energy. Unlike GetDeadColors, this
		// covers all gem types.
		int[] opponentScore = (m_opponentScore != null ? m_opponentScore.GetColorsScoreNext() : new int[Gem.m_numGemTypes]);
		int[] displayScore = new int[Gem.m_numGemTypes];
		for(int i = 0; i < Gem.m_numGemTypes; i++)
		{
			displayScore[i] = Mathf.Max(0, m_maxEnergy[i] - opponentScore[i]);
		}
		
		return displayScore;
	}
	
	public string GetServerScore()
	{
		int[] opponentScore = m_opponentScore.GetColorsScore();
		string finalScore = string.Empty;
		for(int i = 0; i < Gem.m_numRegularColorTypes; i++)
		{
			// Gives "remaining/max" pairs on committed scores, e.g. max 10 and opponent 4 give
			// "6/10".
			finalScore += (i > 0 ? "," : string.Empty) + Mathf.Max(0, m_maxEnergy[i] - opponentScore[i]).ToString() + "/" + m_maxEnergy[i].ToString();
		}
		return finalScore;
	}
	
	public int GetComparativeScore(int comboWeight = 1)
	{
		int[] opponentScore = m_opponentScore.GetVisualScore();
		int[] playerScore = GetVisualScore();
		int[] displayScore = new int[Gem.m_numGemTypes];
		const int perfectBonus = 50;
		int emptyColorsCount = 0;
		for(int i = 0; i < Gem.m_numGemTypes; i++)
		{
			int opponentValue = opponentScore[i];
			if(opponentValue <= 0)
			{
				emptyColorsCount += 1;
			}
			displayScore[i] = playerScore[i] - opponentValue;
		}
		// Adds one extra comboWeight when the combo color is Null and the combo is at its maximum.
		int tempBonusComboRainbow = ((m_comboColor != null && m_comboColor == GameColor.Null && m_curCombo == PlayerScore.m_maxCombo) ? 1 : 0);
		int finalScore = displayScore.Sum() + m_curCombo * comboWeight + tempBonusComboRainbow * comboWeight;
		// Adds 50 once the opponent has no energy left in at least Gem.m_numRegularColorTypes
		// colors.
		if(emptyColorsCount >= Gem.m_numRegularColorTypes)
		{
			finalScore += perfectBonus;
		}
		return finalScore;
	}
	
	public string GetServerCollectedItems()
	{
		string stickers = string.Empty;
		for(int i = 0; i < m_stickers.Count; i++)
		{
			stickers += (i > 0 ? "," : string.Empty) + m_stickers[i].ToString();
		}
		// The key count always comes last, e.g. stickers {4,7} and 2 keys give "4,7,2", and no
		// stickers give "2".
		stickers += (m_stickers.Count > 0 ? "," : string.Empty) + m_keys.ToString();
		return stickers;
	}
		
	public int GetEarnedStarsCount()
	{
		int[] score = GetColorsScoreNext();
		int result = 0;
		for(int i = 0; i < Gem.m_numRegularColorTypes; i++)
		{
			// Counts the regular colors in which this side's next score has reached the opponent's
			// max.
			result += (m_opponentScore.m_maxEnergy[i] - score[i] <= 0 ? 1 : 0);
		}
		return result;
	}
	
	public int GetEarnedStarsTypes()
	{
		int[] score = GetColorsScoreNext();
		int result = 0;
		for(int i = 0; i < Gem.m_numRegularColorTypes; i++)
		{
			// Sets bit i for each finished color, e.g. colors 0 and 2 give 5.
			result |= (m_opponentScore.m_maxEnergy[i] - score[i] <= 0 ? 1 << i : 0);
		}
		return result;
	}
	
	public GameColor[] GetEarnedStarColors()
	{
		int[] score = GetColorsScoreNext();
		List<GameColor> result = new List<GameColor>();
		for(int i = 0; i < Gem.m_numRegularColorTypes; i++)
		{
			if(m_opponentScore.m_maxEnergy[i] - score[i] <= 0)
				result.Add( (GameColor)i );
		}
		return result.ToArray();
	}
	
	public int GetEarnedXP()
	{
		int[] score = GetColorsScoreNext();
		int result = 0;
		for(int i = 0; i < Gem.m_numRegularColorTypes; i++)
		{
			if(m_opponentScore.m_maxEnergy[i] - score[i] <= 0)
				result += Mathf.Min(m_opponentScore.m_maxEnergy[i], score[i]);
		}
		return result;
	}
}
