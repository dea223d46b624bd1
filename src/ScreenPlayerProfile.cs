/*
 * Drives the player profile screen. It fills a scrolling grid with one colour option per non-null
 * entry in the game's player colour table, tracks which option is centred, and shows or collapses
 * a Facebook connect area depending on login state. OnEnable resets the selection from the saved
 * profile and rebuilds the options. LateUpdate then runs deferred work through two countdowns:
 * m_reposition restores the scroll offset, and that step sets m_wrap so the wrap layout is
 * refreshed over the next four frames. Pressing OK writes the chosen colour and name into the
 * shared profile data and sends them to the server; only on success is the profile saved and the
 * screen closed.
 */
using UnityEngine;
using System.Collections;

public class ScreenPlayerProfile : ScreenBase
{
	[Header("ScreenPlayerProfile: elements", order = 3)]
	[SerializeField] private UIScrollView m_colorsScrollview;
	[SerializeField] private UIGrid m_colorsGrid;
	[SerializeField] private UIWhatColor m_colorsPrefab;
	/// <summary>
	/// Options built by the last PopulateColors, in creation order, so element i carries colour
	/// index i.
	/// </summary>
	[SerializeField] private UIWhatColor[] m_colors;
	/// <summary>
	/// Number of frames in which LateUpdate still repositions the grid; PopulateColors sets it to
	/// 1.
	/// </summary>
	public int m_reposition;
	/// <summary>
	/// Number of frames in which LateUpdate still calls WrapContent; RepositionControls sets it to
	/// 4, so wrapping repeats over four consecutive frames.
	/// </summary>
	public int m_wrap;
	
	[SerializeField] private UIWidget m_facebookFoldout;
	[SerializeField] private UIWidget m_facebookElement;
	[SerializeField] private UIWidget m_facebookParent;
	/// <summary>
	/// Start overwrites this with the foldout's current height.
	/// </summary>
	[SerializeField] private int m_facebookFoldoutSize = 192;
	
	[SerializeField] private bool allowFacebookConnect = true;

	public UIInput m_playerName;
	/// <summary>
	/// Colour index that OK will save; it is seeded from the profile in OnEnable and changed by
	/// OnCenterColor.
	/// </summary>
	private int m_colorSelectedIndex;

	/// <summary>
	/// Horizontal scroll offset that centres the saved colour: colour index times cell width. For
	/// example, index 3 with 120-wide cells gives 360, and RepositionControls then moves the panel
	/// to -360.
	/// </summary>
	private float m_lastScroll_x;
	
