/*
 * A UIGrid for a horizontally scrolled card list that tracks which card sits nearest the panel
 * centre and remembers the scroll offset for it. Every frame, Update repositions the grid and
 * finds the closest card. OnChangeCenteredElement then stores deckIndex times cell width, either
 * as the in-game offset or per element. It also renumbers each card's deckPos relative to that
 * card and sets panel depths so cards nearer the centre draw on top. UpdateScrollPos writes a
 * stored offset back onto the parent scroll view, its clip offset and any SpringPanel target.
 */
using UnityEngine;

public class UIGridCards : UIGrid
{
    /// <summary>
    /// Static, so it is shared by every instance; it is written in Start from this grid's
    /// cellWidth.
    /// </summary>
    public static float m_cellWidth = 0;
    private float m_lastPositionIngame = 0;
    /// <summary>
    /// One offset per Elemental value, indexed by (int)elem, so only values 0 to 2 fit.
    /// </summary>
    private float[] m_lastPosition = new float[3];

    public void UpdateScrollPos(Elemental elem)
    {
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        // The scroll view moves by the negative offset while the clip offset moves by the positive
        // one, which is NGUI's usual pairing for scrolling content.
        scrollView.transform.localPosition = new Vector3(-m_lastPosition[(int)elem], scrollView.transform.localPosition.y, scrollView.transform.localPosition.z);
        scrollView.panel.clipOffset = new Vector2(m_lastPosition[(int)elem], scrollView.panel.clipOffset.y);

        SpringPanel spring = scrollView.GetComponent<SpringPanel>();
        if (spring != null)
        {
            // Retargeting a running SpringPanel stops it from pulling the view back to its old
            // target.
            spring.target = new Vector2(-m_lastPosition[(int)elem], scrollView.panel.clipOffset.y);
        }
    }

    public void UpdateScrollPos()
    {
        UIScrollView scrollView = NGUITools.FindInParents<UIScrollView>(gameObject);
        scrollView.transform.localPosition = new Vector3(-m_lastPositionIngame, scrollView.transform.localPosition.y, scrollView.transform.localPosition.z);
        scrollView.panel.clipOffset = new Vector2(m_lastPositionIngame, scrollView.panel.clipOffset.y);

        SpringPanel spring = scrollView.GetComponent<SpringPanel>();
        if (spring != null)
        {
            spring.target = new Vector2(-m_lastPositionIngame, scrollView.panel.clipOffset.y);
        }
    }

    protected override void Start()
    {
        if (!mInitDone) Init();

        bool smooth = animateSmoothly;
        animateSmoothly = smooth;

        // Copied after Init so that m_cellWidth matches the grid's configured cell width.
        m_cellWidth = cellWidth;
    }

    protected override void Update()
    {
        Reposition();

        // Find the scroll view coordinates
        float min = 999.0f;
        // Cards farther than 999 world units from the centre are never picked.
        GameObject closest = null;

        // The panel centre is the average of its four world corners.
        Vector3 center = 0.25f * (mPanel.worldCorners[0] + mPanel.worldCorners[1] + mPanel.worldCorners[2] + mPanel.worldCorners[3]);

        // Go through all child transforms
        for (int i = 0, imax = transform.childCount; i < imax; ++i)
        {
            Transform myTrans = transform.GetChild(i);

            // The source position is in the parent's coordinates
            Vector3 pos = myTrans.localPosition;
    
            float z = pos.z;

            // Every child is expected to carry a UICard.
            UICard card = myTrans.GetComponent<UICard>();
            float distance = Mathf.Abs(Vector3.Distance(card.GetMyMiddle(), center));
            if (distance < min)
            {
                min = distance;
                closest = card.gameObject;
            }
        }

        if (closest != null)
        {
            OnChangeCenteredElement(closest);
        }
    }

    void OnChangeCenteredElement(GameObject go)
    {
        UICard card = go.GetComponent<UICard>();

        if (card == null)
        {
            card = NGUITools.FindInParents<UICard>(go);
        }

        if (ManagerUIMain.instance.GetCurrUIState() == UIState.InGame)
        {
            // For example, deckIndex 3 with a cell width of 200 stores 600.
            m_lastPositionIngame = card.m_cardInfo.deckIndex * m_cellWidth;
        }
        else
        {
            // Outside the game, the offset is kept separately for each element of the card's
            // power.
            m_lastPosition[(int)card.m_cardInfo.actionPower.GetElement()] = card.m_cardInfo.deckIndex * m_cellWidth;
        }

        // Renumbering is skipped when the centred card already has deckPos 0.
        if (card.m_cardInfo.deckPos !=	0)
        {
            foreach (Transform child in (transform))
            {
                UICard childCard = child.GetComponent<UICard>();
                childCard.m_cardInfo.deckPos = childCard.m_cardInfo.deckIndex - card.m_cardInfo.deckIndex;
                // Depth falls by 2 per step from the centre: 500, then 498 and 496; each cooldown
                // panel sits one above its card.
                childCard.m_panel.depth = 500 - (Mathf.Abs(childCard.m_cardInfo.deckPos) * 2);
                childCard.m_coolDownSet.GetComponent<UIPanel>().depth = childCard.m_panel.depth + 1;

            }
        }
    }
}
