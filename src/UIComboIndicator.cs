/*
 * Shows up to three combo markers in a row beside this object. Init spawns them from the prefab,
 * destroying any earlier set, and hides them all. UpdateCurrCombo shows the first comboCount
 * markers, tints them, and pops the newest one to double size. Update then eases every visible
 * marker back to unit scale.
 */
using UnityEngine;

public class UIComboIndicator : MonoBehaviour
{
    public Transform m_indicatorPrefab = null;
    private GameObject[] m_indicators = null;

    void Start()
    {
    }

    public void Init(int playerIndex)
    {
        // Lets Init be called again without leaving old markers behind.
        if (m_indicators != null)
        {
            for (int i = 0; i < m_indicators.Length; i++)
            {
                Destroy(m_indicators[i].gameObject);
            }
        }

        m_indicators = new GameObject[3];
        int f = playerIndex == 0 ? 1 : -1;
        for (int i = 0; i < m_indicators.Length; i++)
        {
            m_indicators[i] = Instantiate(m_indicatorPrefab.gameObject) as GameObject;
            m_indicators[i].transform.parent = this.transform;
            // Markers sit one world unit apart, to the right for player 0 and to the left
            // otherwise.
            m_indicators[i].transform.position = new Vector3(transform.position.x + (i * f), transform.position.y, transform.position.z);
            m_indicators[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Init must have run first, since this indexes m_indicators.
    /// </summary>
    public void UpdateCurrCombo(int comboCount, GameColor? comboColor)
    {
        for (int i = 0; i < m_indicators.Length; i++)
        {
            bool active = i < comboCount;
            m_indicators[i].gameObject.SetActive(active);
            // The tint goes on every marker, hidden or not: a null colour uses the last palette
            // entry, and any index is clamped to that entry.
            if(comboColor != null)
                m_indicators[i].GetComponent<Renderer>().material.color = GameColors.instance.m_gameColors[Mathf.Min((int)comboColor, (GameColors.instance.m_gameColors.Length - 1))];
            else
                m_indicators[i].GetComponent<Renderer>().material.color = GameColors.instance.m_gameColors[(GameColors.instance.m_gameColors.Length - 1)];

            // comboCount 2 enlarges marker 1; a count of 0 or above 3 enlarges none.
            if (i == comboCount - 1)
            {
                m_indicators[i].transform.localScale = Vector3.one * 2;
            }
        }
    }

    void Update()
    {
        float deltaTime = Time.deltaTime;

        if (m_indicators != null)
        {
            for (int i = 0; i < m_indicators.Length; i++)
            {
                if (m_indicators[i] && m_indicators[i].gameObject.activeSelf)
                {
                    // Closes 8 * deltaTime of the remaining gap each frame, an ease-out toward
                    // unit scale.
                    m_indicators[i].transform.localScale = Vector3.Lerp(m_indicators[i].transform.localScale, Vector3.one, deltaTime * 8.0f);
                }
            }
        }
    }
}
