/*
 * Forwards a button click to onButtonClick unless m_disableButton is set, and does nothing when no
 * handler is subscribed.
 */
using UnityEngine;

public class UIBlockerWidget : MonoBehaviour 
{
	[HideInInspector]
	public bool m_disableButton;
	
	public void ButtonClick()
	{
		if(!m_disableButton && onButtonClick != null)
		{
			onButtonClick();
		}
	}
	
	public delegate void CallbackButtonClick();
	public event CallbackButtonClick onButtonClick;
}
