/*
 * Fills a grid with one selector button per world and level reported by MapLoader, records the
 * last one clicked, and drives a two-step dialog. Start swaps the level-select window for the
 * online window, and each confirm sets a game mode on ManagerGame before entering the in-game
 * state. Only the offline multiplayer confirm passes the picked world and level on.
 */
using UnityEngine;

public class UIControlLevelSelector : MonoBehaviour 
{
	public UIWindow m_window;
	
	public UIGrid m_grid;
	public GameObject m_prefabLevelSelector;
		
	public UIWindow m_windowDialogLevelSelect;
	public UIWindow m_windowDialogOnline;
	
	/// <summary>
	/// These defaults of 1 hold until a button is picked. Picked values arrive one-based.
	/// </summary>
	private int m_worldSelect = 1;
	private int m_levelSelect = 1;
	
	void Start()
	{
		for(int currWorld = 0; currWorld < MapLoader.GetNumWorlds(); currWorld++)
		{
			for(int currLevel = 0; currLevel < MapLoader.GetNumLevels(currWorld); currLevel++)
			{
				GameObject go = NGUITools.AddChild(m_grid.gameObject, m_prefabLevelSelector);
				// Names and labels are one-based and two-digit: world 0, level 2 becomes W01_L03
				// and "W: 01 - L: 03", while the selector keeps the zero-based indices.
				go.name = "W" + (currWorld + 1).ToString("00") + "_L" + (currLevel + 1).ToString("00");
				
				TempLevelSelector selector = go.GetComponent<TempLevelSelector>();
				selector.m_label.text = "W: " + (currWorld + 1).ToString("00") + " - L: " + (currLevel + 1).ToString("00");
				selector.m_world = currWorld;
				selector.m_level = currLevel;
				// Each click overwrites m_worldSelect and m_levelSelect, so the last click before
				// confirming wins.
				selector.onButtonClick = SetLevelSelected;
			}
		}
	}
	
	public void ShowLevelSelector()
	{
		m_windowDialogLevelSelect.ShowWindow();
	}
	
	public void ButtonWindowDialog_Start()
	{
		m_windowDialogLevelSelect.HideWindow();
		m_windowDialogOnline.ShowWindow();
	}
	
	public void ButtonWindowDialog_OnlineConfirm()
	{
		ManagerGame.instance.SetGameMode(GameMode.OnlineMultiplayer);
		
		StartGame();
	}
	
	public void ButtonWindowDialog_OfflineSPConfirm()
	{
		ManagerGame.instance.SetGameMode(GameMode.Singleplayer);
		
		StartGame();
	}
	
	public void ButtonWindowDialog_OfflineMPConfirm()
	{
		ManagerGame.instance.SetGameMode(GameMode.Multiplayer, PlayerProfile.gameData.progress.GetStage(m_worldSelect, m_levelSelect));
		// Hands the same world and level to the UI manager, together with a fixed third argument.
		ManagerUIMain.instance.SetSelectedLevel(m_worldSelect, m_levelSelect, 666);
		
		StartGame();
	}
	
	public void StartGame()
	{
		ManagerUIMain.instance.EnterState(UIState.InGame);
	
		m_windowDialogOnline.HideWindow();
	}
	
	public void ButtonWindowDialog_Cancel()
	{
		m_windowDialogLevelSelect.HideWindow();
	}
	
	private void SetLevelSelected(int world, int level)
	{
		m_worldSelect = world;
		m_levelSelect = level;
	}
}
