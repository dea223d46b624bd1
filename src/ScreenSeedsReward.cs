/*
 * Plays the seed reward sequence. SetupCollectSeeds stores the count and element, shows the
 * matching flower and icon, disables the blocker and enters Show. Update counts each timed state
 * down, moving Show to Count and Count to Exit after one second each. Count spawns one plume per
 * collected seed, staggered 0.15 s apart, flying toward the matching currency glyph in the top
 * bar; Exit re-enables the blocker so a click closes the screen. Closing resets the state to Null.
 */
using UnityEngine;

public class ScreenSeedsReward : ScreenBase
{
	public enum RewardState
	{
		Null,
		Show,
		Count,
		Exit
	}
	/// <summary>
	/// Null and Exit have no timer, so Update leaves them as they are.
	/// </summary>
	private RewardState m_state = RewardState.Null;
	
	[Header("ScreenSeedsPlant:", order = 2)]
	public UILabel m_blockerLabel;
	public UILabel m_seedCountLabel;
	public UILabel m_seedDescLabel;
	public string[] m_seedDescLocalizeSingle;
	public string[] m_seedDescLocalizePlural;
	public string[] m_seedIconSpriteName;
	public UISprite m_seedIcon;
	public UIFlower m_flower;
	public Transform m_seedsPlumeSpawn;
	public ItemPlumeFX[] m_seedsPlumeFX;
	
	
	/// <summary>
	/// Static, so the value is shared by every instance and kept after closing; Update writes it
	/// into the count label every frame.
	/// </summary>
	public static int m_collectedSeeds = 0;
	public static Elemental m_collectedElement;
	/// <summary>
	/// Seconds left in the current timed state; a negative value means no countdown is running.
	/// </summary>
	private float m_stateTimer = -1;
	
	// Use this for initialization
	void Start ()
	{
		m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
	}
	
	void Update()
	{
		m_seedCountLabel.text = g_Misc.PointsToString(m_collectedSeeds, false);
		
		switch( m_state )
		{
		case RewardState.Show:
			if( m_stateTimer >= 0 )
			{
				m_stateTimer -= Time.deltaTime;
				
				if( m_stateTimer < 0 )
					EnterRewardState(RewardState.Count);
			}
			break;
		case RewardState.Count:
			if( m_stateTimer >= 0 )
			{
				m_stateTimer -= Time.deltaTime;
				
				if( m_stateTimer < 0 )
					EnterRewardState(RewardState.Exit);
			}
			break;
		}
	}
	
	public void SetupCollectSeeds(int collectedSeedsCount, Elemental collectedSeedsType)
	{
		NGUITools.SetActive(m_blockerLabel.gameObject, false);
		m_collectedSeeds = collectedSeedsCount;
		m_collectedElement = collectedSeedsType;
		m_flower.SetElemental(collectedSeedsType);
		// The element value indexes the sprite table, so m_seedIconSpriteName needs an entry for
		// each element value used.
		m_seedIcon.spriteName = m_seedIconSpriteName[(int)collectedSeedsType];
		m_seedCountLabel.text = g_Misc.PointsToString(collectedSeedsCount, false);
		m_uiBlockerWidget.m_disableButton = true;
		EnterRewardState(RewardState.Show);
	}
	
	private void EnterRewardState(RewardState newState)
	{
		m_state = newState;
		
		switch( newState )
		{
		case RewardState.Show:
			
			// destroy previous seed plume FXs.
			foreach (Transform eachPlumeTransform in m_seedsPlumeSpawn)
			{
				Destroy(eachPlumeTransform.gameObject);
			}

			m_flower.m_isReady = true;
			m_flower.m_particles.Stop();
			m_flower.m_particles.Play();
			
			m_stateTimer = 1.0f;
			break;
		case RewardState.Count:
			
			// get this plume destination position.
			Vector3 plumeDestination = ManagerUIMain.instance.m_screenBarTopCurrency.m_glyphFire.transform.position;
			if (m_flower.m_elemental == Elemental.Ice)
				plumeDestination = ManagerUIMain.instance.m_screenBarTopCurrency.m_glyphIce.transform.position;
			else if (m_flower.m_elemental == Elemental.Magic)
				plumeDestination = ManagerUIMain.instance.m_screenBarTopCurrency.m_glyphMagic.transform.position;
			
			// With 5 seeds, the plumes start at delays of 0, 0.15, 0.3, 0.45 and 0.6 seconds,
			// while the Count timer still ends after one second.
			for (int i = 0; i < m_collectedSeeds; i++)
			{
				// The element's template plume is copied under the spawn point and placed at the
				// template's position.
				GameObject plumeObj = NGUITools.AddChild( m_seedsPlumeSpawn.gameObject, m_seedsPlumeFX[(int)m_flower.m_elemental].gameObject );
				plumeObj.transform.position = m_seedsPlumeFX[(int)m_flower.m_elemental].transform.position;
				plumeObj.GetComponent<ItemPlumeFX>().InitSeedPlumeFX(m_seedsPlumeSpawn.position, Vector3.one, plumeDestination, i * 0.15f, true);
			}
			
			m_stateTimer = 1.0f;
			break;
		case RewardState.Exit:
			m_uiBlockerWidget.m_disableButton = false;
			NGUITools.SetActive(m_blockerLabel.gameObject, true);
			break;
		}
	}

	public override void ButtonCloseClick ()
	{
		base.ButtonCloseClick ();
		// Clears a static flag on the currency bar and returns to Null, which stops any countdown.
		ScreenBarTopCurrency.m_breakCount = false;
		EnterRewardState(RewardState.Null);
	}
}
