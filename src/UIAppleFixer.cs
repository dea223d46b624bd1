/*
 * Shrinks and shifts this transform to leave top and bottom margins, given as fractions of the UI
 * height, and publishes static factors and offsets that other code reads through the static
 * getters. Awake clears the margins when Is_iPhoneX is false, then Refresh picks one of two fixed
 * value sets: the margined set when either margin is nonzero, the neutral set otherwise. The
 * context menu items set or clear the margins and call Refresh again. The values are static, so
 * the last instance to Refresh decides them for all readers.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIAppleFixer : MonoBehaviour
{
    public float m_testTop = 54.2f * 0.001f;
    public float m_testBottom = 42f * 0.001f;

    [SerializeField] public UIRoot m_root;

    // Static parameters
    static float m_factorWidthUI;
    static float m_factorOrthoSize;
    static int m_topBarOffsetY;
    static Vector3 m_characterOffset_InGame;
    static Vector3 m_characterScale_InGame;
    static Vector3 m_characterOffset_Menu;
    static Vector3 m_characterScale_Menu;
    static Vector3 m_dialogChatPosition;

    private static BoxPosition m_boxPositionInGame;

    /// <summary>
    /// Scales a width by 1/(1 - top - bottom); with 0.0542 and 0.042 that is 1/0.9038 ≈ 1.106.
    /// Until some Refresh runs the static factor is 0, so the result is 0.
    /// </summary>
    public static float AdjustWidthUI(float w)
    {
        return w * m_factorWidthUI;
    }

    /// <summary>
    /// In the margined set the factor is 0.5629167 divided by the screen aspect; at 1080×1920 that
    /// is 0.5629167/0.5625 ≈ 1.0007.
    /// </summary>
    public static float AdjustCamOrthoSize(float s)
    {
        return s * m_factorOrthoSize;
    }

    public static float AdjustCamFOV_FG(float a) // Used in the FOV camera in the game
    {
        return a * m_factorOrthoSize;
    }

    public static float AdjustCamFOV_BG(float a) // Used in the FOV camera for the Backround
    {
        return a;
    }
    
    /// <summary>
    /// Only InGame is swapped, and only for the value set by the last Refresh; every other position
    /// passes through.
    /// </summary>
    public static BoxPosition AdjustTutorialBoxPos(BoxPosition p)
    {
        return p == BoxPosition.InGame ? m_boxPositionInGame : p;
    }

    public static int GetTopBarOffsetY()
    {
        return m_topBarOffsetY;
    }

    public static Vector3 GetCharacterOffset_InGame()
    {
        return m_characterOffset_InGame;
    }

    public static Vector3 GetCharacterScale_InGame()
    {
        return m_characterScale_InGame;
    }

    public static Vector3 GetCharacterOffset_Menus()
    {
        return m_characterOffset_Menu;
    }

    public static Vector3 GetCharacterScale_Menus()
    {
        return m_characterScale_Menu;
    }

    public static Vector3 GetVersusScreenScale()
    {
        return new Vector3(1 / m_factorOrthoSize, 1 / m_factorOrthoSize, 1);
    }

    public static Vector3 GetDialogChatPosition()
    {
        return m_dialogChatPosition;
    }

    [ContextMenu("Set iPhone X config")]
    void Config_iPhoneX()
    {
        m_testTop = 54.2f * 0.001f;
        m_testBottom = 42f * 0.001f;
        Refresh();
    }

    [ContextMenu("Reset config")]
    void Config_Reset()
    {
        m_testTop = 0f;
        m_testBottom = 0f;
        Refresh();
    }

    bool Is_iPhoneX()
    {
        return false;
    }

    void Refresh()
    {
        if (m_testTop != 0 || m_testBottom != 0)
		{
            // The height fraction left after both margins, 1 - 0.042 - 0.0542 = 0.9038, applied to
            // x and y alike so the UI keeps its proportions.
            float gs = 1 - m_testBottom - m_testTop;
            transform.localScale = new Vector3(gs, gs, 1);
            // With activeHeight 1000 this is 1000 × (0.042 − 0.0542) = −12.2, so a larger top
            // margin moves the content down.
            transform.localPosition = new Vector3(0, m_root.activeHeight * (m_testBottom - m_testTop), 0);

            m_factorWidthUI = 1 / (1 - m_testTop - m_testBottom);
            m_factorOrthoSize = 0.5629167f / ((float)Screen.width / (float)Screen.height);

            m_topBarOffsetY = -40;
            m_characterOffset_InGame = new Vector3(0f, 0.02f, 0f);
            m_characterScale_InGame = new Vector3(0.98f, 0.98f, 0.98f);
			
			m_characterOffset_Menu = new Vector3(15, 94, -250);
            m_characterScale_Menu = new Vector3(390, 390, 390);
			
			m_dialogChatPosition = new Vector3(38, 24, 0);
            m_boxPositionInGame = BoxPosition.InGame_iPhoneX;
        }
        else
        {
			// Neutral set: identity transform and factors of 1, so AdjustWidthUI,
			// AdjustCamOrthoSize and AdjustCamFOV_FG return their input.
			transform.localScale = new Vector3(1,1,1);
            transform.localPosition = new Vector3(0,0,0);

            m_factorWidthUI = 1;
            m_factorOrthoSize = 1;

            m_topBarOffsetY = 0;
            m_characterOffset_InGame = new Vector3(0, 0, 0);
            m_characterScale_InGame = new Vector3(1, 1, 1);

            m_characterOffset_Menu = new Vector3(15, 53, -250);
            m_characterScale_Menu = new Vector3(400, 400, 400);

            m_dialogChatPosition = new Vector3(0,0,0);
            m_boxPositionInGame = BoxPosition.InGame;
        }

    }

    /// <summary>
    /// Runs in Awake so the statics are set before other scripts read them in Start. Outside an iPhone X
    /// the start clears the test margins; the context menu items set them afterwards.
    /// </summary>
    void Awake()
    {
        if (!Is_iPhoneX())
        {
            m_testTop = 0f;
            m_testBottom = 0f;
        }
        Refresh();
    }
}
