/*
 * Fills one row of an event stage list and forwards its Go button. SetupEvent sets localized texts
 * and the boss portrait on both textures, then shows the locker, the Go button or the check mark
 * from the stage's unlock flag and its win counts. LateUpdate hides the inner widget whenever the
 * master container lies outside its panel. RepositionNow refreshes every child widget's anchors
 * and asks the enclosing table refresher to lay out again.
 */
using UnityEngine;
using cherrydev;

public class UIEventItem : MonoBehaviour
{
	[System.Serializable]
	public class UIEventItemColorSet
	{
		public string normal { get { return Hex(_normal); } }
		public string active { get { return Hex(_active); } }
		public string available { get { return Hex(_available); } }
		public string locked { get { return Hex(_locked); } }

		[SerializeField]
		private Color _normal = Color.white;
		[SerializeField]
		private Color _active = Color.white;
		[SerializeField]
		private Color _available = Color.white;
		[SerializeField]
		private Color _locked = Color.white;

		/// <summary>
		/// Returns RRGGBBAA as two uppercase hex digits per 0–255 channel, so Color.white gives
		/// "FFFFFFFF".
		/// </summary>
		private string Hex(Color c)
		{
			Color32 c32 = c;
			return  c32.r.ToString("X2") +
					c32.g.ToString("X2") +
					c32.b.ToString("X2") +
					c32.a.ToString("X2");
		}
	}

	// Delegates:
	public delegate void CallbackButtonClick(UIEventItem stage);
	public event CallbackButtonClick onButtonClick;

	// Components:
	public UIWidget m_masterContainer;
	public UIWidget m_widget;
	public UITexture m_texture;
	public UITexture m_textureDisabled;
	public UIButton m_buttonGo;
	public UISprite m_locker;
	public UISprite m_check;
	public UILabel m_title;
	public UILabel m_description;
	public UILabel m_labelEnds;
	public UILabel m_labelProgress;
	public UILabel m_labelRewards;
	public UITableRefreshOnNext m_tableRefresher;
	[HideInInspector]
	public UnlockableStage m_stage;
	public UIEventItemColorSet m_colors;

	private void Start()
	{
		// If no refresher is assigned, this falls back to the nearest one among the parents.
		if (m_tableRefresher == null)
		{
			m_tableRefresher = GetComponentInParent<UITableRefreshOnNext>();
		}
	}

	private void LateUpdate()
	{
		if (m_masterContainer.panel != null)
		{
			// This culls visibility every frame, but only once the container belongs to a panel.
			m_widget.gameObject.SetActive(UIWindow.WidgetInsidePanel(m_masterContainer, m_masterContainer.panel));
		}
	}

	public void SetupEvent(UnlockableStage stage, CallbackButtonClick callback = null)
	{
		// Assigning replaces any earlier subscribers; it does not add to them.
		onButtonClick = callback;
		m_stage = stage;

		m_title.text = Localization.Get(stage.m_group.m_id);
		m_description.text = Localization.Get(stage.m_name);

		m_texture.mainTexture = UIPortrait.GetBossPortrait(m_stage.GetStageBossType());
		m_textureDisabled.mainTexture = UIPortrait.GetBossPortrait(m_stage.GetStageBossType());

		// Example: with m_curWins 3 and m_tgtWins 3 the stage is complete, so an unlocked stage
		// shows only the check. A locked stage shows only the locker, whatever its wins.
		bool isComplete = stage.m_curWins >= stage.m_tgtWins;
		NGUITools.SetActive(m_locker.gameObject, !stage.m_unlocked);
		NGUITools.SetActive(m_buttonGo.gameObject, stage.m_unlocked && !isComplete);
		NGUITools.SetActive(m_check.gameObject, stage.m_unlocked && isComplete);
	}

	[ContextMenu("Reposition Now")]
	public void RepositionNow()
	{
		m_description.SetDirty();
		// Each child widget recomputes its anchors before being marked dirty. Only then is the
		// table flagged, so it lays out the updated sizes.
		foreach (UIWidget w in m_widget.GetComponentsInChildren<UIWidget>())
		{
			w.UpdateAnchors();
			w.SetDirty();
		}

		if (m_tableRefresher != null)
		{
			m_tableRefresher.m_reposition = true;
		}
	}

	public void ButtonPressedGo()
	{
		if (onButtonClick != null) onButtonClick(this);
	}
}
