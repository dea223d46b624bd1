/*
 * Shows how many cards of each power the player's deck holds for one element, and disables the
 * buttons of powers with no cards left. Nothing here updates on its own, so UpdateSelector must be
 * called to refresh it.
 */
using UnityEngine;

public class UIPowerSelector : MonoBehaviour
{
    public UIWindow m_window;
    public Elemental m_element;
    public UIPowerButton[] m_powers;

    public void UpdateSelector()
    {
        // Button i reads slot i of the element's count array, so the button order must match the
        // deck's card order.
        for (int i = 0; i < m_powers.Length; i++)
        {
            if (m_powers[i])
            {
                int cardCount = 0;
                switch (m_element)
                {
                    case Elemental.Ice:
                        cardCount = PlayerProfile.gameData.deck.ice[i];
                        break;
                    case Elemental.Fire:
                        cardCount = PlayerProfile.gameData.deck.fire[i];
                        break;
                    case Elemental.Magic:
                        cardCount = PlayerProfile.gameData.deck.magic[i];
                        break;
                }

                // Negative counts display as x0. For example, a count of 3 shows x3 and enables
                // the button. A count of 0, or an element outside the three cases (where the count
                // stays 0), disables it.
                m_powers[i].m_countLabel.text = "x" + Mathf.Max(cardCount, 0);

                if (cardCount <= 0)
                {
                    m_powers[i].m_button.SetState(UIButtonColor.State.Disabled, true);
                    m_powers[i].m_button.enabled = false;
                }
                else
                {
                    m_powers[i].m_button.SetState(UIButtonColor.State.Normal, true);
                    m_powers[i].m_button.enabled = true;
                }
            }
        }
    }
}
