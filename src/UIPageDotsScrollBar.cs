/*
 * Builds a row of UIPageDots under a grid and tracks the active one. Setting m_dotsCount rebuilds
 * the row, and setting m_dotActive moves the highlight. RepopulateDots sets m_reposition to 1.
 * LateUpdate counts m_reposition down to 0. From then on, Update asks the grid to reposition on
 * every frame and matches the scrollbar foreground width to the background width.
 */
using UnityEngine;

public class UIPageDotsScrollBar : MonoBehaviour
{
	[HeaderAttribute("Dots parameters:")]
	public UIGrid m_dotsGrid;
	public UIPageDots m_dotsPrefab;
	[SerializeField] private int _dotActive;
	[HideInInspector] public UIPageDots[] m_dots;

	[HeaderAttribute("Scrollbar parameters:")]
    public UIScrollBar m_scrollbar;
	public Transform m_start;
	public Transform m_end;
	[SerializeField] private int _dotsCount = 2;
	/// <summary>
	/// Starts at 2, so the first repositioning waits for two LateUpdates.
	/// </summary>
	private int m_reposition = 2;

	public int m_dotsCount
	{
		get 
		{
			return _dotsCount;
		}
		set
		{
			_dotsCount = value;
			RepopulateDots();
		}
	}

	public int m_dotActive
	{
		get
		{
			return _dotActive;
		}
		set
		{
			SetActiveDot(value);
		}
	}
	
	void Start ()
	{
	}
	
	void Update ()
	{
		if (m_reposition <= 0)
		{
			m_dotsGrid.repositionNow = true;
			if (m_scrollbar != null)
			{
				m_scrollbar.foregroundWidget.width = m_scrollbar.backgroundWidget.width;
			}
		}		
	}

	void LateUpdate()
	{
		m_reposition--;
		if (m_reposition < 0)
		{
			m_reposition = 0;
		}
	}
	
	[ContextMenu("Repopulate Dots")]
	public void RepopulateDots()
	{
        foreach (var current in m_dotsGrid.transform)
        {
            if (!object.ReferenceEquals(current, m_start) && !object.ReferenceEquals(current, m_end))
            {
                // Object.Destroy takes effect at the end of the frame, so the immediate Reposition
                // below still sees the old children. The later repositionNow pass runs after they
                // are gone.
                Object.Destroy(((Transform)current).gameObject);
            }
        }
        m_dots = new UIPageDots[_dotsCount];
        for (int i = 0; i < _dotsCount; i++)
        {
            m_dots[i] = NGUITools.AddChild(m_dotsGrid.gameObject, m_dotsPrefab.gameObject).GetComponent<UIPageDots>();
            m_dots[i].m_active = (i == _dotActive);
            m_dots[i].m_isScrollView = false;
            // Index 7 gives the name dots_0007.
            m_dots[i].name = "dots_" + i.ToString("0000");
        }
        m_dotsGrid.Reposition();
		m_reposition = 1;
		// When the count shrinks below the active index, the active index resets to 0.
		if (_dotActive >= m_dots.Length)
		{
			_dotActive = 0;
		}
		if (m_scrollbar != null)
		{
			m_scrollbar.foregroundWidget.width = m_scrollbar.backgroundWidget.width;
		}
	}
	
	private void SetActiveDot(int val)
	{
		int lastDot = _dotActive;
		if (val < 0)
		{
			_dotActive = 0;
		}
		else
		{
			// The value is capped at the larger of the count and the array length. With 5 dots, 9
			// becomes 5, which is past the last index, so the range checks below are needed.
			_dotActive = Mathf.Min(val, Mathf.Max(_dotsCount, m_dots.Length));
		}
		if (m_dots != null && val != lastDot)
		{
			// The old dot is switched off only if it still exists in the array.
			if (lastDot < m_dots.Length)
			{
				m_dots[lastDot].m_active = false;	
			}
			if (_dotActive < m_dots.Length)
			{
				m_dots[_dotActive].m_active = true;
			}
		}
	}
	
}
