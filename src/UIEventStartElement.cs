/*
 * Shows one entry on the event start screen: the stage name, an available or locked status, and
 * the boss portrait. SetupStartEvent stores the stage and its index and fills these in, while
 * UpdateLocalization refills the texts after a language change. ButtonPressed passes this element
 * to the single callback given at setup.
 */
using UnityEngine;
using cherrydev;

public class UIEventStartElement : MonoBehaviour
{
	// Delegates:
	public delegate void CallbackButtonClick(UIEventStartElement stage);
	public event CallbackButtonClick onButtonClick;

	// Components:
	public UITexture m_texture;
	public UILabel m_title;
	public UILabel m_description;
	public UIWidget m_widget;

	/// <summary>
	/// width and height read and write m_widget directly, so m_widget must be set before they are
	/// used.
	/// </summary>
	public int width
    {
        get
        {
			return m_widget.width;
        }
        set
        {
			m_widget.width = value;
        }
    }

	public int height
    {
        get
        {
			return m_widget.height;
        }
        set
        {
			m_widget.height = value;
        }
    }

	[HideInInspector]
	public UnlockableStage m_stage;
	public int m_index;
	
	private void Start()
	{
		// The fallback searches children too, including inactive ones, because the argument is
		// true.
		if (m_widget == null)
		{
			m_widget = this.GetComponentInChildren<UIWidget>(true);
		}
	}

	public void SetupStartEvent(UnlockableStage stage, int index, CallbackButtonClick callback = null)
	{
		// Assigning replaces any earlier subscriber.
		onButtonClick = callback;
		m_stage = stage;

		m_title.text = (Localization.Get(stage.m_name));
		// The status text is picked from the stage's unlock flag: the Available key if unlocked,
		// otherwise the Locked key.
		m_description.text = (stage.m_unlocked) ? Localization.Get("Events_Status_Available") : Localization.Get("Events_Status_Locked");
		m_index = index;

		m_texture.mainTexture = UIPortrait.GetBossPortrait(m_stage.GetStageBossType());
		m_widget.SetDirty();
	}

	public void UpdateLocalization()
	{
		// Before any setup m_stage is null, and the texts are left untouched.
		if (m_stage != null)
		{
			m_title.text = (Localization.Get(m_stage.m_name));
			m_description.text = (m_stage.m_unlocked) ? Localization.Get("Events_Status_Available") : Localization.Get("Events_Status_Locked");
		}
	}

	public void ButtonPressed()
	{
		if (onButtonClick != null) onButtonClick(this);
	}
}
