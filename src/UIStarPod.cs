/*
 * Moves a star reward pod through three states. After Spawn sets a reward count and a delay,
 * Update waits for the base animation to finish, counts the delay down and enters Spawn. When the
 * spawn animation ends, the pod enters Idle, which reports its colour through onSpawnStarRewards.
 * ResetStarPod returns it to the base state and hides the label, trail and plume, and PlayPlume
 * separately shows a one-shot "+N" seed effect.
 */
using UnityEngine;

public class UIStarPod : MonoBehaviour
{
    public delegate void SpawnStarRewards(GameColor color);

    public SpawnStarRewards onSpawnStarRewards;

    private StarPodState m_state;
    
    public Transform m_content;
    
    public Animation m_animation;
    public UILabel m_label;
    public ItemPlumeFX m_trail;
    public UIWidget m_plumeFX;
    public UILabel m_plumeFXLabel;

    [HideInInspector]
    public GameColor m_color;
    [HideInInspector]
    public int m_rewardCount;

    /// <summary>
    /// A negative value means no spawn is pending; the default of -1 keeps a new pod in the base
    /// state until Spawn is called.
    /// </summary>
    private float m_delaySpawn = -1.0f;
    private Vector3 m_trailStartPos;

    private bool m_isPlaying;

    void Start()
    {
        m_trailStartPos = m_trail.transform.position;
    }

    public void SetupStarPod(GameColor color, SpawnStarRewards callback = null)
    {
        // A null callback keeps whatever callback was set before instead of clearing it.
        if (callback != null)
        {
            onSpawnStarRewards = callback;
        }
        m_color = color;
        ResetStarPod();
    }

    public void PlayPlume(int seeds)
    {
        // Only ResetStarPod clears m_isPlaying, not ResetPlume, so after one plume further calls
        // do nothing until the pod is reset.
        if (m_isPlaying)
        {
            return;
        }

        m_isPlaying = true;
        ManagerSounds.Play("Seeds plume");
        // For example, 25 seeds shows "+25". The tween is rewound before it plays forward, so it
        // restarts from the beginning.
        m_plumeFXLabel.text = "+" + seeds.ToString();
        NGUITools.SetActive(m_plumeFX.gameObject, true);
        TweenAlpha tweenAlpha = m_plumeFX.GetComponent<TweenAlpha>();
        tweenAlpha.enabled = true;
        tweenAlpha.ResetToBeginning();
        tweenAlpha.Play(true);
    }

    public void ResetPlume()
    {
        TweenAlpha tweenAlpha = m_plumeFX.GetComponent<TweenAlpha>();
        tweenAlpha.ResetToBeginning();
        tweenAlpha.enabled = false;
        NGUITools.SetActive(m_plumeFX.gameObject, false);
    }

    public void ResetStarPod()
    {
        m_isPlaying = false;
        NGUITools.SetActive(m_plumeFX.gameObject, false);
        NGUITools.SetActive(m_label.gameObject, false);
        NGUITools.SetActive(m_trail.gameObject, false);
        m_trail.transform.position = m_trailStartPos;
        EnterStarPodState(StarPodState.Null);
    }

    void Update()
    {
        float dt = Time.deltaTime;

        m_label.text = m_rewardCount.ToString();
        // Runs every frame in every state, so with a reward count of 0 this hides the label again
        // right after the Spawn state turns it on.
        NGUITools.SetActive(m_label.gameObject, m_rewardCount > 0);

        switch (m_state)
        {
            case StarPodState.Null:
                if(m_animation.enabled && !m_animation.IsPlaying("RewardStar|Base"))
                {
                    if (m_delaySpawn >= 0.0f)
                    {
                        m_delaySpawn -= dt;
                        // Once the delay drops below zero it stays negative, so returning to Null
                        // through ResetStarPod does not spawn again until Spawn sets a new delay.
                        if(m_delaySpawn < 0.0f)
                        {
                            EnterStarPodState(StarPodState.Spawn);
                        }
                    }
                }
                break;
            case StarPodState.Idle:
                break;
            case StarPodState.Spawn:
                if (m_animation.enabled && !m_animation.IsPlaying("RewardStar|Spawn"))
                {
                    EnterStarPodState(StarPodState.Idle);
                }
                break;
        }
    }

    void EnterStarPodState(StarPodState newState)
    {
        m_state = newState;
        switch (m_state)
        {
            case StarPodState.Null:
                m_animation.Play("RewardStar|Base");
                break;
            case StarPodState.Idle:
                if(onSpawnStarRewards != null)
                {
                    onSpawnStarRewards(m_color);
                }
                m_animation.Play("RewardStar|Idle");
                break;
            case StarPodState.Spawn:
                g_Misc.HapticFeedback(HapticFeedbackType.Strong);
                ManagerSounds.Play("Star enter");
                m_animation.Play("RewardStar|Spawn");
                NGUITools.SetActive(m_label.gameObject, true);

                break;
        }
    }

    public void Spawn(int rewardCount, float delay)
    {
        m_rewardCount = rewardCount;
        m_delaySpawn = delay;
    }

    private enum StarPodState
    {
        Null,
        Idle,
        Spawn,
    }
}
