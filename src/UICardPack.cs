/*
 * Drives a card pack's on-screen sequence as a state machine that advances one step per frame from
 * Update. SetupPack stores the owning window, writes the two count labels and starts the Zoom
 * clip. From there, clip ends, a rightward swipe followed by a touch release, and the window's
 * animation state move the pack through TapToOpen, Open, OpenLoop, End and Null. While looping,
 * the pack asks the window for its ShowDeck state and waits for the window to report Null before
 * it plays its closing clip. Every state change goes through EnterPackState, which first lets
 * LeavePackState stop the current clip.
 */
using UnityEngine;

public class UICardPack : MonoBehaviour
{
	public Transform m_cardPackBase;
	public Animation m_animation;
	/// <summary>
	/// Clips are indexed by state: 0 Idle, 1 Zoom, 2 Open, 3 OpenLoop, 4 End, so the array needs at
	/// least five entries.
	/// </summary>
	public AnimationClip[] m_animations;
    public bool m_goldenPack = false;

	public Transform m_spawnPosition;
	public Transform m_stripe;
	public Transform m_panelLabels;
	public Transform m_capsPanel;
	public Transform m_cardsPanel;
	public UILabel m_capsLabel;
	public UILabel m_cardsLabel;

	private WindowOpenPacks m_windowOpenPacks;
	/// <summary>
	/// Read by UpdatePackState each frame and changed only through EnterPackState.
	/// </summary>
	private PackState m_state = PackState.Idle;
	/// <summary>
	/// Number of OpenLoop clip lengths to wait before asking the window to show the deck.
	/// </summary>
	public int m_loopCount = 1;
	/// <summary>
	/// Countdown in seconds for OpenLoop; a negative value means no countdown is running, which
	/// keeps the ShowDeck request to a single call.
	/// </summary>
	private float m_loopTimer = -1;
	/// <summary>
	/// True while a swipe is awaited, false once a swipe was seen and a touch release is awaited.
	/// </summary>
	private bool m_detectSwipe = true;

	void Start ()
	{
		// Stripe and labels stay hidden until TapToOpen shows them.
		NGUITools.SetActive(m_stripe.gameObject, false);
		NGUITools.SetActive(m_panelLabels.gameObject, false);
	}

	void Update()
	{
		float dt = Time.deltaTime;
		UpdatePackState(dt);
	}

	void UpdatePackState (float dt)
	{
		switch (this.m_state)
		{
			// States that wait for a clip to end only advance while the Animation component is
			// enabled; otherwise they hold.
			case PackState.Zoom:
				if (m_animation.enabled)
				{
					if (!IsPlayingAnim(m_animations[1].name))
					{
						this.EnterPackState(PackState.TapToOpen);
					}
				}
				break;

			case PackState.TapToOpen:
				
                // Two-step gesture: a touch moving more than 10 pixels right in one frame arms the
                // release, then any touch ending opens the pack and re-arms swipe detection. A
                // release with no swipe before it does nothing.
                foreach (Touch touch in Input.touches)
                {
                    if (m_detectSwipe == true)
                    {
                        if (touch.phase == TouchPhase.Moved)
                        {
                            if (touch.deltaPosition.x > 10.0f)
                            {
                                m_detectSwipe = false;
                            }
                        }
                    }
                    else
                    { 
                        if (touch.phase == TouchPhase.Ended)
                        {
                            if (touch.phase == TouchPhase.Ended)
                            {
                                EnterPackState(PackState.Open);
                            }
                            m_detectSwipe = true;
                        }
                    }
                }
			break;

			case PackState.Open:
				if (m_animation.enabled)
				{
					if (!IsPlayingAnim(m_animations[2].name))
					{
						EnterPackState(PackState.OpenLoop);
					}
				}
				break;

			case PackState.OpenLoop:
				if (m_animation.enabled)
				{
					// Example: a 1.5 s loop clip with m_loopCount 2 gives 3 s; once the timer
					// drops below zero ShowDeck is requested and the timer stays negative.
					if (m_loopTimer >= 0)
					{
						m_loopTimer -= dt;
						if (m_loopTimer < 0 && m_windowOpenPacks != null)
						{
							m_windowOpenPacks.EnterOpenPacksAnimState(OpenPacksAnimState.ShowDeck);
						}
					}
				}
				// Checked even when the animation is disabled: the pack ends as soon as the
				// window's animation state is back at Null.
				if (m_windowOpenPacks != null && m_windowOpenPacks.m_animState == OpenPacksAnimState.Null)
				{
					EnterPackState(PackState.End);
				}
				break;

			case PackState.End:
				if (m_animation.enabled)
				{
					if (!IsPlayingAnim(m_animations[4].name))
					{
						EnterPackState(PackState.Null);
					}
				}
				break;
		}
	}

