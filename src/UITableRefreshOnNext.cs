/*
 * Defers a UITable reposition. Setting m_reposition is picked up in LateUpdate, and the following
 * frame's Update then repositions the table.
 */
using UnityEngine;

public class UITableRefreshOnNext : MonoBehaviour
{
    public bool m_reposition;

    private bool m_trigger;
    public UITable m_table;

    void Start()
    {
        if (m_table == null)
        {
            m_table = GetComponent<UITable>();
        }
    }

    void LateUpdate()
    {
        if (m_reposition)
        {
            m_trigger = true;
            m_reposition = false;
        }
    }

    void Update()
    {
        if (m_trigger)
        {
            if (m_table)
            {
                m_table.Reposition();
                m_table.repositionNow = true;
            }

            // Keeps firing on later frames only if m_reposition was set again after LateUpdate
            // cleared it.
            if (!m_reposition)
            {
                m_trigger = false;
            }
        }
    }
}
