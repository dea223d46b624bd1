/*
 * Shows a column whose icon is picked by a GameColor, with a locked state that moves between 0 and
 * 1. Setting m_gameColor refreshes the icons at once. Each frame Update moves m_state toward 1
 * when locked and toward 0 when unlocked, then calls UpdateState. The component also runs in the
 * editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIColumnUnlock : MonoBehaviour
{
	[Header("Parameters")]
	[SerializeField]
	private GameColor _gameColor;
	public GameColor m_gameColor
	{
		get { return _gameColor; }
		set { _gameColor = value; UpdateIcon(); }
	}
	public int m_count;
	public AnimationCurve m_curve;
	public bool m_locked;

	[Header("Elements")]
	[SerializeField]
	private UIWidget m_lockIcon;
	[SerializeField]
	private UIWidget[] m_animIcons;

	[Header("Background")]
	[SerializeField]
	private Vector2 m_lockedUnlockedPosition = new Vector2(-216f, -154f);
	[SerializeField]
	private Color m_lockedColor = new Color(0.5f, 1f, 0.5f, 0.5f);
	[SerializeField]
	private Color m_unlockedColor = new Color(1f, 1f, 1f, 0.5f);

	/// <summary>
	/// 0 means unlocked and 1 means locked. It changes by one unit per second, so a full switch
	/// takes about one second at any frame rate.
	/// </summary>
	private float m_state;
	private float m_deltatime;

	private void Start()
	{
		// The state is snapped to the initial lock flag so the first frame does not animate.
		m_state = (m_locked) ? 1f : 0f;
		m_deltatime = 0;
		UpdateIcon();
		UpdateState();
		Console.LogError("UIColumnUnlock: this component is not fully implemented and shouldn't be on use on the project. If it's starting, something is wrong.");
	}

	private void Update()
    {
		// State interpolation (UNUSED)
		m_deltatime = Time.deltaTime;
		if (m_locked)
		{
			m_state += m_deltatime;
			if (m_state >= 1f)
			{
				m_state = 1f;
			}
		}
		else
		{ 
			m_state -= m_deltatime;
			if (m_state <= 0f)
			{
				m_state = 0f;
			}
		}

		// Visual state updating
		UpdateState();
    }

	public void UpdateIcon()
	{
		foreach (GameColor color in System.Enum.GetValues(typeof(GameColor)))
		{
			// Icons are indexed by the enum's integer value. A color with no slot, or with a null
			// slot, is skipped rather than throwing.
			if ((int)color < m_animIcons.Length && m_animIcons[(int)color] != null)
			{
				NGUITools.SetActive(m_animIcons[(int)color].gameObject, color == _gameColor);
			}
		}
	}

	public void UpdateState()
	{

	}
}