	/// <summary>
	/// Setting this shows or hides the Facebook element, moves the foldout's bottom anchor to -192
	/// when shown or -16 when hidden, and reloads the name field from the profile.
	/// </summary>
	public bool m_allowFacebookConnect
	{
		get { return allowFacebookConnect; }
		set
		{
			// value has changed.
			allowFacebookConnect = value;
			
			// update facebook foldout bits.
			NGUITools.SetActive(m_facebookElement.gameObject, allowFacebookConnect);

			m_facebookFoldout.bottomAnchor.absolute = allowFacebookConnect ? -192 : -16;
			m_playerName.enabled = true;
				// The placeholder name _new_player_ appears as an empty field rather than as text.
				if (PlayerProfile.gameData.info.gameName != "_new_player_")
				{
					m_playerName.value = PlayerProfile.gameData.info.gameName;
				}
				else
				{
					m_playerName.value = string.Empty;
				}
			
			// update anchors and stuff?
			if (allowFacebookConnect)
			{
				UIWidget[] widgets = new UIWidget[]
				{
					m_facebookFoldout,
					m_facebookElement,
					m_facebookParent
				};
				// Anchors are refreshed and marked dirty only when the area is being shown.
				foreach (UIWidget widget in widgets)
				{
					widget.UpdateAnchors();
					widget.SetDirty();
				}
			}
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Clicking the blocker behind the screen acts like cancel.
		m_uiBlockerWidget.onButtonClick += ButtonCancelPressed;

		// Set facebook foldout size.
		m_facebookFoldoutSize = m_facebookFoldout.height;

		// Initial scroll offset taken from the saved colour; ButtonOkPressed recomputes it after a
		// successful save.
		m_lastScroll_x = PlayerProfile.gameData.info.gameColor * m_colorsGrid.cellWidth;
	}

	/// <summary>
	/// Waits one frame before focusing the name input.
	/// </summary>
	private IEnumerator DelayedSelectInput()
	{
		yield return null;
		m_playerName.isSelected = true;
	}

	protected override void OnEnable()
	{
		// set facebook foldout visible/collapsed.
		m_allowFacebookConnect = !ManagerFacebook.IsLoggedIn();

		// Resetting this makes OnCenterColor ignore centring reports until the last option
		// reports, so the saved index set on the next line is kept.
		m_firstCenter = true;
		m_colorSelectedIndex = PlayerProfile.gameData.info.gameColor;
		PopulateColors();
	}
	
	// Update is called once per frame
	private void LateUpdate ()
	{
		// The hardware back key cancels only on iOS and Android and only while no modal dialog is
		// open; the return skips the deferred layout steps for this frame.
		if (ScreenBase.m_modalDialogActiveCounter == 0 && (Application.platform == RuntimePlatform.IPhonePlayer ||
		                                                   Application.platform == RuntimePlatform.Android))
		{
			// is back pressed?
			if (Input.GetKeyDown(KeyCode.Escape))
			{
				ButtonCancelPressed();
				return;
			}
		}
		// Deferred counters: each nonzero value runs its step once per frame until it reaches
		// zero.
		if(m_reposition > 0)
		{
			m_reposition--;
			RepositionControls();
		}
		if(m_wrap > 0)
		{
			m_wrap--;
			UIWrapContent w;
			w = m_colorsGrid.GetComponent<UIWrapContent>();
			w.WrapContent();
		}
	}
	
	/// <summary>
	/// Rebuilds the colour options from scratch. Colours come from the GameColors singleton, or
	/// from a GameColors found through g_Misc when the singleton is not set. Null entries are
	/// skipped and use no index, so indices count only non-null colours: with entries [A, null, B],
	/// B gets index 1.
	/// </summary>
	[ContextMenu("Populate Colors")]
	public void PopulateColors()
	{
		// destroy all children.
		NGUITools.DestroyChildren(m_colorsGrid.transform);
		
		// create empty list.
		System.Collections.Generic.List<UIWhatColor> whatColorArray
			= new System.Collections.Generic.List<UIWhatColor>();
		
		// spawn one option per player color.
		int i = 0;
		BoAndKikkiColor[] colors = GameColors.instance != null ?
			GameColors.instance.m_playerBoAndKikkiColors :
				g_Misc.FindComponentInRoot<GameColors>().m_playerBoAndKikkiColors;
		foreach (BoAndKikkiColor aColor in colors)
		{
			if (aColor != null)
			{
				// instantiate actual column.
				UIWhatColor aWhatColor = NGUITools.AddChild(m_colorsGrid.gameObject, m_colorsPrefab.gameObject).GetComponent<UIWhatColor>();
				// Zero-padded names such as ColorOption_0009 and ColorOption_0010 sort
				// alphabetically in the same order as their indices, even past ten.
				aWhatColor.name = "ColorOption_" + i.ToString("0000");
				// set column color.
				if (aColor.m_selectorTex != null)
				{
					aWhatColor.m_texture.mainTexture = aColor.m_selectorTex;
				}
				else
				{
					aWhatColor.m_texture.color = aColor.m_clothesA_Light;
				}
				aWhatColor.m_colorIndex = i;
				// Each option reports its own index back through OnCenterColor when it is centred.
				aWhatColor.onCenterButton = OnCenterColor;
				
				// add element to array.
				whatColorArray.Add(aWhatColor);
				
				// up counter.
				i++;
			}
		}

		// Sorting by name keeps the wrap layout in index order; repositioning is deferred to the
		// next LateUpdate through m_reposition.
		m_colorsGrid.GetComponent<UIWrapContent>().SortAlphabetically();

		// convert to array.
		m_colors = whatColorArray.ToArray();
		
		// finally reposition controls.
		m_reposition = 1;
	}
	
	/// <summary>
	/// True while the screen is settling after being enabled; centring reports are ignored during
	/// that phase.
	/// </summary>
	private bool m_firstCenter = true;
	/// <summary>
	/// Records the centred option as the selection, except during the first pass. Until the last
	/// option's index is reported, calls return without changing m_colorSelectedIndex; then the
	/// flag clears and later reports count.
	/// </summary>
	private void OnCenterColor(int colorIndex)
	{
		if (m_firstCenter)
		{
			if (colorIndex == m_colors.Length - 1)
			{
				m_firstCenter = false;
			}
			return;
		}

		m_colorSelectedIndex = colorIndex;
	}
	
	/// <summary>
	/// Moves the scroll view to -m_lastScroll_x and shifts the panel clip offset by
	/// +m_lastScroll_x, so the clip window stays in place while the content slides to the saved
	/// colour. A SpringPanel, if present, is retargeted to the same spot so it does not pull the
	/// view elsewhere.
	/// </summary>
	private void RepositionControls()
	{
		m_colorsGrid.repositionNow = true;

		m_colorsScrollview.transform.localPosition = new Vector3(-m_lastScroll_x,
		                                                         m_colorsScrollview.transform.localPosition.y,
		                                                         m_colorsScrollview.transform.localPosition.z);
		m_colorsScrollview.GetComponent<UIPanel>().clipOffset = new Vector2(m_lastScroll_x,
		                                                         m_colorsScrollview.GetComponent<UIPanel>().clipOffset.y);
		SpringPanel sp = m_colorsScrollview.GetComponent<SpringPanel>();
		if (sp != null)
		{
			sp.target = new Vector2(-m_lastScroll_x,
			                        m_colorsScrollview.GetComponent<UIPanel>().clipOffset.y);
		}
		// After repositioning, the wrap layout is refreshed on each of the next four frames.
		m_wrap = 4;
	}

	/// <summary>
	/// Editor context-menu helper that flips the Facebook area through the property setter.
	/// </summary>
	[ContextMenu("Toggle Facebook Foldout")]
	public void ToggleFacebookFoldout()
	{
		m_allowFacebookConnect = !m_allowFacebookConnect;
	}
	
	/// <summary>
	/// Finds which option button raised the event by comparing UIButton.current by reference, and
	/// logs it under the ArcherColor value at that index. The loop runs once per ArcherColor value,
	/// and an error is logged when nothing matches.
	/// </summary>
	public void ButtonWhatColorPressed()
	{
		// Iterate all phases.
		for (int i = 0; i < System.Enum.GetValues(typeof(ArcherColor)).Length; i++)
		{
			if (object.ReferenceEquals(m_colors[i].m_button, UIButton.current))
			{
				Console.Log("ScreenPlayerProfile.'" + name + "': <b>'" + ((ArcherColor)i) + "'</b> color pressed.");
				return;
			}
		}
		
		// error.
		Console.LogError("ScreenPlayerProfile.'" + name + "': an unexpected color button was pressed!");
	}

	/// <summary>
	/// The selection and name are written into the shared profile data before the request, so they
	/// are already changed even if the server rejects them.
	/// </summary>
	public void ButtonOkPressed()
	{
		ManagerSounds.Play("Button click", 0f, 1f, 0f, 1f, -1);
		ManagerTutorial.instance.SetWiseyBoxPosition(BoxPosition.None, WiseyState.Information);
		ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.Loading);
		// save current profile info, send to server and store/sanitize there.
		PlayerProfile.gameData.info.gameColor = m_colorSelectedIndex;
		PlayerProfile.gameData.info.gameName = m_playerName.value;
		ManagerNetwork.instance.m_clientPlayerProfile.SetPlayerInfo(PlayerProfile.gameData.login.id, 
		                                                       PlayerProfile.gameData.login.passcode, 
		                                                       PlayerProfile.gameData.info,
		                                                       delegate()
		{
			// On success, the scroll offset is moved to the new colour so the next opening centres
			// it, the profile is saved and the screen closes. During tutorial step Menu5 with a
			// pending first match, the online intro also starts.
			Console.Log("SetPlayerInfo: OK.");
			m_lastScroll_x = m_colorSelectedIndex * m_colorsGrid.cellWidth;
			PlayerProfile.SaveGame(true);
			ButtonCloseClick();
			if(ManagerTutorial.instance.IsTutorialOn() && 
			   ManagerTutorial.instance.GetCurStep() == TutorialStep.Menu5 && 
			   ManagerTutorial.instance.m_firstMultiplayerMatch != null)
			{
				ManagerUIMain.instance.SetupIntroOnlineTutorial(ManagerTutorial.instance.m_firstMultiplayerMatch);
			}
			ManagerUIMain.instance.HideLoadingOverlay();
		},
		delegate(string errorCode)
		{						
			ManagerUIMain.instance.HideLoadingOverlay();
			// Error codes containing E00 are shown as a connection problem; any other code is
			// reported as an invalid name.
			if(errorCode.Contains("E00"))
			{
				ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("ErrorDialog_Connection_Msg")+ g_Misc.GetLastErrorMsg(), null);
			}
			else
			{
				ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("PlayerProfile_InvalidName")+ g_Misc.GetLastErrorMsg(), null);
			}
			Console.Log("SetPlayerInfo: Error = " + errorCode);
		});
	}
	
	public override void ButtonCloseClick()
	{
		base.ButtonCloseClick();
	}
	
	public void ButtonCancelPressed()
	{
		ManagerSounds.Play("Button close", 0f, 1f, 0f, 1f, -1);
		ButtonCloseClick();
	}
	
	/// <summary>
	/// Logs in when the player is neither logged in nor logging in; otherwise logs out and clears
	/// the stored Facebook id. The loading overlay shown first is hidden on every branch.
	/// </summary>
	public void ButtonFacebookPressed()
	{
		 ManagerSounds.Play("Button click", 0f, 1f, 0f, 1f, -1);
		
		ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.Loading);
		if (!ManagerFacebook.IsLoggedIn() && !ManagerFacebook.IsLoggingIn())
		{
			ManagerFacebook.LogIn(delegate()
			{
				// Once logged in, the connect area collapses.
				m_allowFacebookConnect = false;
				ManagerUIMain.instance.HideLoadingOverlay();
			}, delegate()
			{
				ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, string.Empty, Localization.Get("Facebook_ConnectionError")+ g_Misc.GetLastErrorMsg(), null);
				// connect issues.
				m_allowFacebookConnect = true;
				ManagerUIMain.instance.HideLoadingOverlay();
			});
		}
		else
		{
			// Logout from facebook "cuenta verificada".
			ManagerFacebook.LogOut();
			
			// clear FB Id.
			PlayerProfile.gameData.info.fbId = string.Empty;
			PlayerProfile.SaveGame(true);
			ManagerUIMain.instance.HideLoadingOverlay();
		}
	}
	
	/// <summary>
	/// Input callbacks that only log the current text.
	/// </summary>
	public void EditOnSubmit()
	{
		Console.Log("ScreenPlayerProfile.'"+ name +"': text submitted as '<b>" + m_playerName.value + "</b>'");
	}
	
	public void EditOnChange()
	{
		Console.Log("ScreenPlayerProfile.'"+ name +"': text changed to '<b>" + m_playerName.value + "</b>'");
	}
}
