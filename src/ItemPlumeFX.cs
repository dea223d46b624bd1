/*
 * Flies a small UI effect along a curved path from a point in the game view to a target, then
 * marks itself done. InitItemPlumeFX maps a world position through the main camera onto the UI
 * camera's plane, at the depth of the world origin, and takes its target from the HUD according to
 * the trail type. InitSeedPlumeFX maps the position through the front camera and uses the given
 * target. Update waits out any start delay, advances along the curve, adds a sideways wave shaped
 * by the trail type, and on arrival runs the type's finishing action once. Seed plumes can destroy
 * themselves; other plumes stay until Die is called.
 */
using UnityEngine;

public class ItemPlumeFX : MonoBehaviour 
{
	public enum TrailType
	{
		TrailRainbow,
        TrailHearth,
        TrailSeed,
        TrailHourglass
	};

    public ParticleSystem m_activateParticles;
    public float m_trailDuration;
    public AnimationCurve m_curve;
    public TrailType m_trailType;

    protected Vector3 m_targetPos = Vector3.zero;
    protected Vector3 m_startPos = Vector3.zero;
    protected float m_trailAmount;
    protected float m_curveIntensity;
    /// <summary>
    /// Flipped after every init so consecutive plumes bow to opposite sides.
    /// </summary>
    public static int m_globalDir = 1;

    protected Vector3 m_initialScale, m_targetScale;

    // start delay
    private float m_startDelay = -1;
    private const float m_maxDelay = 1f;

    // wether is this is done or not
    private bool m_isTrailDone = false;
    /// <summary>
    /// Only read by seed plumes when the trail ends.
    /// </summary>
    private bool m_destroyThis = true;

    /// <summary>
    /// Set only for heart trails, to the heart texture of the gem color.
    /// </summary>
    private Texture2D m_overrideTexture;

    /// <summary>
    /// Lets a seed plume decrement the collected seed count exactly once.
    /// </summary>
    private bool m_decSeedsCount = false;


    public void InitItemPlumeFX(Vector3 position, Vector3 scale, int playerIndex, Gem gem, float startDelay = -1)
    {
        m_startDelay = startDelay;

        // from viewport to world, using ui cameras, applying to this object
        Vector3 viewportPos = Camera.main.WorldToViewportPoint(position);
       
        // this FX is "2d", so position this object accordingly
        viewportPos.z = UICamera.currentCamera.WorldToViewportPoint(Vector3.zero).z;

        // apply
        m_startPos = UICamera.currentCamera.ViewportToWorldPoint(viewportPos);

        

        m_initialScale = scale;
        // Plumes grow from the given scale toward 1.5 on every axis.
        m_targetScale = Vector3.one * 1.5f;

        this.transform.localScale = m_initialScale;
        this.transform.position = m_startPos;


        // get the targetpos of the right score bar pivot
        switch (m_trailType)
        {
            case TrailType.TrailHearth:
                // Heart trails end at the inner limit pivot of the score bar for player
                // playerIndex+1 and the gem's color.
                m_targetPos = ManagerGame.instance.m_managerHUD.m_ingameHUDBar.GetScoreBarColor(playerIndex+1, gem.m_color).GetInnerLimitPivot().position;
                m_overrideTexture = GameColors.instance.m_itemHearthTex[(int)gem.m_color];
                break;
            case TrailType.TrailRainbow:
                m_targetPos = playerIndex == 0 ?
                    ManagerGame.instance.m_managerHUD.m_ingameHUDBar.m_p1Combo.transform.position
                    :
                    ManagerGame.instance.m_managerHUD.m_ingameHUDBar.m_p2Combo.transform.position;
                break;
            case TrailType.TrailHourglass:
                m_targetPos = ManagerGame.instance.m_managerHUD.m_ingameHUDBar.m_timer.m_label.transform.position;
                break;
        }

        m_trailAmount = 0;
        // Sideways bow strength: a random 0.5 to 1, signed by m_globalDir.
        m_curveIntensity = Random.Range(0.5f, 1f) * m_globalDir;
        m_globalDir *= -1;
    }

    public void InitSeedPlumeFX(Vector3 position, Vector3 scale, Vector3 target, float delay = -1, bool destroy = true)
    {
        // Hidden during the delay; Update shows it again once the seed trail moves.
        if(GetComponent<UITexture>() != null)
            GetComponent<UITexture>().enabled = false;

        m_destroyThis = destroy;

        m_startDelay = delay;

        // from viewport to world, using ui cameras, applying to this object
        Vector3 viewportPos = GameObject.Find("Camera_front").GetComponent<Camera>().WorldToViewportPoint(position);

        // this FX is "2d", so position this object accordingly
        viewportPos.z = GameObject.Find("Camera_front").GetComponent<Camera>().WorldToViewportPoint(Vector3.zero).z;

        // apply
        m_startPos = GameObject.Find("Camera_front").GetComponent<Camera>().ViewportToWorldPoint(viewportPos);

        transform.localScale = scale;
        // Keeps the caller's z; only x and y come from the camera mapping.
        transform.position = new Vector3(m_startPos.x, m_startPos.y, position.z);

        m_targetPos = new Vector3(target.x, target.y, position.z);
        
        m_trailAmount = 0;
        m_curveIntensity = Random.Range(0.5f, 1f) * m_globalDir;
        m_globalDir *= -1;

        m_decSeedsCount = true;
    }
	
