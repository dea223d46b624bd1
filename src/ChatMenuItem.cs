/*
 * Drives one chat menu entry: each frame Update enables or disables the button for non-emote
 * entries, and a press passes the entry's ChatItemType to whatever is subscribed to onButtonClick.
 */
using UnityEngine;

public class ChatMenuItem : MonoBehaviour 
{
    public ButtonChatItem onButtonClick;
    public ChatItemType m_type;
    public UIButton m_button;
    public UILabel m_label;

    public string m_text
    {
        get { return m_label.text; }
        set { m_label.text = value; }
    }

    void Update()
    {
        // Emote entries are never gated. Other entries are usable only while chat is on in the
        // config and the HUD allows sending. The button is written only when its state differs.
        if (m_type != ChatItemType.Emote)
        {
            bool isOn = PlayerProfile.gameData.config.IsChatOn() && ManagerUIMain.instance.m_managerHUD.AllowSendMsg();
            if (isOn && !m_button.isEnabled)
            {
                m_button.isEnabled = true;
            }
            else if (!isOn && m_button.isEnabled)
            {
                m_button.isEnabled = false;
            }
        }
    }

    public void ThisPressed()
    {
        if (onButtonClick != null)
        {
            onButtonClick(m_type);
        }
    }
}

/// <summary>
/// A chat menu item was pressed.
/// </summary>
public delegate void ButtonChatItem(ChatItemType type);
