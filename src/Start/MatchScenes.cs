using UnityEngine;

/// <summary>
/// The scene data of a match that the engine's placeholder rules can't give: the project's 2D physics
/// setting and layers, the training coat prefab with its play button, the HUD's score bars, star effects
/// and chat balloons (arrays the code indexes by colour and by player).
/// </summary>
public static class MatchScenes
{
	/// <summary>
	/// The project's physics settings (ray queries that start in a collider do not hit it; the layers the
	/// code names, numbered as g_Globals and ControlPlayer's masks have them), then the Base scene's match data.
	/// </summary>
	public static void Build(ManagerUIMain main)
	{
		Physics2D.queriesStartInColliders = false;
		LayerMask.DefineLayer("Target", g_Globals.m_layerTarget);
		LayerMask.DefineLayer("Wall", g_Globals.m_layerWall);
		LayerMask.DefineLayer("WallWarp", g_Globals.m_layerWallWarp);

		// The training coat: its button plays the coat (UICoatBase.ButtonPlay), one mango per training stage.
		UICoatTraining coat = Resources.Load<UICoatTraining>("Start/CoatTraining");
		SceneClick.Link(coat.m_button, coat, "ButtonPlay");
		Set(coat, "m_mangos", Children<UISprite>(coat.transform, "Mango", 5));
		Set(coat, "m_mangosParticles", Children<ParticleSystem>(coat.transform, "MangoParticles", 5));
		main.m_coatTraningPrefab = coat.transform;

		// The HUD: a bar and a star effect per energy colour for each player, a chat balloon per player.
		ManagerInGameHUD hud = main.transform.parent.Find("ManagerInGameHUD").GetComponent<ManagerInGameHUD>();
		ScreenInGameHUDBar bar = (ScreenInGameHUDBar)GameScenes.Screen(typeof(ScreenInGameHUDBar), "m_ingameHUDBar", hud.transform);
		hud.m_ingameHUDBar = bar;
		bar.m_p1Bars = Children<UIIngameHUDBar>(bar.m_panel.transform, "P1Bar", Gem.m_numGemTypes);
		bar.m_p2Bars = Children<UIIngameHUDBar>(bar.m_panel.transform, "P2Bar", Gem.m_numGemTypes);
		bar.m_p1StarsFX = Children<ParticleSystem>(bar.m_panel.transform, "P1StarFX", Gem.m_numGemTypes);
		bar.m_p2StarsFX = Children<ParticleSystem>(bar.m_panel.transform, "P2StarFX", Gem.m_numGemTypes);
		// A star per energy colour for each player; the star plume's gradient per colour.
		bar.m_p1Stars = Stars(bar.m_panel.transform, "m_p1Stars");
		bar.m_p2Stars = Stars(bar.m_panel.transform, "m_p2Stars");
		StarPlumeFX star = Resources.Load<StarPlumeFX>("Start/StarPlume");
		star.m_starColors = new StarPlumeFX.StarColor[System.Enum.GetValues(typeof(GameColor)).Length];
		for (int i = 0; i < star.m_starColors.Length; i++)
		{
			star.m_starColors[i] = new StarPlumeFX.StarColor { top = Color.white, bottom = Color.white };
		}
		hud.m_starPlumeFXPrefab = star.gameObject;

		// The portraits' veins are a sprite (ActivateVeins flips it).
		bar.m_portraitLeft = Children<UIIngameHUDPortrait>(bar.m_panel.transform, "m_portraitLeft", 1)[0];
		bar.m_portraitRight = Children<UIIngameHUDPortrait>(bar.m_panel.transform, "m_portraitRight", 1)[0];
		bar.m_portraitLeft.m_veins = Children<UISprite>(bar.m_portraitLeft.transform, "m_veins", 1)[0];
		bar.m_portraitRight.m_veins = Children<UISprite>(bar.m_portraitRight.transform, "m_veins", 1)[0];
		bar.m_p1Combo = Combo(bar.m_panel.transform, "m_p1Combo", ScreenElementSide.Left);
		bar.m_p2Combo = Combo(bar.m_panel.transform, "m_p2Combo", ScreenElementSide.Right);
		DialogInGameChat chat = (DialogInGameChat)GameScenes.Screen(typeof(DialogInGameChat), "m_dialogChat", hud.transform);
		hud.m_dialogChat = chat;
		chat.m_playerBalloon = new BalloonInGameChat[2];
		for (int i = 0; i < 2; i++)
		{
			chat.m_playerBalloon[i] = (BalloonInGameChat)GameScenes.Screen(typeof(BalloonInGameChat), "Balloon" + (i + 1), hud.transform);
		}

		// The results: a star pod per energy colour; Bo and Kikki's end-of-match states.
		main.m_screenEndGame.m_stars = Children<UIStarPod>(main.m_screenEndGame.m_panel.transform, "Star", Gem.m_numGemTypes);
		main.m_screenEndGame.gameObject.AddComponent<EndOfMatchAnimation>();

		// The tutorial's helper: a picture per WiseyState, the one of the state shown.
		main.m_screenTutorialBox.m_wiseyTextures = Children<UITexture>(main.m_screenTutorialBox.m_panel.transform, "Wisey", System.Enum.GetValues(typeof(WiseyState)).Length);
		// Its text is on the box that UITutorialBoxPosition moves and fades, so the box at BoxPosition.None takes it off screen.
		ScreenTutorialBox box = main.m_screenTutorialBox;
		box.m_tutorial = Children<UITutorialBoxPosition>(box.transform, "m_tutorial", 1)[0];
		box.m_tutorial.m_widget = Children<UIWidget>(box.m_tutorial.transform, "m_widget", 1)[0];
		box.m_label = Children<UILabel>(box.m_tutorial.m_widget.transform, "m_label", 1)[0];

		// The versus screen's waiting overlay, a screen on it (its ButtonCloseClick added with the screens'
		// handlers), whose close button also leaves the match.
		ScreenVersusOverlay overlay = (ScreenVersusOverlay)GameScenes.Screen(typeof(ScreenVersusOverlay), "m_versusOverlay", main.transform);
		main.m_screenVersus.m_versusOverlay = overlay;
		GameObject close = new GameObject("m_closeButton");
		close.transform.SetParent(overlay.m_panel.transform, false);
		overlay.m_closeButton = close.AddComponent<UIButton>();
		SceneClick.Link(overlay.m_closeButton, overlay, "ButtonCloseClick");
	}

