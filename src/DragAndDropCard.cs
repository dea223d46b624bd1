using UnityEngine;

/// <summary>
/// Lets a card of the selector be dragged up into the card picker's slots: the card follows the
/// finger (NGUI OnPress/OnDrag), and a release far enough above where it started puts it in the
/// deck. The picker turns dragging off while its own card animation plays.
/// </summary>
public class DragAndDropCard : MonoBehaviour
{
    /// <summary>
    /// Shared switch set by ScreenCardPicker: no card can be dragged while it is false.
    /// </summary>
    public static bool m_enableDrag = true;

    /// <summary>
    /// Upward drag, in screen pixels, that drops the card into the picker.
    /// </summary>
    public float m_dropDistance = 120f;

    private UICard m_card;
    private bool m_dragging;
    private Vector2 m_dragDelta;
    private Vector3 m_startLocalPos;

    private void Awake()
    {
        m_card = GetComponent<UICard>();
    }

    private void OnPress(bool pressed)
    {
        if (pressed)
        {
            if (!m_enableDrag || m_card == null)
            {
                return;
            }
            m_dragging = true;
            m_dragDelta = Vector2.zero;
            m_startLocalPos = transform.localPosition;
        }
        else if (m_dragging)
        {
            m_dragging = false;
            transform.localPosition = m_startLocalPos;
            if (m_enableDrag && m_dragDelta.y >= m_dropDistance && ManagerUIMain.instance.GetCurrUIState() == UIState.CardPicker)
            {
                ManagerUIMain.instance.m_windowCardPicker.PutCard(m_card, true);
            }
        }
    }

    private void OnDrag(Vector2 delta)
    {
        if (!m_dragging)
        {
            return;
        }
        if (!m_enableDrag)
        {
            // Dragging was switched off mid-drag: the card goes back to its place.
            m_dragging = false;
            transform.localPosition = m_startLocalPos;
            return;
        }
        m_dragDelta += delta;
        transform.localPosition = m_startLocalPos + new Vector3(m_dragDelta.x, m_dragDelta.y, 0f);
    }
}
