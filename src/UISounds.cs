using UnityEngine;


///<summary>
///This class is an extension of ManagerSounds class for use in NGUI.
///Use it with MonoBehaviour' NGUI callbacks for UIButtons
///You will need to set up the SFX names on each of the callbacks from the Inspector
///</summary>
public class UISounds : MonoBehaviour
{
	public string	m_onClickSnd = "Button click";

	///<summary>
	///Plays the sound associated with the "OnClick". This needs to be set on the Event Delegates on NGUI buttons, set the m_onClickSnd field or in the inspector as a name of the file wanted to play
	///</summary>
	public void OnClick()
	{
		ManagerSounds.Play(m_onClickSnd, 0f, 1f, 0f, 1f);
	}
}