	/// <summary>
	/// The stars of a player: each star's widget.
	/// </summary>
	static UIIngameHUDStars Stars(Transform parent, string name)
	{
		UIIngameHUDStars stars = Children<UIIngameHUDStars>(parent, name, 1)[0];
		for (int i = 0; i < stars.m_elements.Length; i++)
		{
			stars.m_elements[i].widget = Children<UISprite>(stars.transform, "Star", 1)[0];
		}
		return stars;
	}

	/// <summary>
	/// A combo widget: a segment (level, shadow, flash widget and flash curve) per combo level, and a
	/// colour set per cycle colour and one for the multi-colour combo.
	/// </summary>
	static UIIngameHUDCombo Combo(Transform parent, string name, ScreenElementSide side)
	{
		UIIngameHUDCombo combo = Children<UIIngameHUDCombo>(parent, name, 1)[0];
		combo.m_side = side;
		Set(combo, "m_levelWidgets", Children<UISprite>(combo.transform, "Level", PlayerScore.m_maxCombo));
		Set(combo, "m_shadowWidgets", Children<UISprite>(combo.transform, "Shadow", PlayerScore.m_maxCombo));
		Set(combo, "m_flashWidgets", Children<UISprite>(combo.transform, "Flash", PlayerScore.m_maxCombo));
		Set(combo, "m_flashAnims", new AnimationCurve[PlayerScore.m_maxCombo]);
		UIIngameHUDCombo.UIIngameHUDComboColors[] sets = new UIIngameHUDCombo.UIIngameHUDComboColors[GameColors.m_cycleColors.Length + 1];
		for (int i = 0; i < sets.Length; i++)
		{
			sets[i] = new UIIngameHUDCombo.UIIngameHUDComboColors();
		}
		Set(combo, "m_colorSets", sets);
		return combo;
	}

	/// <summary>
	/// count new children of parent, named prefix and their index, each carrying a T.
	/// </summary>
	static T[] Children<T>(Transform parent, string prefix, int count) where T : Component
	{
		T[] items = new T[count];
		for (int i = 0; i < count; i++)
		{
			GameObject go = new GameObject(prefix + i);
			go.transform.SetParent(parent, false);
			items[i] = go.AddComponent<T>();
		}
		return items;
	}

	/// <summary>
	/// Sets a private serialized field, as the inspector does.
	/// </summary>
	static void Set(object target, string field, object value)
	{
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).SetValue(target, value);
	}
}

/// <summary>
/// Stands in for the transitions of Bo and Kikki's animator controller (an asset) on the results screen:
/// the "EndOfMatchAnim" value that EndOfMatchAnim sets (1 + the MatchResult) enters the Victory, Defeat or
/// Draw state of the base layer.
/// </summary>
public class EndOfMatchAnimation : MonoBehaviour
{
	void Update()
	{
		Animator anim = GetComponent<ScreenEndGame>().m_character.m_anim;
		int result = anim.GetInteger(Animator.StringToHash("EndOfMatchAnim")) - 1;
		if (result < 0 || result > (int)EndOfMatchResults.MatchResult.Draw)
		{
			return;
		}
		string state = ((EndOfMatchResults.MatchResult)result).ToString();
		int layer = anim.GetLayerIndex("BaseLayer");
		if (!anim.GetCurrentAnimatorStateInfo(layer).IsName(state))
		{
			anim.Play(state, layer);
		}
	}
}
