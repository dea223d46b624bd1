/*
 * Shows one pack animation out of a fixed set and hands that pack's contents on. SetupPackInfo
 * activates only the pack at the one-based packNum and sets it up with the pack's card total and
 * sticker cap sum. It then passes a PackInfo bundle to WindowOpenPacks. SetVisible(true) resets
 * each pack to idle and activates it, and Update hides the whole window once any active pack
 * reports Idle.
 */
using System;
using UnityEngine;

/// <summary>
/// PackInfo:
/// </summary>
public class PackInfo
{
    public UICardPack m_cardPack;
    public Deck m_cards;
    public bool m_isGolden;
	public Sticker[] m_stickers;

	public PackInfo(UICardPack pack, Deck deck, bool isGolden, Sticker[] stickers)
	{
        m_cardPack = pack;
        m_cards = deck;
		m_stickers = stickers;
        m_isGolden = isGolden;
	}
}

/// <summary>
/// WindowPackAnims:
/// (The window containing the UICardPacks anim objs)
/// </summary>
public class WindowPackAnims : MonoBehaviour
{
    public UICardPack[] m_packs;
    public WindowOpenPacks m_windowOpenPacks;

	void Update()
	{
		//Close if some pack close their animation:
		foreach (UICardPack pack in m_packs)
		{
			if (pack != null && pack.gameObject.activeSelf)
			{
				// The window hides as soon as any active pack reports Idle.
				if (pack.GetPackState() == PackState.Idle)
				{
					SetVisible(false);
				}
			}
		}
	}

    public void SetVisible(bool vis)
    {
		if (vis)
		{
			foreach (UICardPack pack in m_packs)
			{
				if (pack != null)
				{
					pack.SetIdle ();
					NGUITools.SetActive(pack.gameObject, true);
				}
			}
		}
		NGUITools.SetActive(this.gameObject, vis);
    }

	/// <summary>
	/// Shows a pack.
	/// </summary>
	public bool SetupPackInfo(int packNum, Deck deckInfo, Sticker[] stickers)
    {
		// A packNum above the array length is clamped to it: with four packs, 6 becomes 4 and
		// selects index 3.
		if (packNum > m_packs.Length) packNum = m_packs.Length;

        if(m_packs[packNum - 1] == null)
		{
            Console.LogError(name + ": Pack " + packNum + " prefab NULL!!!");
            return false;
        }

        //Show single pack only:
        for(int i = 0; i < m_packs.Length; i ++)
        {
            if(m_packs[i] != null)
                NGUITools.SetActive(m_packs[i].gameObject, i == packNum - 1);
        }

		int numCaps = 0;
		// numCaps is the sum of each sticker's cs, so cs values 2 and 3 give 5; an empty array
		// gives 0.
		foreach (Sticker sticker in stickers)
		{
			numCaps += sticker.cs;
		}

        m_packs[packNum - 1].SetupPack(m_windowOpenPacks, deckInfo.GetNumCards(Elemental.Fire) + deckInfo.GetNumCards(Elemental.Ice) + deckInfo.GetNumCards(Elemental.Magic), numCaps);
		// The golden flag comes from the pack object's m_goldenPack, not from the deck.
		m_windowOpenPacks.SetupPackInfo(new PackInfo(m_packs[packNum - 1], deckInfo, m_packs[packNum - 1].m_goldenPack, stickers));

        return true;
    }
}
