/*
 * Sizes a spacer widget, also in edit mode, so a table's or grid's content plus the spacer fills
 * at least the scroll view's height: the spacer takes the view height minus the content height, at
 * least 1. Start fills missing references from itself and its parents, except the grid. A height
 * change asks UITableRefreshOnNext to reposition, or flags the grid for repositioning in
 * LateUpdate.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIScrollViewEnder : MonoBehaviour {

	public UIWidget 			m_self;
	public UIScrollView 		m_scrollview;
	public UITableRefreshOnNext m_refresher;

	public UITable 				m_table;
	public UIGrid 				m_grid;

	void Start () {
		if (m_self == null) {
			m_self = this.GetComponent<UIWidget>();
		}
		if (m_scrollview == null) {
			m_scrollview = NGUITools.FindInParents<UIScrollView>(this.gameObject);
		}
		if (m_refresher == null) {
			m_refresher = NGUITools.FindInParents<UITableRefreshOnNext>(this.gameObject);
		}
		if (m_table == null) {
			m_table = NGUITools.FindInParents<UITable>(this.gameObject);
		}
	}

	void Update () {
		if (m_table != null || m_grid != null) {
			if (m_scrollview != null && m_self != null) {
				AdjustNow();
			}
		}
	}

	private int m_last = 0;
	private int m_curr = 0;
	private bool m_gridChanged = false;

	void LateUpdate() {
		if (m_gridChanged) {
			m_gridChanged = false;
			if (m_curr != m_last) {
				m_last = m_curr;
				m_grid.Reposition();
				m_grid.repositionNow = true;
			}
		}
	}

	[ContextMenu("Adjust Now")]
	public void AdjustNow() {
		var heights = 0f;
		if (m_table != null) {
			foreach (Transform t in m_table.GetChildList()) {
				// View 600 with three 150-high rows and 10 padding gives 480, so the spacer gets
				// 120; for a grid, cellHeight times child count minus one is used.
				heights += !ReferenceEquals(t, this.transform) ? NGUIMath.CalculateRelativeWidgetBounds(t).size.y + m_table.padding.y : 0f;
			}
		} else if (m_grid != null) {
			heights = m_grid.cellHeight * Mathf.Max(m_grid.GetChildList().Count - 1, 0);
		}
				
		if (heights > 0f) {
			m_curr = Mathf.RoundToInt(Mathf.Max(m_scrollview.panel.GetViewSize().y - heights, 1f));
		} else {
			m_curr = 1;
		}

		m_self.height = m_curr;
		if (m_curr != m_last) {
			if (m_refresher != null) {
				// Only the refresher path updates m_last here; the grid path leaves it for
				// LateUpdate, whose m_curr != m_last check then still passes.
				m_last = m_curr;
				m_refresher.m_reposition = true;
			} else if (m_grid != null) {
				m_gridChanged = true;
			}
		}
	}
}
