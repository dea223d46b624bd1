/*
 * Shows the local player's PvP id and offers two add-friend buttons. SetupPlayerInfoAddFriends
 * must run first: it fills the id label and stores the callbacks that the buttons later invoke.
 * LateUpdate hides the content while it lies outside its panel.
 */
using UnityEngine;

public class PlayerInfoAddFriends : MonoBehaviour 
{
    public delegate void AddFriendFB();
    public delegate void AddFriendID();

    public AddFriendFB m_onAddFriendFB;
    public AddFriendID m_onAddFriendID;

    public UIWidget m_masterContainer;
    public UIWidget m_container;
    public UIButton m_fbButton;
    public UILabel m_id;

    public void SetupPlayerInfoAddFriends(AddFriendFB callbackFB, AddFriendID callbackID)
    {
        m_id.text = PlayerProfile.gameData.info.pvpId.ToString();

        m_onAddFriendFB = callbackFB;
        m_onAddFriendID = callbackID;

        // The Facebook button is hidden while already logged in to Facebook.
        NGUITools.SetActive(m_fbButton.gameObject, !ManagerFacebook.IsLoggedIn());
    } 

    void LateUpdate()
    {
        if (m_container != null && m_masterContainer != null && m_masterContainer.panel != null)
        {
            // m_container is deactivated whenever UIWindow.WidgetInsidePanel reports
            // m_masterContainer outside its panel, and reactivated when it is back inside.
            m_container.gameObject.SetActive(UIWindow.WidgetInsidePanel(m_masterContainer, m_masterContainer.panel));
        }
    }

    /// <summary>
    /// Both buttons play the click sound even when no callback is set.
    /// </summary>
    public void ButtonFBPressed()
    {
        ManagerSounds.Play("Button click");
        if (m_onAddFriendFB != null)
        {
            m_onAddFriendFB();                
        }
    }

    public void ButtonFriendPressed()
    {
        ManagerSounds.Play("Button click");
        if (m_onAddFriendID != null)
        {
            m_onAddFriendID();
        }
    }
}
