/*
 * Modal dialog that asks for a friend ID and passes the typed text to a ButtonAddFriend callback,
 * with true for Add and false for Cancel or the back key, then hides itself.
 */
using UnityEngine;

public class DialogAddFriend : ScreenBase
{
    public ButtonAddFriend m_onAddFriend;
    public UIInput m_friendID;

    /// <summary>
    /// Paired with OnDisable so the shared modal counter rises and falls with this dialog's active
    /// state.
    /// </summary>
    protected override void OnEnable()
    {
        m_modalDialogActiveCounter++;
    }

    void OnDisable()
    {
        m_modalDialogActiveCounter--;
    }

    public void SetupDialogAddFriend(ButtonAddFriend callback)
    {
        m_onAddFriend = callback;

        // Clears any text left from a previous showing.
        m_friendID.value = string.Empty;
    }
    
    void LateUpdate()
    {
        //On Android or in the Windows editor, hitting "esc" will behave as the back button
        if (Application.platform == RuntimePlatform.Android
            || Application.platform == RuntimePlatform.WindowsEditor)
        {
            if (Input.GetKeyDown(KeyCode.Escape))
            {
                ButtonCancelPressed();
                return;
            }
        }
    }

    public void ButtonAddPressed()
    {
        ManagerSounds.Play("Button click");
        if (m_onAddFriend != null)
        {
            m_onAddFriend(m_friendID.value, true);
        }
        ButtonCloseClick();
    }

    /// <summary>
    /// Cancel still invokes the callback, with false, so the caller hears about every close path
    /// except a direct ButtonCloseClick.
    /// </summary>
    public void ButtonCancelPressed()
    {
        ManagerSounds.Play("Button close");
        if (m_onAddFriend != null)
        {
            m_onAddFriend(m_friendID.value, false);
        }
        ButtonCloseClick();
    }

    public override void ButtonCloseClick()
    {
        SetVisible(false, false, false, false);
    }
}
