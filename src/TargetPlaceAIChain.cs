/*
 * Groups AI board places into a chain with a colour and compares chains by a text id built from
 * the places' ids and whether each holds a gem. IsEquals, IsPartOf, IsSubsetOf and IsSupersetOf
 * all build that id through GetId and compare its space-separated tokens, so two chains over the
 * same places match whatever order the places were added in.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// A chain indicates the list of targetPlaces (boardPlaces)
/// and its representing color.
/// </summary>
public class TargetPlaceAIChain
{
    /// <summary>
    /// Places in the chain; GetChain in TargetPlaceAI fills this in breadth-first order from the
    /// starting place.
    /// </summary>
    public List<TargetPlaceAI> m_boardPlaces;
    public GameColor m_color;
    /// <summary>
    /// Set when any taken place holds a Cycle gem; the list constructor leaves it false.
    /// </summary>
    public bool m_containsCycleColor;

    /// <summary>
    /// Constructor for a empty TargetPlaceChain
    /// </summary>
    public TargetPlaceAIChain()
    {
        m_boardPlaces = new List<TargetPlaceAI>();
    }

    /// <summary>
    /// Constructor for a given list of targetPlaces
    /// </summary>
    /// <param name="targetPlaces"></param>
    public TargetPlaceAIChain(List<TargetPlaceAI> targetPlaces)
    {
        // Each place is deep-copied through the TargetPlaceAI copy constructor, so the copies
        // carry no neighbour or up/down links and changing them leaves the source board untouched.
        m_boardPlaces = new List<TargetPlaceAI>();
        foreach (TargetPlaceAI target in targetPlaces)
        {
            m_boardPlaces.Add(new TargetPlaceAI(target));
        }
        if (m_boardPlaces.Count > 0)
        {
            // The colour comes from the first place's gem; with no places or a null gem it keeps
            // the enum default.
            Gem gem = m_boardPlaces[0].m_gem;
            if (gem != null)
            {
                m_color = gem.m_color;
            }
        }
    }

    /// <summary>
    /// Copy constructor
    /// </summary>
    /// <returns></returns>
    public TargetPlaceAIChain GetCopy()
    {
        // The list constructor sets a colour from the first place, and the initializer then
        // overwrites it with this chain's colour and cycle flag.
        return new TargetPlaceAIChain(m_boardPlaces)
        {
            m_color = m_color,
            m_containsCycleColor = m_containsCycleColor
        };
    }

    /// <summary>
    /// True when at least one place has an aim angle, as filled in by
    /// TargetPlaceGame.GenerateAngles; an empty chain returns false.
    /// </summary>
    public bool IsChainObtainable()
    {
        foreach (var item in m_boardPlaces)
        {
            if (item.m_angles.Count > 0)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Places added only because a bomb reached them do not count, so this tells whether the item
    /// was in the chain itself.
    /// </summary>
    public bool ContainsItem(Item item)
    {
        foreach (TargetPlaceAI target in m_boardPlaces)
        {
            if (target.m_gem.m_item == item && !target.m_obtainedViaBomb)
            {
                return true;
            }
        }
        return false;
    }

    public string GetId()
    {
        // Places are sorted by id, so the same set gives the same text whatever its order; for ids
        // 7 (no gem) and 3 (gem) the result is "T3_G T7_N".
        string id = string.Empty;
        List<TargetPlaceAI> ordered = m_boardPlaces.OrderBy(x => x.GetId()).ToList();
        for (int i = 0; i < ordered.Count; i++)
        {
            TargetPlaceAI targetAux = ordered[i];
            string gem = targetAux.m_gem == null ? "N" : "G";
            id += "T" + targetAux.m_id + "_" + gem;
            id += i == ordered.Count - 1 ? string.Empty : " ";
        }
        return id;
    }

    public bool IsEquals(TargetPlaceAIChain other)
    {
        if (other.GetId() == this.GetId())
            return true;
        return false;
    }

    public bool IsPartOf(TargetPlaceAIChain other)
    {
        // Splitting with a null separator array splits on whitespace, giving one token per place.
        string[] otherIds = other.GetId().Split((string[])null, System.StringSplitOptions.RemoveEmptyEntries);
        string thisId = this.GetId();
        bool r = false;
        for (int i = 0; i < otherIds.Length; i++)
        {
            // Substring search on this chain's whole id; it returns true as soon as any one token
            // of the other chain occurs.
            if (thisId.Contains(otherIds[i]))
            {
                r = true;
                break;
            }
        }
        return r;
    }

    public bool IsSubsetOf(TargetPlaceAIChain other)
    {
        string otherId = other.GetId();
        string thisId = this.GetId();
        // Shortcut: when the other id is shorter than this one, false is returned without checking
        // tokens.
        if (otherId.Length < thisId.Length)
            return false;

        string[] otherIds = otherId.Split((string[])null, System.StringSplitOptions.RemoveEmptyEntries);
        string[] thisIds = thisId.Split((string[])null, System.StringSplitOptions.RemoveEmptyEntries);
        bool r = true;
        // Tokens are compared whole here, unlike IsPartOf and IsSupersetOf, which search for them
        // inside the whole id text.
        for (int i = 0; i < thisIds.Length; i++)
        {
            // Every token of this chain must appear in the other one.
            if (!otherIds.Contains(thisIds[i]))
            {
                r = false;
                break;
            }
        }
        return r;
    }

    public bool IsSupersetOf(TargetPlaceAIChain other)
    {
        string otherId = other.GetId();
        string thisId = this.GetId();
        // Mirror of IsSubsetOf: a longer other id gives false before any token is checked.
        if (otherId.Length > thisId.Length)
            return false;

        string[] otherIds = otherId.Split((string[])null, System.StringSplitOptions.RemoveEmptyEntries);
        bool r = true;
        for (int i = 0; i < otherIds.Length; i++)
        {
            if (!thisId.Contains(otherIds[i]))
            {
                r = false;
                break;
            }
        }
        return r;
    }
}
