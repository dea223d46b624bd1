/*
 * Token offer button that fills the amount, price and promo label from token offer m_buttonNum-1,
 * so button numbers are 1-based.
 */
using UnityEngine;


public class UIBuyButtonTokens : UIBuyButton {
	
	public UILabel m_description;
	public UILocalize m_descriptionLocalize;
	public UILabel m_price;
	public UIWidget m_descriptionPromoSet;
	public UILabel m_descriptionPromo;

	
	public void SetupButtonTokens () {
		GetLocalizes();
	}
	
	void Start () {
		SetupButtonTokens();
	}
	
	[ContextMenu("CopyValuesFromSource()")]
	protected new void CopyValuesFromSource () {
		base.CopyValuesFromSource();
	}
	
	[ContextMenu("GetLocalizes()")]
	protected new void GetLocalizes () {
		base.GetLocalizes();
		//set cant visual
		TokensOffer tO = PlayerProfile.gameData.prices.tokenOffers[m_buttonNum-1];
		int bonusedCount = PlayerProfile.gameData.ApplyGameOffersToTokens(tO);
		// The promo set shows only when game offers change the amount, for example 100 tokens
		// bonused to 120.
		if (tO.tokens != bonusedCount) {
			NGUITools.SetActive(m_descriptionPromoSet.gameObject, true);
			m_descriptionPromo.text = g_Misc.PointsToString(bonusedCount);
		} else {
			NGUITools.SetActive(m_descriptionPromoSet.gameObject, false);
		}
		string price = ManagerIAP.instance.GetProductPriceByName(tO.id);
		m_description.text = g_Misc.PointsToString(tO.tokens);
		// The store's localized price for the offer id is preferred, and the offer's own price
		// string is used when the store returns null.
		m_price.text = (price == null) ? tO.price : price;
	}
}