    void Update()
    {
        float dt = Time.deltaTime;

        // A negative m_startDelay means no wait. A delay of 0 still holds the plume for one frame,
        // since 0 passes this check and then goes negative.
        if (m_startDelay >= 0)
        {
            m_startDelay -= dt;
            return;
        }

        m_trailAmount += dt;
        // Progress 0 to 1 over m_trailDuration, with 0.01 s as the floor to avoid dividing by
        // zero; e.g. 0.3 s elapsed of 0.6 gives 0.5 before the curve.
        float amount = Mathf.Min(m_trailAmount / Mathf.Max(m_trailDuration, 0.01f), 1f);
        // Completion below needs this curve value to reach 1.
        float real = m_curve.Evaluate(amount);

        switch (m_trailType)
        {
            case TrailType.TrailRainbow:
                Vector3 newPos = Vector3.Lerp(m_startPos, m_targetPos, real);
                // Half a sine: the bow is 0 at both ends and peaks mid-flight at 0.25 times the
                // intensity, so start and target are hit exactly.
                newPos.x += Mathf.Sin(real * Mathf.PI) * m_curveIntensity * 0.25f;
                this.transform.position = newPos;

                this.transform.localScale = Vector3.Lerp(m_initialScale, m_targetScale, real);
                break;
            case TrailType.TrailHearth:
                Vector3 newPos2 = Vector3.Lerp(m_startPos, m_targetPos, real);
                // Two full sine periods of smaller amplitude give a wavy path.
                newPos2.x += Mathf.Sin(real * Mathf.PI * 4) * m_curveIntensity * 0.1f;
                this.transform.position = newPos2;

                this.transform.localScale = Vector3.Lerp(m_initialScale, m_targetScale, real);
                break;
            case TrailType.TrailHourglass:
                Vector3 newPos3 = Vector3.Lerp(m_startPos, m_targetPos, real);
                newPos3.x += Mathf.Sin(real * Mathf.PI) * m_curveIntensity * 0.25f;
                this.transform.position = newPos3;

                this.transform.localScale = Vector3.Lerp(m_initialScale, m_targetScale, real);
                break;
            case TrailType.TrailSeed:
                if (this.GetComponent<UITexture>() != null)
                    this.GetComponent<UITexture>().enabled = true;

                Vector3 newPos4 = Vector3.Lerp(m_startPos, m_targetPos, real);
                // One full sine period: the seed swings to one side and then to the other.
                newPos4.x += Mathf.Sin(real * Mathf.PI*2) * m_curveIntensity * 0.15f;
                this.transform.position = newPos4;

                // Counted down on the first frame the seed moves, and never below 0.
                if (ScreenSeedsReward.m_collectedSeeds > 0 && m_decSeedsCount)
                {
                    m_decSeedsCount = false;
                    ScreenSeedsReward.m_collectedSeeds--;
                }

                break;

            
        }


        // set the target as in position
        if (real >= 1f && !m_isTrailDone)
        {
            if (GetComponent<UITexture>() != null)
                GetComponent<UITexture>().enabled = false;

            // instantiate the target particles
            if (m_trailType == TrailType.TrailHourglass)
            {
                ManagerGame.instance.m_managerHUD.m_ingameHUDBar.m_timer.DoPopAnimation();
            }

            if (m_trailType == TrailType.TrailSeed)
            {
                if (m_activateParticles)
                {
                    GameObject currParticle = NGUITools.AddChild(ManagerGame.instance.m_managerHUD.m_gameHUDPanelPlumes.gameObject, m_activateParticles.gameObject);
                    currParticle.transform.position = new Vector3(this.transform.position.x, this.transform.position.y, this.transform.position.z);
                    currParticle.transform.localScale = Vector3.one * 0.25f;

                    if (m_overrideTexture)
                    {
                        currParticle.GetComponent<ParticleSystemRenderer>().material.mainTexture = m_overrideTexture;
                    }

                    Destroy(currParticle, 2);
                }
            }

            // Set before the seed finishing steps so this block runs only once.
            m_isTrailDone = true;

            if (m_trailType == TrailType.TrailSeed)
            {
                // Each arriving seed adds to the top currency bar.
                ManagerUIMain.instance.m_screenBarTopCurrency.ForceAddValue(false, ScreenSeedsReward.m_collectedElement);

                if (m_destroyThis)
                {
                    Die();
                }
            }                
        }

	}

    public void Die()
    {
        GameObject.Destroy(this.gameObject);
    }

    /// <summary>
    /// Polled by ControlItemFloating.Update to finish its item.
    /// </summary>
    public bool IsTrailDone()
    {
        return m_isTrailDone;
    }
}
