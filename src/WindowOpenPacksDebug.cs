/*
 * Debug screen for opening packs directly. Each frame, while the profile's pack count array is
 * non-null, it writes the counts at indices 0 to 3 into the four button labels. Each button asks
 * the network manager to open a pack of type "0" to "3" and passes no success or error callbacks.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// WindowOpenPacksDebug:
/// </summary>
public class WindowOpenPacksDebug : ScreenBase 
{
	public UIButton m_buttonS;
	public UIButton m_buttonM;
	public UIButton m_buttonL;
	public UIButton m_buttonXL;

	void Update()
	{	
		// Indices 0 to 3 are read directly, so a non-null array must hold at least four entries.
		if (PlayerProfile.gameData.packs.packs != null)
		{
			// Button changing:
			m_buttonS.gameObject.GetComponentInChildren<UILabel>().text = "Open Small Packs ( x" + PlayerProfile.gameData.packs.packs[0] + " )";
			m_buttonM.gameObject.GetComponentInChildren<UILabel>().text = "Open Medium Packs ( x" + PlayerProfile.gameData.packs.packs[1] + " )";
			m_buttonL.gameObject.GetComponentInChildren<UILabel>().text = "Open Large Packs ( x" + PlayerProfile.gameData.packs.packs[2] + " )";
			m_buttonXL.gameObject.GetComponentInChildren<UILabel>().text = "Open Extra Large Packs ( x" + PlayerProfile.gameData.packs.packs[3] + " )";
		}
	}	

	//
	// UI:
	//
	public void ButtonOpenS()
	{
		ManagerNetwork.instance.OpenPlayerPack("0", null, null);
	}	

	public void ButtonOpenM()
	{
		ManagerNetwork.instance.OpenPlayerPack("1", null, null);
	}

	public void ButtonOpenL()
	{
		ManagerNetwork.instance.OpenPlayerPack("2", null, null);
	}

	public void ButtonOpenXL()
	{
		ManagerNetwork.instance.OpenPlayerPack("3", null, null);
	}
}
