/*
 * Seed purchase button whose setup only runs the base title-localizer lookup, on Start and from
 * the context menu.
 */
using UnityEngine;


public class UIBuyButtonSeeds : UIBuyButton {
	
	public UILabel m_description;
	public UILabel m_price;
	public UISprite m_glyph;

	
	void Start () {
		GetLocalizes();
	}
	
	[ContextMenu("CopyValuesFromSource()")]
	protected new void CopyValuesFromSource () {
		base.CopyValuesFromSource();
	}
	
	[ContextMenu("GetLocalizes()")]
	protected new void GetLocalizes () {
		base.GetLocalizes();
	}
}
