/*
 * Shows the defeat result during the tutorial. SetupDefeatTutorial sets the title, sound and
 * tutorial flags, then enters ShowBoAndKikki. Update starts the character's defeat animation once
 * its animator is active and moves to TapToExit when the animation's end-of-match time reaches
 * 1.0. ButtonCloseClick is wired to the blocker widget in Start, acts only in TapToExit, and sends
 * the tutorial back to its previous step.
 */
using UnityEngine;

public class ScreenDefeatTutorial : ScreenBase
{
	// defeat-tutorial states
	private enum DefeatTutorialState
	{
		Null = 0,
		ShowBoAndKikki,
		TapToExit
	}

	private DefeatTutorialState m_state;
	
	[Header("ScreenDefeatTutrial:", order=2)] 
	public ControlArcherBoAndKikki m_character;	
	public UILabel m_titleLabel;
	public UILabel m_tapToExitLabel;
	
	private bool m_animDone;

	public void SetupDefeatTutorial(EndOfMatchResults result, bool forfeit = false) 
	{
		ManagerTutorial.instance.m_defeatedByMango = true;
		// A forfeit always shows the Defeat title, even when the result is a draw.
		m_titleLabel.text = result.m_isDraw && !forfeit ? Localization.Get("GameOver_Draw") : Localization.Get("GameOver_Defeat");
		
		m_animDone = false;
		
		ManagerSounds.Play("Result lose", 0.5f, 1,0, 1, -1);

		NGUITools.SetActive(m_tapToExitLabel.gameObject, false);
		ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.LevelUp, WiseyState.Warning);
		
		// Clears the static coat fields on ScreenStartLevelFeedback.
		ScreenStartLevelFeedback.m_coat = null;
		ScreenStartLevelFeedback.m_coatUnlocked = null;

		EnterDefeatTutorialState(DefeatTutorialState.ShowBoAndKikki);
	}
	
	void Start() 
	{
		m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
	}

	void Update() 
	{
		// transition from bo and kikki anim to string
		if((m_state == DefeatTutorialState.ShowBoAndKikki) && (m_character.m_anim != null))
		{
			// m_animDone makes EndOfMatchAnim run only once, and only after the animator component
			// is active and enabled.
			if((false == m_animDone) && (m_character.m_anim.isActiveAndEnabled))
			{
				m_animDone = true;
				m_character.EndOfMatchAnim(EndOfMatchResults.MatchResult.Defeat);
			}		
			
			if(m_character.GetEndOfMatchCurTime() >= 1.0f)
			{
				EnterDefeatTutorialState(DefeatTutorialState.TapToExit);
			}
		}
	}
	
	private void EnterDefeatTutorialState(DefeatTutorialState state)
	{
		// Entering the current state again does nothing.
		if(m_state == state)
			return;

		m_state = state;
		switch(m_state)
		{
			case DefeatTutorialState.ShowBoAndKikki:
			break;

			case DefeatTutorialState.TapToExit:
			NGUITools.SetActive(m_tapToExitLabel.gameObject, true);
			break;
		}
	}
	
	public override void ButtonCloseClick() {
		if(m_state == DefeatTutorialState.TapToExit)
		{
			ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.None, WiseyState.Information);
			ManagerUIMain.instance.ToggleConfetiParticle(false);

			// Moving to Null makes later clicks do nothing until the screen is set up again.
			EnterDefeatTutorialState(DefeatTutorialState.Null);
			
			ManagerTutorial.instance.m_defeatedByMango = false;
			ManagerTutorial.instance.UpdatePreviousTutorialStep();
		}
	}
}
