/*
 * Drives the card picker's bottom bar: a confirm button labelled Play or Confirm, a cancel button,
 * and for PvP a 30-second timer that confirms by itself. SetupBarBottomConfirm stores the callback
 * and resets the timer. LateUpdate handles the Escape key, advances the fill and fires the
 * auto-confirm. Both buttons act only while the UI state is CardPicker.
 */
using UnityEngine;

public class ScreenBarBottomConfirm : ScreenBase
{
	public CardPickerConfirm onButtonClick;

	[Header("ScreenBarBottomConfirm:", order = 2)]
	public UIBottomBarButton m_confirmButton;
	public UIBottomBarButton m_cancelButton;
    public UILabel          m_confirmButtonLabel;
    public UISprite         m_playSprite;
    public UISprite         m_confirmSprite;
    public UISprite         m_timerFill;
    /// <summary>
    /// Set when the timer ran out outside the card picker; the confirm is then delivered on the
    /// first frame the UI state is CardPicker again.
    /// </summary>
    private     bool        m_mayExit;
    /// <summary>
    /// Seconds left on the PvP timer. -1 means no timer, and once it drops below 0 it stops
    /// counting, so auto-confirm fires once.
    /// </summary>
    private     float       m_timeout = -1;

    public void SetupBarBottomConfirm(CardPickerConfirm callback, bool isStage, bool isPvp)
	{
        onButtonClick       = callback;
        // Cancel is hidden during the tutorial's CardPicker menu step.
        NGUITools.SetActive(m_cancelButton.gameObject, ManagerTutorial.instance.GetCurMenuStep() != TutorialMenuStep.CardPicker);
        NGUITools.SetActive(m_timerFill.gameObject, isPvp);
        m_timerFill.fillAmount          = 0;
        m_confirmButtonLabel.GetComponent<UILocalize>().key     = isStage ? "General_Play" : "General_Confirm";
        NGUITools.SetActive(m_playSprite.gameObject,    isStage);
        NGUITools.SetActive(m_confirmSprite.gameObject, !isStage);

        //add time if pvp
        m_timeout               = isPvp ? 30f : -1f;

    }

    private void LateUpdate()
    {
        // Escape acts as Cancel on Android and in the Windows editor, but only while no modal
        // dialog is open.
        if (m_modalDialogActiveCounter == 0)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    ButtonCancel();
                    return;
                }
            }
        }

        if (m_timeout >= 0)
        {
            // The fill grows from 0 to 1 as time passes, e.g. 12 s left of 30 gives 0.6.
            m_timerFill.fillAmount      = 1 - m_timeout/30f;
            m_timeout                   -= Time.deltaTime;
            if (m_timeout < 0) //confirm auto
            {
                if (ManagerUIMain.instance.GetCurrUIState() == UIState.CardPicker)
                {
                    if(onButtonClick != null) 
                        onButtonClick(true);
                    return;
                }
                else
                    m_mayExit = true;
            }
        }

        if (m_mayExit && ManagerUIMain.instance.GetCurrUIState() == UIState.CardPicker)
        {
            m_mayExit = false;
            if (onButtonClick != null)
            {
                onButtonClick(true);
            }
            return;

        }


    }
		
	#region events
	public void ButtonConfirm()
	{
		//if this is called when CardPicker is not active then it's a bug
		if(ManagerUIMain.instance.GetCurrUIState() != UIState.CardPicker)
		{
			return;
		}

		ManagerSounds.Play("Button click");
		if(onButtonClick != null)
		{
			onButtonClick(true);

		}
        else
        {
            // Without a callback, confirm falls back to ButtonCloseClick, which pops the UI state
            // stack.
            ButtonCloseClick();
        }
			
	}
	
	public void ButtonCancel()
	{
		//if this is called when CardPicker is not active then it's a bug
		if(ManagerUIMain.instance.GetCurrUIState() != UIState.CardPicker)
		{
			return;
		}

		ManagerSounds.Play("Button close");
		if(onButtonClick != null)
		{
			onButtonClick(false);
		}
		// The main menu is entered after the callback whether or not one was set.
		ManagerUIMain.instance.EnterState(UIState.MainMenu);
	}
	#endregion
} //END OF CLASS

/// <summary>
/// The confirm (true) or cancel (false) button of the card picker's bottom bar.
/// </summary>
public delegate void CardPickerConfirm(bool ok);
