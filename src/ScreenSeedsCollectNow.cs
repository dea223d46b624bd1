/*
 * Places a panel on the left or right of the screen and handles its collect button. Setting
 * m_side, Start and the context menu all call SetPosition, which writes the anchor offsets and
 * then refreshes the anchors of every child widget, inactive ones included. The collect handler
 * only logs the caller's name.
 */
using UnityEngine;

public class ScreenSeedsCollectNow : ScreenBase
{
	[Header("ScreenSeedsCollectNow: elements", order = 2)]
	public UILabel m_fakeButtonLabel;
	public UILabel m_blockerLabel;
	public GameObject m_collectSetPurchase;
	public UILabel m_collectLabelPrice;
	public GameObject m_collectTimerSet;
	public UILabel m_collectTimerLabel;
	public UIFlower m_collectFlower;
	public UIBuyButtonSeeds m_button;
	public UIFlower m_buttonFlower;
	
	[Header("ScreenSeedsCollectNow: parameters", order = 3)]
	[SerializeField] private ScreenElementSide side;
	public UIWidget m_changeSideWidget;
	public string m_collectLocalizationNow = "Start_Seeds_CollectNow";
	public string m_collectLocalizationReady = "Start_Seeds_CollectReady";
	/// <summary>
	/// x and y are the two horizontal anchor offsets for the left side; the right side uses them
	/// negated and swapped.
	/// </summary>
	public Vector2 m_leftRightAnchors = new Vector2(-10, -566);
	
	public ScreenElementSide m_side
	{
		get { return side; }
		set { side = value; SetPosition(); }
	}
	
	// Use this for initialization
	void Start ()
	{
		// Clicking the blocker closes the screen.
		m_uiBlockerWidget.onButtonClick += ButtonCloseClick;
		SetPosition();
	}
	
	[ContextMenu("Set Side Position")]
	public void SetPosition()
	{
		// With the defaults (-10, -566), Left gives left -566 and right -10, and Right gives left
		// 10 and right 566, mirroring the panel. Any other side value leaves the anchors as they
		// are.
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
	
	public void ButtonCollectNow()
	{
		Console.Log("ScreenSeedsCollectNow.ButtonCollectNow() called by " + name + ".");
	}
}
