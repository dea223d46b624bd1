/*
 * Cap list entry that shows a key price. Setting the price writes both labels. LateUpdate hides
 * the inner container when the master container is outside its panel, and Update keeps the button
 * enabled only while the price is positive.
 */
using UnityEngine;


public class UICapFirstButton : UICapItemBase {
	
	public ParticleSystem m_keysParticles;
	public UILabel m_keysLabel;
	public UILabel m_labelPrice;
	
	[SerializeField]
	protected int _price = 888;
	public int m_price { get { return _price; } set { m_keysLabel.text = value.ToString(); m_labelPrice.text = value.ToString(); _price = value; }}

	void LateUpdate () {
		// Update "culling".
		if (m_masterContainer.panel != null) m_container.gameObject.SetActive(
			UIWindow.WidgetInsidePanel(m_masterContainer, m_masterContainer.panel)
		);
	}
	
	void Update () {
		// The button state and color change only when enabled-ness actually needs to flip.
		if (m_price > 0) {
			if (!m_button.isEnabled) {
				m_button.isEnabled = true;
				m_button.UpdateColor(true);
			}
		} else if (m_button.isEnabled) {
			m_button.isEnabled = false;
			m_button.UpdateColor(true);
		}
	}
}
