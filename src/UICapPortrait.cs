/*
 * Drives an NGUI portrait that keeps a cap child under a spawn point in sync with a cached number.
 * Each frame it shows current/total as a label and a fill anchor, and plays a scrolling texture
 * effect once the bar is full. The cap is found or created on enable, and whenever m_capNum is
 * read or set while no cap is attached. ExecuteInEditMode makes OnEnable and Update run in the
 * editor too.
 */
using UnityEngine;

[ExecuteInEditMode()]
public class UICapPortrait : MonoBehaviour
{
	[HeaderAttribute("Animation (0 for no animation):")]
	public float m_speedNum = 0;
	
	[RangeAttribute(0,1)]
	[HeaderAttribute("Parameters:")]
	public float m_fill = 0.9f;
	public int m_current = 8888;
	public int m_total = 9999;
	
	public Color m_sliderColor = Color.white;
	public Color m_sliderFXColor = Color.white;
	
	public bool	m_showXPBar = true;
	
	public float m_speedFill = 4F;
	public float m_sliderFXSpeed = 1;
	public float m_sliderFXTiling = 0.25F;
	
	public AnimationCurve m_sliderFXAlpha =
		new AnimationCurve(new Keyframe(0,0), new Keyframe(1,1));
	public AnimationCurve m_sliderFXOffset =
		new AnimationCurve(new Keyframe(0,0), new Keyframe(1,1));
	
	[HeaderAttribute("Cap:")]
	[SerializeField]
	private UIWidget	m_spawn;
	[SerializeField]
	private UICap		m_prefab;
	public UICap		m_cap;
	
	/// <summary>
	/// Reads prefer the live cap and refresh _capNum from it. Without a cap, both accessors call
	/// SpawnCap, which pushes _capNum into any cap it finds or creates; the getter then returns the
	/// cache.
	/// </summary>
	public int m_capNum {
		get
		{
			if (m_cap != null)
			{
				this._capNum = m_cap.m_capNum;
				return this._capNum;
			}
			else
			{
				SpawnCap();
				
				if (m_cap == null)
					Console.LogError("(UICapPortrait)'" + this.name + "': m_cap is a null reference.");
			
				return this._capNum;
			}
		}
		set
		{
			this._capNum = value;
			
			if (m_cap != null)
				m_cap.m_capNum = value;
			else
			{
				SpawnCap();
				
				if (m_cap == null)
					Console.LogError("(UICapPortrait)'" + this.name + "': m_cap is a null reference.");
			}
			
		}
	}
	[SerializeField]
	private int			_capNum;
	/// <summary>
	/// When true, SpawnCap does nothing, so no cap is searched for, created or synced.
	/// </summary>
	[SerializeField]
	private bool		m_haltAutoCapSpawn = false;
	    
    [HeaderAttribute("Other Elements:")]
	[SerializeField]
    private UILabel		m_xpLabel;
	[SerializeField]
	private UIWidget	m_fillWidget;
    
    [SerializeField]
    private UITexture	m_sliderFXtexture;
	[SerializeField]
	private UIWidget	m_xpBar;
    
    private float m_currentAnim;
    private float m_totalAnim ;
	
	float m_fillAnim;
    
    private float 		m_sliderFXAnim;
    private float		m_deltaAnim;
    
    private Texture2D	m_originalTex2D;
    
    /// <summary>
    /// An attached cap wins, and its number overwrites the cache. Otherwise a UICap already under
    /// m_spawn is reused before any prefab is instantiated.
    /// </summary>
    [ContextMenu("Spawn Cap")]
    void SpawnCap()
	{
		if (!m_haltAutoCapSpawn)
		{
			if (m_cap == null)
			{
				if (m_spawn == null)
				{
					Console.LogError("(UICapPortrait)'" + this.name + "': m_spawn point is a null reference!");
					return;
				}
				
				m_cap = m_spawn.GetComponentInChildren<UICap>();
				
				if (m_cap == null)
				{
					SpawnCapFromPrefab();
				}
				else
				{
					m_cap.m_capNum = this._capNum;
				}
			}
			else
			{
				this._capNum = m_cap.m_capNum;				
			}
		}
	}
	
	void SpawnCapFromPrefab()
	{
            		
		if (m_prefab == null)
		{
			Console.LogError("(UICapPortrait)'" + this.name + "': m_prefab is a null reference!");
			return;
		}
		
		// Clears the spawn point first, so the new cap is its only child.
		NGUITools.DestroyChildren(m_spawn.transform);

		m_cap = NGUITools.AddChild(m_spawn.gameObject, m_prefab.gameObject).GetComponent<UICap>();
		
		if (m_cap == null)
			Console.LogError("(UICapPortrait)'" + this.name + "': could not spawn a cap.");
		else
		{
			m_cap.m_capNum = this._capNum;

			// Sizes the new cap's widget to the spawn point's width and height.
			m_cap.m_widget.SetDimensions(m_spawn.width, m_spawn.height);
			m_cap.m_widget.SetDirty();
		}
	}
    
