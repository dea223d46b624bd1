/*
 * Shows a short slice of the ranking table around the local player on a coat. Drawing is deferred
 * while ScreenStartLevelSelector.m_refreshRankingCoat is set. The container is then hidden, and
 * Update draws once the network refresh flag is clear and rankings exist. Drawing clears that
 * shared flag, and setting it again later marks the coat for another refresh. The local row shows
 * how its place moved against a static last place, seeded once from the profile's previous place.
 */
using UnityEngine;

public class UICoatRankedMatches : UICoatBase 
{
	/// <summary>
	/// Shared by every instance, so only the first coat to draw seeds m_lastPlace.
	/// </summary>
	private static bool m_firstStart = true;

	[System.Serializable]
	public class UICoatRankedMatchesElement
	{
		public Transform m_container;
		public UISprite m_upDown;
		public UILabel m_order;
		public UILabel m_position;
		public UISprite m_background;
		public UITexture m_portrait;
		public UILabel m_playerNameLabel;
		public UILabel m_levelLabel;
	}

	[Header("Elements (Ranked):", order = 11)]
	public Color[] m_rankColors;
	public Color[] m_backColors;
	public Color[] m_spriteUpDownColors;
	public Transform m_rankElementsContainer;
	[SerializeField]
	public UICoatRankedMatchesElement[] m_rankElements;
	public string[] m_rankedSpriteNames;

	private bool m_refreshElements = true;
	/// <summary>
	/// Static, so the place comparison carries across coats; it is updated only when the place
	/// changes.
	/// </summary>
	private static int m_lastPlace;

	public override void SetupUICoat (string groupName, UnlockableStage stage, CallbackButtonClick callback = null)
	{
		base.SetupUICoat(groupName, stage, callback);

		m_refreshElements = true;
		if (ScreenStartLevelSelector.m_refreshRankingCoat == true)
		{
			NGUITools.SetActive(m_rankElementsContainer.gameObject, false);
		}
		else
		{
			UpdateRankingElements();
		}
	}

	private void UpdateRankingElements ()
	{
		m_refreshElements = false;
		ScreenStartLevelSelector.m_refreshRankingCoat = false;

		System.Collections.Generic.List<PlayerInfoRankings> myData = new System.Collections.Generic.List<PlayerInfoRankings>();

		// Rows are chosen around the entry whose token matches the local player; if none matches,
		// no row changes, but the container is still shown.
		for (int i = 0; i < PlayerProfile.gameData.rankings.Count; i++)
		{
			int elements = PlayerProfile.gameData.rankings.Count;
			if (PlayerProfile.gameData.rankings[i].token == PlayerProfile.gameData.info.token)
			{
				int minIndex, maxIndex;
				// First place takes indices 0..2, last place the last three, any other one above
				// and two below. Example: 10 entries with the player at index 5 gives 4..7, four
				// rows.
				if (i == 0)
				{
					minIndex = 0;
					maxIndex = Mathf.Min(i + 2, elements - 1);
				}
				else if (i == elements - 1)
				{
					minIndex = Mathf.Max(0, i - 2);
					maxIndex = i;
				}
				else
				{
					minIndex = i - 1;
					maxIndex = Mathf.Min(i + 2, elements - 1);
				}

				for (int j = minIndex; j <= maxIndex; j++)
				{
					myData.Add(PlayerProfile.gameData.rankings[j]);
				}

				// Rows are ordered by ascending place.
				myData.Sort(
				delegate(PlayerInfoRankings p1, PlayerInfoRankings p2)
				{
					return p1.place.CompareTo(p2.place);
				});

				// Rows past the collected data are hidden; the arrow and delta are hidden on each
				// shown row and turned back on only for the player's row.
				for (int j = 0; j < m_rankElements.Length; j++)
				{
					if (j >= myData.Count)
					{
						NGUITools.SetActive(m_rankElements[j].m_container.gameObject, false);
					}
					else
					{
						NGUITools.SetActive(m_rankElements[j].m_container.gameObject, true);

						NGUITools.SetActive(m_rankElements[j].m_upDown.gameObject, false);
						NGUITools.SetActive(m_rankElements[j].m_position.gameObject, false);
						
						m_rankElements[j].m_order.text = myData[j].place.ToString();
						// The shown level is the stored level plus one.
						m_rankElements[j].m_levelLabel.text = (myData[j].level + 1).ToString();
						m_rankElements[j].m_playerNameLabel.text = myData[j].gameName;
						// gameColor indexes the player color table, so it must be within that
						// table's range.
						m_rankElements[j].m_portrait.mainTexture = GameColors.instance.m_playerBoAndKikkiColors[myData[j].gameColor].m_selectorTex;
						if (myData[j].token == PlayerProfile.gameData.info.token)
						{
							m_rankElements[j].m_background.color = m_backColors[1];
							// A place lower than the last place flips horizontally with color 0, a
							// higher one flips vertically with color 1, and an equal one shows the
							// neutral icon with color 2.
							m_rankElements[j].m_upDown.flip = m_lastPlace > myData[j].place ? UIBasicSprite.Flip.Horizontally : m_lastPlace < myData[j].place ? UIBasicSprite.Flip.Vertically : UIBasicSprite.Flip.Nothing;
							m_rankElements[j].m_upDown.spriteName = m_rankElements[j].m_upDown.flip == UIBasicSprite.Flip.Nothing ? "RankingIcons_Neutral" : "RankingIcons_Arrow";
							m_rankElements[j].m_upDown.color = m_rankElements[j].m_upDown.flip == UIBasicSprite.Flip.Horizontally ? m_spriteUpDownColors[0] : m_rankElements[j].m_upDown.flip == UIBasicSprite.Flip.Vertically ? m_spriteUpDownColors[1] : m_spriteUpDownColors[2];
							int upDownValue = Mathf.Abs(m_lastPlace - myData[j].place);
							m_rankElements[j].m_position.text = upDownValue.ToString();
							// The last place advances only on change: last 8 and now 5 shows 3 and
							// stores 5, so the next draw at 5 shows neutral with no number.
							if (upDownValue != 0)
							{
								m_lastPlace = myData[j].place;
							}
							NGUITools.SetActive(m_rankElements[j].m_upDown.gameObject, true);
							NGUITools.SetActive(m_rankElements[j].m_position.gameObject, upDownValue > 0);
						}
					}
				}
				break;
			}
		}

		NGUITools.SetActive(m_rankElementsContainer.gameObject, true);
	}

	void Update ()
	{
		if (m_refreshElements)
		{
			// Waits for the network to finish refreshing rankings and for a non-empty list before
			// drawing.
			if (ManagerNetwork.m_refreshPlayerRankings == false && ScreenStartLevelSelector.m_refreshRankingCoat && PlayerProfile.gameData.rankings.Count > 0)
			{
				if (m_firstStart)
				{
					m_firstStart = false;
					m_lastPlace = PlayerProfile.gameData.prevPlace;
				}
				UpdateRankingElements();
			}
		}
		else
		{
			if (ScreenStartLevelSelector.m_refreshRankingCoat)
			{
				m_refreshElements = true;
			}
		}
	}
}
