/*
 * Bomb item that blasts outward along its four neighbour lines on the board once its start timer
 * has run out, damaging targets with a delay that grows 0.1 s per cell. Update counts the start
 * timer down while Dropped. CheckReady sees it reach zero, hides the bomb, spawns a blast and
 * enters Activated. Entering Activated walks the lines, schedules each cell's damage and
 * particles, and stores the longest delay in m_waitTime. Update counts that down and moves to
 * Done, where CheckReady asks for the item to be destroyed.
 */
using UnityEngine;

public class ControlItemBomb : ControlItem
{
    public float m_waitTime;
    public ParticleSystem m_explodeParticles;
    private bool m_startTimer;
    /// <summary>
    /// Seconds left before the bomb goes off once dropped; another bomb's blast sets it to 0 to
    /// chain detonations.
    /// </summary>
    public float m_timeToStart = 0.5f;

    override public void Init(ControlTarget target)
    {
        base.Init(target);

        // Frame texture chosen by gem color, clamped to the last entry of the array.
        GetComponent<Renderer>().material.mainTexture = GameColors.instance.m_itemFrameTex[Mathf.Min(GameColors.instance.m_itemFrameTex.Length - 1, (int)m_gem.m_color)];

        m_dropEnabled = true;
        m_timeToStart = 0.5f;

        m_waitTime = 0;
    }

    override public void Update()
    {
        base.Update();

        float dt = Time.deltaTime;

        switch (m_state)
        {
            case ItemState.Dropped:
                m_timeToStart -= dt;
                break;
            case ItemState.Activated:
                m_waitTime -= dt;
				if (m_waitTime <= 0)
				{
					EnterState(ItemState.Done);
				}
				break;
            case ItemState.Done:
                break;
        }
    }

    public override void EnterState(ItemState state)
    {
        LeaveState(m_state);
        m_state = state;

        switch (m_state)
        {
            case ItemState.Dropped:
                break;
            case ItemState.Activated:

                ManagerSounds.Play("Bomb explode", 0, 1, 0, 1);

                g_Misc.HapticFeedback(HapticFeedbackType.Strong);
                // Directions 0 to 3 index m_neighbours; each line runs until a null neighbour or a
                // target that can neither be taken nor is frozen.
                for (int i = 0; i < 4; i++)
                {
                    TargetPlaceGame checkPlace = (TargetPlaceGame)m_targetPlace.m_neighbours[i];
                    float timeToExecute = 0.1f;

                    while (checkPlace != null)
                    {
                        // check if a target place, if not stop going this direction
                        ControlTarget damageTarget = checkPlace.m_ctrlTarget;

						// Empty cells and smoke do not stop the line; they still get particles and
						// add delay.
						if (damageTarget != null && !damageTarget.IsSmoke())
						{
							// damage with delay
							damageTarget.m_timerToDie = timeToExecute;

							// only take targets that can be taken
							if (damageTarget.CanBeTaken())
							{
								// drop its item
								if (damageTarget.m_item != null)
								{
									// if bomb, start timer
									if (damageTarget.m_item is ControlItemBomb)
									{
										((ControlItemBomb)checkPlace.m_ctrlTarget.m_item).m_timeToStart = 0;

									}
									else
									{
										// The item goes into a local and the target's reference is
										// cleared now, so the delayed drop still holds the item
										// after the target lets go of it.
										ControlItem item = damageTarget.m_item;
										ManagerGame.instance.ExecDelayed(timeToExecute, delegate
										{
											item.DropItem(null);
										});

										damageTarget.m_item = null;
									}
								}

								// explode it
								damageTarget.ExplodeByBomb(m_owner);
							}
							else
							{
								// if it cannot be taken, but is a special frost case?
								if (damageTarget.IsFrozen())
								{
									// explode it
									damageTarget.ExplodeByBomb(null);

									// and continue to other neighbours
								
								}
								else
								// if it cannot be taken and its not a special frost case, stop
								{
									// Leaves this direction before its particles are spawned and
									// before m_waitTime grows for this cell.
									break;
								}
							}
						}

                        if (m_explodeParticles)
                        {
                            GameObject currParticle = ManagerGame.InstantiateFX(m_explodeParticles.transform).gameObject;
                            currParticle.transform.position = new Vector3(checkPlace.GetPosition().x, checkPlace.GetPosition().y, -0.5f);
                            currParticle.transform.localScale = m_parentScale;

                            // get its part sys
                            ParticleSystem colPart = currParticle.GetComponent<ParticleSystem>();
                            // Each cell's particles start 0.05 s before its damage time, e.g. 0.05
                            // s for the first cell and 0.15 s for the second.
                            colPart.startDelay = timeToExecute - 0.05f;
                            // Stopped and cleared first because Unity only accepts a new random
                            // seed on a system that is not playing.
                            colPart.Stop();
                            colPart.Clear();
                            // Seeded from the shared random source so neighbouring blasts do not
                            // look alike.
                            colPart.randomSeed = (uint)ControlTarget.m_randFX.Next();
                            colPart.Play();


                            Destroy(currParticle, timeToExecute + 2f);
                        }

                        // go to next neighbour
                        checkPlace = (TargetPlaceGame)checkPlace.m_neighbours[i];

						
						// Delay for the next cell. After a line of three cells timeToExecute is
						// 0.4, so m_waitTime becomes at least 0.4 and the bomb stays Activated
						// until every scheduled hit has passed.
						timeToExecute += 0.1f;

						if(timeToExecute > m_waitTime)
						{
							m_waitTime = timeToExecute;
						}
                    }

                }



                break;
            case ItemState.Done:
                break;
        }
    }

    public override void LeaveState(ItemState state)
    {
        switch (m_state)
        {
            case ItemState.Dropped:
                break;
            case ItemState.Activated:
                break;
            case ItemState.Done:
                break;
            default: break;
        }
    }

    override public ItemUpdateResult CheckReady()
    {
        if (m_state == ItemState.Dropped)
        {
			if (m_timeToStart <= 0)
			{

				// Hides the bomb and all child renderers, including inactive ones, while the blast
				// plays out.
				GetComponent<Renderer>().enabled = false;
				Renderer[] allRends = GetComponentsInChildren<Renderer>(true);
				foreach(Renderer rend in allRends)
				{
					rend.enabled = false;
				}

				GameObject colPart = ManagerGame.InstantiateFX(m_explodeParticles.transform).gameObject;
				colPart.transform.position = new Vector3(transform.position.x, transform.position.y, -0.5f);
				Destroy(colPart, 2f);

				GetComponent<Renderer>().enabled = false;


				EnterState(ItemState.Activated);
			}

            return ItemUpdateResult.Continue;
        }
        else if (m_state == ItemState.Done)
        {
            // Done: the caller is asked to destroy this item.
            return ItemUpdateResult.DestroyMe;
        }

        return ItemUpdateResult.Continue;
    }
}
