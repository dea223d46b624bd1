/*
 * Editor tool, run from the context menu, that builds marker widgets along a bar. Every slot gets
 * one child per entry in m_positions. The first slots, one per Elemental value, use that element's
 * icon prefab, and the last slot uses a counter label showing the position number. Each marker is
 * anchored across its slot at position divided by total. Created widgets are tracked in
 * m_setElements so RemoveAllElements can destroy them before each rebuild.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class UIHUDBarMarker : MonoBehaviour
{
	[Header("Parameters:")]
	public int m_total;
	public int[] m_positions = new int[] { 25, 60, 100 };
	public float m_width = 8f;

	[Header("Elements:")]
	[SerializeField]
	private UIWidget[] m_slots = new UIWidget[System.Enum.GetValues(typeof(Elemental)).Length + 1];

	[Header("Prefabs:")]
	[SerializeField]
	private UIWidget[] m_elementPrefabs = new UIWidget[System.Enum.GetValues(typeof(Elemental)).Length];
	[SerializeField]
	private UIWidget m_counterPrefab;

	[SerializeField]
	private List<UIWidget> m_setElements;

	[ContextMenu("Set Elements")]
	public void SetElements()
	{
		// A position above total is only logged and the build goes on. Its anchor then goes past
		// 1, placing the marker beyond the slot's right edge.
		foreach (int i in m_positions)
		{
			if (i > m_total)
			{
				Console.LogError("(UIHUDBarMarker)<b>" + name + "</b>: you must set <b>total</b> to a greater number.");
			}
		}

		if (m_slots.Length < System.Enum.GetValues(typeof(Elemental)).Length + 1)
		{
			throw new System.Exception("(UIHUDBarMarker)<b>" + name + "</b>: too few slots set.");
		}

		if (m_elementPrefabs.Length < System.Enum.GetValues(typeof(Elemental)).Length)
		{
			throw new System.Exception("(UIHUDBarMarker)<b>" + name + "</b>: too few element prefabs set.");
		}

		if (m_counterPrefab == null)
		{
			throw new System.Exception("(UIHUDBarMarker)<b>" + name + "</b>: no numeric prefab set.");
		}

		RemoveAllElements();

		int iter = 0;
		foreach (UIWidget slot in m_slots)
		{
			// Once iter passes the enum count, the slot gets the counter prefab instead of an
			// icon.
			bool hasIcon = iter < System.Enum.GetValues(typeof(Elemental)).Length;
			for (int i = 0; i < m_positions.Length; i++)
			{
				GameObject o = NGUITools.AddChild(slot.gameObject, (hasIcon) ? m_elementPrefabs[iter].gameObject : m_counterPrefab.gameObject);
				// For example, the counter in the third position is named "Counter_002".
				o.name = (((hasIcon) ? ((Elemental)iter).ToString() : "Counter") + "_" + i.ToString("000"));
				UIWidget w = o.GetComponent<UIWidget>();
				m_setElements.Add(w);
				// Example: position 60 with total 100 gives anchor 0.6. An icon with m_width 8
				// gets an offset of 4, spanning 60% minus 4 px to 60% plus 4 px. A counter uses
				// half its own width rounded up, so width 25 gives 13.
				int offset = (hasIcon) ? Mathf.RoundToInt(m_width / 2f) : Mathf.CeilToInt(w.width / 2f);
				float anchor = (float)m_positions[i] / (float)m_total;
				// The relative bottom is 0 and the top is 1, so each marker spans the slot's full
				// height.
				w.SetAnchor(slot.gameObject, anchor, -offset, 0, 0, anchor, offset, 1, 0);
				if (w is UILabel) (w as UILabel).text = m_positions[i].ToString();
				w.UpdateAnchors();
				w.SetDirty();
			}
			iter++;
		}

		Console.Log("(UIHUDBarMarker)<b>" + name + "</b>: done.");
	}

	[ContextMenu("Remove Elements")]
	private void RemoveAllElements()
	{
		foreach (UIWidget w in m_setElements)
		{
			// Widgets already destroyed elsewhere show up as null and are skipped.
			if (w != null)
			{
				NGUITools.Destroy(w.gameObject);
			}
		}
		m_setElements = new List<UIWidget>();
	}
}
