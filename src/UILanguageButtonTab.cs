/*
 * Represents one language option tab. SetupTab fills its label, index, checked state and click
 * callback, and ButtonClick forwards the stored index to that callback.
 */
using UnityEngine;

public class UILanguageButtonTab : MonoBehaviour
{
	public delegate void ButtonLangClick(int index);
	public ButtonLangClick onButtonClick;
	
	public UILabel m_label;
	public UISprite m_check;
	public UIButton m_button;	
	[HideInInspector] public int m_index;
	
	public void SetupTab(string langName, int index, bool isChecked, ButtonLangClick callback)
	{
		m_label.text = langName;
		m_index = index;
		// UpdateTab reads m_label.text, so the label has to be set first.
		UpdateTab(isChecked);
		onButtonClick = callback;
	}
	
	public void UpdateTab(bool isChecked)
	{
		NGUITools.SetActive(m_check.gameObject, isChecked);
		// Disabling the checked tab keeps the current language from being clicked again.
		m_button.isEnabled = !isChecked;
		m_button.SetState((isChecked) ? UIButtonColor.State.Disabled : UIButtonColor.State.Normal, true);
		// The object is renamed with a prefix of 0_ for the checked tab and x_ for the others.
		transform.name = ((isChecked) ? ("0_") : ("x_")) + m_label.text;
	}

	public void ButtonClick()
	{
		if (onButtonClick != null)
		{
			onButtonClick(m_index);
		}
	}
	
}
