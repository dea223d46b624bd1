/*
 * Runs one coloured board target through its life. When spawned, it picks the target's colour,
 * item and special kind (bubble, stone or flower). It tracks timed effects that players put on it
 * (ice, snow, smoke, holy water) and animates moving, falling and dying with a per-frame state
 * machine. StartTarget fills the static registry m_allTargets and OnDestroy empties it; board-wide
 * counts, colour weighting and colour searches all read it. Die starts a breadth-first chain of
 * same-coloured neighbours and staggers their deaths by depth; each dying target later plays FX,
 * awards points, bubble rewards and item drops, then deactivates. Update refreshes visuals and
 * highlight every frame, then calls UpdateState.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// ExecuteInEditMode makes Unity call Awake and Update in the editor as well as in play mode, so
/// the per-frame code below also runs outside a match.
/// </summary>
[ExecuteInEditMode]
public class ControlTarget : ControlEntity {
	/// <summary>
	/// StartTarget sets this from m_idCounter, so targets are numbered in the order they were
	/// started, beginning at 0.
	/// </summary>
	public int m_id = 0;
	private static int m_idCounter = 0;

	/// <summary>
	/// Main body visual. SetVisualColor hides it while the target is a bubble, a stone or smoke,
	/// and the flower paths hide it too. UpdateState moves its local x for the shake effect.
	/// </summary>
	public Transform m_visual = null;

	public Transform m_visualBase = null;
	public Transform m_visualHighlight = null;
	public Transform m_visualCycle = null;
	public Transform m_visualJelly = null;
	public Transform m_visualWater = null;
	public Transform m_visualFrozen = null;
	public Transform m_visualSnow = null;
	public Transform m_visualSmoke = null;
	public Transform m_visualBubble = null;
	public Transform m_visualBubbleSticker = null;
	public Transform m_visualBubbleKey = null;
	public Transform m_bubbleStickerPlumeFXPrefab = null;
	public Transform m_bubbleKeyPlumeFXPrefab = null;
	public Transform m_visualStone = null;
	public Transform m_visualFlower = null;
	public Transform m_visualHourglass = null;
	public Transform m_waterParticle = null;
	public Transform m_smokeParticle = null;
	public Transform m_iceParticle = null;
	public Transform m_stoneParticles = null;
	public Transform m_flowerParticles = null;

	public virtual bool IsMoving()
	{
		return m_state != State.Idle;
	}
	
    public GameObject m_prefabExplodeFX = null;


    public GameObject m_bubbleParticles = null;

    /// <summary>
    /// Highlight alpha per gem colour, indexed by the colour cast to int in UpdateHighlight. The
    /// shown alpha is this value times the current fade or pulse factor.
    /// </summary>
    private float[] m_highlightAlpha = new float[] { 0.25f, 0.15f, 0.2f, 0.15f, 0.15f };
	private float m_highlightIntensity = 1.0f;
	private GameColor m_highlightColor = GameColor.Null;

	public ControlItem m_item = null;
	/// <summary>
	/// Gameplay generator with a fixed seed, so colour, item and special-kind rolls repeat for the
	/// same seed. SetRandomSeed replaces the object; SetRandGenerator swaps only its inner
	/// System.Random.
	/// </summary>
	protected static Troschuetz.Random.StandardGenerator m_randControlTarget = new Troschuetz.Random.StandardGenerator(999);
	/// <summary>
	/// Separate generator for cosmetic rolls (m_uniqueness and particle seeds), so visual
	/// randomness does not shift the gameplay roll sequence.
	/// </summary>
	public static Troschuetz.Random.StandardGenerator m_randFX = new Troschuetz.Random.StandardGenerator(1234475289);
	
	/// <summary>
	/// StartTarget adds each target here. Every static count, GetAllTargetsFromMyColor and the
	/// colour weighting in InitTarget scan this list.
	/// </summary>
	public static List<ControlTarget> m_allTargets = new List<ControlTarget>();
	/// <summary>
	/// Each target that enters Dying is appended here. OnDestroy removes the target from both
	/// lists.
	/// </summary>
	public static List<ControlTarget> m_recycleTargets = new List<ControlTarget>();

    /// <summary>
    /// Layer index that Awake assigns to every target GameObject.
    /// </summary>
    public const int m_targetLayer = 8;

    /// <summary>
    /// Items allowed to spawn, stored by SetItems. InitTarget and GetChanceItem read its Length, so
    /// SetItems must run before the first InitTarget.
    /// </summary>
    private static Item[] m_itemsEnabled;
    private static bool m_stickersEnabled = false;
    private static bool m_stonesEnabled = false;
    private static bool m_flowerEnabled = false;
    private static bool m_hourglassEnabled = false;
    /// <summary>
    /// Item chance if every item type were enabled; GetChanceItem scales it by the enabled share.
    /// EnterHighlightState also uses it as the fade duration in seconds.
    /// </summary>
    const float m_chanceItem = 0.175f;
	
	public float m_uniqueness = 0; // A 0-1 number which is random per target, could be used for random positions, randtion offsets, etc.
    [HideInInspector]
    public float m_timerToDie = 0;
    /// <summary>
    /// Countdowns for the ActivatingEffect and DeactivatingEffect states. When one runs out, the
    /// effect stored in m_stateEffect is applied or removed.
    /// </summary>
    float m_timerToActivateEffect = 0;
    float m_timerToDeactivateEffect = 0;

    /// <summary>
    /// Used by the ChangingItem state: m_nextItem is applied through SetItem once this timer
    /// reaches zero.
    /// </summary>
    float m_timerToChangeItem = 0.0f;
    Item m_nextItem = Item.None;

    [HideInInspector]
    public float m_timerToFall = 0;
    /// <summary>
    /// Makes the dying explosion in DoHitFX play once per life; InitTarget clears it for reuse.
    /// </summary>
    private bool m_didHitFX = false;
	private bool m_fallOutOfBoard = false;

    /// <summary>
    /// Points set through SetGemPoints and paid out in the Dying branch of UpdateState, which
    /// zeroes them afterwards.
    /// </summary>
    private int m_gemGiveAmount;
    private int m_gemHolyWaterGiveAmount;
    /// <summary>
    /// Running time fed to the shake sine wave in UpdateState.
    /// </summary>
    private float m_updateTime = 0;

    public static int m_targetsToDieKeepPlaying = 0;

	/// <summary>
	/// DoShakeFX sets this to 1 and ResetShakeFX to 0. When it is above 0, the body's local x
	/// oscillates; the start of a fall resets it to 0.
	/// </summary>
	private float m_shakeAmount = 0;

	/// <summary>
	/// Fall speed grows by m_fallAccel units per second, capped at m_fallMaxSpeed. With 128 for
	/// both, the cap is reached after one second of falling.
	/// </summary>
	private float m_fallSpeed = 0;
	private float m_fallAccel = 128.0f;
	private float m_fallMaxSpeed = 128.0f;

    public float m_timeToMove = 0f;

	/// <summary>
	/// Default duration in seconds for MoveTarget and SwapPosition.
	/// </summary>
	const float m_defaultMoveDuration = 0.25f;
	private float m_moveDuration = 1.0f;
	/// <summary>
	/// Seconds of movement elapsed, counted only after the m_timeToMove delay has run out.
	/// </summary>
	private float m_moveAmount = 0;
	/// <summary>
	/// Scales the z-curve value into a z position. SwapPosition passes the negated m_depth.
	/// </summary>
	private float m_moveZDepth = 0;
	public AnimationCurve m_movementZCuve;
    public AnimationCurve m_movementCurve; 

	private Vector3 m_moveTargetPos;
	private Vector3 m_moveStartPos;
	/// <summary>
	/// Sideways offset direction for curved moves, zero for straight ones. It is scaled each frame
	/// by the z-curve value, m_moveCurveMagnitude and the local x scale.
	/// </summary>
	private Vector3 m_moveCurve;
    private float m_moveCurveMagnitude;

    /// <summary>
    /// Material instances cached by StartTarget for UV scrolling and clock animation. They stay
    /// null until StartTarget runs.
    /// </summary>
    private Material m_matFlowerCore;
    private Material m_matWaterMain;
    private Material m_matWaterBubbles;
    private Material m_matCycleClock;
    private Material m_matFrozenReflection;
    private Transform m_jellyBody;

    public GameColor m_color = GameColor.Null;
	/// <summary>
	/// The target's own gem. InitTarget and SetItem rebuild it; GetGem derives the reported gem
	/// from it.
	/// </summary>
	protected Gem m_gem = new Gem(0, GameColor.Null, Item.None);
    [HideInInspector]
	public Color m_targetColor = Color.white;

    private bool firstInite = true;
	
	protected virtual void Awake(){
		// Every target is put on layer m_targetLayer as soon as it wakes.
		gameObject.layer = m_targetLayer;
	}
	
    /// <summary>
    /// Must run once before Update uses the cached materials. Reading Renderer.material gives this
    /// target its own material copy, so the texture offsets scrolled later do not touch other
    /// targets. If a named child is missing, Find returns null and the GetComponent call throws.
    /// </summary>
    public void StartTarget()
    {
		m_id = m_idCounter;
		m_idCounter++;
		
		m_matFlowerCore = m_visualFlower.Find("BonusFlower_Core").GetComponent<Renderer>().material;
        m_matWaterMain = m_visualWater.Find("VisualWater").GetComponent<Renderer>().material;
        m_matWaterBubbles = m_visualWater.Find("VisualBubbles").GetComponent<Renderer>().material;
        m_matCycleClock = m_visualCycle.GetComponent<Renderer>().material;
        m_matFrozenReflection = m_visualFrozen.Find("VisualFrozenReflection").GetComponent<Renderer>().material;
        m_jellyBody = m_visualJelly.Find("VisualJelly").transform;
		
        // Registering makes this target visible to the static counters and chain searches; it then
        // starts in Idle.
        m_allTargets.Add(this);
		EnterState(State.Idle);
	}
	
    /// <summary>
    /// A frozen target absorbs the arrow: the ice is removed at once and false is returned without
    /// the base hit, unless forceDestroy is set. A flower hit by a player's arrow first makes that
    /// arrow invincible, then normal hit handling runs.
    /// </summary>
    public override bool ArrowHit(ControlPlayer ctrlPlayer, Vector3 hitPos, Vector3 hitNormal, bool forceDestroy = false)
    {
        if (IsFrozen() && !forceDestroy)
        {
            UnfreezeTarget(0);
            return false;
        }

        if (m_isFlower && ctrlPlayer)
        {
            ctrlPlayer.SetArrowInvincible();
        }

        return base.ArrowHit(ctrlPlayer, hitPos, hitNormal, forceDestroy);
    }
	
	/// <summary>
	/// Removing the target from both static lists keeps later scans from reaching a destroyed
	/// object.
	/// </summary>
	protected void OnDestroy(){
		m_allTargets.Remove(this);
        m_recycleTargets.Remove(this);
	}

    /// <summary>
    /// Chance that a spawning target gets an item. The enum name count minus one gives itemCount,
    /// and each enabled item adds 0.175 / itemCount. For example, with 6 names and 2 enabled items:
    /// 0.175 / 5 * 2 = 0.07.
    /// </summary>
    public static float GetChanceItem()
    {
        int itemCount = System.Enum.GetNames(typeof(Item)).Length - 1;
        float chanceItem = m_chanceItem / itemCount;
        float chance = m_itemsEnabled.Length * chanceItem;
        return chance;
    }

    /// <summary>
    /// Counts targets that are not Dead and whose own gem carries the item. It reads m_gem
    /// directly, so items hidden under snow still count; InitTarget uses it for the hourglass cap.
    /// </summary>
    public static int GetItemCount(Item item)
    {
        int count = 0;
        for (int i = 0; i < m_allTargets.Count; ++i)
        {
            ControlTarget ctrlTarget = m_allTargets[i];
            if (ctrlTarget.IsTargetAlive() && ctrlTarget.m_gem.m_item == item)
            {
                ++count;
            }
        }
        return count;
    }

    /// <summary>
    /// Counts targets that are not Dead and have the flower flag; Dying targets are included.
    /// GetStonesCount and GetBubblesCount below follow the same pattern for their caps in
    /// InitTarget.
    /// </summary>
    public static int GetFlowersCount()
    {
        int count = 0;
        for (int i = 0; i < m_allTargets.Count; ++i)
        {
            ControlTarget ctrlTarget = m_allTargets[i];
            if (ctrlTarget.IsTargetAlive() && ctrlTarget.m_isFlower)
            {
                ++count;
            }
        }
        return count;
    }

    public static int GetStonesCount()
    {
        int count = 0;
        for (int i = 0; i < m_allTargets.Count; ++i)
        {
            ControlTarget ctrlTarget = m_allTargets[i];
            if (ctrlTarget.IsTargetAlive() && ctrlTarget.m_isStone)
            {
                ++count;
            }
        }
        return count;
    }

    public static int GetBubblesCount()
    {
        int count = 0;
        for (int i = 0; i < m_allTargets.Count; ++i)
        {
            ControlTarget ctrlTarget = m_allTargets[i];
            if (ctrlTarget.IsTargetAlive() && ctrlTarget.m_isBubble)
            {
                ++count;
            }
        }
        return count;
    }

	/// <summary>
	/// Keeps the array reference as given. InitTarget copies it into a list before it removes
	/// entries, so that removal never alters this array.
	/// </summary>
	public static void SetItems(Item[] items)
	{
		m_itemsEnabled = items;
	}

    public static void SetStickers(bool option)
    {
        m_stickersEnabled = option;
    }

    public static void SetStones(bool option)
    {
        m_stonesEnabled = option;
    }

    public static void SetFlower(bool option)
    {
        m_flowerEnabled = option;
    }

    public static Item[] GetItems()
    {
        return m_itemsEnabled;
    }

	public static Troschuetz.Random.StandardGenerator GetRandGenerator() {
		return m_randControlTarget;
	}

	/// <summary>
	/// Keeps the same StandardGenerator object and replaces only its source. Code holding the
	/// object from GetRandGenerator sees the new sequence.
	/// </summary>
	public static void SetRandGenerator(System.Random rand) {
		m_randControlTarget.generator = rand;
	}
	
    /// <summary>
    /// Idle is the only state in which IsMoving returns false. Dying and Dead are real states, and
    /// Null is the value before the first EnterState.
    /// </summary>
    public enum State {
        Null,
        Idle,
        Falling,
        Dying,
        Dead,
        Moving,
        ActivatingEffect,
        DeactivatingEffect,
        ChangingItem
    }
    /// <summary>
    /// Records which effect the timed activating or deactivating state will apply when its timer
    /// runs out. It is reset to None after that.
    /// </summary>
    enum TargetEffect
    {
        None,
        Ice,
        Snow,
        Smoke,
        HolyWater
    }
    enum HighlightState
    {
        Off, FadeIn, On, FadeOut, Curve
    }

    [HideInInspector]
    public TargetPlaceGame m_targetPlace = null;

    private State m_state;
    private TargetEffect m_stateEffect;

    /// <summary>
    /// Only Dead counts as not alive, so targets still counting down in Dying are included by the
    /// static counters.
    /// </summary>
    public bool IsTargetAlive()
    {
        return (GetState() != State.Dead);
    }

    /// <summary>
    /// Builds a new Gem on each call. Bubbles, stones and flowers report value 0 and colour Null,
    /// so they match no coloured neighbour and give no colour. A swap-board colour overrides the
    /// stored colour. Cycle targets report m_lastCycleColor, which advances only while
    /// IsCycleActive holds.
    /// </summary>
    public Gem GetGem()
	{
		int gemValue = 1;
		GameColor gemColor = m_gem.m_color;
		Item item = m_gem.m_item;

		if (m_isBubble || m_isStone || m_isFlower)
        {
			gemValue = 0;
            gemColor = GameColor.Null;
        }
        else if(m_isSwapBoardColorsActive)
        {
			gemColor = m_swapBoardColor;
        } else if (item == Item.Cycle) {
			if(IsCycleActive())
			{
				UpdateCycle();
			}
            gemColor = m_lastCycleColor;
        }
		return new Gem(gemValue, gemColor, item);
	}

    private void UpdateCycle()
    {
        // Changes colour once per whole second of global time. For example, with 3 cycle colours
        // and time 7.4, the index is 7 % 3 = 1.
        m_lastCycleColor = GameColors.m_cycleColors[((int)Mathf.Floor(TimeBasedBase.m_timeGlobal)) % GameColors.m_cycleColors.Length];
    }

    /// <summary>
    /// Refreshes the cycle colour and visuals of every non-frozen target without checking
    /// IsCycleActive, so it also works while an arrow is in flight.
    /// </summary>
    public static void ForceUpdateAll()
    {
        foreach (ControlTarget ctrlTarget in m_allTargets)
        {
            if (!ctrlTarget.IsFrozen())
            {
                ctrlTarget.m_lastCycleColor = GameColors.m_cycleColors[((int)Mathf.Floor(TimeBasedBase.m_timeGlobal)) % GameColors.m_cycleColors.Length];
                ctrlTarget.ForceUpdateVisual();
            }
        }
    }

    private bool IsCycleActive()
    {
        // Cycle colours stop changing while the current player's arrow is Blocked or Shooting, or
        // while this target is frozen. A missing current player makes this throw.
        ArrowStatus arrowStatus = ManagerGame.instance.GetCurrPlayer().m_arrowStatus;
        return arrowStatus != ArrowStatus.Blocked && arrowStatus != ArrowStatus.Shooting && !IsFrozen();
    }

    /// <summary>
    /// Sets up a target from a TargetPlaceAI: it takes that place's gem and bubble and stone flags,
    /// then rebuilds the item through SetItem with no delay and no glow. A null gem is only logged.
    /// </summary>
    public void InitFromTargetPlaceAI(TargetPlaceAI tgtPlaceAI)
    {
        m_gem = tgtPlaceAI.m_gem;
        if (m_gem != null)
        {
            this.SetItem(m_gem.m_item, 0.0f, false, false);
            this.m_isBubble = tgtPlaceAI.m_isBubble;
            this.m_isStone = tgtPlaceAI.m_isStone;

            // Hides leftover bubble and stone visuals that the copied flags no longer call for.
            if (!this.m_isBubble && this.m_visualBubble.gameObject.activeSelf)
            {
                this.m_visualBubble.gameObject.SetActive(false);
            }
            if (!this.m_isStone && this.m_visualStone.gameObject.activeSelf)
            {
                this.m_visualStone.gameObject.SetActive(false);
            }
        }
        else
        {
            Console.LogError("TargetPlaceAI gem is NULL!");
        }
    }

    /// <summary>
    /// Keeps a spawned item's colour in step with the gem colour. Cycle and Bounce use built-in
    /// visuals and have no m_item to update.
    /// </summary>
    public void SetGemColor(GameColor newGemColor)
    {
        m_gem.m_color = newGemColor;
        if (m_item != null) {
            m_item.UpdateItemColor(newGemColor);
        }
    }

	/// <summary>
	/// Counts registered targets whose GameObject is active. Dead targets are deactivated in
	/// UpdateState and therefore drop out.
	/// </summary>
	public static int CountActiveTargets(){
		int count = 0;
		foreach(ControlTarget tgt in m_allTargets){
			if(tgt.gameObject.activeSelf){
				count++;
			}
		}
		return count;
	}

    /// <summary>
    /// Reseeds both generators from one seed. The FX seed is the seed times a constant, and int
    /// multiplication wraps silently in C#'s default unchecked context.
    /// </summary>
    public static void SetRandomSeed(int seed)
    {
        m_randControlTarget = new Troschuetz.Random.StandardGenerator(seed);
        m_randFX = new Troschuetz.Random.StandardGenerator(seed * 1235711);
    }

    /// <summary>
    /// While m_isSwapBoardColorsActive is set, GetGem reports m_swapBoardColor in place of the
    /// stored colour. InitTarget clears the flag.
    /// </summary>
    public GameColor m_swapBoardColor;
    public GameColor m_swapBoardOriginalColor;
    public bool m_isSwapBoardColorsActive;

    /// <summary>
    /// Cycle colour last computed by UpdateCycle or ForceUpdateAll; GetGem returns it for Cycle
    /// items.
    /// </summary>
    private GameColor m_lastCycleColor;

    private bool m_isStone;
    private bool m_isFlower;
    private bool m_isBubble;
    /// <summary>
    /// Set for key bubbles. A sticker bubble instead holds a sticker index of 0 or more in
    /// m_bubbleStickerIndex, and -1 means no sticker.
    /// </summary>
    private bool m_bubbleIsKey;
    public bool m_isExploded;
    public bool m_diedByEarthquake;

    /// <summary>
    /// Chain depth from GetBreadthFirstChain, or distance rank from GetAllTargetsFromMyColor. Die
    /// multiplies it into the death delay; SwapPosition negates it for the z depth.
    /// </summary>
    public int m_depth;
    private Gem m_giveGem;
    /// <summary>
    /// Targets stacked above this one through m_blockUp. Each gets DoShakeFX when this target
    /// finishes dying.
    /// </summary>
    private List<ControlTarget> m_targetsToShake = new List<ControlTarget>();


    private int m_bubbleStickerIndex = -1;
    /// <summary>
    /// Turn counters recorded with each effect, returned by the IsFrozenBy, IsHiddenBy and
    /// IsSmokedBy getters; -1 means none.
    /// </summary>
    private int m_frozenPlayerTurnCounter = -1;
    private int m_hiddenPlayerTurnCounter = -1;
    private int m_hiddenPlayerTurnCounterNext = -1;
    private int m_smokedPlayerTurnCounter = -1;


    // Public Methods ----------------------------------------------------

    public void SetTargetPlace(TargetPlaceGame targetPlace)
    {
        m_targetPlace = targetPlace;
    }

    /// <summary>
    /// Prepares a target for a new life, in this order: reset per-life fields and leftover
    /// specials, choose a colour, choose an item, then roll the special kinds. Specials are tried
    /// by priority: a bubble (sticker, then key), then a stone, then a flower. Each is only tried
    /// when no item was chosen and the place has a block below. Finally it builds the gem, spawns
    /// the item and refreshes the visuals.
    /// </summary>
    public void InitTarget(TargetPlaceGame targetPlace = null, GameColor forceColor = GameColor.Null, Item forceItem = Item.None, bool itemHighlight = false)
    {
        // Both local and world rotation are reset, clearing any rotation left from a previous
        // life.
        transform.localRotation = Quaternion.identity;
        transform.rotation = Quaternion.identity;

        if (targetPlace != null) {
            SetTargetPlace(targetPlace);
        }
        this.m_uniqueness = (float)m_randFX.NextDouble();
        this.m_killedByPlayer = null;
        this.m_giveGem = null;
        this.m_shakeAmount = 0;
        this.m_didHitFX = false;
        this.m_targetsToShake.Clear();
		
		// The earthquake flag is read and cleared first. A target that died by earthquake loses
		// its snow and cannot roll an hourglass in this life.
		bool wasKilledByEarthquake = m_diedByEarthquake;
		m_diedByEarthquake = false;

		if (wasKilledByEarthquake && IsHiddenValue()) {
			UnturnToSnow(0f);
		}

        if (m_isFlower)
        {
            DisableFlower();
        }
        if (m_isStone)
        {
            DisableStone();
        }
        if (m_isBubble)
        {
            DisableBubble();
        }
        if (IsFrozen())
        {
            ResetFreeze();
        }
        if (IsSmoke())
        {
            ResetSmoke();
        }
        if (IsHolyWater())
        {
            ResetHolyWater();
        }
        m_visualCycle.gameObject.SetActive(false);
        m_visualJelly.gameObject.SetActive(false);

        m_isSwapBoardColorsActive = false;

        this.m_isExploded = false;

		GameColor gemColor = GameColor.Null;
		
		// A forced colour skips the weighted roll below.
		if (forceColor != GameColor.Null)
		{
			gemColor = forceColor;
		}
		else
		{
			// Weights colours by how rare they are on the board. Each live coloured target is
			// counted per colour, except where its m_item is a Cycle item.
			int[] colorWeights = new int[] {0,0,0};
			int colorWeightSum = 0;

			int nonCycleCount = 0;
			foreach(ControlTarget t in m_allTargets)
			{
				if(t.IsTargetAlive())
				{
					if(t.m_gem != null)
					{
						if(t.m_gem.m_color != GameColor.Null)
						{
							if(t.m_item == null || t.m_item.m_type != Item.Cycle)
							{
                                colorWeights[(int)t.m_gem.m_color]++;
                                ++nonCycleCount;
							}
						}
					}
				}
			}

            if (nonCycleCount > 0)
            {
				for (int i = 0; i < 3; ++i)
				{
                    // Example: counts 6, 3 and 1 out of 10 give weights 400, 700 and 900, sum
                    // 2000. The rarest colour is most likely.
                    colorWeights[i] = 1000 - colorWeights[i] * 1000 / nonCycleCount;
					colorWeightSum += colorWeights[i];
				}
            }

            if(colorWeightSum > 0)
            {
                // Roll r in [0, sum) and walk the cumulative weights. With 400, 700, 900: r < 400
                // picks colour 0, r < 1100 picks colour 1, otherwise colour 2.
                int r = m_randControlTarget.Next(colorWeightSum);

                int s = 0;
                for (int i = 0; i < 3; ++i)
                {
                    s += colorWeights[i];
                    if (r < s)
                    {
                        gemColor = (GameColor)i;
                        break;
                    }
                }
            }
            else
            {
                // With no counted targets the weights stay zero, so all three colours are equally
                // likely.
                gemColor = (GameColor)m_randControlTarget.Next(3);
            }
		}

		Item gemItem = Item.None;

        // Copy so that removing Hourglass for this target leaves the static array unchanged.
        List<Item> itemsEnabled = new List<Item>(m_itemsEnabled);

        if (itemsEnabled.Contains(Item.Hourglass))
        {
            int hourglassCount = GetItemCount(Item.Hourglass);
            // No hourglass after an earthquake death, or once the live hourglass count reaches the
            // configured maximum.
            if (wasKilledByEarthquake || hourglassCount >= PlayerProfile.gameData.gameVars.maxHourglassCount)
            {
                itemsEnabled.Remove(Item.Hourglass);
            }
        }

        // One roll against GetChanceItem decides whether an item appears, and a second roll picks
        // uniformly among the remaining candidates. For example, with a chance of 0.07, a roll of
        // 0.05 gives an item and 0.5 gives none. A forced item is used as given.
        if (m_itemsEnabled.Length > 0 && forceItem == Item.None)
        {
            float chanceItem = (float)m_randControlTarget.NextDouble();
            float chanceThreshold = GetChanceItem();

            int itemIndex = m_randControlTarget.Next(itemsEnabled.Count);
            gemItem = chanceItem < GetChanceItem() ? itemsEnabled[itemIndex] : Item.None;
        }
        else
        {
            gemItem = forceItem;
        }

        // Sticker or key bubbles need item-free targets, a place with a block below, and a bubble
        // count under the cap. Each kind also has its own per-match spawn cap.
        if (m_stickersEnabled && gemItem == Item.None && m_targetPlace != null && m_targetPlace.m_blockDown != null)
        {
            int countBubbles = GetBubblesCount();
            if (countBubbles < PlayerProfile.gameData.gameVars.maxBubblesCount)
            {
                if (ControlBoard.m_spawnedStickers < PlayerProfile.gameData.gameVars.maxStickersPerMatch)
                {
                    float chanceSticker = (float)m_randControlTarget.NextDouble();

                    if (chanceSticker < PlayerProfile.gameData.gameVars.chanceSticker)
                    {
                        EnableBubble(false);
                    }
                }

                // The key roll happens only when the sticker roll did not already create a bubble.
                // EnableBubble(false) can fail and leave m_isBubble false.
                if (!m_isBubble && ControlBoard.m_spawnedKeys < PlayerProfile.gameData.gameVars.maxKeysPerMatch)
                {
                    float chanceKey = (float)m_randControlTarget.NextDouble();

                    if (chanceKey < PlayerProfile.gameData.gameVars.chanceKey)
                    {
                        EnableBubble(true);
                    }                    
                }
            }
        }

        // A stone needs the stone cap not yet reached, no bubble, no item and a block below.
        int countStones = GetStonesCount();
        if (countStones < PlayerProfile.gameData.gameVars.maxStonesCount)
        {
            if (!m_isStone && !m_isBubble && m_stonesEnabled && gemItem == Item.None && m_targetPlace != null && m_targetPlace.m_blockDown != null)
            {
                float chanceStone = (float)m_randControlTarget.NextDouble();
                if (chanceStone < PlayerProfile.gameData.gameVars.chanceStone)
                {
                    EnableStone();
                }
            }
        }

        // A flower is rolled last and is skipped when the target is already a stone or a bubble.
        int countFlowers = GetFlowersCount();
        if (countFlowers < PlayerProfile.gameData.gameVars.maxFlowersCount)
        {
            if (!m_isFlower && !m_isStone && !m_isBubble && m_flowerEnabled && gemItem == Item.None && m_targetPlace != null && m_targetPlace.m_blockDown != null)
            {
                float chanceFlower = (float)m_randControlTarget.NextDouble();
                if(chanceFlower < PlayerProfile.gameData.gameVars.chanceFlower)
                {
                    EnableFlower();
                }
            }
        }        

		// The stored gem always gets value 1; special kinds still report value 0 through GetGem.
		m_gem = new Gem(1, gemColor, gemItem);

        // Glow is only requested when an item actually spawned and the caller asked for a
        // highlight.
        bool itemNeedsHighlight = (gemItem != Item.None && itemHighlight);
        SetItem(gemItem, 0.0f, itemNeedsHighlight);
        
		// Flowers keep the main body hidden; EnableFlower already turned it off.
		if(!m_isFlower)
        {
            m_visual.gameObject.SetActive(true);
        }

        if (GameColors.instance != null && m_visual != null) {
			UnhideTarget();
			SetVisualColor(GetGem().m_color);
		}

        // Snow that survived the reset (no earthquake death) is shown again, because hidden state
        // carries across lives.
        if(IsHiddenValue() && !m_visualSnow.gameObject.activeSelf)
        {
            m_visualSnow.gameObject.SetActive(true);
        }
    }
	
	/// <summary>
	/// With a positive timer, the change is deferred through the ChangingItem state. UpdateState
	/// later calls this again with timer 0 and fallOutBoard true, so the old item is dropped
	/// instead of destroyed.
	/// </summary>
	public virtual void SetItem(Item item, float timer = 0, bool useGlow = false, bool fallOutBoard = false) {
		if (timer > 0)
        {
			m_nextItem = item;
			m_timerToChangeItem = timer;
            EnterState(State.ChangingItem);
		}
        else
        {
            m_visualCycle.gameObject.SetActive(false);
            m_visualJelly.gameObject.SetActive(false);
			if (m_item != null) {
				// Normally the old item's GameObject is destroyed; with fallOutBoard it is dropped
				// with no player.
				if(!fallOutBoard)
				{
					Destroy(m_item.gameObject);
				}
				else
				{
					m_item.DropItem(null);
				}
                m_item = null;
			}
			// Rebuilds the gem with the same value and colour and only the item changed.
			m_gem = new Gem(m_gem.m_value, m_gem.m_color, item);
            if (item != Item.None)
            {
                // Cycle and Bounce use built-in visuals instead of a prefab, and stay off while
                // snow hides the value; ResetSnow turns them back on.
                if (item == Item.Cycle && !IsHiddenValue())
                {
                    m_visualCycle.gameObject.SetActive(true);
                }
                else if (item == Item.Bounce && !IsHiddenValue())
                {
                    m_visualJelly.gameObject.SetActive(true);
                }
                else
                {
                    // Other items come from a prefab. It is parented to the target, scaled by
                    // 3.333 and placed at z -0.5 over the target's x and y.
                    m_item = Instantiate(ManagerGame.instance.GetItemPrefab(item)).GetComponent<ControlItem>();
                    m_item.transform.parent = this.transform;
                    m_item.transform.localScale = Vector3.one * 3.333f;
                    m_item.transform.position = new Vector3(transform.position.x, transform.position.y, -0.5f);
                    m_item.Init(this);

                    if (useGlow)
                    {
                        m_item.ToggleGlow(true);
                    }
                    // Items spawned under snow start hidden; Update shows them again only when the
                    // single player alone hid this target.
                    if (IsHiddenValue())
                    {
                        m_item.HideItem();
                    }
                }
            }
        }
    }
	
	/// <summary>
	/// Only the stored colour changes. A swap-board colour or cycle colour reported by GetGem still
	/// takes precedence.
	/// </summary>
	public virtual void ChangeColor(GameColor newColor) {
		m_gem.m_color = newColor;
		SetVisualColor(newColor);
	}
	
	public virtual void ChangeValue(int newValue) {
		m_gem.m_value = newValue;
	}
	
	public virtual void HideTarget() {
		if (m_visual != null) {
			m_visual.gameObject.SetActive(false);
		}
	}
	
	/// <summary>
	/// Flowers keep the main body hidden even when the target is unhidden.
	/// </summary>
	public virtual void UnhideTarget() {
		if (m_visual != null && !m_isFlower) {
			m_visual.gameObject.SetActive(true);
		}
	}

    public virtual bool IsFlower()
    {
        return m_isFlower;
    }
    public virtual bool IsStone()
    {
        return m_isStone;
    }
    public virtual bool IsBubble()
    {
        return m_isBubble;
    }

    /// <summary>
    /// Turns the target into a flower: the body, cycle and jelly visuals go off and any spawned
    /// item is removed. The item field of m_gem is not changed here.
    /// </summary>
    public virtual void EnableFlower()
    {
        m_isFlower = true;
        m_visualFlower.gameObject.SetActive(true);
        m_visualCycle.gameObject.SetActive(false);
        m_visualJelly.gameObject.SetActive(false);
        m_visual.gameObject.SetActive(false);
        if (m_item != null)
        {
            m_item.Die(null);
            Destroy(m_item);
            m_item = null;
        }
    }

    public virtual void DisableFlower()
    {
        m_isFlower = false;
        m_visual.gameObject.SetActive(true);
        m_visualFlower.gameObject.SetActive(false);
    }

    public virtual void EnableStone()
    {
        m_isStone = true;
        m_visualStone.gameObject.SetActive(true);
        // UnityEngine.Random is used here, not the seeded generator, so the stone's rotation (0,
        // 90, 180 or 270 degrees) does not follow the board seed.
        float randRot = Random.Range(0, 4) * 90.0f;
        m_visualStone.transform.rotation = Quaternion.Euler(-90.0f, randRot, 0.0f);
        m_visualCycle.gameObject.SetActive(false);
        m_visualJelly.gameObject.SetActive(false);
        if (m_item != null)
        {
            m_item.Die(null);
            Destroy(m_item);
            m_item = null;
        }
    }

    public virtual void DisableStone()
    {
        m_isStone = false;
        m_visualStone.gameObject.SetActive(false);
    }

    /// <summary>
    /// Key bubbles always succeed and raise the per-match key count. Sticker bubbles ask the
    /// collection for a sticker index; a negative index undoes the flag and returns false without
    /// counting. The counts raised here are what the per-match caps in InitTarget check.
    /// </summary>
    public virtual bool EnableBubble(bool isKey)
    {
        m_isBubble = true;

        if (isKey)
        {
            ++ControlBoard.m_spawnedKeys;
            m_bubbleIsKey = true;
            m_bubbleStickerIndex = -1;
        }
        else
        {
            int stickerIdx = PlayerProfile.gameData.collection.GetRandomStickerIndex(m_randControlTarget);
            if (stickerIdx < 0)
            {
                m_isBubble = false;
                return false;
            }

            ++ControlBoard.m_spawnedStickers;
            m_bubbleStickerIndex = stickerIdx;
            m_bubbleIsKey = false;
        }

        m_visualBubble.gameObject.SetActive(true);
        // Key bubbles keep index -1, so the index decides which inner visual is shown.
        if (m_bubbleStickerIndex >= 0)
        {
            m_visualBubbleSticker.gameObject.SetActive(true);
            m_visualBubbleKey.gameObject.SetActive(false);
        }
        else
        {
            m_visualBubbleKey.gameObject.SetActive(true);
            m_visualBubbleSticker.gameObject.SetActive(false);
        }
        m_visualCycle.gameObject.SetActive(false);
        m_visualJelly.gameObject.SetActive(false);
        if (m_item != null)
        {

			m_item.Die(null);
			Destroy(m_item);
			m_item = null;
        }

        return true;
    }

    /// <summary>
    /// Clears all bubble data and hides the bubble visual; m_visualBubbleSticker and
    /// m_visualBubbleKey keep their own active state.
    /// </summary>
    public virtual void DisableBubble()
    {
        m_isBubble = false;
        m_bubbleStickerIndex = -1;
        m_bubbleIsKey = false;
        m_visualBubble.gameObject.SetActive(false);
    }

    public virtual bool IsFrozen()
    {
        return m_frozenByPlayer != null;
    }

    /// <summary>
    /// Returns the freezing player, null if not frozen, and passes out the turn counter recorded by
    /// FreezeTarget.
    /// </summary>
    public virtual ControlPlayer IsFrozenBy(out int frozenPlayerTurnCounter)
    {
        frozenPlayerTurnCounter = m_frozenPlayerTurnCounter;
        return m_frozenByPlayer;
    }

    /// <summary>
    /// Only live, unfrozen, ordinary targets can freeze. The freezer is stored at once, so IsFrozen
    /// is already true during the delay, while the ice visual appears only after timeToFreeze.
    /// </summary>
    public void FreezeTarget(ControlPlayer ctrlPlayer, int playerTurnCounter, float timeToFreeze)
    {
        if (IsTargetAlive() && m_frozenByPlayer == null && !m_isStone && !m_isBubble && !m_isFlower)
        {
            m_timerToActivateEffect = timeToFreeze;
            m_stateEffect = TargetEffect.Ice;
            EnterState(State.ActivatingEffect);
            m_frozenByPlayer = ctrlPlayer;
            m_frozenPlayerTurnCounter = playerTurnCounter;
        }
    }

    /// <summary>
    /// A timer of 0 or less removes the ice without particles or sound; a positive timer waits,
    /// then plays the FX. Either way the freeze clears 0.5 s after DeactivateEffect runs.
    /// </summary>
    public void UnfreezeTarget(float timer)
    {        
        if (m_frozenByPlayer != null)
        {            
            if (timer <= 0)
            {
                DeactivateEffect(TargetEffect.Ice, false);
            }
            else
            {
                m_timerToDeactivateEffect = timer;
                m_stateEffect = TargetEffect.Ice;
                EnterState(State.DeactivatingEffect);
            }
        }
    }

    /// <summary>
    /// Clears the freezer and hides the ice with no FX; IsFrozen turns false right here.
    /// </summary>
    private void ResetFreeze()
    {
        if (m_frozenByPlayer != null)
        {
            m_frozenByPlayer = null;
            m_visualFrozen.gameObject.SetActive(false);
        }
    }

    public virtual bool IsHiddenValue()
    {
        return m_hiddenByPlayer != null;
    }

    public virtual ControlPlayer IsHiddenBy(out int hiddenPlayerTurnCounter)
    {
        hiddenPlayerTurnCounter = m_hiddenPlayerTurnCounter;
        return m_hiddenByPlayer;
    }

    /// <summary>
    /// The first hider is stored, and a second is queued in the single next slot; a third call
    /// overwrites that slot. The snow visual appears after timeToSnow for a live target, or at once
    /// otherwise.
    /// </summary>
    public void TurnToSnow(ControlPlayer ctrlPlayer, int playerTurnCounter, float timeToSnow)
    {
        if (m_hiddenByPlayer == null)
        {
            m_hiddenByPlayer = ctrlPlayer;
            m_hiddenPlayerTurnCounter = playerTurnCounter;
        }
        else
        {
            m_hiddenByPlayerNext = ctrlPlayer;
            m_hiddenPlayerTurnCounterNext = playerTurnCounter;
        }
        if (IsTargetAlive() && timeToSnow > 0)
        {
            m_timerToActivateEffect = timeToSnow;
            m_stateEffect = TargetEffect.Snow;
            EnterState(State.ActivatingEffect);
        }
        else
        {
            ActivateEffect(TargetEffect.Snow);
        }
    }

    /// <summary>
    /// When a second hider is queued, it is promoted and the snow stays; only the last hider's
    /// removal starts the deactivation.
    /// </summary>
    public void UnturnToSnow(float timer)
    {
        if (m_hiddenByPlayerNext != null) {
            m_hiddenByPlayer = m_hiddenByPlayerNext;
            m_hiddenByPlayerNext = null;
            m_hiddenPlayerTurnCounter = m_hiddenPlayerTurnCounterNext;
            m_hiddenPlayerTurnCounterNext = -1;
            return;
        }

        if (timer <= 0)
        {
            DeactivateEffect(TargetEffect.Snow, false);
        }
        else
        {
            m_timerToDeactivateEffect = timer;
            m_stateEffect = TargetEffect.Snow;
            EnterState(State.DeactivatingEffect);
        }
    }    

    /// <summary>
    /// Restores the cycle or jelly visual that SetItem suppressed under snow, and unhides any
    /// spawned item.
    /// </summary>
    private void ResetSnow()
    {
             
        m_hiddenByPlayer = null;
        m_hiddenPlayerTurnCounter = -1;
        m_visualSnow.gameObject.SetActive(false);
        if (m_item != null)
        {
			m_item.UnhideItem();
        }
        if (m_gem.m_item == Item.Cycle) {
            m_visualCycle.gameObject.SetActive(true);
        } else if (m_gem.m_item == Item.Bounce) {
            m_visualJelly.gameObject.SetActive(true);
        }
    }

    public bool IsSmoke()
    {
        return m_smokedByPlayer != null;
    }

    public virtual ControlPlayer IsSmokedBy(out int smokedByPlayerTurnCounter)
    {
        smokedByPlayerTurnCounter = m_smokedPlayerTurnCounter;
        return m_smokedByPlayer;
    }

    /// <summary>
    /// The Collider2D is disabled at once, so the target stops taking physics hits during the
    /// activation delay. SetVisualColor shows the smoke visual only after activation finishes,
    /// because it checks that m_stateEffect is no longer Smoke.
    /// </summary>
    public void TurnToSmoke(ControlPlayer player, int playerTurnCounter, float timeToSmoke)
    {
        if (IsTargetAlive())
        {
            m_smokedByPlayer = player;
            GetComponent<Collider2D>().enabled = false;
            ManagerSounds.Play("Target smoke", 0, 1.0f, 0, 1, -1);
            m_smokedPlayerTurnCounter = playerTurnCounter;
            m_timerToActivateEffect = timeToSmoke;
            m_stateEffect = TargetEffect.Smoke;
            EnterState(State.ActivatingEffect);
        }
    }

    /// <summary>
    /// A timer of 0 or less resets at once with no FX. A positive timer goes through
    /// DeactivateEffect, which delays the reset by another 0.5 s.
    /// </summary>
    public void UnturnToSmoke(float timer)
    {
        if (timer <= 0)
        {            
            ResetSmoke();
        }
        else
        {
            m_timerToDeactivateEffect = timer;
            m_stateEffect = TargetEffect.Smoke;
            EnterState(State.DeactivatingEffect);
        }
    }

    private void ResetSmoke()
    {
        GetComponent<Collider2D>().enabled = true;
        m_smokedByPlayer = null;
        m_smokedPlayerTurnCounter = -1;
    }

    public bool IsHolyWater()
    {
        return m_holyWaterByPlayer != null;
    }

    /// <summary>
    /// Stores the player at once so IsHolyWater is true immediately; the water visual and sound
    /// come after the timer.
    /// </summary>
    public void TurnToHolyWater(ControlPlayer player, float timer)
    {
        if (IsTargetAlive())
        {
            m_holyWaterByPlayer = player;
            m_timerToActivateEffect = timer;
            m_stateEffect = TargetEffect.HolyWater;
            EnterState(State.ActivatingEffect);
        }
    }

    public void UnturnToHolyWater(float timer)
    {
        if (timer <= 0)
        {
            ResetHolyWater();
        }
        else
        {
            m_timerToDeactivateEffect = timer;
            m_stateEffect = TargetEffect.HolyWater;
            EnterState(State.DeactivatingEffect);
        }
    }

    /// <summary>
    /// Clears the holy-water owner and hides the water visual if one is assigned.
    /// </summary>
    private void ResetHolyWater()
    {
        m_holyWaterByPlayer = null;
        if (m_visualWater)
        {
            m_visualWater.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Records start and end positions and enters Moving; UpdateState performs the motion. It also
    /// clears any curve, so the curved overload must set its curve after this call.
    /// </summary>
    public void MoveTarget(Vector3 targetPosition, float movementDuration = m_defaultMoveDuration, float zDepth = 0)
    {
        m_moveAmount = 0;
        m_moveDuration = movementDuration;
        m_moveStartPos = this.transform.position;
        m_moveTargetPos = targetPosition;
        m_moveZDepth = zDepth;
        m_moveCurve = Vector3.zero;
        EnterState(State.Moving);
    }

    /// <summary>
    /// Calls the straight overload first, because that overload resets m_moveCurve to zero, and
    /// then sets the curve.
    /// </summary>
    public void MoveTarget(Vector3 targetPosition, Vector3 moveCurve, float curveMagnitude = 5.0f, float movementDuration = m_defaultMoveDuration, float zDepth = 0)
    {
        MoveTarget(targetPosition, movementDuration, zDepth);
        m_moveCurve = moveCurve;
        m_moveCurveMagnitude = curveMagnitude;
    }

    /// <summary>
    /// Chaining needs an ordinary, unfrozen, unsmoked target. CanBeTaken is looser, so bubbles and
    /// flowers join a chain but never extend it.
    /// </summary>
    public bool CanDoChain()
    {
        return !IsFrozen() && !IsStone() && !IsBubble() && !IsSmoke() && !IsFlower();
    }

    public bool CanApplyPower(PowerType p) {
        return !IsFrozen() && !IsStone() && !IsBubble() && !IsSmoke() && !IsFlower();
    }

	public virtual bool CanBeTaken() {
		return !IsFrozen() && !IsStone() && !IsSmoke();
	}
	
	/// <summary>
	/// Smoke, stone and ice make a target indestructible; bubbles and flowers are not excluded.
	/// </summary>
	public override bool IsDestructible() {
		return !IsSmoke() && !IsStone() && m_frozenByPlayer == null;
	}
	
	/// <summary>
	/// Frozen targets, stones and Bounce items make arrows bounce.
	/// </summary>
	public override bool ArrowBounce() {
		return IsFrozen() || IsStone() || m_gem.m_item == Item.Bounce;
	}
	
	/// <summary>
	/// Arrows pass through bubbles, smoke and flowers. Flowers also report ghosting below.
	/// </summary>
	public override bool ArrowPierce(ControlPlayer ctrlPlayer) {
		return IsBubble() || IsSmoke() || m_isFlower;
	}

    public override bool ArrowGhosting()
    {
        return m_isFlower;
    }

    public void RemoveFromTargetsToShake(ControlTarget ctrlTarget)
    {
        m_targetsToShake.Remove(ctrlTarget);
    }

    private void ClearTargetsToShake()
    {
        m_targetsToShake.Clear();
    }

    /// <summary>
    /// Walks up the column through m_blockUp and collects each target found, skipping duplicates.
    /// It starts from an empty list.
    /// </summary>
    private void PopulateTargetsToShake(){
        m_targetsToShake.Clear();
        TargetPlaceGame tgtIter = m_targetPlace != null ? (TargetPlaceGame)m_targetPlace.m_blockUp : null;
        while (tgtIter != null)
        {
            if (tgtIter.m_ctrlTarget != null && !m_targetsToShake.Contains(tgtIter.m_ctrlTarget))
            {
                m_targetsToShake.Add(tgtIter.m_ctrlTarget);
            }
            tgtIter = (TargetPlaceGame)tgtIter.m_blockUp;
        }
    }

    /// <summary>
    /// Stops any current shake and rebuilds the list of targets above.
    /// </summary>
    public void RepopulateTargetsToShake()
    {
        m_shakeAmount = 0;
        PopulateTargetsToShake();
    }
    

    /// <summary>
    /// Breadth-first search from this target over the four neighbours of each place. Neighbours
    /// join when their reported colour equals this target's colour, or when they are Cycle items
    /// and countCycle is set. Each enqueued neighbour gets depth = parent depth + 1. If the start
    /// cannot chain, the result holds at most itself.
    /// </summary>
    public List<ControlTarget> GetBreadthFirstChain(bool countCycle = false)
    {
        Gem gem = GetGem();

        List<ControlTarget> chain = new List<ControlTarget>();
        Queue<ControlTarget> queue = new Queue<ControlTarget>();
        queue.Enqueue(this);

        ControlTarget ctrlTarget = null;

        this.m_depth = 0;

		while (queue.Count > 0) {
            ctrlTarget = queue.Dequeue();
			// A target can be enqueued more than once before it is processed; later copies are
			// skipped here.
			if (chain.Contains(ctrlTarget)) {
			}
            else {
				// Only the starting target can fail this check, because neighbours are enqueued
				// only when they can be taken.
				if (ctrlTarget.CanBeTaken())
                {
					chain.Add(ctrlTarget);
				}
                // A target without a place has no neighbours to expand.
                if (ctrlTarget.m_targetPlace == null)
                {
				} else if (ctrlTarget.CanDoChain())
                {
					for (int n = 0; n < 4; n++) {
						TargetPlaceGame n_tp = (TargetPlaceGame)(ctrlTarget.m_targetPlace.m_neighbours[n]);
						if (n_tp != null && n_tp.m_ctrlTarget != null && !chain.Contains(n_tp.m_ctrlTarget)) {
							Gem n_gem = n_tp.m_ctrlTarget.GetGem();
							if (gem.m_color == n_gem.m_color || (countCycle && n_gem.m_item == Item.Cycle)) {
								if (n_tp.m_ctrlTarget.CanBeTaken() && n_tp.m_ctrlTarget.CanDoChain()) {
                                    n_tp.m_ctrlTarget.m_depth = ctrlTarget.m_depth + 1;
                                    queue.Enqueue(n_tp.m_ctrlTarget);
								}
							}
						}
					}
				}
			}
		}

		return chain;
	}
	
	/// <summary>
	/// Collects every live target reporting the same colour as this one, this target included, and
	/// ranks them by distance.
	/// </summary>
	public List<ControlTarget> GetAllTargetsFromMyColor()
	{
		List<ControlTarget> targets = new List<ControlTarget>();
		
		foreach(ControlTarget target in m_allTargets)
		{
			if(target.IsTargetAlive() && target.GetGem().m_color == this.GetGem().m_color)
			{
				targets.Add(target);
			}
		}

		// Sorted by distance from this target, and each depth is set to its rank. For example,
		// this target gets depth 0, and the nearest other target gets depth 1.
		targets = targets.OrderBy(x => (transform.position - x.transform.position).magnitude).ToList();
		for(int i = 0; i < targets.Count; ++i)
		{
			targets[i].m_depth = i;
		}
		
		return targets;
	}
	
    /// <summary>
    /// Sets the bomb flag, then dies as a single target: with isRecursing true, no chain is
    /// searched.
    /// </summary>
    public void ExplodeByBomb(ControlPlayer ctrlPlayer)
    {
        m_isKilledByBomb = true;
        this.Die(ctrlPlayer, true);
    }

	private ControlPlayer m_killedByPlayer;
    private ControlPlayer m_frozenByPlayer;
    private ControlPlayer m_hiddenByPlayer;
    private ControlPlayer m_hiddenByPlayerNext;
    private ControlPlayer m_smokedByPlayer;
    private ControlPlayer m_holyWaterByPlayer;

    private bool m_isKilledByBomb = false;
	/// <summary>
	/// Targets without a place are ignored. A call with a player and isRecursing false runs the
	/// chain: every chained target dies after depth * 0.2 s, so depth 3 resolves after 0.6 s.
	/// Otherwise only this target enters Dying, and the killer is recorded when a player is given.
	/// </summary>
	public override void Die(ControlPlayer ctrlPlayer = null, bool isRecursing = false) {
        if (m_targetPlace == null)
        {
            return;
        }

        if(m_gem.m_item == Item.Cycle)
        {
            // Writes the current cycle colour into the stored gem, so the colour shown and scored
            // while dying no longer changes.
            SetGemColor(GetGem().m_color);
        }

        // Non-chaining targets (ice, stone, bubble, smoke, flower) give no gem, which skips the
        // points payout in UpdateState.
        Gem giveGem = CanDoChain() ? GetGem() : null;

        if (isRecursing || ctrlPlayer == null)
        {
            if(ctrlPlayer != null)
            {
                m_killedByPlayer = ctrlPlayer;
                m_giveGem = giveGem;
            }
            EnterState(State.Dying);
        }
        else {
            float chainDuration = 0.2f;

            List<ControlTarget> chainTargets = GetBreadthFirstChain();
            // The first pass builds every shake list while all chained targets still sit in their
            // places. Entering Dying detaches a target from its place.
            foreach (ControlTarget t in chainTargets) {
                t.PopulateTargetsToShake();
            }
            foreach (ControlTarget t in chainTargets) {
                t.m_timerToDie = t.m_depth * chainDuration;
                t.Die(ctrlPlayer, true);
            }
        }
    }

	/// <summary>
	/// On a death, the explosion plays at most once per life. A stone, bubble or flower uses its
	/// own particle prefab when assigned; otherwise the shared explosion is tinted with the gem
	/// colour's material.
	/// </summary>
	public override void DoHitFX(bool isDying, Vector3 hitPos, Vector3 hitNormal) {
        if (isDying)
        {
            if (m_didHitFX)
            {
                return;
            }
            m_didHitFX = true;
        }

        // Every call rumbles the camera, whether dying or not.
        CameraMan.DoRumbleHF(m_defaultMoveDuration);
		
		if(isDying)
		{
			if(m_prefabExplodeFX)
			{
				HideTarget();
                GameObject fx = null;
                bool isCustomizedTFX = false;
                if (m_isStone && m_stoneParticles)
                {
                    fx = ManagerGame.InstantiateFX(m_stoneParticles, hitPos, Quaternion.LookRotation(Vector3.forward)).gameObject;
                    ManagerSounds.Play("Stone break", 0, 1.0f, 0, 1, -1); 
                }
                else if(m_isBubble && m_bubbleParticles)
                {
                    fx = ManagerGame.InstantiateFX(m_bubbleParticles.transform, hitPos, Quaternion.identity).gameObject;
                }
                else if(m_isFlower && m_flowerParticles)
                {
                    fx = ManagerGame.InstantiateFX(m_flowerParticles, hitPos, Quaternion.LookRotation(Vector3.forward)).gameObject;
                    ManagerSounds.Play("Flower break", 0, 1.0f, 0, 1, -1);
                }
                else
                {
                    fx = ManagerGame.InstantiateFX(m_prefabExplodeFX.transform, hitPos, Quaternion.identity).gameObject;
                    isCustomizedTFX = true;
                }

                if (fx != null)
				{
					ParticleSystem particle = fx.GetComponent<ParticleSystem>();
					if(particle)
                    {
                        particle.Stop();
                        particle.Clear();
                        // The particle system is restarted with a seed from the FX generator, so
                        // explosions vary but repeat for the same seed.
                        particle.randomSeed = (uint)m_randFX.Next();
                        particle.Play();
                    }
                    if (isCustomizedTFX)
                    {
                        // The colour index is clamped to the last material, so colours beyond the
                        // array fall back to the final entry.
                        fx.GetComponent<Renderer>().material = GameColors.instance.m_colorMaterials[Mathf.Min(GameColors.instance.m_colorMaterials.Length - 1, (int)m_gem.m_color)];
                    }
                    // The FX object lives for the particle system's main duration, or 2 s without
                    // one.
                    Destroy(fx, particle != null ? particle.main.duration : 2.0f);
				}
			}
		}
	}
	
	/// <summary>
	/// First swaps the place links both ways, so each place points at its new occupant. Then both
	/// targets move toward the other's current position, since MoveTarget only records positions
	/// and neither has moved yet.
	/// </summary>
	public void SwapPosition(ControlTarget other, float moveDuration = m_defaultMoveDuration, float timeToMove = 0.0f, bool curved = false){
		TargetPlaceGame tmp = other.m_targetPlace;
		m_targetPlace.m_ctrlTarget = other;
		other.m_targetPlace = m_targetPlace;
		m_targetPlace = tmp;
		m_targetPlace.m_ctrlTarget = this;
		other.m_timeToMove = timeToMove;
		m_timeToMove = timeToMove;

		if (!curved) {

			this.MoveTarget(other.transform.position, moveDuration, m_depth * -1);
			other.MoveTarget(this.transform.position, moveDuration, other.m_depth * -1);

		} else {

			// The curve direction is perpendicular to the line between the two targets in the XY
			// plane. The two targets get opposite signs, so their paths bow apart instead of
			// crossing.
			Vector3 dir = (this.transform.position - other.transform.position).normalized;
			Vector3 curveVector = Vector3.Cross(Vector3.forward, dir);
			curveVector.z = 0;
			
			this.MoveTarget(other.transform.position, curveVector, 5.0f, moveDuration, m_depth * -1);
			other.MoveTarget(this.transform.position, curveVector * -1, 5.0f, moveDuration, other.m_depth * -1);
		}
	}
	
	public State GetState()
	{
		return m_state;
	}
	
	/// <summary>
	/// Every case only breaks, so leaving a state has no side effect today.
	/// </summary>
	void LeaveState(State nextState) {
		switch(m_state) {
		case State.Falling:
			break;
		case State.Idle:
			break;
		case State.Dying:
			break;
		}
	}
	
    public void SetGemPoints(int points, int holywaterPoints)
    {
        m_gemGiveAmount = points;
        m_gemHolyWaterGiveAmount = holywaterPoints;
    }

	/// <summary>
	/// Switches state and runs entry actions. Falling resets speed and sets the start delay; Dying
	/// detaches the target from the board.
	/// </summary>
	public void EnterState(State nextState)
    {
        State oldState = m_state;
        LeaveState(nextState);
		m_state = nextState;
        switch (m_state)
        {
            case State.Falling:
                {
                    m_fallSpeed = 0.0f;
					// Example: a place of height 4 not falling out of the board waits 4 * 0.05 =
					// 0.2 s before dropping.
					m_fallOutOfBoard = (m_targetPlace != null && m_targetPlace.FallOutOfBoard());
                    m_timerToFall = m_targetPlace != null ? (m_fallOutOfBoard ? 0 : 0.05f * m_targetPlace.m_height) : 0;
                }
                break;
            case State.Idle:
                break;
            case State.Dying:
                {

                    // Adds the targets above to the existing shake list, keeping entries gathered
                    // by PopulateTargetsToShake. It then clears the place's link, hands the place
                    // to any item and records the target in m_recycleTargets.
                    TargetPlaceGame tgtIter = (TargetPlaceGame)m_targetPlace.m_blockUp;

                    m_targetPlace.m_ctrlTarget = null;

                    while (tgtIter != null)
                    {
                        if (tgtIter.m_ctrlTarget != null && !m_targetsToShake.Contains(tgtIter.m_ctrlTarget))
                        {
                            m_targetsToShake.Add(tgtIter.m_ctrlTarget);
                        }
                        tgtIter = (TargetPlaceGame)tgtIter.m_blockUp;
                    }
                    if (m_item != null)
                    {
                        m_item.m_targetPlace = m_targetPlace;
                    }
                    if (m_targetPlace != null)
                    {
                        if (m_targetPlace.m_ctrlTarget == this)
                        {
                            m_targetPlace.m_ctrlTarget = null;
                        }
                        m_targetPlace = null;
                    }
                    m_recycleTargets.Add(this);
                }
                break;
        }
    }

    public void DoShakeFX()
    {
        m_shakeAmount = 1.0f;
    }

    public void ResetShakeFX()
    {
        m_shakeAmount = 0.0f;
    }

    /// <summary>
    /// Applies the shake offset, then advances the current state. Dying resolves rewards, Falling
    /// drops toward the place, the effect states fire their effect, ChangingItem swaps the item,
    /// and Moving follows the animation curves.
    /// </summary>
    protected virtual void UpdateState(float dt)
    {
        m_updateTime += dt;

        if (m_shakeAmount > 0)
        {
            // Horizontal wobble of 0.2 * m_shakeAmount units at 80 rad/s, about 12.7 Hz. Adding 10
            // * m_uniqueness puts neighbouring targets out of phase.
            m_visual.localPosition = new Vector3(Mathf.Sin(m_updateTime * 80.0f + 10 * m_uniqueness) * 0.2f * m_shakeAmount, m_visual.localPosition.y, m_visual.localPosition.z);
        }
        else
        {
            m_visual.localPosition = new Vector3(0.0f, m_visual.localPosition.y, m_visual.localPosition.z);
        }

        switch (m_state) {
		case State.Idle:
			break;
		case State.Dying:
			// The timer is clamped at 0, and the death resolves on the following frame.
			if (m_timerToDie > 0) {
				m_timerToDie -= dt;
				if (m_timerToDie < 0) {
					m_timerToDie = 0;
				}
			}
			else {
                // Targets that were above this one shake as it disappears.
                foreach (ControlTarget t in m_targetsToShake)
                {
                    t.DoShakeFX();
                }
				m_timerToDie = 0;
				DoHitFX(true, transform.position, Vector3.zero);
				
				
                // Points are paid only when Die stored both a gem and a killer. If the killer's
                // opponent has a true flag at this colour index from GetDeadColors, the plume path
                // is skipped.
                if (m_giveGem != null && m_killedByPlayer != null)
                {
                    bool colorIsDead = true;
					int colorIndex = (int)(GetGem().m_color);

                    if (m_killedByPlayer.m_opponentPlayer != null)
                    {
                        PlayerScore opponentScore = m_killedByPlayer.m_opponentPlayer.m_score;
                        bool[] deadPlayerColors = new bool[4] { false, false, false, false };

                        if (opponentScore != null)
                        {
                            opponentScore.GetDeadColors(out deadPlayerColors, false);
                        }
                        if (deadPlayerColors[colorIndex])
                        {
							colorIsDead = false;
                        }
                    }
                    
                    //only give points to the player that the target has the gem color
					if (m_gemGiveAmount > 0 && colorIsDead)
					{
						ManagerGame.instance.m_managerHUD.CreatePointsPlumeFX(transform.position, m_gemGiveAmount, m_giveGem.m_color);
						ManagerGame.instance.m_managerHUD.CreateTargetPlumeFX(transform.position, m_killedByPlayer, m_giveGem, m_gemGiveAmount, m_gemHolyWaterGiveAmount);
					}
					else if (m_gemHolyWaterGiveAmount > 0)
					{
						// Without the plume path but with holy-water points, the killer's bar
						// gains m_gemGiveAmount and the opponent's bar loses
						// m_gemHolyWaterGiveAmount.
						ManagerGame.instance.m_managerHUD.UpdateScoreBarsWithPlume(m_killedByPlayer, m_gemGiveAmount, m_giveGem.m_color);
						ManagerGame.instance.m_managerHUD.UpdateScoreBarsWithPlume(m_killedByPlayer.m_opponentPlayer, -m_gemHolyWaterGiveAmount, m_giveGem.m_color);
					}
                    // Zeroed so a recycled target never pays out twice.
                    m_gemGiveAmount = 0;
                    m_gemHolyWaterGiveAmount = 0;
                }
				// A bubble that died without a killer is credited to the current player and marked
				// as collected locally for its plume FX.
				if(m_isBubble) {
                    ManagerSounds.Play("Bubble collect", 0, 1.0f, 0, 1, -1);

					bool localPlayerCollectBubble = false;
                    
					if(m_killedByPlayer == null){
						m_killedByPlayer = ManagerGame.instance.GetCurrPlayer();
						localPlayerCollectBubble = true;
					}

					if(m_killedByPlayer != null)
					{
                        // Key bubbles pass sticker index -1 to the plume FX and add a key to the
                        // player; sticker bubbles pass their sticker index and add that sticker.
                        if (m_bubbleIsKey)
                        {
                            if (m_bubbleKeyPlumeFXPrefab)
                            {
                                Transform fx = ManagerGame.InstantiateFX(m_bubbleKeyPlumeFXPrefab, transform.position, Quaternion.Euler(0, 0, 0));
                                // The plume is scaled to one plus the target's scale on each axis.
                                fx.localScale = new Vector3((1.0f + transform.localScale.x), (1.0f + transform.localScale.y), (1.0f + transform.localScale.z));

                                BubblePlumeFX bubbleFX = fx.GetComponent<BubblePlumeFX>();
                                bubbleFX.m_uniqueness = this.m_uniqueness;
                                bubbleFX.Init(localPlayerCollectBubble, -1);
                            }

                            m_killedByPlayer.AddKey();
                            CreateKeyPlumeFX(transform.position);

                        }
                        else
                        {
                            if (m_bubbleStickerPlumeFXPrefab)
                            {
                                Transform fx = ManagerGame.InstantiateFX(m_bubbleStickerPlumeFXPrefab, transform.position, Quaternion.Euler(0, 0, 0));
                                fx.localScale = new Vector3((1.0f + transform.localScale.x), (1.0f + transform.localScale.y), (1.0f + transform.localScale.z));

                                BubblePlumeFX bubbleFX = fx.GetComponent<BubblePlumeFX>();
                                bubbleFX.m_uniqueness = this.m_uniqueness;
                                bubbleFX.Init(localPlayerCollectBubble, m_bubbleStickerIndex);
                            }

                            m_killedByPlayer.AddSticker(m_bubbleStickerIndex);
                            CreateStickerPlumeFX(m_bubbleStickerIndex, transform.position);
                        }
					}
				}
                else if(IsHolyWater())
                {
					if (m_killedByPlayer != null) {
						ManagerSounds.Play("Target heal", 0, 1.0f, 0, 1, -1);
					}
                }
				else if (m_killedByPlayer != null) {
					if (m_killedByPlayer.m_score.GetCurrComboMul() == 1) {
						ManagerSounds.Play("Target hit 1x", 0, 1.0f, 0, 1, -1);
					} else if (m_killedByPlayer.m_score.GetCurrComboMul() == 2) {
						ManagerSounds.Play("Target hit 2x", 0, 1.0f, 0, 1, -1);
					} else {
						ManagerSounds.Play("Target hit 3x", 0, 1.0f, 0, 1, -1);
					}
				}
				
                // An item is dropped for the killer only when there is one; otherwise it stays
                // attached to this deactivated target.
                if (m_item != null && m_killedByPlayer != null)
                {
                    m_item.DropItem(m_killedByPlayer);
                    m_item = null;
                }

                // Dead ends the life. The object is deactivated and waits for InitTarget to be
                // called again.
                this.EnterState(State.Dead);
				this.gameObject.SetActive(false);
			}
			break;
		case State.Falling:
                {
                    if (m_timerToFall > 0)
                    {
                        m_timerToFall -= dt;
                        if (m_timerToFall < 0)
                        {
                            m_timerToFall = 0;
                        }
                    }
                    else
                    {
                        m_shakeAmount = 0;
                        // The fall goal is the place's y, or y = -25 when there is no place or the
                        // target falls out of the board.
                        float z = m_targetPlace == null || m_fallOutOfBoard ? -25 : m_targetPlace.GetPosition().y;
                        if (transform.position.y > z)
                        {
                            // Moving down or up, the target accelerates toward the goal and snaps
                            // to it when the next step would pass it. It then lands in Idle, or
                            // resolves Dying at once when it fell out of the board.
                            float y = transform.position.y - dt * m_fallSpeed;
                            if (y > z)
                            {
                                transform.position = new Vector3(transform.position.x, y, transform.position.z);
                                m_fallSpeed += dt * m_fallAccel;
                                if (m_fallSpeed > m_fallMaxSpeed)
                                {
                                    m_fallSpeed = m_fallMaxSpeed;
                                }
                            }
                            else
                            {
                                y = z;
                                transform.position = new Vector3(transform.position.x, y, transform.position.z);
                                if (m_fallOutOfBoard)
                                {
                                    m_timerToDie = 0;
                                    EnterState(State.Dying);
                                }
                                else
                                {
                                    EnterState(State.Idle);
                                }
                            }
                        }
                        else if (transform.position.y < z)
                        {
                            float y = transform.position.y + dt * m_fallSpeed;
                            if (y < z)
                            {
                                transform.position = new Vector3(transform.position.x, y, transform.position.z);
                                m_fallSpeed += dt * m_fallAccel;
                                if (m_fallSpeed > m_fallMaxSpeed)
                                {
                                    m_fallSpeed = m_fallMaxSpeed;
                                }
                            }
                            else
                            {
                                y = z;
                                transform.position = new Vector3(transform.position.x, y, transform.position.z);
                                if (m_fallOutOfBoard)
                                {
                                    m_timerToDie = 0;
                                    EnterState(State.Dying);
                                }
                                else
                                {
                                    EnterState(State.Idle);
                                }
                            }
                        }
                    }
                }
				break;
            case State.ActivatingEffect:
                {
                    // When the timer runs out, the stored effect is applied and the target returns
                    // to Idle.
                    if (m_timerToActivateEffect >= 0)
                    {
                        m_timerToActivateEffect -= dt;
                        if (m_timerToActivateEffect <= 0)
                        {
                            m_timerToActivateEffect = 0;
                            ActivateEffect(m_stateEffect);
                            m_stateEffect = TargetEffect.None;
                            this.EnterState(State.Idle);
                        }
                    }
                }
                break;
            case State.DeactivatingEffect:
                {
                    if (m_timerToDeactivateEffect >= 0)
                    {
                        m_timerToDeactivateEffect -= dt;
                        if (m_timerToDeactivateEffect <= 0)
                        {
                            m_timerToDeactivateEffect = 0;
                            DeactivateEffect(m_stateEffect);
                            m_stateEffect = TargetEffect.None;
                            this.EnterState(State.Idle);
                        }
                    }
                }
                break;
            case State.ChangingItem:
                {
					// Colour is re-synced each frame during the wait, so a spawned item follows
					// cycle or swap colours. The deferred SetItem passes fallOutBoard true, so the
					// old item is dropped, not destroyed.
					if(m_timerToChangeItem >= 0) {
						m_timerToChangeItem -= dt;
						if(m_timerToChangeItem <= 0) {
							m_timerToChangeItem = 0;
							SetItem(m_nextItem, 0, false, true);
                            CameraMan.DoRumbleHF(10);
                            EnterState(State.Idle);
						}
					}

                    SetGemColor(GetGem().m_color);
                }
                break;
            case State.Moving:
                {
                    // Movement starts only after the m_timeToMove delay, which SwapPosition sets.
                    if (m_timeToMove >= 0)
                    {
                        m_timeToMove -= dt;
                        if (m_timeToMove <= 0)
                        {
                            m_timeToMove = 0;
                            m_moveAmount += dt;
                            // Progress is elapsed time over duration, floored at 0.01 s and
                            // clamped to 1. For example, 0.1 s into a 0.25 s move gives 0.4 before
                            // the curve maps it.
                            float curvePos = m_movementCurve.Evaluate(Mathf.Min(m_moveAmount / Mathf.Max(m_moveDuration, 0.01f), 1.0f));
							float zCurvePos = m_movementZCuve.Evaluate(Mathf.Min(m_moveAmount / Mathf.Max(m_moveDuration, 0.01f), 1.0f));
							float zTopCurvePos = zCurvePos;

							Vector3 targetPos = Vector3.Lerp(m_moveStartPos, m_moveTargetPos, curvePos);

							// Z comes only from the z curve times the depth, not from the start or
							// end positions.
							targetPos.z = zCurvePos * m_moveZDepth;
							// The same z-curve value scales the sideways offset, so a curved move
							// bows out by m_moveCurveMagnitude times the local x scale at the
							// curve's peak.
							targetPos += zTopCurvePos  * m_moveCurve * m_moveCurveMagnitude * transform.localScale.x;

							transform.position = targetPos;
							
							// The move finishes only when m_movementCurve returns 1 or more. It
							// then snaps to the exact goal, rumbles and goes Idle.
							if (curvePos >= 1.0f)
							{
								transform.position = m_moveTargetPos;
                                CameraMan.DoRumbleLF(1);
                                EnterState(State.Idle);
							}
							
						}
					}
                }
				break;
            default:
                break;
        }
    }

    /// <summary>
    /// Shows the visual and plays the sound or particles for an effect whose activation delay has
    /// ended. Snow only turns on its visual.
    /// </summary>
    private void ActivateEffect(TargetEffect effect)
    {
        switch (effect)
        {
            case TargetEffect.HolyWater:
                {
                    ManagerSounds.Play("Target holy water", 0, 1.0f, 0, 1, -1);
                    if (m_visualWater)
                    {
                        m_visualWater.gameObject.SetActive(true);
                    }
                    if (m_waterParticle)
                    {
                        CreateParticleFX(m_waterParticle, 0.65f);
                    }
                }
                break;

            case TargetEffect.Ice:
                {
                    ManagerSounds.Play("Arrow hit ice", 0, 1.0f, 0, 1, -1);
                    if (m_iceParticle)
                    {
                        CreateParticleFX(m_iceParticle, 0.65f);
                    }
                    m_visualFrozen.gameObject.SetActive(true);
                }
                break;

            case TargetEffect.Snow:
                {
                    m_visualSnow.gameObject.SetActive(true);
                }
                break;

            case TargetEffect.Smoke:
                {
                    ManagerSounds.Play("Smoke", 0, 1.0f, 0, 1, -1);
                    if (m_smokeParticle)
                    {
                        CreateParticleFX(m_smokeParticle, 0.65f);
                    }
                }
                break;
        }
    } 

    /// <summary>
    /// Removes an effect. Each reset runs 0.5 s later through ExecDelayed, so IsFrozen, IsSmoke and
    /// IsHolyWater stay true and the smoke collider stays off for that half second. A doFX of false
    /// skips the particles and, for ice and smoke, the sound.
    /// </summary>
    private void DeactivateEffect(TargetEffect effect, bool doFX = true)
    {
        switch (effect)
        {
            case TargetEffect.HolyWater:
                {
                    if (m_waterParticle && doFX)
                    {
                        CreateParticleFX(m_waterParticle, 1.0f);
                    }
                    ManagerGame.instance.ExecDelayed(0.5f, () => {
                        ResetHolyWater();
                    });
                }
                break;

            case TargetEffect.Ice:
                {
                    if (doFX)
                    {
                        if (m_iceParticle)
                        {
                            CreateParticleFX(m_iceParticle, 0.65f);
                        }
                        ManagerSounds.Play("Arrow hit ice", 0, 1.0f, 0, 1, -1);
                    }
                    ManagerGame.instance.ExecDelayed(0.5f, () => {
                        ResetFreeze();
                    });
                    
                }
                break;

            case TargetEffect.Snow:
                {
                    // Snow is only cleared while a hider is still recorded.
                    if (m_hiddenByPlayer != null)
                    {
                        if (m_iceParticle && doFX)
                        {
                            CreateParticleFX(m_iceParticle, 0.65f);
                        }
                        ManagerGame.instance.ExecDelayed(0.5f, () => {
                            ResetSnow();
                        });
                    }
                }
                break;

            case TargetEffect.Smoke:
                {
                    if (m_smokeParticle && doFX)
                    {
                        CreateParticleFX(m_smokeParticle, 1.0f);
                        ManagerSounds.Play("Smoke", 0, 1.0f, 0, 1, -1);
                    }
                    ManagerGame.instance.ExecDelayed(0.5f, () => {
                        ResetSmoke();
                    });
                }
                break;
        }
    }

    /// <summary>
    /// Spawns a particle prefab at the target, restarts every child particle system with an
    /// automatic random seed and scales the object by the given factor. The object is destroyed
    /// after 3 s.
    /// </summary>
    private void CreateParticleFX(Transform prefab, float scale = 1.0f)
    {
        GameObject fx = ManagerGame.InstantiateFX(prefab, this.transform.position, Quaternion.LookRotation(Vector3.forward)).gameObject;
        
        ParticleSystem[] particles = fx.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem particle in particles)
        {
            particle.Stop();
            particle.Clear();
            particle.useAutoRandomSeed = true;
            particle.Play();
        }
        fx.transform.localScale *= scale;
        DestroyObject(fx, 3.0f);   
    }

    private void CreateStickerPlumeFX(int stickerIndex, Vector3 pos)
    {
    }

    private void CreateKeyPlumeFX(Vector3 pos)
    {
        // nothing to do here
    }

	/// <summary>
	/// Runs every frame. It refreshes colours when idle, animates materials, keeps snow opacity and
	/// item visibility in line with the hider, pulses the highlight when combo help is on, and
	/// finally advances the state machine.
	/// </summary>
	protected virtual void Update() {
     
        // The colour is not refreshed in any non-Idle state, including moving, falling and dying.
        if(!IsMoving())
        {
			SetVisualColor(GetGem().m_color);
		}
        
        UpdateMaterialAnimations();

        if(IsHiddenValue())
        {
            // Snow is drawn at 0.65 alpha only when the single player alone hid this target; in
            // that same case a spawned item is shown instead of hidden.
            float secondPlayerAlpha = m_hiddenByPlayer == ManagerGame.instance.m_singlePlayer && m_hiddenByPlayerNext == null ? 0.65f : 1.0f;

            Color snowColor = m_visualSnow.GetComponent<Renderer>().material.color;
            Color newColor = new Color(snowColor.r, snowColor.g, snowColor.b, secondPlayerAlpha);

            m_visualSnow.GetComponent<Renderer>().material.color = newColor;

			if (m_item != null)
			{
				if(m_hiddenByPlayer != ManagerGame.instance.m_singlePlayer || m_hiddenByPlayerNext != null)
				{
					m_item.HideItem();
				}
				else
				{
					m_item.UnhideItem();
				}
			}
        }

        if(g_Globals.m_comboHelpEnabled){
			UpdateHighlight(Time.deltaTime);
		}

		UpdateState(Time.deltaTime);
	}

    /// <summary>
    /// Applies the current colour and advances material animations on demand, outside the normal
    /// Update order.
    /// </summary>
    public void ForceUpdateVisual()
    {
        SetVisualColor(GetGem().m_color);
        UpdateMaterialAnimations();
    }

    /// <summary>
    /// Animates each active overlay: scrolling flower, water and ice textures, the cycle clock
    /// sweep, and pulsing jelly and bubble scales. The pulses use global time plus 10 *
    /// m_uniqueness, so targets are out of phase.
    /// </summary>
    private void UpdateMaterialAnimations()
    {
        if (m_visual != null)
        {
            float deltaTime = Time.deltaTime;
            float currTimeUV = TimeBasedBase.m_timeGlobal + m_uniqueness * 10;

            if (m_visualFlower != null && m_visualFlower.gameObject.activeSelf)
            {
                // Texture offsets grow by deltaTime each frame and are never wrapped back.
                m_matFlowerCore.SetTextureOffset("_MainTex", new Vector2(m_matFlowerCore.mainTextureOffset.x + deltaTime * 1.0f, 0));
            }

            if (m_visualWater != null && m_visualWater.gameObject.activeSelf && !IsFrozen())
            {
                m_matWaterMain.SetTextureOffset("_MainTex", new Vector2(m_matWaterMain.mainTextureOffset.x + deltaTime * -0.25f, 0));
                m_matWaterBubbles.SetTextureOffset("_MainTex", new Vector2(0, m_matWaterBubbles.mainTextureOffset.y + deltaTime * -0.25f));
            }

            if (m_visualCycle != null && m_visualCycle.gameObject.activeSelf)
            {
                if(IsCycleActive())
                {
                    // The clock sweep follows the fractional second, e.g. 0.4 at time 7.4,
                    // matching UpdateCycle's colour step each whole second.
                    m_matCycleClock.SetFloat("_Cut", TimeBasedBase.m_timeGlobal % 1.0f);
                }
            }

            if (m_visualJelly != null && m_visualJelly.gameObject.activeSelf && !IsFrozen())
            {
                // The jelly scale stays in 0.90 to 1.00 on each axis, with a 0.5 s period, and x
                // and y are a quarter cycle apart.
                float scaleX = 0.95f + 0.05f * Mathf.Cos(currTimeUV * Mathf.PI * 4);
                float scaleY = 0.95f + 0.05f * Mathf.Sin(currTimeUV * Mathf.PI * 4);
                m_jellyBody.localScale = new Vector3(scaleX, scaleY, 1f);
            }

            if(m_visualBubble != null && m_visualBubble.gameObject.activeSelf)
            {
                // The bubble scale is 3.3333 times a factor in 0.95 to 1.00, with a 1 s period.
                float scaleX = 3.3333f * (0.975f + 0.025f * Mathf.Cos(currTimeUV * Mathf.PI * 2));
                float scaleY = 3.3333f * (0.975f + 0.025f * Mathf.Sin(currTimeUV * Mathf.PI * 2));
                m_visualBubble.localScale = new Vector3(scaleX, scaleY, 1f);

                if (m_visualBubbleKey.gameObject.activeSelf)
                {
                    // The inner key or sticker rocks by up to 5 degrees with a 2 s period.
                    m_visualBubbleKey.localRotation = Quaternion.Euler(0, 0, Mathf.Sin(currTimeUV * Mathf.PI) * 5f + 0);
                }
                if (m_visualBubbleSticker.gameObject.activeSelf)
                {
                    m_visualBubbleSticker.localRotation = Quaternion.Euler(0, 0, Mathf.Sin(currTimeUV * Mathf.PI) * 5f + 0);
                }
            }

            if (m_visualFrozen != null && m_visualFrozen.gameObject.activeSelf)
            {
                m_matFrozenReflection.SetTextureOffset("_MainTex", new Vector2(0, m_matFrozenReflection.mainTextureOffset.y + deltaTime * -0.25f));
            }
        }
    }

    /// <summary>
    /// Starts a highlight fade-in. The intensity sets the pulse speed in the Curve state; a
    /// non-null colour limits display to targets whose reported colour matches. It does nothing
    /// without a highlight visual.
    /// </summary>
    public void ActivateHighlight(float intensity, GameColor? color)
    {
		if (!m_visualHighlight)
        {
			return;
		}

        m_visualHighlight.gameObject.SetActive(true);
		m_highlightIntensity = intensity;

        if (color != null)
        {
            m_highlightColor = (GameColor)color;
        }
        else
        {
            m_highlightColor = GameColor.Null;
        }
		EnterHighlightState(HighlightState.FadeIn);
	}
    

    HighlightState m_highlightState;
	float m_highlightStateTime;
	float m_highlightTimer;
    float m_highlightAlphaTarget;
    
    /// <summary>
    /// Each frame it picks the alpha target for the current colour and shows or hides the highlight
    /// for the colour filter. It then advances the highlight states: FadeIn ramps into Curve, On
    /// waits 0.65 s and then fades out, FadeOut ends in Off, and Curve pulses until switched off.
    /// </summary>
    void UpdateHighlight(float dt) {
        // The alpha table has an entry per gem colour, Null (cycle gems) included.
        m_highlightAlphaTarget = m_highlightAlpha[(int)GetGem().m_color];
        if (m_highlightState != HighlightState.Off)
        {
			// The visual is hidden rather than the state stopped, so the pulse resumes if the
			// target's colour comes to match.
			if(m_highlightColor != GameColor.Null && m_highlightColor != GetGem().m_color){
				m_visualHighlight.gameObject.SetActive(false);
			}else{
				m_visualHighlight.gameObject.SetActive(true);
			}
		}

        switch (m_highlightState) {
		case HighlightState.FadeIn:
			m_highlightTimer += dt;
			// The duration is floored at 0.01 s to avoid dividing by zero. For example, 0.0875 s
			// into a 0.175 s fade gives half the target alpha.
			float scale = Mathf.Min(1.0f, (m_highlightTimer / Mathf.Max(m_highlightStateTime, 0.01f)));
			Color colorFadeIn = m_visualHighlight.GetComponent<Renderer>().material.color;
            colorFadeIn.a = scale * m_highlightAlphaTarget;
			m_visualHighlight.GetComponent<Renderer>().material.color = colorFadeIn;
			if (m_highlightTimer >= m_highlightStateTime)
            {
				EnterHighlightState(HighlightState.Curve);
			}
			break;
		case HighlightState.On:
			m_highlightTimer += dt;
			if (m_highlightTimer >= m_highlightStateTime) {
				EnterHighlightState(HighlightState.FadeOut);
			}
			break;
		case HighlightState.FadeOut:
			m_highlightTimer += dt;
			float scale2 = Mathf.Max(0, 1.0f - (m_highlightTimer / Mathf.Max(m_highlightStateTime, 0.01f)));
			Color colorFadeOut = m_visualHighlight.GetComponent<Renderer>().material.color;
            colorFadeOut.a = scale2 * m_highlightAlphaTarget;
			m_visualHighlight.GetComponent<Renderer>().material.color = colorFadeOut;
			if (m_highlightTimer >= m_highlightStateTime) {
				EnterHighlightState(HighlightState.Off);
			}
			break;
		case HighlightState.Curve:
			// The pulse clock runs at intensity * 0.5 per second, and cos completes one cycle per
			// clock unit. At intensity 1 the alpha swings from full to zero and back every 2 s.
			m_highlightTimer += dt * (m_highlightIntensity * 0.5f);
			float curve = (0.5f + Mathf.Cos(m_highlightTimer * 2.0f * Mathf.PI) * 0.5f);
			Color colorCurve = m_visualHighlight.GetComponent<Renderer>().material.color;
            colorCurve.a = curve * m_highlightAlphaTarget;
			m_visualHighlight.GetComponent<Renderer>().material.color = colorCurve;
			break;
		}
	}

	/// <summary>
	/// Resets the timer, sets the state's duration and prepares the visual. FadeIn starts from
	/// alpha 0, and Off hides the highlight.
	/// </summary>
	void EnterHighlightState(HighlightState state) {
		m_highlightState = state;
		m_highlightTimer = 0;
		switch(m_highlightState) {
		case HighlightState.Off:
			m_highlightStateTime = 0;
			m_visualHighlight.gameObject.SetActive(false);
			break;
		case HighlightState.On:
			m_highlightStateTime = 0.65f;
			Color colorOn = m_visualHighlight.GetComponent<Renderer>().material.color;
            colorOn.a = m_highlightAlphaTarget;
			m_visualHighlight.GetComponent<Renderer>().material.color = colorOn;
			break;
		case HighlightState.FadeIn:
			m_highlightStateTime = ControlTarget.m_chanceItem;
			Color colorFadeIn = m_visualHighlight.GetComponent<Renderer>().material.color;
			colorFadeIn.a = 0;
			m_visualHighlight.GetComponent<Renderer>().material.color = colorFadeIn;
			m_visualHighlight.gameObject.SetActive(true);
			break;
		case HighlightState.FadeOut:
			m_highlightStateTime = ControlTarget.m_chanceItem;
			break;
		case HighlightState.Curve:
			m_highlightStateTime = 1;
			m_visualHighlight.gameObject.SetActive(true);
			break;
		}
	}
	
	/// <summary>
	/// Turning off drops the highlight state to Off. Turning on only activates the visual and
	/// leaves the current state as it was.
	/// </summary>
	public void ToggleHighlight(bool option) {
		if (!option) {
			EnterHighlightState(HighlightState.Off);
		}
        m_visualHighlight.gameObject.SetActive(option);
	}
	
	/// <summary>
	/// Clears the glow on every registered target's spawned item.
	/// </summary>
	public static void TurnOffItemGlow() {
		for (int i=0; i<m_allTargets.Count; i++) {
			ControlTarget tgt = m_allTargets[i];
			if (tgt.m_item != null)
            {
				tgt.m_item.ToggleGlow(false);
			}
		}
	}
	
	public override string ToString(){
		return this.gameObject.name + " - Gem: " + GetGem();
	}

	/// <summary>
	/// Chooses which visual shows, by priority. Finished smoke shows first, then bubble, then
	/// stone, and otherwise the normal body with colour textures for the base, cycle, jelly and
	/// water overlays. Each lookup clamps the colour index to its array's last entry, so an index
	/// beyond the array falls back to the final texture.
	/// </summary>
	private void SetVisualColor(GameColor color)
    {
        if (m_item != null && m_isSwapBoardColorsActive)
        {
            m_item.UpdateItemColor(color);
        }

        GameColors gameColors = GameColors.GetInstance();
		if (gameColors != null) {

			m_targetColor = gameColors.m_gameColors[Mathf.Min(gameColors.m_gameColors.Length - 1, (int)color)];

			if (m_visual != null && !m_isFlower) 
            {
				// Smoke replaces the body only after its activation delay, while m_stateEffect is
				// no longer Smoke.
				if (IsSmoke() && m_stateEffect != TargetEffect.Smoke) {
					if(m_visual && m_visual.gameObject.activeSelf) {
						m_visual.gameObject.SetActive(false);
					}
					if(m_visualSmoke && !m_visualSmoke.gameObject.activeSelf) {
						m_visualSmoke.gameObject.SetActive(true);
					}
				} else if (IsBubble()) {
					if(m_visual && m_visual.gameObject.activeSelf) {
						m_visual.gameObject.SetActive(false);
					}
					if(m_visualBubble && !m_visualBubble.gameObject.activeSelf) {
						m_visualBubble.gameObject.SetActive(true);
					}
				} else if (IsStone()) {
					if(m_visual && m_visual.gameObject.activeSelf) {
						m_visual.gameObject.SetActive(false);
					}
					if(m_visualStone && !m_visualStone.gameObject.activeSelf) {
						m_visualStone.gameObject.SetActive(true);
					}
				} else {
					// The plain case re-enables the body and hides smoke, bubble and stone visuals
					// left from earlier states.
					if (!m_visual.gameObject.activeSelf) {
						m_visual.gameObject.SetActive(true);
					}
					if(m_visualSmoke && m_visualSmoke.gameObject.activeSelf) {
						m_visualSmoke.gameObject.SetActive(false);
					}
					if (m_visualBubble && m_visualBubble.gameObject.activeSelf) {
						m_visualBubble.gameObject.SetActive(false);
					}
					if (m_visualStone && m_visualStone.gameObject.activeSelf) {
						m_visualStone.gameObject.SetActive(false);
					}

                    if (m_visualBase != null && m_visualBase.gameObject.activeSelf)
                    {
                        m_visualBase.GetComponent<Renderer>().material.mainTexture = gameColors.m_targetFrameTex[Mathf.Min(gameColors.m_targetFrameTex.Length - 1, (int)color)];
                    }

                    if (m_visualCycle != null && m_visualCycle.gameObject.activeSelf)
                    {
                        m_visualCycle.GetComponent<Renderer>().material.mainTexture = gameColors.m_targetCycleFrameTex[Mathf.Min(gameColors.m_targetCycleFrameTex.Length - 1, (int)color)];
                    }

                    if (m_visualJelly != null && m_visualJelly.gameObject.activeSelf)
                    {
						m_visualJelly.GetComponent<Renderer>().material.mainTexture = gameColors.m_jellyBaseTex[Mathf.Min(gameColors.m_jellyBaseTex.Length - 1, (int)color)];
						m_visualJelly.Find("VisualJelly").GetComponent<Renderer>().material.mainTexture = gameColors.m_jellyTex[Mathf.Min(gameColors.m_jellyTex.Length - 1, (int)color)];
                    }

                    if (m_visualWater != null && m_visualWater.gameObject.activeSelf)
                    {
						m_visualWater.GetComponent<Renderer>().material.mainTexture = gameColors.m_targetWaterFrameTex[Mathf.Min(gameColors.m_targetWaterFrameTex.Length - 1, (int)color)];
						m_visualWater.Find("VisualWater").GetComponent<Renderer>().material.mainTexture = gameColors.m_targetWaterTex[Mathf.Min(gameColors.m_targetWaterTex.Length - 1, (int)color)];
						m_visualWater.Find("VisualBubbles").GetComponent<Renderer>().material.color = gameColors.m_targetWaterBubbleColors[Mathf.Min(gameColors.m_targetWaterBubbleColors.Length - 1, (int)color)];
                    }
				}
			}
		}
	}
}
