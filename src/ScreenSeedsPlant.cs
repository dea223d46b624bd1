/*
 * Shows the seed planting dialog, placed on the left or right like the collect panel, and plants
 * seeds through the server. Start fills the description with the minimum and maximum collect
 * amounts and labels each button with the planting cost. Each element button sends a plant request
 * for the current side. On success, the reply replaces the local pocket and garden data and raises
 * onButtonPlantClick; on error, a not-enough-seeds message is shown. The dialog closes in both
 * cases.
 */
using UnityEngine;

public class ScreenSeedsPlant : ScreenBase
{
	[Header("ScreenSeedsPlant: Elements", order = 2)]
	public UILabel m_fakeButtonLabel;
	public UILabel m_blockerLabel;
	public UILabel m_dialogTitleLabel;
	public UILabel m_dialogDescLabel;
	
	// button elements.
	public UIButton[] m_buttons;
	public UILabel[] m_buttonLabels;
	
	[Header("ScreenSeedsPlant: Parameters", order = 3)]
	[SerializeField] private ScreenElementSide side;
	public UIWidget m_changeSideWidget;
	/// <summary>
	/// With the defaults (16, 560), Left sets the left anchor to 560 and the right to 16; Right
	/// sets the left to -16 and the right to -560.
	/// </summary>
	public Vector2 m_leftRightAnchors = new Vector2(16, 560);
	
	/// <summary>
	/// An event that is triggered when seeds have been planted.
	/// </summary>
	public delegate void ButtonPlantClick(ScreenElementSide side);
	/// <summary>
	/// Raised with the side only after the server accepts the plant.
	/// </summary>
	public event ButtonPlantClick onButtonPlantClick;
	
	public ScreenElementSide m_side
	{
		get { return side; }
		set { side = value; SetPosition(); }
	}
	
	// Use this for initialization
	void Start ()
	{
		m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
		m_dialogDescLabel.text = string.Format( Localization.Get("SeedsPlant_MainDescription"), PlayerProfile.gameData.gameVars.seedsCollectMin, PlayerProfile.gameData.gameVars.seedsCollectMax);
		foreach (UILabel label in m_buttonLabels)
		{
			// Every button shows the same cost, for example x3 when seedsToPlant is 3.
			label.text = "x" + PlayerProfile.gameData.gameVars.seedsToPlant;
		}
	}
	
	/// <summary>
	/// Goes through the m_side setter, so the anchors update immediately.
	/// </summary>
	public void SetupSeedsPlant(ScreenElementSide side)
	{
		m_side = side;
	}
	
	[ContextMenu("Set Side Position")]
	public void SetPosition()
	{
		if (side == ScreenElementSide.Left)
		{
			m_changeSideWidget.leftAnchor.absolute = Mathf.RoundToInt(m_leftRightAnchors.y);
			m_changeSideWidget.rightAnchor.absolute = Mathf.RoundToInt(m_leftRightAnchors.x);
		}
		if (side == ScreenElementSide.Right)
		{
			m_changeSideWidget.leftAnchor.absolute = Mathf.RoundToInt(-m_leftRightAnchors.x);
			m_changeSideWidget.rightAnchor.absolute = Mathf.RoundToInt(-m_leftRightAnchors.y);
		}
		
		// update anchors downwards.
		var widgets = GetComponentsInChildren<UIWidget>(true);
		foreach (var eachWidget in widgets)
		{
			eachWidget.UpdateAnchors();
		}
	}
	
	public void ButtonMagic()
	{
		ButtonPlant(Elemental.Magic);
	}
	public void ButtonIce()
	{
		ButtonPlant(Elemental.Ice);
	}
	public void ButtonFire()
	{
		ButtonPlant(Elemental.Fire);
	}
	
	private void ButtonPlant(Elemental elem)
	{
		ManagerUIMain.instance.SetupLoadingOverlay(LoadingMessageType.Loading);
		// The side is sent as its enum value plus one, so a side with value 0 goes out as 1.
		ManagerNetwork.instance.m_clientPlayerProfile.PlayerPlantSeeds(
				PlayerProfile.gameData.login.id,
				PlayerProfile.gameData.login.passcode,
				elem, (int)m_side+1,
				delegate(Pocket pocket, Garden garden)
		{
			PlayerProfile.gameData.pocket = pocket;
			PlayerProfile.gameData.garden = garden;
			if (onButtonPlantClick != null)
				onButtonPlantClick(m_side);
			ButtonCloseClick();
			ManagerUIMain.instance.HideLoadingOverlay();
		},
		delegate(string errorCode)
		{
			Console.LogError("Player Plant Seed Error!: " + errorCode);
			
			// Every error code is shown as a not-enough-seeds message.
			ManagerUIMain.instance.ShowDialogGeneric(DialogType.Information, Localization.Get("Start_Seeds_Plant"), Localization.Get("SeedsPlant_NotEnoughSeeds"), null);
			
			ButtonCloseClick();
			ManagerUIMain.instance.HideLoadingOverlay();
		});
	}
}
