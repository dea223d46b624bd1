using UnityEngine;

/// <summary>
/// The Archer Control class is a Generic class which can be inherited from to create functionality
/// for specific characters
/// </summary>
public class ControlArcher : ControlEntity
{
	/// <summary>
	/// generic base animator
	/// </summary>
	public Animator m_anim;
	
	/// <summary>
	/// The m_aim trail offset which should be calculated from the animations
	/// </summary>
	public float m_aimTrailOffset = 0.0f;
	
	/// <summary>
	/// The m_archer visual transform holder, normally the parent of this object
	/// </summary>
	public Transform m_archerVisual;

	/// <summary>
	/// The visual attached to the player's hand holding the next shot
	/// </summary>
	public Transform m_archerArrowVisual;

	/// <summary>
	/// used to create new m_archerArrowVisuals at the time a shot is made off screen
	/// </summary>
	public Transform m_archerArrowPrefab;

	/// <summary>
	/// used to create the trails FX when a shot is made
	/// </summary>
	public Transform m_archerArrowTrailFx;

	/// <summary>
	/// used to create the bounce FX when a shot hits a wall
	/// </summary>
	public Transform m_archerArrowBounceFx;

	/// <summary>
	/// used to create the hit FX when a shot hits a target
	/// </summary>
	public Transform m_archerArrowHitTargetFx;

	/// <summary>
	/// The m_aim angle is an arbitrary 45-125 number, this is extrapolated into frames of animation
	/// </summary>
	protected float m_aimAngle;

	/// <summary>
	/// Each of the 8 colors per archer is defined in a file which can be accessed (rgba) here
	/// </summary>
	protected ArcherColor m_archerColor;

	/// <summary>
	/// The m_archer model, right now only Bo, Kikki, Muu, Mango, FireMango, SnowMango, GhostMango
	/// </summary>
	public ArcherModel m_archerModel;
	
	/// <summary>
	/// The m_is human determines if the character is in the human half of the screen, or the alien half
	/// This is used for offsets and ordering for both player and CPU
	/// </summary>
	public bool m_isHuman;

	/// <summary>
	/// Sets the color of the archer to one of the 8 selectable colors
	/// </summary>
	/// <param name="ac">Ac.</param>
	public virtual void SetArcherColor( ArcherColor ac )
	{
		// Subclasses call this first so GetArcherColor returns the new value before they recolour
		// their materials.
		m_archerColor = ac;
	}

	/// <summary>
	/// Gets the color of the archer.
	/// </summary>
	/// <returns>The archer color.</returns>
	public ArcherColor GetArcherColor( )
	{
		return m_archerColor;
	}

	/// <summary>
	/// Gets the enter screen time.
	/// </summary>
	/// <returns>The enter screen time.</returns>
	public virtual float GetEnterScreenTime()
	{
		// Zero means no entry animation to wait for; subclasses return their own entry length in
		// seconds.
		return 0.0f;
	}

	/// <summary>
	/// The m_archer model subclasses (Bo, Kikki, Muu, ...) have entry animations where they don't have control of the controller,
	/// the CPU is slightly faster than the player, this allows for AI to wait until the archer is ready to aim
	/// </summary>
	/// <returns>The enter screen time.</returns>
	public virtual float GetRestingAnimTime()
	{
		// Zero means the archer can aim as soon as it enters.
		return 0.0f;
	}

	/// <summary>
	/// Setups local variables
	/// </summary>
	public virtual void Start()
	{
		m_anim = GetComponent<Animator>();
		// Rebind only when the Animator is not yet initialised, so setting parameters or calling
		// Play right after Start reaches a built graph.
		if( m_anim && !m_anim.isInitialized )
		{
			m_anim.Rebind();
		}

		// Stretch the model bounds in world space in the cases where the character's bounding box is all squished together
		SkinnedMeshRenderer[] skinnedRenderers = GetComponentsInChildren<SkinnedMeshRenderer>();
		foreach(SkinnedMeshRenderer skinnedRenderer in skinnedRenderers)
		{
			// A very large local bounding box keeps the renderer from being culled when its
			// computed bounds are collapsed; 5000 units on each axis is far beyond any on-screen
			// pose.
			skinnedRenderer.localBounds = new Bounds( Vector3.zero, new Vector3( 5000.0f, 5000.0f, 5000.0f ) );
		}
	}

	/// <summary>
	/// Inits the m_archer.
	/// </summary>
	/// <param name="isHuman">If set to <c>true</c> is human.</param>
	public virtual void InitArcher( bool isHuman )
	{
		// Only stored here; the flag drives ordering and offsets for both player and CPU
		// elsewhere.
		m_isHuman = isHuman;
	}
	
	public virtual bool WaitProcessToAim( ) 
	{ 
		// False means callers need not wait before aiming; Muu overrides this to true.
		return false;
	}

	/// <summary>
	/// There are 3 main screens: entry screen, match screen, and leave screen.  The entry and leave screen are set
	/// animation time events
	/// </summary>
	public virtual void EnterMatch( )
	{
		
	}
	
	public virtual void AimAt( float aimAngle )
	{
		// The base only stores the angle; subclasses turn it into a normalized animation time.
		m_aimAngle = aimAngle;
	}
	public virtual void Shoot( float angle ) 
	{

	}
	public virtual void AfterShoot( int afterShootIndex ) 
	{

	}
	public virtual void Idle( bool keepPlaying )
	{

	}
	public virtual void LeaveMatch ( )
	{

	}

	/// <summary>
	/// There are three screens, entry animation, in game, and leave animation
	/// </summary>
	public virtual void EnterMenuScreen ( )
	{
		
	}
	public virtual void SetMenuIdle ( int idleAnim )
	{
		
	}
	public virtual void LeaveMenuScreen ( )
	{
		
	}
	public virtual bool IsLeavingMenuScreen ( )
	{
		// The base has no leave animation, so callers waiting on this finish at once.
		return false;
	}
	public virtual void EndOfMatchAnim( EndOfMatchResults.MatchResult matchResult )
	{

	}
	
	/// <summary>
	/// Card selection animations
	/// </summary>
	public virtual void EnterCardSelection()
	{
		
	}
	public virtual void LeaveCardSelection()
	{
		
	}
	public virtual void FocusCard()
	{
		
	}
	public virtual void UnfocusCard()
	{
		
	}
	
	public virtual void UsePower()
	{ }

	public virtual void EndPower()
	{ }

	public virtual void DrawCardUI()
	{ }
	
	public virtual void PutAwayCardUI()
	{ }

	public virtual void PlayArrowBounceSound()
	{ }

	public virtual void PlayArrowHitSound()
	{ }

	public virtual void PlayVersusAnimation()
	{ }

	public virtual bool IsPlayingVersusAnimation()
	{ 
		// With no versus pose the base reports it is never playing one.
		return false;
	}

	public virtual bool IsIdle()
	{
		// Returns true so code waiting for idle never blocks on an archer without its own animator
		// logic.
		return true;
	}
}
