/*
 * Sets the overlay label to a localized message looked up by key for the given loading type; a
 * type with no case is still stored but leaves the text unchanged.
 */
using UnityEngine;

public class UILoadingOverlay : ScreenBase 
{
	public UILabel m_message;
	
	private LoadingMessageType m_type = LoadingMessageType.PleaseWait;
	
	public void SetupLoadingOverlay(LoadingMessageType msgType)
	{
		m_type = msgType;
		
		switch(m_type)
		{
			case LoadingMessageType.Loading:
			{
				m_message.text = Localization.Get("General_Loading");
			}
			break;
		
			case LoadingMessageType.WaitForPlayer:
			{
				m_message.text = Localization.Get("MatchIntro_WaitingForOtherPlayer");
			}
			break;
			
			case LoadingMessageType.PleaseWait:
			{
				m_message.text = Localization.Get("General_PleaseWait");
			}
			break;
		}
	}
}
