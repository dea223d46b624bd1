/*
 * Shows one of three UI sets for a garden seed slot: a plant prompt, a growing view with a timer
 * and a get-now price, or a ready view, plus a flower that shows while growing or ready. Start
 * resets the state to Null, so the next UpdateSeedStates call picks the state from the garden
 * data. After that, each call moves only along the transitions allowed from the current state. The
 * side enum value is the index into the garden arrays.
 */
using UnityEngine;

using System;

public class UIButtonSeed : MonoBehaviour {

	[System.Serializable]
	public enum UIButtonSeedStates {
		Null,
		PlantASeed,
		CollectNow,
		Ready
	}
	
	[HeaderAttribute("Flower:")]
	public UIFlower m_flower;
	
	[HeaderAttribute("Plant A Seed:")]
	public GameObject m_plantSeedSet;
	public UILabel m_plantSeedLabel;
	
	[HeaderAttribute("Ready:")]
	public GameObject m_readySet;
	public UILabel m_readyLabel;
	
	[HeaderAttribute("Set Purchase:")]
	public GameObject m_purchaseSet;
	public UILabel m_purchaseLabel;
	public UILabel m_purchaseTimer;
	public UILabel m_purchasePrice;
	
	[SerializeField]
	public UIButtonSeedStates m_state = UIButtonSeedStates.PlantASeed;
	
	
	/////
	//
	// General
	//
	/////
	void Start () {
		// With Null, every set and the flower stay hidden until the first UpdateSeedStates call.
		SetState(UIButtonSeedStates.Null);
		
		m_purchasePrice.text = g_Misc.PointsToString(PlayerProfile.gameData.prices.plantTokensGetNow);
	}

	public void UpdateSeedStates (ScreenElementSide side) {
		
		int sideIndex = (int) side;
		int remainingSeconds = PlayerProfile.gameData.garden.GetRemainingSeconds(sideIndex);
		
		// Only Null jumps straight to Ready. For example, PlantASeed with 1 seed and 0 seconds
		// left goes to CollectNow first and reaches Ready on the next call.
		switch (m_state) {
			case UIButtonSeedStates.Null:
				if (PlayerProfile.gameData.garden.seedsCount[sideIndex] > 0) {
					if (remainingSeconds <= 0) {
						SetState(UIButtonSeedStates.Ready);
					} else {
						SetState(UIButtonSeedStates.CollectNow);
					}
				} else SetState(UIButtonSeedStates.PlantASeed);
				break;
			case UIButtonSeedStates.PlantASeed:
				if (PlayerProfile.gameData.garden.seedsCount[sideIndex] > 0) {
					SetState(UIButtonSeedStates.CollectNow);
				}
				break;
			case UIButtonSeedStates.CollectNow:
				{
					// The timer label is refreshed on every call while growing, before the
					// transition checks.
					m_purchaseTimer.text = g_Misc.TimerToString(remainingSeconds);
					if (PlayerProfile.gameData.garden.seedsCount[sideIndex] > 0) {
						if (remainingSeconds <= 0) {
							SetState(UIButtonSeedStates.Ready);
						}
					} else {
						SetState(UIButtonSeedStates.PlantASeed);
					}
				} break;
			case UIButtonSeedStates.Ready:
				if (PlayerProfile.gameData.garden.seedsCount[sideIndex] <= 0) {
					SetState(UIButtonSeedStates.PlantASeed);
				}
				break;
		}
	}
	
	public void SetState (UIButtonSeedStates state) {
		m_state = state;
		
		// Exactly one set is active per state except Null, which shows none.
		m_flower.m_isReady = (state == UIButtonSeedStates.Ready);
		
		NGUITools.SetActive(m_plantSeedSet, m_state == UIButtonSeedStates.PlantASeed);
		NGUITools.SetActive(m_readySet, m_state == UIButtonSeedStates.Ready);
		NGUITools.SetActive(m_purchaseSet, m_state == UIButtonSeedStates.CollectNow);
		NGUITools.SetActive(m_flower.gameObject, (m_state == UIButtonSeedStates.CollectNow || m_state == UIButtonSeedStates.Ready));
	}
}
