/*
 * Holds references to a settings tab's button and its two labels, with no behaviour.
 */
using UnityEngine;

public class UISettingsButtonTab : MonoBehaviour {

	public UIButton m_button;
	public UILabel 	m_label;
	public UILabel 	m_buttonLabel;
}
