/*
 * Collects gem hexagons into a tray and lays them out in a row once the tray is complete. AddGem
 * spawns a hexagon from the prefab at a given position. Show moves the tray to Complete, and
 * Update waits until no hexagon is moving before entering Feedback, which arranges the hexagons
 * with staggered timings. Init destroys existing hexagons and starts a new list; Clear makes them
 * explode and empties the list.
 */
using UnityEngine;
using System.Collections.Generic;

public class UITray : MonoBehaviour
{
    public Transform m_startPosition;
    public Transform m_showPosition;
    public Transform m_comboPosition;
    public Transform m_finalposition;
    public float m_offSet;
    public List<UITarget> m_hexagons;
    [HideInInspector]
    public ControlPlayer m_player;
    public Transform m_hexagonPrefab;

    [HideInInspector]
    public TrayState m_currState;
    public bool m_isSinglePlayer;

    public void Init()
    {
        for (int i = m_hexagons.Count - 1; i >= 0; i--)
        {
            Destroy(m_hexagons[i].gameObject);
        }
        m_hexagons = new List<UITarget>();
        m_currState = TrayState.Incomplete;
    }

    void Start()
    {
    }

    void Update()
    {
        switch (m_currState)
        {
            case TrayState.Incomplete:
                break;
            case TrayState.Complete:
                if (!IsMoving())
                {
                    EnterState(TrayState.Feedback);
                }
                break;
            case TrayState.Feedback:
                break;
            default:
                break;
        }
    }

    public void EnterState(TrayState newState)
    {
        // LeaveState runs for the old state before the new state's setup, though it has no effect
        // for any state.
        LeaveState(m_currState);
        switch (newState)
        {
            case TrayState.Incomplete:
                break;
            case TrayState.Complete:
                break;
            case TrayState.Feedback:
                // Single-player rows use full-size hexagons; otherwise they are scaled to 0.65.
                float hexScale = m_isSinglePlayer ? 1f : 0.65f;
                // The row starts half the count (integer division) times the offset to the left of
                // m_showPosition. With 5 hexagons and an offset of 2, it starts 4 units left, and
                // hexagon i sits 2 × scale × i further right.
                Vector3 traySize = new Vector3((m_hexagons.Count / 2) * -m_offSet, m_showPosition.position.y, m_showPosition.position.z);
                for (int i = 0; i < m_hexagons.Count; i++)
                {
                    // Each hexagon gets its list index for the z lift and a duration 0.05 s longer
                    // than the previous one, so they settle one after another.
                    m_hexagons[i].SetPosAndScale(hexScale, new Vector3(m_showPosition.position.x + traySize.x + (m_offSet * hexScale * i), traySize.y, traySize.z), i, 0.25f + (i * 0.05f));
                }
                break;
            default:
                break;
        }
        m_currState = newState;
    }

    public void LeaveState(TrayState pastState)
    {
        switch (pastState)
        {
            case TrayState.Incomplete:
                break;
            case TrayState.Complete:
                break;
            case TrayState.Feedback:
                break;
            default:
                break;
        }
    }

    public void AddGem(Gem gem, Vector3 position)
    {
        // No hexagon is added if the prefab is unset.
        if (m_hexagonPrefab)
        {
            GameObject hexGO = GameObject.Instantiate(m_hexagonPrefab.gameObject) as GameObject;
            UITarget newHex = hexGO.GetComponent<UITarget>();
            newHex.SetGem(gem);
            newHex.transform.position = position;
            m_hexagons.Add(newHex);
            UpdateTray();
        }
    }

    void UpdateTray()
    {
    }

    // @brief Shows the window.
    public void Show()
    {
        EnterState(TrayState.Complete);
    }

    public void Clear()
    {
        for (int i = 0; i < m_hexagons.Count; i++)
        {
            // Each hexagon destroys itself 1.5 s later, but the list drops them immediately, so
            // IsMoving and the layout ignore them.
            m_hexagons[i].Explode(1.50f);
        }
        m_hexagons.Clear();
    }

    public bool IsMoving()
    {
        for (int i = 0; i < m_hexagons.Count; i++)
        {
            UITarget hexagon = m_hexagons[i];
            // True if any hexagon moved within the last 0.5 s. An empty tray is never moving, so
            // Complete turns into Feedback on the next frame.
            if (hexagon.IsMoving())
            {
                return true;
            }
        }
        return false;
    }
}

/// <summary>
/// Fill state of a tray.
/// </summary>
public enum TrayState
{
    Incomplete,
    Complete,
    Feedback,
}
