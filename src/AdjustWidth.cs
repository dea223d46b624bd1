using UnityEngine;
using System;

////////////////////////////////////////
// This is made for assets using beveled boxes
// List of prefabs:
// Dialog - x
// Tab
// Card
// Toolbar 
// Button 2 x
////////////////////////////////////////
public class AdjustWidth : MonoBehaviour {
    public int m_screenOffsetH = 0; 
    public int m_maxWidth;
    public int m_defaultTextureWidth = 0;
    public bool m_DoCollider = false;
    public Camera m_UICameraObject;
    /// <summary>
    /// "Helper" in case the object is a UITable, otherwise, just ignore it. It will send the notification needed for the next line to reorganize itself.
    /// </summary>
    public UITable m_NotifyTable;

    [HideInInspector]
    public bool m_enableReposition = true;

    public bool m_AutoSetUICameraToMainCamera = true; // Feel free to change in Editor
    public bool m_AutoFindUITableToNotify = true; // Feel free to change in Editor

    /// <summary>
    /// Skips the first Update, so the parent table is told to reposition one frame after Adjust has
    /// resized this widget.
    /// </summary>
    bool m_DidntNotifyTable = true;

    private float m_UIHeight;
    private float m_UIWidth;
    private bool m_NotifiedAll = false;

    public bool m_readjustNow = false;

    [ContextMenu("Adjust width now")]
    void AdjustEditor() {
        Adjust();
    }

    void Start () {
        if (m_AutoSetUICameraToMainCamera) {
            m_UICameraObject = Camera.main;
        }
        if (m_AutoFindUITableToNotify) {
            m_NotifyTable = NGUITools.FindInParents<UITable>(transform.parent);
        }        
        Adjust();
    }

    /// <summary>
    /// Gets the width of the screen (scaled to UI)
    /// </summary>
    /// <returns>The screen width.</returns>
    public int GetScreenWidth() {
        UIRoot root = NGUITools.FindInParents<UIRoot>(gameObject);

        // Without a UIRoot a height of 2048 is assumed.
        m_UIHeight = (root == null) ? 2048 : root.activeHeight;

        // With the auto setting on, the main camera replaces any assigned camera every time.
        if (m_AutoSetUICameraToMainCamera || m_UICameraObject == null) {
            m_UICameraObject = Camera.main;
        }
        // Width is height times aspect; for example height 2048 at aspect 0.5 gives 1024 before
        // the AdjustWidthUI correction.
        m_UIWidth = UIAppleFixer.AdjustWidthUI(m_UIHeight * (m_UICameraObject != null ? m_UICameraObject.aspect : (float)Screen.width / Screen.height));

        return (int)m_UIWidth;
    }
    public int GetWidth() {
        UIWidget w = GetComponent<UIWidget>();
        UIGrid g = GetComponent<UIGrid>();
        if (w != null) {
            return w.width;
        }
        if (g != null) {
            return (int)g.cellWidth;
        }
        return 0;
    }
    /// <summary>
    /// Width is the screen width plus the offset, capped at the corrected m_maxWidth when that is
    /// above zero.
    /// </summary>
    public void Adjust() {
        if (m_AutoFindUITableToNotify) {
            m_NotifyTable = NGUITools.FindInParents<UITable>(transform.parent);
        }        
       
        int m_width = GetScreenWidth() + m_screenOffsetH;
        m_width = (m_maxWidth > 0) ? Mathf.Min(m_width, Mathf.RoundToInt(UIAppleFixer.AdjustWidthUI(m_maxWidth))) : m_width; // does not test for zero, let's say that 0 means infinite.

        UITexture uit = GetComponent<UITexture>();
        if (uit != null) {
            // lets modify the UV in case of texture stretches. Kinda works.
            float proportionDiff = 1f * (m_UIWidth + m_screenOffsetH) / uit.width;
            uit.width = m_width;
            if (m_defaultTextureWidth > 0) {
                // The UV rect is scaled by the ratio and moved by half the change, so the texture
                // stays centred.
                uit.uvRect = new Rect(uit.uvRect.x + (1f - proportionDiff) / 2f, uit.uvRect.y, uit.uvRect.width * proportionDiff, uit.uvRect.height);
                Console.Log(proportionDiff);
            }
        }

        UIWidget uiw = GetComponent<UIWidget>();
        if (uiw != null) {
            uiw.width = m_width;
        }

        UIGrid uig = GetComponent<UIGrid>();
        if (uig != null) {
            uig.cellWidth = m_width;
            uig.repositionNow = true;
        }

        if (m_DoCollider && gameObject.GetComponent<Collider>() != null) {
            NGUITools.UpdateWidgetCollider(gameObject);
        }
    }

    void Update() {
		
        // Once the table has been notified, later Updates do nothing until m_NotifiedAll is reset.
        if (!m_enableReposition)
            return;

        if (m_NotifiedAll) {
            return;
        }
        if (m_DidntNotifyTable) {
            m_DidntNotifyTable = false;
            return;
        }
            
        if (m_NotifyTable) {
            m_NotifyTable.repositionNow = true;
        }
        m_NotifiedAll = true;

    }

    /// <summary>
    /// Setting m_readjustNow from the inspector or code reruns Adjust once, at the end of the next
    /// frame.
    /// </summary>
    void LateUpdate()
    {
        if (m_readjustNow)
        {
            m_readjustNow = false;
            Adjust();
        }
    }
}
