using System;
using UnityEngine;

[System.Serializable]
public class Deck
{
    /// <summary>
    /// Defines the number of cards divided by Elements.
    /// </summary>
    public int[] fire = new int[System.Enum.GetValues(typeof(Card)).Length];
    public int[] ice = new int[System.Enum.GetValues(typeof(Card)).Length];
    public int[] magic = new int[System.Enum.GetValues(typeof(Card)).Length];

    public int[] fireUse = new int[System.Enum.GetValues(typeof(Card)).Length];
    public int[] iceUse = new int[System.Enum.GetValues(typeof(Card)).Length];
    public int[] magicUse = new int[System.Enum.GetValues(typeof(Card)).Length];

    /// <summary>
    /// -1 marks a count not yet known; AddNumCards treats it as 0. Usage counts start at 0.
    /// </summary>
    public Deck()
    {
        // Clear the number of cards divided by Elements.
        for (int i = 0; i < fire.Length; ++i)
            fire[i] = -1;
        for (int i = 0; i < ice.Length; ++i)
            ice[i] = -1;
        for (int i = 0; i < magic.Length; ++i)
            magic[i] = -1;

        // Clear the usage divided by Elements.
        for (int i = 0; i < fireUse.Length; ++i)
            fireUse[i] = 0;
        for (int i = 0; i < iceUse.Length; ++i)
            iceUse[i] = 0;
        for (int i = 0; i < magicUse.Length; ++i)
            magicUse[i] = 0;
    }

    /// <summary>
    /// Returns the number of cards using the card number.
    /// </summary>
    /// <param name="card">Card number.</param>
    /// <returns>Number of cards using an index.</returns>
    public int GetNumCards(Elemental elem, Card card)
    {
        // Arrays are indexed by the Card value; elements other than the three return 0.
        switch (elem)
        {
            case Elemental.Fire: return fire[(int)card];
            case Elemental.Ice: return ice[(int)card];
            case Elemental.Magic: return magic[(int)card];
        }

        return 0;
    }

    /// <summary>
    /// Returns the number of cards of the same Element type.
    /// </summary>
    /// <returns>Number of cards with the same Element type.</returns>
    public int GetNumCards(Elemental elem)
    {
        // Sums raw counts, so unset entries of -1 lower the total.
        int num = 0;

        switch (elem)
        {
            case Elemental.Fire: foreach (int d in fire) { num += d; } break;
            case Elemental.Ice: foreach (int d in ice) { num += d; } break;
            case Elemental.Magic: foreach (int d in magic) { num += d; } break;
        }

        return num;
    }

    /// <summary>
    /// Decreases by one the number of cards with the same Element type.
    /// </summary>
    public void DecNumCards(Elemental elem, Card card)
    {
        switch (elem)
        {
            case Elemental.Fire: fire[(int)card] -= 1; break;
            case Elemental.Ice: ice[(int)card] -= 1; break;
            case Elemental.Magic: magic[(int)card] -= 1; break;
        }
    }

    /// <summary>
    /// Adds a number to the cards with the same Element type.
    /// </summary>
    /// <param name="add">Adds a number to the cards.</param>
    public void AddNumCards(Elemental elem, Card card, int add)
    {
        switch (elem)
        {
            // An unset -1 count is lifted to 0 before adding, so the first add gives exactly the
            // added amount.
            case Elemental.Fire: fire[(int)card] = Mathf.Max(0, fire[(int)card]) + add; break;
            case Elemental.Ice: ice[(int)card] = Mathf.Max(0, ice[(int)card]) + add; break;
            case Elemental.Magic: magic[(int)card] = Mathf.Max(0, magic[(int)card]) + add; break;
        }
    }

    /// <summary>
    /// Replace cards with the same Element type.
    /// </summary>
    /// <param name="newCount">Replaces the number of cards.</param>
    public void SetNumCards(Elemental elem, Card card, int newCount)
    {
        switch (elem)
        {
            case Elemental.Fire: fire[(int)card] = newCount; break;
            case Elemental.Ice: ice[(int)card] = newCount; break;
            case Elemental.Magic: magic[(int)card] = newCount; break;
        }
    }

