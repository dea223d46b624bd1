/*
 * Fills and runs the waiting overlay of the versus screen. SetupVersusOverlay picks a waiting
 * message and shows either the stage's event coat or a boss portrait. The close button or the
 * Escape key leaves the match and returns to the main menu.
 */
using UnityEngine;

public class ScreenVersusOverlay : ScreenBase
{

    [Header("Elements:", order=1)]
	public Transform m_eventCoatSpawnPoint;

    public UILabel m_messageLabel;
	public UILabel m_eventLabel;
	public UILabel m_eventSecondaryLabel;

    public UIButton m_closeButton;

	public void SetupVersusOverlay(UnlockableStage stage, UICoatBase coat = null)
	{
		// Regular stages show a loading message, PvP shows an awaiting-player message, and every
		// other type shows the waiting-for-other-player message.
		m_messageLabel.text =	 stage.m_type == StageType.Regular ?
								 Localization.Get("General_Loading") : 
								 stage.m_type == StageType.PvP ? 
								 Localization.Get("PlayerVersus_Awaiting"):
								 Localization.Get("MatchIntro_WaitingForOtherPlayer");

		// The close button is offered only once the tutorial has moved past the Cup step.
		NGUITools.SetActive(m_closeButton.gameObject, ManagerTutorial.instance.GetCurStepIndex() > (int)TutorialStep.Cup);

		foreach( Transform slot in m_eventCoatSpawnPoint )
		{
			Destroy(slot.gameObject);
		}
		
        // A copy of the coat is shown with its TweenPosition removed and its button and glyph
        // parts hidden. The secondary label is shown only for Qualifiers stages.
        if(coat != null)
        {
			GameObject eventCoat = NGUITools.AddChild(m_eventCoatSpawnPoint.gameObject, coat.gameObject);

			UICoatBase eventStage = eventCoat.GetComponent<UICoatBase>();
			eventStage.m_stage = stage;

			if(eventStage.m_container.GetComponent<TweenPosition>()!=null)
				Destroy(eventStage.m_container.GetComponent<TweenPosition>());

            if (eventStage.m_buttonBaseElement != null)
				NGUITools.SetActive(eventStage.m_buttonBaseElement.gameObject, false);
            if (eventStage.m_buttonElement != null)
				NGUITools.SetActive(eventStage.m_buttonElement.gameObject, false);
            if (eventStage.m_glyphBase != null)
				NGUITools.SetActive(eventStage.m_glyphBase.gameObject, false);

			
			m_eventLabel.text = eventStage.GetGroupName();
			m_eventSecondaryLabel.text = eventStage.m_stage.m_type.ToString();
			NGUITools.SetActive(m_eventSecondaryLabel.gameObject, eventStage.m_stage.m_type == StageType.Qualifiers);
			
			


		}
		else
		{
			// Without a coat, a round boss portrait named after the stage id is used, and the
			// label shows the PvP title or the group's localized name.
			GameObject portraitRoundPrefab = ManagerUIMain.instance.m_portraitRoundPrefab.gameObject;
            Transform portraitRound = NGUITools.AddChild(m_eventCoatSpawnPoint.gameObject, portraitRoundPrefab).transform;
            portraitRound.name = stage.m_id;
            portraitRound.localPosition = Vector3.zero;		

            UIPortrait portrait = portraitRound.GetComponent<UIPortrait>();
            portrait.SetupPortrait(stage.GetStageBossType());

            m_eventLabel.text = stage.m_type == StageType.PvP ? Localization.Get("PlayerVersus_Title") : Localization.Get(stage.m_group.m_id);
            m_eventSecondaryLabel.text = string.Empty;
            NGUITools.SetActive(m_eventSecondaryLabel.gameObject, false);
		}
	}

    public void LateUpdate()
    {
        // Escape acts as the close button on Android and in the Windows editor, but only while no
        // modal dialog is open.
        if (m_modalDialogActiveCounter == 0)
        {
            if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor)
            {
                if (Input.GetKeyDown(KeyCode.Escape))
                {
                    ButtonCloseClick();
                    return;
                }
            }
        }
    }
	
	public void CloseScreen()
	{

        ManagerGame.instance.LeaveMatch(true);
        ManagerUIMain.instance.EnterState(UIState.MainMenu);
	}
	
    public override void ButtonCloseClick()
    {
        ManagerSounds.Play("Button click");
		CloseScreen();
    }
}
