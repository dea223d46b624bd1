/*
 * Represents one page indicator dot. Its colour fades between inactive and active as m_active
 * changes. When m_isScrollView is set, it also scales itself by its distance from the panel centre
 * and reports when it reaches that centre. m_state runs between 0 and 1 over m_time seconds, and
 * SetColor maps it through m_curve.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIPageDots : MonoBehaviour
{
	public delegate void DotCenter(int index);
	public DotCenter onCenterDot;
	
	public bool m_active;	
	[SerializeField] private UIWidget m_widget;
	private bool m_isAnimating;
	[SerializeField] Color m_colorActive = new Color(1.0f, 1.0f, 1.0f, 1.0f);
	[SerializeField] Color m_colorInactive = new Color(0.5f, 0.5f, 0.5f, 0.5f);
	[SerializeField] float m_time = 1.0f;
	[SerializeField] AnimationCurve m_curve = new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	private float m_state = 1.0f;
	public int m_index;
	public bool m_isScrollView;
	private bool m_onCenter;
	private float m_lastDist = 0f;

	private void Start()
	{
		if (m_widget == null)
		{
			m_widget = GetComponent<UIWidget>();
		}
		// At Start the dot snaps to its state without animating.
		m_state = ((m_active) ? 1f : 0f);
		if (m_widget != null)
		{
			m_widget.color = ((m_active) ? (m_colorActive) : (m_colorInactive));
		}
		m_isAnimating = false;
	}
	
	private void Update()
	{
		if (m_isAnimating)
		{
			AnimateState();
		}
		else if ((m_state <= 0.5f && m_active) || (m_state >= 0.5f && !m_active))
		{
			m_isAnimating = true;
		}
		// SetColor runs every frame, so m_widget must be found by this point.
		SetColor();
	}

	private void LateUpdate()
	{
		if (m_isScrollView)
		{
			Vector3 panelPos = m_widget.panel.worldCorners[0];
			Vector3 panelCenter = 0.25f * (m_widget.panel.worldCorners[0] + m_widget.panel.worldCorners[1] + m_widget.panel.worldCorners[2] + m_widget.panel.worldCorners[3]);
			// Half the panel width, measured from corner 0 to the centre. A zero-width panel is
			// skipped, which avoids a division by zero at the next step.
			float maxUIDist = Mathf.Abs(panelPos.x - panelCenter.x);
			if (maxUIDist > 0f)
			{
				float minScale = 0.55f;
				float maxScale = 1.0f;
				float power = 0.75f;
				Vector3 uiPos = 0.25f * (m_widget.worldCorners[0] + m_widget.worldCorners[1] + m_widget.worldCorners[2] + m_widget.worldCorners[3]);
				float centerDist = Vector3.Distance(uiPos, panelCenter);
				// Fires once on entering within 0.01 world units of the centre, because m_onCenter
				// blocks repeats until the dot leaves.
				if (!m_onCenter && centerDist < 0.01f)
				{
					if (onCenterDot != null)
					{
						onCenterDot(m_index);
					}
				}
				m_onCenter = centerDist < 0.01f;

				float rightDist = Mathf.Clamp(Mathf.Abs(uiPos.x - panelCenter.x) / Mathf.Abs(panelPos.x - panelCenter.x), 0f, 1f);
				// A rightDist of 0.5 gives pow = 0.5^0.75 ≈ 0.595, so the scale is 0.55 + 0.45 ×
				// 0.595 ≈ 0.82. The dot is largest at the centre and smallest at the panel edge.
				float pow = Mathf.Pow(1.0f - rightDist, power);
				m_widget.transform.localScale = Vector3.Lerp(new Vector3(minScale, minScale, 1f), new Vector3(maxScale, maxScale, 1f), pow);
				
				m_lastDist = rightDist;
			}
		}
	}

	void AnimateState()
	{
		if (m_active)
		{
			// With m_time = 1 at 60 fps, a full fade takes about 60 frames.
			m_state += Time.deltaTime / m_time;
			if (m_state > 1.0f)
			{
				m_state = 1.0f;
				m_isAnimating = false;
			}
		}
		else
		{
			m_state -= Time.deltaTime / m_time;
			if (m_state < 0.0f)
			{
				m_state = 0.0f;
				m_isAnimating = false;
			}	
		}
	}
	
	void SetColor()
	{
		// The state is mapped onto the curve's key time span before the curve is evaluated, so
		// curves whose keys do not span 0 to 1 still play in full.
		m_widget.color = Color.Lerp(m_colorInactive, m_colorActive, m_curve.Evaluate(Mathf.Lerp(m_curve.keys[0].time, m_curve.keys[m_curve.keys.Length - 1].time, m_state)));
	}
}
