/*
 * Sets a portrait texture for a computer enemy type. NoEnemy copies texture, material, shader, UV
 * rect and size from a UITexture on a prefab loaded from Resources; other types load a Texture2D
 * by name. GetBossPortrait builds "CharacterPortraits/Portrait_" plus a fixed two-digit prefix and
 * the enum name.
 */
using UnityEngine;

public class UIPortrait : MonoBehaviour {

	[SerializeField] 
	private UITexture m_texture;
	[SerializeField] 
	private UISprite m_background;

	public void SetupPortrait(ComputerEnemyType enemy) {
		if (enemy == ComputerEnemyType.NoEnemy) {
			// The resource is loaded as a Transform and its UITexture component supplies every
			// copied property.
			var texture 			= (Resources.Load ("CharacterPortraits/Portrait_13_BoKikki", typeof(Transform)) as Transform).GetComponent<UITexture>();
			m_texture.mainTexture	= texture.mainTexture;
			m_texture.material 		= texture.material;
			m_texture.shader 		= texture.shader;
			m_texture.uvRect 		= texture.uvRect;
			m_texture.width 		= texture.width;
			m_texture.height 		= texture.height;
			return;
		}

		// Only mainTexture changes here; material, shader, uvRect and size from an earlier NoEnemy
		// setup remain.
		m_texture.mainTexture = GetBossPortrait(enemy);
	}

	public static Texture2D GetBossPortrait(ComputerEnemyType enemy) {
		string portraitStr = "Portrait_";
		switch (enemy) {
			case ComputerEnemyType.Paws: 		portraitStr += "00_" + enemy.ToString(); break;
			case ComputerEnemyType.Mango: 		portraitStr += "09_" + enemy.ToString(); break;
			case ComputerEnemyType.FireMango: 	portraitStr += "10_" + enemy.ToString(); break;
			case ComputerEnemyType.SnowMango: 	portraitStr += "11_" + enemy.ToString(); break;
			case ComputerEnemyType.GhostMango: 	portraitStr += "12_" + enemy.ToString(); break;
			case ComputerEnemyType.Paco: 		portraitStr += "01_" + enemy.ToString(); break;
			case ComputerEnemyType.Muu: 		portraitStr += "02_" + enemy.ToString(); break;
			case ComputerEnemyType.Baba: 		portraitStr += "03_" + enemy.ToString(); break;
			case ComputerEnemyType.PeoPeo: 		portraitStr += "04_" + enemy.ToString(); break;
			case ComputerEnemyType.DoDo: 		portraitStr += "05_" + enemy.ToString(); break;
			case ComputerEnemyType.Buna: 		portraitStr += "07_" + enemy.ToString(); break;
			case ComputerEnemyType.Pikke: 		portraitStr += "06_" + enemy.ToString(); break;
			case ComputerEnemyType.Nuru: 		portraitStr += "08_" + enemy.ToString(); break;
		}
		// Types without a case keep just "Portrait_" as the name.
		return Resources.Load ("CharacterPortraits/" + portraitStr, typeof(Texture2D)) as Texture2D;
	}
}