    /// <summary>
    /// Returns the number of cards being used of the same type.
    /// </summary>
    /// <param name="card">Card number.</param>
    /// <returns>Number of cards using an index.</returns>
    public int GetUsageOfCards(Elemental elem, Card card)
    {
        switch (elem)
        {
            case Elemental.Fire: return fireUse[(int)card];
            case Elemental.Ice: return iceUse[(int)card];
            case Elemental.Magic: return magicUse[(int)card];
        }

        return 0;
    }

    /// <summary>
    /// Returns the number of cards being used of the same Element type.
    /// </summary>
    /// <returns>Number of cards with the same Element type.</returns>
    public int GetUsageOfCards(Elemental elem)
    {
        int num = 0;

        switch (elem)
        {
            case Elemental.Fire: foreach (int d in fireUse) { num += d; } break;
            case Elemental.Ice: foreach (int d in iceUse) { num += d; } break;
            case Elemental.Magic: foreach (int d in magicUse) { num += d; } break;
        }

        return num;
    }

    /// <summary>
    /// Adds one card use of an Element type.
    /// </summary>
    public void AddCardsUsage(Elemental elem, Card card)
    {
        switch (elem)
        {
            case Elemental.Fire:
                fireUse[(int)card]++;
                break;
            case Elemental.Ice:
                iceUse[(int)card]++;
                break;
            case Elemental.Magic:
                magicUse[(int)card]++;
                break;
        }
    }

    /// <summary>
    /// Parses the Power code in order to know the card.
    /// </summary>
    /// <returns><c>true</c>, if the code is found, <c>false</c> otherwise.</returns>
    /// <param name="code">Is the power code</param>
    /// <param name="elem">The Elemental of the power.</param>
    /// <param name="card">The Card of the power.</param>
    public static bool ParsePowerCode(string code, out Elemental elem, out Card card)
    {
        elem = Elemental.Fire;
        card = Card.Card1;

        int cardIndex;
        // Code format is an element letter then a one-digit card index, e.g. "F2" for Fire, Card
        // index 2. Codes shorter than two characters throw.
        if (int.TryParse(string.Empty + code[1], out cardIndex) && cardIndex < System.Enum.GetValues(typeof(Card)).Length)
        {
            // card is set before the letter is checked, so a false return may still leave card
            // changed.
            card = (Card)cardIndex;

            switch (char.ToUpper(code[0]))
            {
                case 'F': elem = Elemental.Fire; return true;
                case 'I': elem = Elemental.Ice; return true;
                case 'M': elem = Elemental.Magic; return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Returns the total of cards as a string.
    /// </summary>
    /// <param name="elem">Defines the element.</param>
    /// <returns>Comma separated number of cards.</returns>
    public string GetCardsTotalAsString(Elemental elem)
    {
        // Example: counts 2, -1, 3 give "2,-1,3", one entry per Card value in order.
        string requiredResult = string.Empty;

        switch (elem)
        {
            case Elemental.Fire:
                for (int i = 0; i < fire.Length; ++i)
                {
                    requiredResult += ((i > 0) ? "," : string.Empty) + fire[i];
                }
                break;

            case Elemental.Ice:
                for (int i = 0; i < ice.Length; ++i)
                {
                    requiredResult += ((i > 0) ? "," : string.Empty) + ice[i];
                }
                break;

            case Elemental.Magic:
                for (int i = 0; i < magic.Length; ++i)
                {
                    requiredResult += ((i > 0) ? "," : string.Empty) + magic[i];
                }
                break;
        }

        return requiredResult;
    }

    /// <summary>
    /// Returns the total of usage cards as a string.
    /// </summary>
    /// <param name="elem">Defines the element.</param>
    /// <returns>Comma separated usage of cards.</returns>
    public string GetCardsUseAsString(Elemental elem)
    {
        string requiredResult = string.Empty;

        switch (elem)
        {
            case Elemental.Fire:
                for (int i = 0; i < fireUse.Length; ++i)
                {
                    requiredResult += ((i > 0) ? "," : string.Empty) + fireUse[i];
                }
                break;

            case Elemental.Ice:
                for (int i = 0; i < iceUse.Length; ++i)
                {
                    requiredResult += ((i > 0) ? "," : string.Empty) + iceUse[i];
                }
                break;

            case Elemental.Magic:
                for (int i = 0; i < magicUse.Length; ++i)
                {
                    requiredResult += ((i > 0) ? "," : string.Empty) + magicUse[i];
                }
                break;
        }

        return requiredResult;
    }
}
