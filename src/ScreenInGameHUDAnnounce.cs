/*
 * Shows a short announcement. SetupHUDAnnounce sets the text and starts a two-second countdown.
 * During it, Update keeps the game UI blocked, then hides the screen and lifts the block.
 */
using UnityEngine;

public class ScreenInGameHUDAnnounce : ScreenBase
{
    //Start

    // Elements
    [HeaderAttribute("Elements:", order = 1)]
    public UILabel m_announceLabel;
    public UIWindow m_darken;

    /// <summary>
    /// A negative value means no countdown is running.
    /// </summary>
    private float m_exitTimer = -1;

    private void Start()
    {

    }

    //Public

    public void SetupHUDAnnounce(string labelText)
    {
        m_announceLabel.text = labelText;
        m_exitTimer = 2;
    }

    private void Update()
    {
        if (m_exitTimer >= 0)
        {
            ManagerGame.instance.SetUIBlock(true);

            m_exitTimer -= Time.deltaTime;

            if (m_exitTimer < 0)
            {
                SetVisible(false, false, false, false);
                ManagerGame.instance.SetUIBlock(false);
            }
        }
    }
}
