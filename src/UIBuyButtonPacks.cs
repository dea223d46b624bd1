/*
 * Pack offer button that fills its description and prices from the pack offer at position
 * m_buttonNum-1, so button numbers are 1-based. All work happens only while the game is playing,
 * so the context menu call does nothing in the editor.
 */
using UnityEngine;

using System;

public class UIBuyButtonPacks : UIBuyButton {
	
	public UILabel m_description;
	public UILocalize m_descriptionLocalize;
	public UILabel m_price1;
	public UILabel m_price2;
	public UILabel m_price3;

	
	void Start () {
		GetLocalizes();
	}
	
	[ContextMenu("CopyValuesFromSource()")]
	protected new void CopyValuesFromSource () {
		base.CopyValuesFromSource();
	}
	
	[ContextMenu("GetLocalizes()")]
	protected new void GetLocalizes () {
		if (Application.isPlaying) {
			base.GetLocalizes();
			// Button numbers larger than the offer count are rejected, and both values are logged.
			if (PlayerProfile.gameData.prices.packOffers.Length < m_buttonNum) {
				Console.LogError("PACK OFFERS LENGTH: " + PlayerProfile.gameData.prices.packOffers.Length + "\nPACK BUTTON NUM: " + m_buttonNum);
				return;
			}
			// Button 1 shows three seed prices from seeds[0] to seeds[2]; other buttons show one
			// token price. The key comes from the number, so button 2 uses "GetPacks_Item2_Desc"
			// filled with the card and sticker counts.
			if (m_buttonNum == 1) {
				m_description.text = string.Format(Localization.Get("GetPacks_Item"+m_buttonNum+"_Desc"), g_Misc.PointsToString(PlayerProfile.gameData.prices.packOffers[m_buttonNum-1].numCards), g_Misc.PointsToString(PlayerProfile.gameData.prices.packOffers[m_buttonNum-1].numStickers));
				m_price1.text = g_Misc.PointsToString(PlayerProfile.gameData.prices.packOffers[m_buttonNum-1].seeds[0]);
				m_price2.text = g_Misc.PointsToString(PlayerProfile.gameData.prices.packOffers[m_buttonNum-1].seeds[1]);
				m_price3.text = g_Misc.PointsToString(PlayerProfile.gameData.prices.packOffers[m_buttonNum-1].seeds[2]);
			} else {
				m_description.text = string.Format(Localization.Get("GetPacks_Item"+m_buttonNum+"_Desc"), g_Misc.PointsToString(PlayerProfile.gameData.prices.packOffers[m_buttonNum-1].numCards), g_Misc.PointsToString(PlayerProfile.gameData.prices.packOffers[m_buttonNum-1].numStickers));
				m_price1.text = g_Misc.PointsToString(PlayerProfile.gameData.prices.packOffers[m_buttonNum-1].tokens);
			}
		}
	}
}
