/*
 * Holds serialized references for a screen with a title, two descriptions, yes and no buttons and
 * a player portrait, none of which this class sets. Both button handlers only log
 * UIButton.current, the button that raised the event.
 */
using UnityEngine;

public class ScreenPlayerProfileLoadProgress : ScreenBase
{
	[Header("Content:", order = 2)]
	[SerializeField] private UILabel m_title;
	[SerializeField] private UILabel m_description;
	[SerializeField] private UILabel m_descriptionWarning;
	
	[Header("Buttons:", order = 3)]
	[SerializeField] private UIButton m_buttonYes;
	[SerializeField] private UILabel m_buttonYesText;
	[SerializeField] private UISprite m_buttonYesGlyph;
	[SerializeField] private UIButton m_buttonNo;
	[SerializeField] private UILabel m_buttonNoText;
	[SerializeField] private UISprite m_buttonNoGlyph;
	
	[Header("UIPlayerPortrait:", order = 4)]
	public UIPlayerPortrait m_playerPortrait;
	
	
	public void ButtonLoadPressed()
	{
		Console.Log("ScreenPlayerProfileLoadProgress.ButtonLoadPressed(): <b>" + UIButton.current + "</b> pressed.");
	}
	
	public void ButtonCancelPressed()
	{
		Console.Log("ScreenPlayerProfileLoadProgress.ButtonCancelPressed(): <b>" + UIButton.current + "</b> pressed.");
	}
}
