using UnityEngine;

/// <summary>
/// The scene data of the stages that the engine's placeholder rules can't give: the coat carousel (a clipped
/// scroll view, whose panel the coats measure their centring against, and its centring grid), the play buttons of the
/// regular, qualifier, championship and ranked coats of the carousel and the go button of an event of the event list,
/// as their prefabs' inspector wires them.
/// </summary>
public static class StageScenes
{
	/// <summary>
	/// Fills the coat prefabs and the event item of ManagerUIMain, after its screens are made.
	/// </summary>
	public static void Build(ManagerUIMain main)
	{
		ScreenStartLevelSelector selector = main.m_windowLevelSelector;
		selector.m_scrollview = new GameObject("m_scrollview").AddComponent<UIScrollView>();
		selector.m_scrollview.transform.SetParent(selector.m_panel.transform, false);
		selector.m_scrollview.gameObject.AddComponent<UIPanel>();
		selector.m_grid = new GameObject("m_grid").AddComponent<UIGrid>();
		selector.m_grid.transform.SetParent(selector.m_scrollview.transform, false);
		selector.m_grid.gameObject.AddComponent<UICenterOnChild>();
		foreach (string name in new[] { "Regular", "Qualify", "Championship" })
		{
			UICoat coat = Resources.Load<UICoat>("Start/Coat" + name);
			SceneClick.Link(coat.m_button, coat, "ButtonPlay");
			// The button's widget, which a finger touches to drag the carousel.
			coat.m_button.gameObject.AddComponent<UIWidget>();
			// Its palettes (an unlocked, a done and a locked stage's): plain colours.
			coat.m_colorsBlue = Palette(new Color(0.3f, 0.6f, 1f, 1f));
			coat.m_colorsGold = Palette(new Color(1f, 0.8f, 0.2f, 1f));
			coat.m_colorsGray = Palette(new Color(0.6f, 0.6f, 0.6f, 1f));
			typeof(ManagerUIMain).GetField("m_coat" + name + "Prefab").SetValue(main, coat.transform);
		}
		SceneClick.Link(main.m_coatRankedPrefab.GetComponent<UICoatRankedMatches>().m_button, main.m_coatRankedPrefab.GetComponent<UICoatRankedMatches>(), "ButtonPlay");
		UIEventItem item = Resources.Load<GameObject>("Start/EventItem").GetComponent<UIEventItem>();
		SceneClick.Link(item.m_buttonGo, item, "ButtonPressedGo");
	}

	/// <summary>
	/// A coat palette whose every colour is color.
	/// </summary>
	static UICoat.UICoatColors Palette(Color color)
	{
		UICoat.UICoatColors palette = new UICoat.UICoatColors();
		foreach (System.Reflection.FieldInfo field in typeof(UICoat.UICoatColors).GetFields())
		{
			field.SetValue(palette, color);
		}
		return palette;
	}
}
