using UnityEngine;

/// <summary>
/// The scene data of the settings menu's windows (settings, languages, credits, how to play, help and
/// support, player profile, level up) and of the ranked coat that the engine's placeholder rules can't
/// give: a nested screen, prefabs whose buttons are wired in their inspector, arrays whose size the code
/// relies on, the credits text file, the help entries' localization tags, and the lists and tables
/// (explicit, as an unset one would point at another window's when the scenes hold a single one).
/// </summary>
public static class MenuSceneData
{
	/// <summary>
	/// The localization tags of the help entries, titles and descriptions paired by index, as the help
	/// window's inspector lists them.
	/// </summary>
	public static readonly string[] m_helpTags = { "001", "002", "003", "004" };

	/// <summary>
	/// Fills the windows of the Base scene's ManagerUIMain, after its screens are made.
	/// </summary>
	public static void Build(ManagerUIMain main)
	{
		// The language picker is a window of its own inside the settings window; its tab prefab's
		// button calls the tab's ButtonClick.
		ScreenLanguages languages = (ScreenLanguages)GameScenes.Screen(typeof(ScreenLanguages), "m_windowLanguages", main.m_windowSettings.transform);
		main.m_windowSettings.m_windowLanguages = languages;
		languages.m_scrollview = Add<UIScrollView>(languages.m_panel.transform, "m_scrollview");
		languages.m_grid = Add<UIGrid>(languages.m_scrollview.transform, "m_grid");
		languages.m_prefab = Resources.Load<UILanguageButtonTab>("Start/LanguageTab");
		SceneClick.Link(languages.m_prefab.m_button, languages.m_prefab, "ButtonClick");

		main.m_screenCredits.m_textfile = Resources.Load<TextAsset>("Credits");
		main.m_screenCredits.m_scrollview = Add<UIScrollView>(main.m_screenCredits.m_panel.transform, "m_scrollview");
		main.m_screenCredits.m_table = Add<UITable>(main.m_screenCredits.m_scrollview.transform, "m_table");
		UIScrollViewEnder ender = Add<UIScrollViewEnder>(main.m_screenCredits.m_table.transform, "m_ender");
		ender.m_refresher = ender.gameObject.AddComponent<UITableRefreshOnNext>();
		main.m_screenCredits.m_ender = ender;

		// How to play: the rules text of the window's prefab.
		Add<UILabel>(main.m_windowHowToPlay.m_panel.transform, "Rules").gameObject.AddComponent<UILocalize>().key = "HowToPlay_Rules";

		WindowHelpAndSupport help = main.m_windowHelpAndSupport;
		help.m_scrollview = Add<UIScrollView>(help.m_panel.transform, "m_scrollview");
		help.m_table = Add<UITable>(help.m_scrollview.transform, "m_table");
		help.m_tableRefresher = help.m_table.gameObject.AddComponent<UITableRefreshOnNext>();
		help.m_prefab = Resources.Load<UIHelpAndSupportItem>("Start/HelpAndSupportItem");
		SceneClick.Link(help.m_prefab.m_button, help.m_prefab, "ButtonPressed");
		help.m_localizeTagsTitles = System.Array.ConvertAll(m_helpTags, t => "HelpAndSupport_Title_" + t);
		help.m_localizeTagsDescriptions = System.Array.ConvertAll(m_helpTags, t => "HelpAndSupport_Desc_" + t);

		// Player profile: the name field with the label it shows its text on, and the colour carousel
		// (a clipped scroll view whose grid wraps its items, a cell apart).
		ScreenPlayerProfile profile = main.m_screenPlayerProfile;
		profile.m_playerName = Add<UIInput>(profile.m_panel.transform, "m_playerName");
		profile.m_playerName.gameObject.AddComponent<BoxCollider>();
		Add<UILabel>(profile.m_playerName.transform, "Label");
		UIScrollView carousel = Add<UIScrollView>(profile.m_panel.transform, "m_colorsScrollview");
		carousel.gameObject.AddComponent<UIPanel>();
		UIGrid grid = Add<UIGrid>(carousel.transform, "m_colorsGrid");
		grid.gameObject.AddComponent<UIWrapContent>().itemSize = Mathf.RoundToInt(grid.cellWidth);
		SetField(profile, "m_colorsScrollview", carousel);
		SetField(profile, "m_colorsGrid", grid);
		// A colour option is dragged by its container, which the finger touches.
		UIWhatColor option = Resources.Load<UIWhatColor>("Start/ColorOption");
		option.m_masterContainer.gameObject.AddComponent<BoxCollider>();
		SetField(profile, "m_colorsPrefab", option);

		// The ranked coat of the carousel: the rows of the player's place and its neighbours (four, as
		// UpdateRankingElements fills), the background colours of a row and of the player's own, the
		// colours of the place's arrow (up, down, same).
		UICoatRankedMatches ranked = Resources.Load<UICoatRankedMatches>("Start/CoatRanked");
		ranked.m_backColors = new[] { Color.white, new Color(1f, 0.9f, 0.3f, 1f) };
		ranked.m_spriteUpDownColors = new[] { new Color(0.2f, 0.8f, 0.2f, 1f), new Color(0.9f, 0.2f, 0.2f, 1f), Color.white };
		ranked.m_rankElements = new UICoatRankedMatches.UICoatRankedMatchesElement[4];
		for (int i = 0; i < ranked.m_rankElements.Length; i++)
		{
			Transform row = Child(ranked.m_rankElementsContainer, "Rank" + i).transform;
			ranked.m_rankElements[i] = new UICoatRankedMatches.UICoatRankedMatchesElement
			{
				m_container = row, m_order = Add<UILabel>(row, "m_order"), m_playerNameLabel = Add<UILabel>(row, "m_playerNameLabel"),
				m_levelLabel = Add<UILabel>(row, "m_levelLabel"), m_position = Add<UILabel>(row, "m_position"),
				m_upDown = Add<UISprite>(row, "m_upDown"), m_background = Add<UISprite>(row, "m_background"), m_portrait = Add<UITexture>(row, "m_portrait")
			};
		}
		main.m_coatRankedPrefab = ranked.transform;

		// Level up: one bar, plus and minus button and counter per colour (GameColor order), the
		// buttons being the ones their handlers are wired to, as is the confirm button.
		ScreenLevelUp levelUp = main.m_screenLevelUp;
		string[] colors = { "Yellow", "Blue", "Red" }; // the player's three energy colours, not Rainbow/Null
		levelUp.m_bars = new UIIngameHUDBar[colors.Length];
		levelUp.m_plusButtons = new UIButton[colors.Length];
		levelUp.m_minusButtons = new UIButton[colors.Length];
		levelUp.m_counters = new UILabel[colors.Length];
		GameObject bars = new GameObject("m_barContainer");
		bars.transform.SetParent(levelUp.m_panel.transform, false);
		levelUp.m_barContainer = bars.transform;
		for (int i = 0; i < colors.Length; i++)
		{
			levelUp.m_bars[i] = Child(bars.transform, "Bar" + colors[i]).AddComponent<UIIngameHUDBar>();
			levelUp.m_bars[i].m_barColor = (GameColor)i;
			levelUp.m_plusButtons[i] = Button(bars.transform, levelUp, "ButtonPressedPlus" + colors[i]);
			levelUp.m_minusButtons[i] = Button(bars.transform, levelUp, "ButtonPressedMinus" + colors[i]);
			levelUp.m_counters[i] = Child(bars.transform, "Counter" + colors[i]).AddComponent<UILabel>();
		}
		levelUp.m_confirmButton = Button(levelUp.transform, levelUp, "ButtonPressedConfirm");
	}

