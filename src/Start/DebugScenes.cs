using System.IO;
using UnityEngine;

/// <summary>
/// Scene data of the debug screens and of the editor's tools that the engine's placeholder rules can't give:
/// the debug level selector that ScreenStartTemp's cup button opens (its two dialogs and its level button
/// prefab) and the debug pack window's buttons; in a development build (the start's --debug) the prototype's
/// TestUI with its dialog; and, when the start's --editor setting gives the editor's project folder, the
/// editor's tools whose [ContextMenu] items the console's `menu NAME ITEM` runs as the inspector does.
/// </summary>
public static class DebugScenes
{
	/// <summary>
	/// The editor's project folder (the start's --editor setting), or null: the Base scene has no editor tools.
	/// </summary>
	public static string m_editorPath;

	/// <summary>
	/// Adds the debug objects to the Base scene, after ManagerUIMain's screens are made.
	/// </summary>
	public static void Build(ManagerUIMain main)
	{
		BuildLevelSelector(main);
		BuildOpenPacksDebug(main.m_windowOpenPacksDebug);
		if (Debug.isDebugBuild)
		{
			BuildTestUI(main.transform.parent);
		}
		if (!string.IsNullOrEmpty(m_editorPath))
		{
			BuildEditorTools(main);
		}
	}

	/// <summary>
	/// The level selector, on the panel of its dialog: the grid of level buttons (made by the selector from
	/// its prefab, one per world and level; the grid itself is left to the placeholder rules), Start and
	/// Cancel; and the dialog of the three game modes. The prefab's button calls its SelfButtonPressed (the
	/// prefab is loaded once a run, so it is filled once).
	/// </summary>
	static void BuildLevelSelector(ManagerUIMain main)
	{
		UIWindow dialog = Window(main.transform, "m_windowDialogLevelSelect");
		UIControlLevelSelector selector = dialog.transform.Find("Panel").gameObject.AddComponent<UIControlLevelSelector>();
		main.m_windowLevelSelect = selector;
		selector.m_windowDialogLevelSelect = dialog;
		Button(selector.transform, selector, "ButtonWindowDialog_Start");
		Button(selector.transform, selector, "ButtonWindowDialog_Cancel");
		selector.m_windowDialogOnline = Window(main.transform, "m_windowDialogOnline");
		Transform panel = selector.m_windowDialogOnline.transform.Find("Panel");
		Button(panel, selector, "ButtonWindowDialog_OnlineConfirm");
		Button(panel, selector, "ButtonWindowDialog_OfflineSPConfirm");
		Button(panel, selector, "ButtonWindowDialog_OfflineMPConfirm");

		GameObject prefab = Resources.Load<GameObject>("Start/LevelSelector");
		if (prefab.GetComponents<TempLevelSelector>().Length == 0)
		{
			TempLevelSelector level = prefab.AddComponent<TempLevelSelector>();
			level.m_self = level.transform;
			level.m_label = prefab.AddComponent<UILabel>();
			level.m_button = prefab.AddComponent<UIButton>();
			SceneClick.Link(level.m_button, level, "SelfButtonPressed");
		}
		selector.m_prefabLevelSelector = prefab;
	}

	/// <summary>
	/// The debug pack window's buttons (small, medium, large, extra large), each wired to its handler and
	/// with the label that the window writes the player's count of that pack into.
	/// </summary>
	static void BuildOpenPacksDebug(WindowOpenPacksDebug window)
	{
		string[] sizes = { "S", "M", "L", "XL" };
		UIButton[] buttons = new UIButton[sizes.Length];
		for (int i = 0; i < sizes.Length; i++)
		{
			buttons[i] = Button(window.transform, window, "ButtonOpen" + sizes[i]);
			Child(buttons[i].transform, "Label").AddComponent<UILabel>();
		}
		window.m_buttonS = buttons[0];
		window.m_buttonM = buttons[1];
		window.m_buttonL = buttons[2];
		window.m_buttonXL = buttons[3];
	}

	/// <summary>
	/// TestUI under the UI root: its background button opens its dialog, whose Esc button goes back to the
	/// main menu. Its power windows are left to the placeholder rules.
	/// </summary>
	static void BuildTestUI(Transform uiRoot)
	{
		TestUI test = Child(uiRoot, "TestUI").AddComponent<TestUI>();
		Button(test.transform, test, "ButtonWindowBackground");
		test.m_windowDialog = Window(test.transform, "m_windowDialog");
		Button(test.m_windowDialog.transform.Find("Panel"), test, "ButtonWindowEsc");
	}

	/// <summary>
	/// The editor's tools, with the folders they have in the editor: Application.dataPath is the project's
	/// Assets folder and the working folder's "./screenshots/" is the project's screenshots folder. The file
	/// tools sit on a root "EditorTools"; RenderViewport is disabled, as in edit mode, since its play-mode
	/// Update runs a timed capture that slows the game's clock (the console's `enable` ticks it on). The label tools sit on ManagerUIMain, so
	/// that they work on the screens' labels; the collector's type is a label's (a label prefab's).
	/// </summary>
	static void BuildEditorTools(ManagerUIMain main)
	{
		string screenshots = Path.Combine(m_editorPath, "screenshots") + "/";
		Application.SetDataPath(Path.Combine(m_editorPath, "Assets"));
		GameObject tools = new GameObject("EditorTools");
		tools.AddComponent<FuseMaps>().inputPath = screenshots;
		tools.AddComponent<ShiftFramesFromFolder>().path = screenshots;
		RenderViewport render = tools.AddComponent<RenderViewport>();
		render.enabled = false;
		render.cam = Camera.main;

		main.gameObject.AddComponent<CollectObjectsByType>().m_object = Resources.Load<UILabel>("Start/LabelType");
		main.gameObject.AddComponent<LabelFixer>();
		main.gameObject.AddComponent<CollectLabels>();
	}

	/// <summary>
	/// A window as the scenes hold one: its UIPanel on a "Panel" child.
	/// </summary>
	static UIWindow Window(Transform parent, string name)
	{
		GameObject go = Child(parent, name);
		Child(go.transform, "Panel").AddComponent<UIPanel>();
		return go.AddComponent<UIWindow>();
	}

	/// <summary>
	/// A new child object of parent.
	/// </summary>
	static GameObject Child(Transform parent, string name)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent, false);
		return go;
	}

	/// <summary>
	/// A button named after the handler that its onClick calls.
	/// </summary>
	static UIButton Button(Transform parent, MonoBehaviour target, string handler)
	{
		GameObject go = Child(parent, handler);
		go.AddComponent<BoxCollider>();
		UIButton button = go.AddComponent<UIButton>();
		EventDelegate.Add(button.onClick, new EventDelegate(target, handler));
		return button;
	}
}
