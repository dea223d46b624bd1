/*
 * Shows a cutscene after a won boss stage. SetupCutsceneEndBoss checks the results, replaces
 * whatever sits under the spawn point with the opponent's archer prefab on the front UI layer,
 * poses it by enemy type and sets a localized message keyed by that type. Update then plays the
 * archer's Defeat end-of-match animation once its ControlArcher is active. A close click from the
 * blocker widget opens the game-over screen and stops the confetti. Setup returns false and
 * changes nothing when the results or stage are missing, the stage is not a boss stage, or the
 * player did not win.
 */
using UnityEngine;

public class ScreenEndBossEvent : ScreenBase {
		
	[Header ("ScreenEndBossEvent:")]
	[SerializeField]private UILabel m_content;
	[SerializeField]private Transform m_balloonTipMark;
	[SerializeField]private Transform m_boss;
	[SerializeField]private Transform m_bossSpawn;

	private GameObject m_archerGO;
	private bool m_playedArcherAnim;

	private void Start() {
		m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
	}

	public bool SetupCutsceneEndBoss(EndOfMatchResults results) {
		if(results == null) { return false; }
		if(results.m_stage == null) { return false; }
		if(results.m_stage.IsBossStage() == false) { return false; }
		if(results.m_isWinner == false) { return false; }

		// Removes any archer spawned by an earlier setup.
		foreach(Transform t in m_bossSpawn) {
			Destroy(t.gameObject);
		}
		// The prefab path is "Archers/" followed by the enum name of the opponent's archer model.
		GameObject loadArcher = (GameObject)Resources.Load("Archers/"+ManagerGame.instance.m_singlePlayer.m_opponentPlayer.m_archerModel.ToString());
		m_archerGO = NGUITools.AddChild(m_bossSpawn.gameObject, loadArcher);
		
		g_Misc.SetLayer(m_archerGO.transform, g_Globals.m_layerUIFront);

		// The cast to ControlPlayerComputer throws InvalidCastException if the opponent is any
		// other player type.
		ComputerEnemyType type = ((ControlPlayerComputer)ManagerGame.instance.m_singlePlayer.m_opponentPlayer).m_ai.m_enemyType;
		
		ManagerSounds.Play("End of boss", 0.5f,1,0, 1, -1);
		
		switch(type) {
		case ComputerEnemyType.Paws:
			// Paws is turned to face the camera, and its contraption visual is hidden when the
			// component is present.
			m_archerGO.transform.localRotation = Quaternion.Euler(0, 180, 0);
			m_archerGO.transform.localPosition = new Vector3(0, 1.4f, 6f);
			ControlArcherPaws paw = m_archerGO.GetComponent<ControlArcherPaws>();

			if(paw) {
				paw.m_visualContraption.gameObject.SetActive(false);
			}
			break;
		case ComputerEnemyType.Mango:
			// Each Mango variant writes its own model value onto the spawned archer, with its own
			// rotation and offset. Paco and Muu keep the prefab's position and are only rotated.
			m_archerGO.GetComponent<ControlArcher>().m_archerModel = ArcherModel.Enemy02_Mango;
			m_archerGO.transform.localRotation = Quaternion.Euler(0, 165, 0);
			m_archerGO.transform.localPosition = new Vector3(0, 1.08f, 4f);
			break;
		case ComputerEnemyType.FireMango:
			m_archerGO.GetComponent<ControlArcher>().m_archerModel = ArcherModel.Enemy03_FireMango;
			m_archerGO.transform.localRotation = Quaternion.Euler(0, 180, 0);
			m_archerGO.transform.localPosition = new Vector3(0, 1.08f, 4f);
			break;
		case ComputerEnemyType.SnowMango:
			m_archerGO.GetComponent<ControlArcher>().m_archerModel = ArcherModel.Enemy04_SnowMango;
			m_archerGO.transform.localRotation = Quaternion.Euler(0, 180, 0);
			m_archerGO.transform.localPosition = new Vector3(0, 1.2f, 3.8f);
			break;
		case ComputerEnemyType.GhostMango:
			m_archerGO.GetComponent<ControlArcher>().m_archerModel = ArcherModel.Enemy05_GhostMango;
			m_archerGO.transform.localRotation = Quaternion.Euler(0, 160, 0);
			m_archerGO.transform.localPosition = new Vector3(0, 1.08f, 4f);
			break;
		case ComputerEnemyType.Paco:
			m_archerGO.GetComponent<ControlArcher>().m_archerModel = ArcherModel.Boss01_Paco;
			m_archerGO.transform.localRotation = Quaternion.Euler(0, 175, 0);
			break;
		case ComputerEnemyType.Muu:
			m_archerGO.GetComponent<ControlArcher>().m_archerModel = ArcherModel.Boss02_Muu;
			m_archerGO.transform.localRotation = Quaternion.Euler(0, 175, 0);
			break;
		}

		// The key is built from the enum name, for example "EndBossEvent_Message_Mango".
		m_content.text = Localization.Get("EndBossEvent_Message_" + type.ToString());

		// Cleared so that Update plays the defeat animation once for this newly spawned archer.
		m_playedArcherAnim = false;

		ManagerUIMain.instance.ToggleConfetiParticle(true);

		return true;
	}

	private void Update() {
		if(m_playedArcherAnim == false) { 
			ControlArcher archer = m_archerGO.GetComponent<ControlArcher>();		
			// The animation waits until the archer component is active and enabled, and
			// m_playedArcherAnim stops it from being restarted on later frames.
			if(archer && archer.isActiveAndEnabled) {
				archer.EndOfMatchAnim(EndOfMatchResults.MatchResult.Defeat);
				m_playedArcherAnim = true;
			}
		}
	}
	
	public override void ButtonCloseClick() {
		ManagerUIMain.instance.SetupGameOver();
		ManagerUIMain.instance.ToggleConfetiParticle(false);		
	}
}