	void EnterPackState (PackState newState)
	{
		// Leaving first stops the old state's clip before the new state starts its own.
		LeavePackState();
		this.m_state = newState;
		switch (newState)
		{
			case PackState.Null:
				StopAnim();
				break;
			case PackState.Idle:
				NGUITools.SetActive(m_panelLabels.gameObject, false);
				PlayAnim(this.m_animations[0].name);
				break;
			case PackState.Zoom:
				PlayAnim(this.m_animations[1].name);
				break;
			case PackState.TapToOpen:
				NGUITools.SetActive(m_stripe.gameObject, true);
				NGUITools.SetActive(m_panelLabels.gameObject, true);
				break;
			case PackState.Open:
                ManagerSounds.Play("Pack paper", 0.3f, 1.0F, 0.00f, 1f);
				// Opening hides the swipe stripe and shows the pack base before the open clip
				// plays.
				NGUITools.SetActive(m_stripe.gameObject, false);
				NGUITools.SetActive(m_cardPackBase.gameObject, true);
				PlayAnim(this.m_animations[2].name);
				break;
			case PackState.OpenLoop:
				// The loop wait is fixed at entry from the clip length; the OpenLoop update counts
				// it down.
				this.m_loopTimer = this.m_animations[3].length * m_loopCount;
				PlayAnim(this.m_animations[3].name);
				break;
			case PackState.End:
				PlayAnim(this.m_animations[4].name);
				break;
		}
	}

	void LeavePackState()
	{
		switch (this.m_state)
		{
			case PackState.Idle:
				StopAnim();
				break;
			case PackState.Zoom:
				StopAnim();
				break;
			case PackState.Open:
				StopAnim();
				break;
			case PackState.OpenLoop:
				StopAnim();
				break;
		}
	}

	void PlayAnim (string name)
	{
		if (m_animation != null)
		{
			// Stopping before Play makes the named clip start again from its beginning even if it
			// was already playing.
			m_animation.Stop();
			m_animation.Play(name);
		}
	}

	void StopAnim()
	{
		if (m_animation != null)
		{
			m_animation.Stop();
		}
	}

	bool IsPlayingAnim(string name)
	{
		// Returns false when no Animation component is assigned.
		return (m_animation != null) ? m_animation.IsPlaying(name) : false;
	}

	public PackState GetPackState()
	{
		return m_state;
	}

	public void SetIdle ()
	{
		EnterPackState(PackState.Idle);
	}

	public void SetupPack (WindowOpenPacks windowOpenPacks, int totalCards, int totalStickers)
	{
		// Only the first window passed in is kept; later calls still refresh the labels and
		// restart Zoom.
		if (m_windowOpenPacks == null)
		{
			m_windowOpenPacks = windowOpenPacks;
		}
		// Counts are shown as "x" plus the number, e.g. 5 stickers gives "x5".
		this.m_capsLabel.text = "x" + totalStickers;
		this.m_cardsLabel.text = "x" + totalCards;

        EnterPackState(PackState.Zoom);
	}

	public bool HitPackButton(Vector3 pos)
	{
		// Casts from the camera named Camera_front through the screen position and returns true if
		// any hit collider carries a UICardPack, whether this pack or another.
		Ray ray = GameObject.Find("Camera_front").GetComponent<Camera>().ScreenPointToRay(pos);
		
		RaycastHit[] hits = Physics.RaycastAll(ray, float.PositiveInfinity);
		foreach (RaycastHit hit in hits)
		{
			if (hit.collider.GetComponent<UICardPack>())
			{
				return true;
			}
		}
		return false;
	}

    /// <summary>
    /// Returns the same value as GetPackState.
    /// </summary>
    public PackState GetState()
    {
        return m_state;
    }
}
