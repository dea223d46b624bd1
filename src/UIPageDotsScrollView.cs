/*
 * Builds a row of page-dot children under a grid, keeps one dot marked active, and reports dot
 * changes through onChangeDot. Setting m_dotsCount calls RepopulateDots, which rebuilds the dots
 * and wires each dot's onCenterDot to UpdateDot, so a centered dot becomes the active one.
 * m_reposition delays the grid's repositionNow request by a couple of frames after start or a
 * rebuild.
 */
using UnityEngine;

public class UIPageDotsScrollView : MonoBehaviour {

	public delegate void ChangeDot(int index);
	public ChangeDot onChangeDot;

	[Header("Dots parameters:")]
	public UIGrid 		m_dotsGrid;
	public UIPageDots 	m_dotsPrefab;
	[SerializeField]
	private int         _dotActive;
	[HideInInspector]
	public UIPageDots[] m_dots;
	[SerializeField]
	private int			_dotsCount = 2;
	
	[Header("Scrollview parameters:")]
	public UIScrollView m_scrollView;
	public Transform 	m_start;
	public Transform 	m_end;

	void Start() {
		
	}

	void Update() {
		// m_reposition starts at 2 and LateUpdate counts it down to a floor of 0, so frames 1 and
		// 2 skip this and frame 3 onward sets repositionNow every frame.
		if (m_reposition <= 0) {
			m_dotsGrid.repositionNow = true;
		}
	}

	void LateUpdate() {
		m_reposition--;
		if (m_reposition < 0) {
			m_reposition = 0;
		}
	}

	private int m_reposition = 2;

	public int m_dotsCount {
		get { return _dotsCount; }
		set { _dotsCount = value; RepopulateDots(); }
	} 

	public int m_dotActive {
		get { return _dotActive; }
		set { SetActiveDot(value); }
	} 

	private void UpdateDot(int index) {
		// Negative indices are clamped to 0 for the active dot, but the delegate still receives
		// the raw index.
		m_dotActive = Mathf.Max(0, index);
		if (onChangeDot != null) {
			onChangeDot(index);
		}
	}

	public void CenterDot(int index) {
		m_dotsGrid.GetComponent<UICenterOnChild>().CenterOn(m_dots[index].transform);
	}

	[ContextMenu("Repopulate Dots")]
	public void RepopulateDots() {
		// WARNING: Clears widget list upon generation
		foreach (Transform child in m_dotsGrid.transform) {
			// Only m_start and m_end survive the clear; every other grid child is destroyed.
			if (!ReferenceEquals(child, m_start) && !ReferenceEquals(child, m_end)) {
				GameObject.Destroy(child.gameObject);
			}
		}
		m_dots = new UIPageDots[_dotsCount];
		for (int i = 0; i < _dotsCount; i++) {
			m_dots[i] = NGUITools.AddChild(m_dotsGrid.gameObject, m_dotsPrefab.gameObject).GetComponent<UIPageDots>();
			// This runs before the range check below, so an out-of-range active index leaves no
			// dot marked in this rebuild even though it is reset to 0 afterwards.
			m_dots[i].m_active = (i == _dotActive);
			m_dots[i].m_index = i;
			m_dots[i].onCenterDot = UpdateDot;
			m_dots[i].m_isScrollView = true;
			m_dots[i].name = "dots_" + i.ToString("0000");
		}

		m_dotsGrid.Reposition();
		m_reposition = 1;

		if (_dotActive >= m_dots.Length) {
			_dotActive = 0;
		}
	}

	private void SetActiveDot(int val) {
		int oldDot = _dotActive;
		if (val < 0) {
			_dotActive = 0;
		} else {
			// The upper bound admits an index equal to the count: with 3 dots, 5 stores 3, and the
			// guards below then touch no dot for it.
			_dotActive = Mathf.Min(val, Mathf.Max(_dotsCount, m_dots.Length));
		}
		// Compares the requested value, not the clamped one, against the old dot.
		if (m_dots != null && val != oldDot) {
			if (oldDot < m_dots.Length) {
				m_dots[oldDot].m_active = false;
			}
			if (_dotActive < m_dots.Length) {
				m_dots[_dotActive].m_active = true;
			}
		}
	}
}
