/*
 * Shows a fake card for the power being used and plays its use effect. SetupSelectedPower resets
 * the card to full size at the origin, fills it from the power and starts Update's shrink and
 * move. AnimateCard then hides the power label and board renderer and turns on the element's
 * effect and sounds. AnimateCard reads the element from the fake card's info, so it expects
 * SetupSelectedPower to have run first.
 */
using UnityEngine;

public class UISelectedPower : MonoBehaviour
{
    public Transform m_cardPosition;
    public UICard m_cardFake;
    public UILabel m_powerLabel;

    /// <summary>
    /// Set by SetupSelectedPower and cleared by Update once the card is within 0.01 of its target.
    /// </summary>
    bool m_resizeCard = false;
    bool m_repositionCard = false;

    /// <summary>
    /// The card ends at half scale in x and y, 210 units below its parent's origin.
    /// </summary>
    Vector3 m_sizeTarget = new Vector3(500/1000.0f, 500/1000.0f, 1);
    Vector3 m_positionTarget = new Vector3(0, -210f, 1);

    void Update()
    {
        if (m_resizeCard)
        {
            // Each frame the Slerp covers 6 × deltaTime of the remaining gap, so the motion slows
            // near the end and the 0.01 threshold stops it.
            m_cardPosition.transform.localScale = Vector3.Slerp(m_cardPosition.transform.localScale, m_sizeTarget, Time.deltaTime * 6f);
            if (Vector3.Distance(m_cardPosition.transform.localScale, m_sizeTarget) < 0.01f)
            {
                m_resizeCard = false;
            }
        }

        if (m_repositionCard)
        {
            m_cardPosition.transform.localPosition = Vector3.Slerp(m_cardPosition.transform.localPosition, m_positionTarget, Time.deltaTime * 6f);
            if (Vector3.Distance(m_cardPosition.transform.localPosition, m_positionTarget) < 0.01f)
            {
                m_repositionCard = false;
            }
        }
    }

    /// <summary>
    /// Sets up the fake card with its card visual properties.
    /// </summary>
    /// <param name="power">The power to setup to visual.</param>
    /// <param name="opponent">If this card is being used by the opponent or not (uses only one instead of getting it from PlayerProfile).</param>
    public void SetupSelectedPower(ActionPower power, bool opponent)
    {
        // The count shown is the player's deck count for this power, at least 1. An opponent's
        // card always shows 1.
        CardInfo tempCardInfo = new CardInfo(power, Mathf.Max(1, PlayerProfile.gameData.deck.GetNumCards(power.GetElement(), power.GetCard())), 0, false);
        if (opponent)
        {
            tempCardInfo.count = 1;
        }

        // The transforms are reset before the animation flags are set, so each selection starts
        // from full size at the origin.
        m_cardFake.transform.localScale = Vector3.one;
        m_cardPosition.transform.localPosition = Vector3.zero;
        m_cardPosition.transform.localScale = Vector3.one;
        m_cardFake.SetupCard( tempCardInfo, CardType.Ingame_FrontFake, 0, true);

        m_resizeCard = true;
        m_repositionCard = true;

        m_powerLabel.gameObject.SetActive(true);

        m_cardFake.m_rendererBoard.enabled = true;
        // Position effect index starts at 0; AnimateCard later sets it to the element's integer
        // value plus one.
        m_cardFake.m_fxPosition.m_positionImmediate = 0;

        // All three element effects are switched off so an effect from an earlier card does not
        // stay visible.
        if (m_cardFake.m_fxSetFire != null)
            m_cardFake.m_fxSetFire.gameObject.SetActive(false);
        if (m_cardFake.m_fxSetIce != null)
            m_cardFake.m_fxSetIce.gameObject.SetActive(false);
        if (m_cardFake.m_fxSetMagic != null)
            m_cardFake.m_fxSetMagic.gameObject.SetActive(false);

        ManagerSounds.Play("Card select");
    }

    /// <summary>
    /// Animates the card, making it get used towards the player via the respective animation based on the elemental type.
    /// </summary>
    public void AnimateCard()
    {
        m_powerLabel.gameObject.SetActive(false);

        Elemental card = m_cardFake.m_cardInfo.actionPower.GetElement();

        m_cardFake.m_rendererBoard.enabled = false;
        m_cardFake.m_fxPosition.m_position = (int)card + 1;
        ManagerSounds.Play("Card use");

        switch (card)
        {
            case Elemental.Fire:
                if(m_cardFake.m_fxSetFire != null)
                    m_cardFake.m_fxSetFire.gameObject.SetActive(true);
                ManagerSounds.Play("Card use fire");
                break;
            case Elemental.Ice:
                if (m_cardFake.m_fxSetIce != null)
                    m_cardFake.m_fxSetIce.gameObject.SetActive(true);
                ManagerSounds.Play("Card use ice");
                break;
            case Elemental.Magic:
                if (m_cardFake.m_fxSetMagic != null)
                   m_cardFake.m_fxSetMagic.gameObject.SetActive(true);
                ManagerSounds.Play("Card use magic");
                break;
        }
    }
}
