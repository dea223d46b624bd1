/*
 * An expandable help entry: a title plus one label per line of m_description, shown or hidden with
 * an animation. ApplyChanges finds the parent table and refresher and rebuilds the labels. Update
 * moves m_state toward the open or closed end over m_speed seconds, maps it through a curve, and
 * applies the result to the table's padding, height and rows. ButtonPressed closes every other
 * entry under the parent table before opening this one, so at most one entry there stays open. It
 * also runs in the editor.
 */
using UnityEngine;
using cherrydev;
using System.Text.RegularExpressions;

[ExecuteInEditMode]
public class UIHelpAndSupportItem : MonoBehaviour
{
	[HideInInspector]
	public string m_title;
	[HideInInspector]
	public string m_description;
	
	[Header("State:")]
	public bool m_isOpen;
	[Range(0f, 1f)]
	[SerializeField]
	private float m_state;
	
	[Header("Parameters:")]
	public float m_padding = 16f;
	public float m_speed = 1f;
	/// <summary>
	/// x is the table's local y when closed and y is its local y when open, so a state of 0.5 gives
	/// -96.
	/// </summary>
	[SerializeField]
	private Vector2 m_elemsPos = new Vector2() { x = -64f, y = -128f };
	[SerializeField]
	private AnimationCurve m_curveIn = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);
	[SerializeField]
	private AnimationCurve m_curveOut = AnimationCurve.EaseInOut(0f, 0f, 1f, 1f);

	[Header("Elements:")]
	[SerializeField]
	private UITable m_table;
	public UITable m_parentTable;
	[SerializeField]
	private UILabel m_prefabLabel;
	[SerializeField]
	private UITableRefreshOnNext m_tableRefresher;

	public UILabel[] m_labels;
	public UIButton m_button;
	[SerializeField]
	private UIWidget m_containerContent;
	[SerializeField]
	private Transform m_contentTerminator;
	[SerializeField]
	private UILabel m_titleLabel;
	[SerializeField]
	private UILabel m_glyph;

	[SerializeField]
	private bool m_isAnimating;
	
	public void ApplyChanges()
	{
		if (m_parentTable == null)
		{
			m_parentTable = NGUITools.FindInParents<UITable>(gameObject);
		}

		if (m_tableRefresher == null)
		{
			m_tableRefresher = NGUITools.FindInParents<UITableRefreshOnNext>(gameObject);
		}

		if (m_titleLabel != null)
		{
			m_titleLabel.text = m_title;
		}
		
		// Every row except the terminator is removed before the labels are rebuilt.
		foreach (Transform child in m_table.GetChildList())
		{
			if (!object.ReferenceEquals(child, m_contentTerminator))
			{
				NGUITools.SetActive(child.gameObject, false);
				NGUITools.Destroy(child.gameObject);
			}
		}

		int n = 0;
		// One label is made per line. An empty description still yields one empty label. Names are
		// zero-padded, so the third label is "0002_label".
		string[] items = Regex.Split(m_description, "\n");
		foreach (string s in items)
		{
			UILabel label = NGUITools.AddChild(m_table.gameObject, m_prefabLabel.gameObject).GetComponent<UILabel>();
			if (label != null)
			{
				label.text = s;
				label.name = (n++).ToString("D4") + "_label";
				label.SetDirty();
			}
		}

		m_table.Reposition();
		m_table.repositionNow = true;
		if (m_tableRefresher != null)
		{
			m_tableRefresher.m_reposition = true;
		}
		m_labels = m_table.GetComponentsInChildren<UILabel>();
	}

	private void SetAnimParameters(float state)
	{
		// The padding grows from 0 to m_padding. The rows are scaled vertically and faded by the
		// same value.
		m_table.padding = new Vector2(0f, state * m_padding);

		m_table.transform.localPosition = new Vector3(m_table.transform.localPosition.x, Mathf.Lerp(m_elemsPos.x, m_elemsPos.y, state), m_table.transform.localPosition.z);

		foreach (Transform t in m_table.GetChildList())
		{
			t.localScale = new Vector3(1f, state, 1f);
			t.GetComponent<UIWidget>().alpha = state;
		}

		m_table.Reposition();
		m_table.repositionNow = true;
		if (m_tableRefresher != null)
		{
			m_tableRefresher.m_reposition = true;
		}
	}

	private void Start()
	{
		// The state is snapped to the initial open flag so the first frame shows the final look.
		m_state = (m_isOpen) ? 1f : 0f;
		ApplyChanges();
	}

	private void Update()
	{
		m_glyph.text = (m_isOpen) ? "-" : "+";

		// A zero or negative speed skips the animation and snaps straight to the end state.
		if (m_speed <= 0 || Mathf.Approximately(m_speed, 0f))
		{
			m_state = (m_isOpen) ? 1f : 0f;
		}
		else
		{
			if (m_isAnimating)
			{
				if (m_isOpen)
				{
					// m_speed is the number of seconds a full transition takes. With 0.5 at 60
					// fps, the state moves about 0.033 per frame, about 30 frames in all.
					m_state += Time.deltaTime / m_speed;
					if (m_state >= 1)
					{
						m_isAnimating = false;
						m_state = 1f;
					}
				}
				else
				{
					m_state -= Time.deltaTime / m_speed;
					if (m_state <= 0f)
					{
						m_isAnimating = false;
						m_state = 0f;
					}
				}
			}
			else
			{
				if (!m_isAnimating)
				{
					// An animation starts only when the state sits at the end opposite to
					// m_isOpen. A reversal in mid-animation keeps m_isAnimating set, and the
					// branch above follows the new direction.
					if ((Mathf.Approximately(m_state, 0f) || m_state <= 0f) && m_isOpen || (Mathf.Approximately(m_state, 1f) || m_state >= 1f) && !m_isOpen)
					{
						m_isAnimating = true;
					}
				}
			}
		}

		AnimationCurve p = (m_isOpen) ? m_curveIn : m_curveOut;
		// The state is normalized between the curve's first and last key values before being
		// evaluated. With the default ease keys of 0 and 1, a state of 0.5 maps to 0.5.
		SetAnimParameters(p.Evaluate(Mathf.InverseLerp(p.keys[0].value, p.keys[p.keys.Length - 1].value, m_state)));
	}

	public void ButtonPressed()
	{
		if (m_isOpen)
		{
			m_isOpen = false;
		}
		else
		{
			// This needs m_parentTable, which ApplyChanges finds. Each closed sibling then
			// animates shut in its own Update.
			foreach (UIHelpAndSupportItem item in m_parentTable.GetComponentsInChildren<UIHelpAndSupportItem>())
			{
				if (item != null)
				{
					if (!object.ReferenceEquals(this, item))
					{
						item.m_isOpen = false;
					}
				}
			}
			m_isOpen = true;
		}
	}
}
