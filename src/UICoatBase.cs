/*
 * Shared behaviour for coats placed in a scrolling panel. Each frame LateUpdate measures how far
 * the coat's center sits from the panel's center and scales the coat between 0.75 and 1. It raises
 * onCenterButton when the coat reaches the center and plays a tick as it passes near the center.
 * It also hides the coat's content while it lies outside the panel. ButtonPlay forwards clicks to
 * onButtonClick together with whether the coat is centered.
 */
using UnityEngine;

public class UICoatBase : MonoBehaviour 
{
	public delegate void CallbackButtonClick(UICoatBase coat, bool onCenter);
	public delegate void CallbackOnCenterButton (UICoatBase coat);
	public event CallbackButtonClick onButtonClick;
	public event CallbackOnCenterButton onCenterButton;

	public bool m_onCenter = false;

	[Header("Elements (Base):", order = 1)]
	public UIWidget m_masterContainer;
	public UIWidget m_container;
	public UIButton m_button;
	public Transform m_buttonBaseElement;
	public Transform m_buttonElement;
	public Transform m_glyphBase;
	public Transform m_glyphElement;
	public UISprite m_glyph;
	public ParticleSystem m_goldParticles;

	[HideInInspector]
	public string m_groupName = null;
	[HideInInspector]
	public UnlockableStage m_stage = null;

	/// <summary>
	/// Last horizontal ratio; -1 after setup, so the first frame cannot count as a crossing and
	/// never ticks.
	/// </summary>
	private float m_lastDist = -1f;
	[HideInInspector]
	public UnlockableStage m_lastStateStage = new UnlockableStage(string.Empty);

	public virtual void SetupUICoat (string groupName, UnlockableStage stage, CallbackButtonClick callback = null)
	{
		if (callback != null)
		{
			// Each call adds the callback again, so the same delegate passed twice runs twice per
			// click.
			onButtonClick += callback;
		}
		m_groupName = groupName;
		m_stage = stage;
		m_lastDist = -1f;
	}

	public void CloneLastState ()
	{
		m_lastStateStage.CloneUnlockableStage(m_stage);
	}

	public string GetGroupName ()
	{
		return Localization.Get(m_stage.m_group.m_id);
	}

	protected virtual void LateUpdate ()
	{
		if (m_masterContainer.panel != null)
		{
			Vector3 panelLeftRight = m_masterContainer.panel.worldCorners[0];
			Vector3 panelCenter = 0.25f *
				(m_masterContainer.panel.worldCorners[0] +
				 m_masterContainer.panel.worldCorners[1] +
				 m_masterContainer.panel.worldCorners[2] +
				 m_masterContainer.panel.worldCorners[3]);

			// Half width is taken from corner 0 to the center; a zero width skips scaling, so the
			// division below never divides by zero.
			float halfWidthPanel = Mathf.Abs(panelLeftRight.x - panelCenter.x);
			if (halfWidthPanel > 0) 
			{
				float minScale = 0.75f;
				float maxScale = 1.0f;
				float exponent = 0.75f;

				Vector3 masterCenter = 0.25f *
					(m_masterContainer.worldCorners[0] +
					 m_masterContainer.worldCorners[1] +
					 m_masterContainer.worldCorners[2] +
					 m_masterContainer.worldCorners[3]);

				// SCALE TWEEN CENTER
				float realDist = Vector3.Distance(masterCenter, panelCenter);
				// Edge-triggered: the event fires once when the 3D distance drops under 0.1, not
				// on every centered frame.
				if (m_onCenter == false && realDist < 0.1f && onCenterButton != null)
				{
					onCenterButton(this);
				}
				m_onCenter = (realDist < 0.1f);


				// Only the horizontal offset counts here. Example: an offset of half the
				// half-width gives ratio 0.5, size ratio 0.5^0.75 ≈ 0.59, and a scale of about
				// 0.90.
				float ratio = Mathf.Clamp(Mathf.Abs(masterCenter.x - panelCenter.x)/Mathf.Abs(panelLeftRight.x - panelCenter.x), 0, 1);
				float sizeRatio = Mathf.Pow((1f-ratio), exponent);
				m_masterContainer.transform.localScale = Vector3.Lerp(new Vector3(minScale, minScale, 1), new Vector3(maxScale, maxScale, 1), sizeRatio);
				// Ticks when the ratio crosses below 0.3 from at or above it, and only while the
				// coat's world y is within 0.3 of zero.
				if (ratio < 0.3f && m_lastDist >= 0.3f)
				{
					if (Mathf.Abs(transform.position.y) < 0.3f)
					{
						g_Misc.HapticFeedback(HapticFeedbackType.Tiny);
						ManagerSounds.Play("Selected change");
					}
				}
				m_lastDist = ratio;
			}

			// Content is switched on or off every frame depending on whether the master widget
			// lies inside the panel.
			m_container.gameObject.SetActive(UIWindow.WidgetInsidePanel(m_masterContainer, m_masterContainer.panel));
		}
	}

	public void ButtonPlay()
	{
		if (onButtonClick != null)
		{
			onButtonClick(this, m_onCenter);
		}
	}
}
