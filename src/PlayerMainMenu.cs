/*
 * Positions the menu character with UIAppleFixer's menu offset and scale, matches its colour to
 * the profile each frame, and calls its enter or leave hooks when visibility changes.
 */
using UnityEngine;

public class PlayerMainMenu : MonoBehaviour
{
	public ControlArcher m_character = null;
	public bool isVisible = false;

    public void Start()
    {
        m_character.transform.localPosition = UIAppleFixer.GetCharacterOffset_Menus();
        m_character.transform.localScale = UIAppleFixer.GetCharacterScale_Menus();
    }

	public void Update()
	{
        // Wraps the colour index by the ArcherColor count, e.g. 5 with 4 colours gives 1;
        // m_character must be a ControlArcherBoAndKikki.
        if ((ArcherColor)PlayerProfile.gameData.info.gameColor != m_character.GetArcherColor())
        {
            ((ControlArcherBoAndKikki)m_character).SetArcherColor((ArcherColor)(PlayerProfile.gameData.info.gameColor % System.Enum.GetValues(typeof(ArcherColor)).Length));
        }
	}

	public void SetVisible(bool option)
	{
		if(option == isVisible) return;

		isVisible = option;

		if(option == true)
		{
            m_character.EnterMenuScreen();
            m_character.m_archerVisual.gameObject.SetActive(true);
		}
		else
		{
            m_character.LeaveMenuScreen();
		}
	}

    public void CharacterButtonPress()
    {
        Console.Log("yey");
    }
}
