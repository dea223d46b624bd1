using UnityEngine;

/// <summary>
/// Anything on the match field that an arrow can meet: targets, walls, warps, players and archers.
/// The arrow asks it whether it bounces, pierces or ghosts the shot, and tells it when it is hit.
/// </summary>
public class ControlEntity : ControlBase
{
    /// <summary>
    /// Whether an arrow hit can destroy this entity. Entities withstand arrows unless they say
    /// otherwise (targets do, while they are not frozen, smoked or stone).
    /// </summary>
    public virtual bool IsDestructible()
    {
        return false;
    }

    /// <summary>
    /// Whether an arrow bounces off this entity. What a hit cannot destroy turns the arrow back.
    /// </summary>
    public virtual bool ArrowBounce()
    {
        return !IsDestructible();
    }

    /// <summary>
    /// Whether the arrow of this player passes through the entity and keeps going. A ghosting
    /// entity is always passed through.
    /// </summary>
    public virtual bool ArrowPierce(ControlPlayer ctrlPlayer)
    {
        return ArrowGhosting();
    }

    /// <summary>
    /// Whether crossing this entity turns the arrow into a ghost that passes every later obstacle
    /// but walls. Only flowers do.
    /// </summary>
    public virtual bool ArrowGhosting()
    {
        return false;
    }

    /// <summary>
    /// Called when the arrow of ctrlPlayer reaches this entity. A destructible entity (or any
    /// entity hit with forceDestroy, the invincible arrow) dies, killed by that player, and the hit
    /// counts (true). Otherwise only the hit effect plays and the arrow is not stopped (false).
    /// </summary>
    public virtual bool ArrowHit(ControlPlayer ctrlPlayer, Vector3 hitPos, Vector3 hitNormal, bool forceDestroy = false)
    {
        if (forceDestroy || IsDestructible())
        {
            Die(ctrlPlayer);
            return true;
        }
        DoHitFX(false, hitPos, hitNormal);
        return false;
    }

    /// <summary>
    /// Removes the entity from the field; ctrlPlayer is the killer (null when nobody killed it) and
    /// isRecursing is set when the death comes from another entity's death.
    /// </summary>
    public virtual void Die(ControlPlayer ctrlPlayer = null, bool isRecursing = false)
    {
        DoHitFX(true, transform.position, Vector3.zero);
        Destroy(gameObject);
    }

    /// <summary>
    /// The feedback of a hit: a strong camera rumble when the entity dies, a light one otherwise.
    /// </summary>
    public virtual void DoHitFX(bool isDying, Vector3 hitPos, Vector3 hitNormal)
    {
        if (isDying)
        {
            CameraMan.DoRumbleLF(1f);
        }
        else
        {
            CameraMan.DoRumbleHF(0.25f);
        }
    }
}