	/// <summary>
	/// Sets a private serialized field, as the inspector does.
	/// </summary>
	static void SetField(object target, string field, object value)
	{
		target.GetType().GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(target, value);
	}

	/// <summary>
	/// A new child object of parent carrying a T.
	/// </summary>
	static T Add<T>(Transform parent, string name) where T : Component
	{
		return Child(parent, name).AddComponent<T>();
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
	/// A button named after the screen's handler that its onClick calls.
	/// </summary>
	static UIButton Button(Transform parent, MonoBehaviour screen, string handler)
	{
		GameObject go = Child(parent, handler);
		go.AddComponent<BoxCollider>();
		UIButton button = go.AddComponent<UIButton>();
		EventDelegate.Add(button.onClick, new EventDelegate(screen, handler));
		return button;
	}
}

/// <summary>
/// Stands in for a prefab button's onClick entry set in the inspector: when the object awakes (a copy of
/// the prefab made by Instantiate, the target re-pointed to the copy's), its button calls the target's
/// parameterless method.
/// </summary>
public class SceneClick : MonoBehaviour
{
	public MonoBehaviour m_target;
	public string m_method;

	/// <summary>
	/// Wires button (with a collider, so that it can be touched) to target's method.
	/// </summary>
	public static void Link(UIButton button, MonoBehaviour target, string method)
	{
		SceneClick click = button.gameObject.AddComponent<SceneClick>();
		click.m_target = target;
		click.m_method = method;
		button.gameObject.AddComponent<BoxCollider>();
	}

	void Awake()
	{
		EventDelegate.Add(GetComponent<UIButton>().onClick, new EventDelegate(m_target, m_method));
	}
}
