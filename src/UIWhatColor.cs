/*
 * Scales one colour item in a scrolling list by how close it sits to the panel's horizontal
 * centre. It reports when the item reaches the centre and gives haptic feedback and a sound when
 * the item moves into the central band.
 */
using UnityEngine;


public class UIWhatColor : MonoBehaviour
{
    public delegate void CallbackOnCenterButton(int colorIndex);
    public CallbackOnCenterButton onCenterButton;

    public UIWidget m_masterContainer;
    public UIWidget m_container;
    public UIButton m_button;
    public UITexture m_texture;

    [HideInInspector]
    public int m_colorIndex;

    public void ButtonPressed()
    {
        FindObjectOfType<ScreenPlayerProfile>().ButtonWhatColorPressed();
    }

    float m_lastDist;
    bool m_onCenter;

    void LateUpdate()
    {
        if (m_masterContainer.panel != null)
        {
            // worldCorners[0] is the panel's bottom-left corner, so its x distance from the centre
            // is half the panel width.
            Vector3 panelMax = m_masterContainer.panel.worldCorners[0];
            Vector3 panelCenter = (0.25f) * (m_masterContainer.panel.worldCorners[0] + m_masterContainer.panel.worldCorners[1] + m_masterContainer.panel.worldCorners[2] + m_masterContainer.panel.worldCorners[3]);
            float panelLength = Mathf.Abs(panelMax.x - panelCenter.x);
            if (panelLength > 0.0f)
            {
                float minScale = 0.0f;
                float maxScale = 1.1f;
                float easeType = 0.55f;

                Vector3 currCenter = 0.25f * (m_masterContainer.worldCorners[0] + m_masterContainer.worldCorners[1] + m_masterContainer.worldCorners[2] + m_masterContainer.worldCorners[3]);

                float centerDist = Vector3.Distance(currCenter, panelCenter);

                // Fires only on the frame the item comes within 0.1 world units of the centre,
                // since m_onCenter remembers the previous frame. The distance also includes y and
                // z.
                if(!m_onCenter && centerDist < 0.1f && onCenterButton != null)
                {
                    onCenterButton(m_colorIndex);
                }

                m_onCenter = centerDist < 0.1f;

                float perc = Mathf.Clamp(Mathf.Abs(currCenter.x - panelCenter.x) / Mathf.Abs(panelMax.x - panelCenter.x), 0.0f, 1.0f);
                // E.g. perc 0.5 gives 0.5^0.55 ≈ 0.68 and a scale of about 0.75; perc 0 gives the
                // full 1.1, and perc 1 shrinks the item to 0.
                float easeTypeFunction = Mathf.Pow(1f - perc, easeType);

                m_masterContainer.transform.localScale = Vector3.Lerp(new Vector3(minScale, minScale, 1f), new Vector3(maxScale, maxScale, 1f), easeTypeFunction);

                // Triggers only when the item crosses into the inner 30% of the half-width.
                // m_lastDist starts at 0, so an item already inside on the first frame stays
                // silent.
                if(perc < 0.3f && m_lastDist >= 0.3f)
                {
                    g_Misc.HapticFeedback(HapticFeedbackType.Tiny);
                    ManagerSounds.Play("Selected change");
                }
                m_lastDist = perc;
            }
            
            m_container.gameObject.SetActive(UIWindow.WidgetInsidePanel(m_masterContainer, m_masterContainer.panel));
        }
    }
}
