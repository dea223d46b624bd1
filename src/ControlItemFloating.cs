/*
 * Item that, when collected by a player, sends an ItemPlumeFX flying to the HUD and finishes once
 * that trail ends. DropItem with an owner creates the plume, hides the Visual child and enters
 * Activated. Update polls the plume and moves to Done when its trail is done. Die applies health
 * or rainbow items to the owner's score and removes the plume.
 */
using UnityEngine;

public class ControlItemFloating : ControlItem
{
    public Transform m_plumeFXPrefab; // prefab of the plume fx

    private ItemPlumeFX m_plume; // the plume itself


    override public void Init(ControlTarget target)
    {
        base.Init(target);

		GetComponent<Renderer>().material.mainTexture = GameColors.instance.m_itemFrameTex[Mathf.Min(GameColors.instance.m_itemFrameTex.Length-1, (int)m_gem.m_color)];
		
		m_dropEnabled = true;
    }

    public override void UpdateItemColor(GameColor newColor)
    {
        m_gem.m_color = newColor;
        GetComponent<Renderer>().material.mainTexture = GameColors.instance.m_itemFrameTex[Mathf.Min(GameColors.instance.m_itemFrameTex.Length - 1, (int)m_gem.m_color)];
    }

	/// <summary>
	/// Virtual so a subclass can play another collect sound.
	/// </summary>
	public virtual void PlayCollectSound()
	{
		ManagerSounds.Play("Rainbow collect", 1, 1, 0, 1);
	}

    override public void DropItem(ControlPlayer owner)
    {
        // A null owner skips the plume and only runs the base drop.
        if (owner != null)
        {
            PlayCollectSound();

            // if this is an health item, get its color FX
			if(m_type == Item.Health)
			{
				// Health items replace the prefab with the heart plume for their gem color.
				m_plumeFXPrefab = GameColors.instance.m_itemHearthPlumeFX[(int)m_gem.m_color];
			}

            // Player index 0 for a human owner and 1 for any other; the plume uses it to pick its
            // HUD target.
            m_plume = ManagerUIMain.instance.m_managerHUD.CreateItemPlumeFX(transform.position, 
                m_plumeFXPrefab.gameObject,
                owner is ControlPlayerHuman ? 0 : 1, m_gem);

            transform.Find("Visual").gameObject.SetActive(false);

            EnterState(ItemState.Activated);
        }

        base.DropItem(owner);
    }

    override public void Update()
    {
        base.Update();

        if (m_plume != null 
            && m_plume.IsTrailDone())
        {
            EnterState(ItemState.Done);
        }
    }

    public override void Die(ControlPlayer player, bool isRecursing = false)
    {
        // check what kind of effect should run when dying
        if (m_owner != null)
		{
			switch (m_type)
			{
				case Item.Health:
				case Item.Rainbow:
					{
						
							// get remaining lost life
							int remainingLost = m_owner.m_score.ApplyItem(m_gem);

							// A negative result skips all effects; a positive one is shown as lost
							// life on the opponent's score bars.
							if (remainingLost >= 0)
							{
								// check if there's lost life remaining
								if (remainingLost > 0)
								{
									ManagerUIMain.instance.m_managerHUD.UpdateScoreBarsWithPlume(m_owner.m_opponentPlayer, -remainingLost, m_gem.m_color);
								}

								// player gains hearth energy
								 if (m_type == Item.Health)
								{
								   // The sound gets -0.75 for a human owner and 0.75 otherwise.
								   ManagerSounds.Play("Player energy inc", 0, 1, m_owner is ControlPlayerHuman ? -0.75f : 0.75f, 1);
								}
							}
					   
						
					}
					break;
			}
		}

        // The plume is destroyed with the item, so a plume still in flight disappears too.
        if (m_plume != null)
        {
            m_plume.Die();
            m_plume = null;
        }

        base.Die(player, isRecursing);
    }
}
