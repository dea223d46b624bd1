/*
 * Holds the leaderboards and achievements buttons with numeric badges. ExecuteInEditMode makes
 * Start run in the editor as well, so the serialized counts appear in the scene view. Setting
 * either count property stores it and refreshes its badge through UpdateNotification; both button
 * handlers play a click and log the pressed button's name.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ScreenStartButtons : ScreenBase
{
    [Header("ScreenStartButtons")]
	public UIButton m_buttonLeaderboards;
    public UILabel m_notificationLeaderboards;
	
	public UIButton m_buttonAchievements;
	public UILabel m_notificationAchievements;
	
	/// <summary>
	/// Serialized starting counts that Start pushes into the badges.
	/// </summary>
	[SerializeField] private int _notificationLeaderboardsCount = 88;
	[SerializeField] private int _notificationAchievementsCount = 88;
	
	// Use this for initialization
	void Start ()
	{
		UpdateNotification(m_notificationLeaderboards, _notificationLeaderboardsCount);
		UpdateNotification(m_notificationAchievements, _notificationAchievementsCount);
	}
	
	// Update is called once per frame
	void Update ()
	{
	}
	
	public int m_notificationLeaderboardsCount
	{
		get { return _notificationLeaderboardsCount; }
		set
		{
			_notificationLeaderboardsCount = value;
			UpdateNotification(m_notificationLeaderboards, _notificationLeaderboardsCount);
		}
	}
	
	public int m_notificationAchievementsCount
	{
		get { return _notificationAchievementsCount; }
		set
		{
			_notificationAchievementsCount = value;
			UpdateNotification(m_notificationAchievements, _notificationAchievementsCount);
		}
	}
	
	/// <summary>
	/// Null labels are ignored. A count of zero hides the badge, and any other value, negative
	/// included, shows it. Child widgets, inactive ones too, re-anchor after the text is set.
	/// </summary>
	public void UpdateNotification(UILabel label, int count)
	{
		if (label != null)
		{
			NGUITools.SetActive(label.gameObject, count != 0);
			label.text = count.ToString();

			UIWidget[] widgets = label.GetComponentsInChildren<UIWidget>(true);
			foreach (UIWidget widget in widgets)
				widget.UpdateAnchors();
		}
	}
	
	public void ButtonPressedAchievements()
	{
        ManagerSounds.Play("Button click", 0f, 1f, 0f, 1f, -1);
		Console.Log("ScreenStartButtons '" + UIButton.current.name + "'.ButtonPressedAchievements() called.");
	}
	
	public void ButtonPressedLeaderboards()
	{
        ManagerSounds.Play("Button click", 0f, 1f, 0f, 1f, -1);
		Console.Log("ScreenStartButtons '" + UIButton.current.name + "'.ButtonPressedLeaderboards() called.");
	}
}
