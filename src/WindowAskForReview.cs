/*
 * Handles the three answers of a review prompt: each button reports the choice to AskForReview and
 * then returns to the main menu.
 */
using UnityEngine;

public class WindowAskForReview : ScreenBase
{	
	
	public void ButtonYes()
	{
		AskForReview.UserSelected_Yes();
		ManagerUIMain.instance.EnterState(UIState.MainMenu);
	}
	
	public void ButtonLater()
	{
		AskForReview.UserSelected_RemindMeLaterEvent();
		ManagerUIMain.instance.EnterState(UIState.MainMenu);
	}
	
	public void ButtonNo()
	{
		AskForReview.UserSelected_DontAskAgain();
		ManagerUIMain.instance.EnterState(UIState.MainMenu);
	}
	

}