    // Use this for initialization
    void Start () 
	{
		m_currentAnim = m_current;
		m_totalAnim = m_total;
		// This is float division, so an m_total of 0 gives an infinite or NaN fill rather than
		// throwing.
		m_fill = m_currentAnim / m_totalAnim;
		m_fillAnim = m_fill;
	}
	
	void OnEnable()
	{
		SpawnCap();
	}
	
	// Update is called once per frame
	void Update () 
	{
		m_deltaAnim = Time.deltaTime;
		NGUITools.SetActive(m_xpBar.gameObject, m_showXPBar);
		
		//Animation/////////////////////////////
		//currentAnim
		if (Mathf.Approximately(m_speedNum, 0))
		{
			m_currentAnim = m_current;
			m_totalAnim = m_total;
		}
		else
		{
			// Eases toward the target by dt*speed of the remaining gap. For example, speed 4 at dt
			// 0.02 closes 8% per frame, and Approximately snaps the last step.
			m_currentAnim = m_currentAnim + ((m_current - m_currentAnim) * m_deltaAnim * m_speedNum);
			if ( Mathf.Approximately(m_currentAnim, m_current) )
				m_currentAnim = m_current;
			
			//totalAnim
			m_totalAnim = m_totalAnim + ((m_total - m_totalAnim) * m_deltaAnim * m_speedNum);
			if ( Mathf.Approximately(m_totalAnim, m_total) )
				m_totalAnim = m_total;
		}
		
		//fill
		if (Mathf.Approximately(m_speedFill, 0))
			m_fillAnim = m_fill;
		else
		{
			m_fillAnim = m_fillAnim + ((m_fill - m_fillAnim) * m_deltaAnim * m_speedFill);
			if ( Mathf.Approximately(m_fillAnim, m_fill) )
				m_fillAnim = m_fill;
		}
		
		m_fillWidget.color = m_sliderColor;
		if (m_fill >= 1 || Mathf.Approximately(m_fill, 1))
		{
			NGUITools.SetActive(m_sliderFXtexture.gameObject, true);
			
			// The phase wraps back toward 0..1 with at most one add or subtract per frame: 0.9
			// plus 0.2 gives 1.1, which becomes 0.1.
			m_sliderFXAnim = m_sliderFXAnim + (m_deltaAnim * m_sliderFXSpeed);
			if (m_sliderFXAnim < 0)
				m_sliderFXAnim++;
			if (m_sliderFXAnim > 1)
				m_sliderFXAnim--;
			
			// Alpha samples the curve between its first and last key times at the current phase,
			// so the curve needs at least one key.
			m_sliderFXtexture.color = new Color(m_sliderFXColor.r,
			                                           m_sliderFXColor.g,
			                                           m_sliderFXColor.b,
			                                           m_sliderFXAlpha.Evaluate(	Mathf.Lerp(	m_sliderFXAlpha.keys[0].time,
			                                                                     	          			m_sliderFXAlpha.keys[m_sliderFXAlpha.keys.Length -1].time,
			                                                                              	 			m_sliderFXAnim) ));
			// The offset curve runs at the reversed phase and becomes the horizontal UV start.
			// m_sliderFXTiling is the UV width, so 0.25 shows a quarter of the texture.
			m_sliderFXtexture.uvRect = new Rect(m_sliderFXOffset.Evaluate(	Mathf.Lerp(	m_sliderFXOffset.keys[0].time,
			                                                                      	  			m_sliderFXOffset.keys[m_sliderFXOffset.keys.Length -1].time,
			                                                                         	  		1-m_sliderFXAnim )),
			                                              	0,
			                                              	m_sliderFXTiling,
			                                              	1);
			m_sliderFXtexture.SetDirty();
		}
		
		else
		{
			NGUITools.SetActive(m_sliderFXtexture.gameObject, false);
		}
		
		// Sets the animated values to m_current and m_total and recomputes m_fill, so the label
		// and fill anchor below read these values.
		m_currentAnim = m_current;
		m_totalAnim = m_total;
		m_fill = m_currentAnim / m_totalAnim;
		m_fillAnim = m_fill;
		
		m_fillWidget.color = m_sliderColor;
		m_xpLabel.text = Mathf.RoundToInt(m_currentAnim).ToString() + "/" + Mathf.RoundToInt(m_totalAnim).ToString() ;

		// Sets the right anchor's relative position to the fill fraction.
		m_fillWidget.rightAnchor.relative = m_fillAnim;

		m_fillWidget.SetDirty();

    }
}
