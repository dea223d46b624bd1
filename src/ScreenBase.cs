/*
 * Common base for screens: it holds the widget, panel and window references, fills any missing
 * ones from components, and passes show and hide requests to the UIWindow.
 * m_modalDialogActiveCounter is static, so every screen shares one count.
 */
using UnityEngine;

public class ScreenBase : MonoBehaviour
{
	public static int m_modalDialogActiveCounter = 0;

	[Header("General:", order = 1)]
	public UIWidget m_widget = null;
    public UIPanel m_panel = null;
	public UIWindow m_uiWindow = null;
    public UIBlockerWidget m_uiBlockerWidget = null;

    private void Start()
    {
        if (!m_uiWindow || !m_panel || !m_widget)
        {
            Init();
        }
    }

    protected virtual void OnEnable()
    {
        if(m_panel)
        {
            NGUITools.SetActive(m_panel.gameObject, true); //Força o screen a ligar o Panel
        }
    }

    /// <summary>
    /// Fills only null fields: the window from this object, the panel and widget from this object
    /// or its children.
    /// </summary>
    private void Init()
    {
        if (m_uiWindow == null)
        {
            m_uiWindow = GetComponent<UIWindow>();
        }
        if (m_panel == null)
        {
            m_panel = GetComponentInChildren<UIPanel>();
        }
        if (m_widget == null)
        {
            m_widget = GetComponentInChildren<UIWidget>();
        }
    }

	public bool IsVisible()
	{
        // IsVisible and SetVisible may run before Start, so they initialise lazily. With no window
        // they log an error, and IsVisible reports false.
        if (!m_uiWindow)
        {
            Init();
        }
        if (m_uiWindow)
		{
			return m_uiWindow.IsVisible();
		}
		else
		{
		    Console.LogError("No UIWindow!");
			return false;
		}
	}

	public virtual void SetVisible(bool vis, bool isModal = false, bool isOnTop = false, bool showAgain = false)
	{
        if (!m_uiWindow)
        {
            Init();
        }
        if (m_uiWindow)
		{
			if(vis == true)
			{
				m_uiWindow.ShowWindow(isModal, isOnTop);
			}
			else
			{
				m_uiWindow.HideWindow(showAgain);
			}
		}
		else
		{
		    Console.LogError("No UIWindow!");
		}
	}

	public virtual void ButtonCloseClick()
	{
		ManagerUIMain.instance.PopUIStateStack();
	}
	
}
