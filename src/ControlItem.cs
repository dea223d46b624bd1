using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// An item carried by a board target (bomb, heart, rainbow...). It rides on its target until the
/// target dies or changes item; then it is dropped: detached from the target and queued in
/// m_droppedItems, where the board applies it (CheckReady) and removes it (Die) when it is done.
/// </summary>
public class ControlItem : MonoBehaviour
{
    /// <summary>
    /// Dropped items the board still has to apply, in drop order. Only the board removes entries.
    /// </summary>
    public static List<ControlItem> m_droppedItems = new List<ControlItem>();

    /// <summary>
    /// Glow shown around the item when it is highlighted; optional.
    /// </summary>
    public Transform m_visualGlow;

    /// <summary>
    /// The item kind, taken from the target's gem at Init.
    /// </summary>
    [HideInInspector]
    public Item m_type;

    /// <summary>
    /// The board place the item was on; the target sets it again when it dies.
    /// </summary>
    [HideInInspector]
    public TargetPlace m_targetPlace;

    protected Gem m_gem = new Gem(0, GameColor.Null, Item.None);
    protected ItemState m_state;
    protected ControlPlayer m_owner;
    protected bool m_dropEnabled;
    protected Vector3 m_parentScale = Vector3.one;

    private ControlTarget m_target;
    private bool m_isHidden;
    private Vector3 m_glowScale = Vector3.one;

    /// <summary>
    /// Binds the item to the target that carries it: the gem (value, colour, item) is copied from
    /// the target and the target's scale is kept for effects spawned after the drop.
    /// </summary>
    public virtual void Init(ControlTarget target)
    {
        m_target = target;
        m_targetPlace = target.m_targetPlace;
        m_gem = target.GetGem().GetCopy();
        m_type = m_gem.m_item;
        m_parentScale = target.transform.localScale;
        m_owner = null;
        m_isHidden = false;
        if (m_visualGlow != null)
        {
            m_glowScale = m_visualGlow.localScale;
            m_visualGlow.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Drops the item off its target for owner (null when nobody collects it): it stays where the
    /// target was and joins the board's dropped list. Items that cannot be dropped simply die.
    /// </summary>
    public virtual void DropItem(ControlPlayer owner)
    {
        if (m_droppedItems.Contains(this))
        {
            return;
        }
        m_owner = owner;
        if (m_target != null && m_target.m_targetPlace != null)
        {
            m_targetPlace = m_target.m_targetPlace;
        }
        if (!m_dropEnabled)
        {
            Die(owner);
            return;
        }
        transform.parent = null;
        // A subclass may already have started its effect (Activated) before calling the base.
        if (m_state != ItemState.Activated)
        {
            EnterState(ItemState.Dropped);
        }
        m_droppedItems.Add(this);
    }

    /// <summary>
    /// Tells the board what to do with this dropped item: a finished item is destroyed, an item
    /// dropped for nobody has nothing to apply and is destroyed too, anything else goes on.
    /// </summary>
    public virtual ItemUpdateResult CheckReady()
    {
        if (m_state == ItemState.Done)
        {
            return ItemUpdateResult.DestroyMe;
        }
        if (m_state == ItemState.Dropped && m_owner == null)
        {
            return ItemUpdateResult.DestroyMe;
        }
        return ItemUpdateResult.Continue;
    }

    /// <summary>
    /// Removes the item from the game (the object goes at the end of the frame).
    /// </summary>
    public virtual void Die(ControlPlayer player = null, bool isRecursing = false)
    {
        ToggleGlow(false);
        Destroy(gameObject);
    }

    public virtual void EnterState(ItemState state)
    {
        LeaveState(m_state);
        m_state = state;
    }

    /// <summary>
    /// Called with the state being left. Leaving the target (any state before Dropped) ends the
    /// highlight glow.
    /// </summary>
    public virtual void LeaveState(ItemState state)
    {
        if (state != ItemState.Dropped && state != ItemState.Activated && state != ItemState.Done)
        {
            ToggleGlow(false);
        }
    }

    /// <summary>
    /// Pulses the highlight glow while it is shown.
    /// </summary>
    public virtual void Update()
    {
        if (m_visualGlow != null && m_visualGlow.gameObject.activeSelf)
        {
            float pulse = 1.0f + 0.1f * Mathf.Sin(Time.time * Mathf.PI * 2.0f);
            m_visualGlow.localScale = m_glowScale * pulse;
        }
    }

    /// <summary>
    /// Recolours the item with its target's gem: the frame texture follows the colour.
    /// </summary>
    public virtual void UpdateItemColor(GameColor newColor)
    {
        m_gem.m_color = newColor;
        Renderer rend = GetComponent<Renderer>();
        if (rend != null && GameColors.instance != null)
        {
            rend.material.mainTexture = GameColors.instance.m_itemFrameTex[Mathf.Min(GameColors.instance.m_itemFrameTex.Length - 1, (int)newColor)];
        }
    }

    public void ToggleGlow(bool on)
    {
        if (m_visualGlow != null)
        {
            m_visualGlow.gameObject.SetActive(on && !m_isHidden);
            m_visualGlow.localScale = m_glowScale;
        }
    }

    /// <summary>
    /// Hides the item's renderers (its target is under snow); the item keeps working.
    /// </summary>
    public void HideItem()
    {
        SetVisible(false);
    }

    public void UnhideItem()
    {
        SetVisible(true);
    }

    private void SetVisible(bool visible)
    {
        if (m_isHidden == !visible)
        {
            return;
        }
        m_isHidden = !visible;
        foreach (Renderer rend in GetComponentsInChildren<Renderer>(true))
        {
            rend.enabled = visible;
        }
    }

    protected virtual void OnDestroy()
    {
        m_droppedItems.Remove(this);
    }
}
