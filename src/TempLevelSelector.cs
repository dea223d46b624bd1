/*
 * Reports a press of this level button by passing its zero-based world and level, each plus one,
 * to the main UI manager and then to any onButtonClick subscriber.
 */
using UnityEngine;

public class TempLevelSelector : MonoBehaviour
{
    public delegate void ButtonClick(int selWorld, int selLevel);

    public ButtonClick onButtonClick;

    public Transform m_self;

    public UIButton m_button;
    public UILabel m_label;

    [HideInInspector]
    public int m_world;
    [HideInInspector]
    public int m_level;
    
    public void SelfButtonPressed()
    {
        Console.Log(m_label + "(TempLevelSelector) was pressed.");

        ManagerUIMain.instance.SetSelectedLevel(m_world + 1, m_level + 1, 666);

        if (onButtonClick != null)
            onButtonClick(m_world + 1, m_level + 1);
    }

}
