using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The game's scenes, registered with the stand-in engine by build index and path as Unity's build settings
/// list them. Scene data is not written: each scene is the list of its root objects and their components,
/// with only the values that the engine's placeholder rules can't give (names that code looks up, values
/// that must not be the default). The screens, widgets and prefabs that the managers reference are filled in
/// by those rules when the scene loads.
/// </summary>
public static class GameScenes
{
	/// <summary>
	/// The path of the Base scene, as ManagerScenes names it.
	/// </summary>
	public const string m_basePath = "Scenes/InGame/Base";

	/// <summary>
	/// Registers the splash (0), the Base scene (1) and one scene per world of the level data.
	/// </summary>
	public static void Register()
	{
		SceneManager.Register(g_Globals.m_sceneSplash, "Scenes/Splash", BuildSplash);
		SceneManager.Register(g_Globals.m_sceneMainMenu, m_basePath, BuildBase);
		MapLoader.LoadLevels(false);
		for (int world = 1; world <= MapLoader.GetNumWorlds(); world++)
		{
			SceneManager.Register(1 + world, "Scenes/InGame/World_" + world.ToString("D2") + "/Base", BuildWorld);
		}
	}

	/// <summary>
	/// The splash: ManagerBoot with its fade-out quad (a MeshRenderer whose material has _Color) and its
	/// intro clip.
	/// </summary>
	static void BuildSplash()
	{
		ManagerBoot boot = Root<ManagerBoot>("ManagerBoot");
		GameObject fade = new GameObject("FadeOut");
		fade.transform.SetParent(boot.transform, false);
		fade.AddComponent<MeshRenderer>();
		boot.m_fadeOut = fade.transform;
	}

	/// <summary>
	/// The Base scene: the managers, the UI root with its camera and the main menu, and the match's cameras.
	/// </summary>
	static void BuildBase()
	{
		Root<SceneButtons>("SceneButtons");
		Root<ManagerScenes>("ManagerScenes").m_type = SceneType.Base;
		Root<GetMasterServerAddress>("GetMasterServerAddress");
		Root<ManagerNetwork>("ManagerNetwork");
		Root<ManagerIAP>("ManagerIAP");
		Root<ManagerFacebook>("ManagerFacebook");
		Root<ManagerSounds>("ManagerSounds");
		Root<ManagerMusic>("ManagerMusic");
		Root<GameColors>("GameColors");
		// The first online match's coat is None until the tutorial picks one.
		SceneManager.LeaveNone(Root<ManagerTutorial>("ManagerTutorial"), "m_firstMultiplayerMatch");
		Root<ManagerGame>("ManagerGame");

		Camera camera = Root<Camera>("Main Camera");
		camera.tag = "MainCamera";
		// The board's camera: orthographic, looking at the board from z = -10, its 30 units of width filling the
		// portrait screen (ControlPlayerHuman turns touches into board points through it).
		camera.orthographic = true;
		camera.orthographicSize = 27f;
		camera.transform.position = new Vector3(0f, 0f, -10f);
		camera.gameObject.AddComponent<CameraMan>();
		// The menu's character is the Bo & Kikki archer, whose colour follows the profile's.
		PlayerMainMenu menu = Root<PlayerMainMenu>("PlayerMainMenu");
		menu.m_character = UnityEngine.Object.Instantiate(Resources.Load<ControlArcherBoAndKikki>("Archers/BoAndKikki"), menu.transform);

		UIRoot uiRoot = Root<UIRoot>("UI Root");
		uiRoot.gameObject.AddComponent<UIPanel>();
		uiRoot.gameObject.AddComponent<UIAppleFixer>().m_root = uiRoot;
		GameObject front = new GameObject("Camera_front");
		front.transform.SetParent(uiRoot.transform, false);
		Camera frontCamera = front.AddComponent<Camera>();
		frontCamera.orthographic = true;
		// As NGUI sets up a 2D UI camera: its rays start in front of the widgets at the root's depth.
		frontCamera.nearClipPlane = -10f;
		// The root's height (2048 units) fills the screen, as NGUI scales the root to the camera (a widget of
		// 100 units is 62.5 of the 1280 pixels).
		frontCamera.orthographicSize = uiRoot.activeHeight * 0.5f;
		front.AddComponent<UICamera>();
		GameObject hud = new GameObject("ManagerInGameHUD");
		hud.transform.SetParent(uiRoot.transform, false);
		hud.AddComponent<ManagerInGameHUD>();
		GameObject ui = new GameObject("ManagerUIMain");
		ui.transform.SetParent(uiRoot.transform, false);
		ManagerUIMain main = ui.AddComponent<ManagerUIMain>();
		foreach (FieldInfo field in typeof(ManagerUIMain).GetFields(BindingFlags.Public | BindingFlags.Instance))
		{
			if (typeof(ScreenBase).IsAssignableFrom(field.FieldType) && field.GetValue(main) == null)
			{
				field.SetValue(main, Screen(field.FieldType, field.Name, ui.transform));
			}
		}
		MenuSceneData.Build(main);
		ShopScenes.Build(main);
		DebugScenes.Build(main);
		MatchScenes.Build(main);
		PowerScenes.Build(main);
		PvpScenes.Build(main);
		StageScenes.Build(main);
	}

