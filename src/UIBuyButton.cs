/*
 * Base for store buy buttons. It holds serializable groups of description and price widgets, the
 * sprites of the button base, a title with its localizer, and a depth counter. Start fills a
 * missing self widget from this GameObject, records its depth, defaults the source to this button
 * and finds the title localizer. Subclasses hide CopyValuesFromSource and GetLocalizes with new
 * versions exposed in the context menu.
 */
using UnityEngine;

using System;

[ExecuteInEditMode]
public class UIBuyButton : MonoBehaviour {
	[Serializable]
	public class UIBuyButtonOptions {
		public UIWidget self;
		public UILabel label;
		public UILabel[] otherLabels;
		public UIWidget[] othersWidgets;
	}
	
	[Serializable]
	public class UIBuyButtonBaseElements {
		public UISprite m_buttonGradient;
		public UISprite m_buttonFace;
		public UISprite m_buttonHighlight;
		public UISprite m_buttonBase;
		public UISprite m_buttonShadow;
		public UIWidget m_descriptionSet;
		public UIWidget m_priceSet;
	}
	
	[HeaderAttribute("Don't touch:", order = 10)]
	public UIBuyButtonOptions m_descriptionTokens;
	public UIBuyButtonOptions m_descriptionPacks;
	public UIBuyButtonOptions m_descriptionSeeds;
	public UIBuyButtonOptions m_priceMoney;
	public UIBuyButtonOptions m_priceTokens;
	public UIBuyButtonOptions m_priceSeeds;
	
	public UIBuyButtonBaseElements m_base;
	
	private UIBuyButton m_source;
	
	[HeaderAttribute("Active Elements:", order = 1)]
	public UILabel m_title;
	public UILocalize m_titleLocalize;
	public UITexture m_texture;
	
	int m_depth = 0;
	public UIWidget m_self;
	
	public int m_buttonNum = 0;
	
	
	/////
	// 
	// GENERAL
	/////
	void Start () {
		if (m_self == null)
			m_self = this.GetComponent<UIWidget>();
		// m_self must resolve here. The depth is copied once, and IncreaseDepth or DecreaseDepth
		// change only this stored integer, not the widget.
		m_depth = m_self.depth;
		
		if (m_source == null)
			m_source = this;
		
		GetLocalizes();
	}
	
	
	/////
	//
	// Main Functions
	//
	/////
	public void IncreaseDepth () {
		m_depth++;
	}

	public void DecreaseDepth () {
		m_depth--;
	}
	
	
	/////
	//
	// Auxiliar
	//
	/////
	protected void CopyValuesFromSource () {
		if (m_source == null) {
			Console.LogError("UIBuyButton: Source is missing...");
			return;
		}
		// The option groups are classes, so these assignments share the source's instances rather
		// than copying them.
		m_descriptionTokens = m_source.m_descriptionTokens;
		m_descriptionPacks = m_source.m_descriptionPacks;
		m_descriptionSeeds = m_source.m_descriptionSeeds;
		m_priceMoney = m_source.m_priceMoney;
		m_priceTokens = m_source.m_priceTokens;
		m_priceSeeds = m_source.m_priceSeeds;
		m_self = m_source.m_self;
		m_title = m_source.m_title;
		m_texture = m_source.m_texture;
		m_base = m_source.m_base;
	}
	
	protected void GetLocalizes () {

		// The localizer is looked up only when it is unassigned and a title exists.
		if (m_titleLocalize == null && m_title != null) {
			m_titleLocalize = m_title.GetComponent<UILocalize>();
		}
	}
}