	/// <summary>
	/// A screen as the scenes hold one: its UIWindow beside it and its UIPanel below it, so that hiding the
	/// window deactivates the screen with everything on it.
	/// </summary>
	internal static ScreenBase Screen(Type type, string name, Transform parent)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		UIWindow window = go.AddComponent<UIWindow>();
		GameObject panel = new GameObject("Panel");
		panel.transform.SetParent(go.transform, false);
		ScreenBase screen = (ScreenBase)go.AddComponent(type);
		screen.m_uiWindow = window;
		screen.m_panel = panel.AddComponent<UIPanel>();
		return screen;
	}

	/// <summary>
	/// A world scene: its ManagerScenes (which pulls in the Base scene when a world is opened first) and the
	/// song of its levels. The board is built from the level data by MapLoader.
	/// </summary>
	static void BuildWorld()
	{
		Root<ManagerScenes>("ManagerScenes").m_type = SceneType.World;
		Root<ManagerMusicSongInfo>("ManagerMusicSongInfo");
	}

	/// <summary>
	/// A new root object of the scene being built, named name, carrying a T.
	/// </summary>
	static T Root<T>(string name) where T : Component
	{
		return new GameObject(name).AddComponent<T>();
	}
}

/// <summary>
/// Stands in for the buttons' click events that a scene's inspector wires: when the Base scene has been
/// filled in, each screen gets a button per public parameterless handler (Button*, *Click, *Pressed), named
/// after the handler, whose onClick calls it, as the inspector's UIButton.onClick entries do.
/// </summary>
public class SceneButtons : MonoBehaviour
{
	void Awake()
	{
		foreach (MonoBehaviour mb in FindObjectsOfType<MonoBehaviour>())
		{
			if (mb is ScreenBase || mb is UIWindow || mb.GetType().Name.StartsWith("Screen") || mb.GetType().Name.StartsWith("Window") || mb.GetType().Name.StartsWith("Dialog"))
			{
				Wire(mb);
			}
		}
	}

	/// <summary>
	/// Adds the handler buttons of one screen component.
	/// </summary>
	public static void Wire(MonoBehaviour mb)
	{
		foreach (MethodInfo method in mb.GetType().GetMethods(BindingFlags.Public | BindingFlags.Instance))
		{
			string name = method.Name;
			bool handler = name.StartsWith("Button") || name.EndsWith("Click") || name.EndsWith("Pressed");
			if (!handler || method.ReturnType != typeof(void) || method.GetParameters().Length != 0 || method.DeclaringType.Assembly != typeof(ScreenBase).Assembly)
			{
				continue;
			}
			if (mb.transform.Find(name) != null && mb.transform.Find(name).GetComponent<UIButton>() != null)
			{
				continue;
			}
			GameObject go = new GameObject(name);
			go.transform.SetParent(mb.transform, false);
			go.AddComponent<BoxCollider>();
			UIButton button = go.AddComponent<UIButton>();
			EventDelegate.Add(button.onClick, new EventDelegate(mb, name));
		}
	}
}
