/*
 * Draws a combo meter of up to m_maxLevel segments that slide in and out as m_level changes, plus
 * a number label and colored flash overlays. Each Update clamps the level, regenerates the
 * animated palette slots, blends segment colors toward the selected palette entry, pulses the
 * flash widgets, moves m_animPosition toward the level and lays the segments out from it.
 * m_colorSetsGen holds the authored palette in its first GameColors.m_cycleColors.Length slots,
 * followed by one animated slot per segment. Selecting the first animated index gives every
 * segment its own moving color. When a color blend finishes, LateUpdate writes the final colors.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIIngameHUDCombo : MonoBehaviour {
	[System.Serializable]
	public class UIIngameHUDComboColors {
		public string name="colors";
		public Color normal=new Color(0.75f,0.75f,0.75f,1.0f);
		public Color hlight=new Color(1.0f,1.0f,1.0f,1.0f);
		public Color shadow=new Color(0.5f,0.5f,0.5f,1.0f);
		public Color number=new Color(0.5f,0.5f,0.5f,1.0f);
		
		/// <summary>
		/// Copies every field into this instance, so each generated slot is its own object and can
		/// be rewritten without touching the authored entry.
		/// </summary>
		public void Set(UIIngameHUDCombo.UIIngameHUDComboColors x){
			name=x.name;
			normal=x.normal;
			hlight=x.hlight;
			shadow=x.shadow;
			number=x.number;
		}
		public void Set(string _name,Color _normal,Color _hlight,Color _shadow,Color _number){
			name=_name;
			normal=_normal;
			hlight=_hlight;
			shadow=_shadow;
			number=_number;
		}
	}

	[Header("Params:",order=1)]
	public GameColor m_color;
	public ScreenElementSide m_side;
	[SerializeField]UIWidget[] m_levelWidgets;
	[SerializeField]UIWidget[] m_shadowWidgets;
	[SerializeField]UIWidget[] m_flashWidgets;
	[SerializeField]AnimationCurve[] m_flashAnims;
	public UILabel m_label;
	[SerializeField]Transform m_reversibleWidgets;
	/// <summary>
	/// Authored palette; it needs at least GameColors.m_cycleColors.Length + 1 entries, because
	/// SetColorSetArrays reads the entry at that index.
	/// </summary>
	[SerializeField]private UIIngameHUDComboColors[] m_colorSets;
	/// <summary>
	/// Working palette with palette count + m_maxLevel slots; the slots from the palette count
	/// upward are rewritten every frame by AnimateNullColor.
	/// </summary>
	[SerializeField]private UIIngameHUDComboColors[] m_colorSetsGen;

	public int m_level=3;
	public float m_spacing=72;
	public float m_animSpeedIn=4f;
	public float m_animSpeedOut=8f;
	[SerializeField]AnimationCurve m_animPosIn=new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));
	[SerializeField]AnimationCurve m_animPosOut=new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));
	[SerializeField]AnimationCurve m_animAlphaIn=new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));
	[SerializeField]AnimationCurve m_animAlphaOut=new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));
	[SerializeField]AnimationCurve m_animScaleIn=new AnimationCurve(new Keyframe(0,1),new Keyframe(1,1));
	[SerializeField]AnimationCurve m_animScaleOut=new AnimationCurve(new Keyframe(0,1),new Keyframe(1,1));
	public float m_flashesPerSec=0.5f;
	public float m_multiColorsPerSec=0.5f;
	public float m_multiColorsSpacing=0.25f;
	public float m_colorSpeed=1f;

	/// <summary>
	/// CheckSizes overwrites this with the number of level widgets, and Update clamps m_level to
	/// it.
	/// </summary>
	public int m_maxLevel=3;
	/// <summary>
	/// Target and current indices into m_colorSetsGen; when they differ, AnimateColors starts a
	/// blend.
	/// </summary>
	private int m_newColor;
	private int m_oldColor;
	public float m_timeColor=1f;
	public float m_timeMultiColor=1f;
	/// <summary>
	/// Multiplier for flash strength, reset to 0 when a blend starts and raised back to 1 by
	/// AnimateCycle.
	/// </summary>
	private float m_hlightAlpha;
	
	/// <summary>
	/// Fractional count of visible segments that moves toward m_level; 2.5 means two full segments
	/// and one half in.
	/// </summary>
	private float m_animPosition;
	private float m_cycle;
	private bool m_isIncreasing=true;
	public bool m_isChangingColors;
	/// <summary>
	/// Set when a blend completes, so LateUpdate applies the target colors once.
	/// </summary>
	private bool m_onNextFrame;
	
	
	private float m_deltatime;
	
	/// <summary>
	/// Takes the hue of the plain RGB blend, lerps saturation and value between the two endpoints,
	/// then averages that color 50/50 with the RGB blend.
	/// </summary>
	private Color LerpHSV(Color c0, Color c1, float x){
		float h0,s0,v0=0.0f;
		float h1,s1,v1=0.0f;
		float h2,s2,v2=0.0f;
		
		Color c2=Color.Lerp(c0,c1,x);

		Color.RGBToHSV(c0, out h0, out s0, out v0);
		Color.RGBToHSV(c1, out h1, out s1, out v1);
		Color.RGBToHSV(c2, out h2, out s2, out v2);

		return Color.Lerp(Color.HSVToRGB(h2,Mathf.LerpUnclamped(s0, s1, x),Mathf.LerpUnclamped(v0, v1, x)),c2,0.5f);
	}
	
	/// <summary>
	/// Takes m_maxLevel from the level widget count and throws if the flash widget or flash curve
	/// arrays differ in length, since the per-segment loops index all of them with the same i.
	/// </summary>
	private void CheckSizes(){
		m_maxLevel=m_levelWidgets.Length;
		if (m_maxLevel!=m_flashWidgets.Length){
			throw new System.Exception("UIIngameHUDCombo.'" + name + "': animation widgets are missing..."); 
		}
		if (m_maxLevel!=m_flashAnims.Length){
			throw new System.Exception("UIIngameHUDCombo.'" + name + "': animation curves are missing..."); 
		}
	}
	
	/// <summary>
	/// Accepts m_color only up to the palette count: an index equal to the count selects the first
	/// animated slot, and larger values leave the previous target in place.
	/// </summary>
	public void SetColors(){
		if ((int)m_color<=GameColors.m_cycleColors.Length){
			m_newColor=(int) m_color;
		}
	}
	
	/// <summary>
	/// Flips every sprite under m_reversibleWidgets horizontally for the right side and marks each
	/// widget dirty so the change is redrawn; runs every frame, so a change to m_side shows at
	/// once.
	/// </summary>
	void SetSides(){
		UIWidget[] widgets=m_reversibleWidgets.GetComponentsInChildren<UIWidget>();
		foreach(UIWidget w in widgets){
			if (w is UISprite){
				if (m_side==ScreenElementSide.Right){
					(w as UISprite).flip=UIBasicSprite.Flip.Horizontally;
				}else{
					(w as UISprite).flip=UIBasicSprite.Flip.Nothing;
				}
			}	
			w.SetDirty();
		}	
	}
	
	/// <summary>
	/// Moves m_animPosition toward m_level at a fixed rate without overshooting: m_animSpeedIn when
	/// rising or equal, m_animSpeedOut when falling. With level 3, position 1, speed 4 and delta
	/// 0.1, the position becomes 1.4. m_isIncreasing picks the In or Out curves in
	/// SetPositionAlpha.
	/// </summary>
	private void AnimateLinear(){
		float newpos=(float) m_level;
		if (newpos>=m_animPosition){
			m_animPosition+=m_animSpeedIn*m_deltatime;
			m_isIncreasing=true;
			if (m_animPosition>newpos){
				m_animPosition=newpos;
			}
		}else{
			m_animPosition-=m_animSpeedOut*m_deltatime;
			m_isIncreasing=false;
			if (m_animPosition<newpos){
				m_animPosition=newpos;
			}
		}
	}
	
	/// <summary>
	/// Alternative motion that covers m_animSpeedIn*deltatime of the remaining distance each frame
	/// and snaps to the level once the two are approximately equal.
	/// </summary>
	private void AnimateSmooth(){
		m_animPosition+=(m_level-m_animPosition)*m_animSpeedIn*m_deltatime;
		m_isIncreasing=(m_animPosition<=(float)m_level);
		if (Mathf.Approximately(m_animPosition,(float)m_level)){
			m_animPosition=(float)m_level;
		}
	}

	/// <summary>
	/// Segment i is shown while i+1 &lt;= ceil(m_animPosition), and its progress is
	/// clamp01(m_animPosition - i). With curves, the progress is first mapped onto each curve's
	/// time span from first to last key, so every curve needs keys. Example without curves:
	/// position 1.5 shows segments 0 and 1; segment 1 has progress 0.5, so it sits at 1.5*72 = 108
	/// units (negated on the right side) with alpha 0.5 and x scale 0.5.
	/// </summary>
	private void SetPositionAlpha(bool usecurves){
		float pos=0;
		float index=0;
		
		AnimationCurve curvepos=m_isIncreasing ? m_animPosIn : m_animPosOut;
		AnimationCurve curvealpha=m_isIncreasing ? m_animAlphaIn : m_animAlphaOut;
		AnimationCurve curvescale=m_isIncreasing ? m_animScaleIn : m_animScaleOut;
		
		for(int i=0;i<m_levelWidgets.Length;++i){
			index=i;
			if (i+1>Mathf.CeilToInt(m_animPosition)){
				NGUITools.SetActive(m_levelWidgets[i].gameObject,false);
				// The label follows the first segment's visibility and alpha.
				if (i==0){NGUITools.SetActive(m_label.gameObject,false);	}				
			}else{
				NGUITools.SetActive(m_levelWidgets[i].gameObject,true);
				if (i==0){NGUITools.SetActive(m_label.gameObject,true);	}
				
				if (usecurves){
					pos=index+curvepos.Evaluate(Mathf.Lerp(curvepos.keys[0].time,curvepos.keys[curvepos.keys.Length-1].time,Mathf.Clamp01(m_animPosition-index)));
				}else{
					pos=index+Mathf.Clamp01(m_animPosition-index);
				}
				
				if (m_side==ScreenElementSide.Left){
					m_levelWidgets[i].transform.localPosition=new Vector3(pos*m_spacing,m_levelWidgets[i].transform.localPosition.y,m_levelWidgets[i].transform.localPosition.z);
				}else{
					m_levelWidgets[i].transform.localPosition=new Vector3(-pos*m_spacing,m_levelWidgets[i].transform.localPosition.y,m_levelWidgets[i].transform.localPosition.z);
				}
				
				if (usecurves){
					m_levelWidgets[i].alpha=curvealpha.Evaluate(Mathf.Lerp(curvealpha.keys[0].time,curvealpha.keys[curvealpha.keys.Length-1].time,Mathf.Clamp01(m_animPosition-index)));
					m_levelWidgets[i].transform.localScale=new Vector3(curvescale.Evaluate(Mathf.Lerp(curvescale.keys[0].time,curvescale.keys[curvescale.keys.Length-1].time,Mathf.Clamp01(m_animPosition-index))),1.0f,1.0f);
				}else{
					m_levelWidgets[i].alpha=Mathf.Clamp01(m_animPosition-index);
					m_levelWidgets[i].transform.localScale=new Vector3(Mathf.Clamp01(m_animPosition-index),1.0f,1.0f);
				}
				if (i==0){m_label.alpha=m_levelWidgets[i].alpha;}				
			}			
		}
	}
	
	/// <summary>
	/// A blend starts only when none is running; if the target changes during a blend, the blend
	/// goes on toward the new target without restarting its timer.
	/// </summary>
	private void AnimateColors(){
		if (m_newColor!=m_oldColor && !m_isChangingColors){
			m_isChangingColors=true;
			m_hlightAlpha=0.0f;
			m_timeColor=0f;
		}
		
		if (m_isChangingColors){
			m_timeColor+=(m_deltatime*m_colorSpeed);
			// On completion the target is committed and the final write is left to LateUpdate,
			// because in this frame neither branch below writes a static palette color.
			if (m_timeColor>1f){
				m_oldColor=m_newColor;
				m_isChangingColors=false;
				m_onNextFrame=true;
				m_timeColor=1f;
			}
		}

		if(m_isChangingColors){			
			ApplyColorsLerp(m_oldColor,m_newColor,m_timeColor);
		}else{
			// Animated slots change every frame, so they are reapplied on every frame; static
			// colors are not rewritten after the LateUpdate write.
			if (m_newColor>=GameColors.m_cycleColors.Length){
				ApplyColors(m_newColor);
			}
		}
	}

	/// <summary>
	/// For an index at or above the palette count, each segment takes the next slot in turn: with 6
	/// palette colors and index 6, the three segments use slots 6, 7 and 8. A static index gives
	/// every segment the same entry, and the label always uses the base slot.
	/// </summary>
	private void ApplyColorsLerp(int oldcolor,int newcolor,float time){
		int count=GameColors.m_cycleColors.Length;
		int diffw=0;
		int diff2=0;
		
		for(int i=0;i<m_maxLevel;++i){
			m_levelWidgets[i].color=LerpHSV(m_colorSetsGen[oldcolor+diffw].normal,m_colorSetsGen[newcolor+diff2].normal,time);
			m_shadowWidgets[i].color=LerpHSV(m_colorSetsGen[oldcolor+diffw].shadow,m_colorSetsGen[newcolor+diff2].shadow,time);
			m_flashWidgets[i].color=LerpHSV(m_colorSetsGen[oldcolor+diffw].hlight,m_colorSetsGen[newcolor+diff2].hlight,time);
			if (oldcolor>=count){++diffw;}
			if (newcolor>=count){++diff2;}
		}
		m_label.color=LerpHSV(m_colorSetsGen[oldcolor].number,m_colorSetsGen[newcolor].number,time);
	}
	
	/// <summary>
	/// Same slot layout as ApplyColorsLerp, without blending.
	/// </summary>
	private void ApplyColors(int color){
		int count=GameColors.m_cycleColors.Length;
		int diff=0;
		
		for(int i=0;i<m_maxLevel;++i){
			m_levelWidgets[i].color=m_colorSetsGen[color+diff].normal;
			m_shadowWidgets[i].color=m_colorSetsGen[color+diff].shadow;
			m_flashWidgets[i].color=m_colorSetsGen[color+diff].hlight;
			if (color>=count){++diff;}
		}
		m_label.color=m_colorSetsGen[color].number;
	}
	
	/// <summary>
	/// Rebuilds the animated slots. A phase moves forward at m_multiColorsPerSec and wraps at the
	/// palette count; it picks two neighbouring palette entries and the fraction between them.
	/// Slots are filled from the last one down, each offset by one more m_multiColorsSpacing, so
	/// the segments show staggered colors. Example with 6 colors: phase 5.5 picks entries 5 and 0
	/// (the ceiling wraps) at 0.5.
	/// </summary>
	private void AnimateNullColor(){		
		int count = GameColors.m_cycleColors.Length;

		float maxcount=count;
		m_timeMultiColor+=(m_deltatime*m_multiColorsPerSec);
		if (m_timeMultiColor>maxcount){
			m_timeMultiColor-=maxcount;
		}
		
		float multiTime=m_timeMultiColor;
		float distMulti=0.0f;
		
		for (int i=count+m_maxLevel-1;i>=count;--i){						
			multiTime=m_timeMultiColor+distMulti;
			if (multiTime>maxcount){
				multiTime-=maxcount;
			}
			int col1=Mathf.FloorToInt(multiTime);
			if (col1>=count){col1=0;}
			int col2=Mathf.CeilToInt(multiTime);
			if (col2>=count){col2=0;}
			
			float timeLocal=multiTime-(float) col1;
			
			m_colorSetsGen[i].normal=LerpHSV(m_colorSetsGen[col1].normal,m_colorSetsGen[col2].normal,timeLocal);
			m_colorSetsGen[i].hlight=LerpHSV(m_colorSetsGen[col1].hlight,m_colorSetsGen[col2].hlight,timeLocal);
			m_colorSetsGen[i].shadow=LerpHSV(m_colorSetsGen[col1].shadow,m_colorSetsGen[col2].shadow,timeLocal);
			m_colorSetsGen[i].number=LerpHSV(m_colorSetsGen[col1].number,m_colorSetsGen[col2].number,timeLocal);
			
			distMulti+=m_multiColorsSpacing;
		}
	}
	
	/// <summary>
	/// The phase is wrapped back into 0..1 in either direction. Flash overlays are hidden during a
	/// blend. Otherwise, for static colors only, each flash alpha comes from its own curve over its
	/// key span, scaled by m_hlightAlpha; that value grows by the frame delta up to 1, so the
	/// flashes fade back in over about a second.
	/// </summary>
	private void AnimateCycle(){
		m_cycle+=m_deltatime*m_flashesPerSec;
		if (m_cycle>1.0f){m_cycle-=1.0f;}
		if (m_cycle<0.0f){m_cycle+=1.0f;}		
		if (m_isChangingColors){
			for(int i=0;i<m_flashWidgets.Length;++i){
				m_flashWidgets[i].alpha=0.0f;
			}
		}else{
			if ((int)m_color<GameColors.m_cycleColors.Length){
				for(int i=0;i<m_flashWidgets.Length;++i){
					m_flashWidgets[i].color=new Color(m_flashWidgets[i].color.r,m_flashWidgets[i].color.g,m_flashWidgets[i].color.b,m_flashAnims[i].Evaluate(Mathf.Lerp(m_flashAnims[i].keys[0].time,m_flashAnims[i].keys[m_flashAnims[i].keys.Length-1].time,m_cycle))*m_hlightAlpha);
				}
			}
			if (m_hlightAlpha>1.0f){
				m_hlightAlpha=1.0f;
			}else{
				m_hlightAlpha+=m_deltatime;
			}
		}
	}

	/// <summary>
	/// Slots below the palette count copy the matching authored entry; every slot from the count
	/// upward starts as a copy of the authored entry at index count.
	/// </summary>
	private void SetColorSetArrays(){
		m_colorSetsGen=new UIIngameHUDComboColors[GameColors.m_cycleColors.Length+m_maxLevel];
		for(int i=0;i<m_colorSetsGen.Length;++i){
			m_colorSetsGen[i]=new UIIngameHUDComboColors();
			m_colorSetsGen[i].Set(m_colorSets[Mathf.Min(i,GameColors.m_cycleColors.Length)]);
		}
	}

	/// <summary>
	/// m_oldColor starts at 0, so a nonzero m_color blends in from slot 0 over the first frames.
	/// SetColorSetArrays runs with the serialized m_maxLevel; CheckSizes then replaces it with the
	/// widget count, and Update rebuilds the array whenever it is shorter than palette count +
	/// m_maxLevel.
	/// </summary>
	void Start () {
		m_deltatime=0.0f;
		m_isChangingColors=false;
		SetColors();
		m_oldColor=0;
		
		SetColorSetArrays();
		
		CheckSizes();
		SetColors();
		// Setting the position straight to the level skips the slide-in on the first frame.
		m_animPosition=(float)m_level;

		// Null curves are replaced with a 0-to-1 ramp (a constant 1 for scale), because later
		// evaluation reads their keys.
		if (m_animPosIn==null){
			m_animPosIn=new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));
		}
		if (m_animPosOut==null){
			m_animPosOut=new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));
		}
		if (m_animAlphaIn==null){
			m_animAlphaIn=new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));
		}
		if (m_animAlphaOut==null){
			m_animAlphaOut=new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));
		}
		if (m_animScaleIn==null){
			m_animScaleIn=new AnimationCurve(new Keyframe(0,1),new Keyframe(1,1));
		}
		if (m_animScaleOut==null){
			m_animScaleOut=new AnimationCurve(new Keyframe(0,1),new Keyframe(1,1));
		}
		for(int i=0;i<m_flashAnims.Length;++i){
			if (m_flashAnims[i]==null){
				m_flashAnims[i]=new AnimationCurve(new Keyframe(0,0),new Keyframe(1,1));
			}
		}
		
		m_label.text=m_level.ToString()+(m_level>0 ? "x":string.Empty);
		
	}

	/// <summary>
	/// Order matters: animated slots are regenerated before AnimateColors reads them, and
	/// AnimateCycle runs after AnimateColors so it sees this frame's blend state. With
	/// ExecuteInEditMode this also runs in the editor.
	/// </summary>
	void Update () {
		m_deltatime=Time.deltaTime;
		if (m_level<0){m_level=0;}
		if (m_level>m_maxLevel){m_level=m_maxLevel;}

		// Rebuilds the array when the palette or m_maxLevel has grown, so every slot index used by
		// the apply methods stays in range.
		if (m_colorSetsGen.Length<GameColors.m_cycleColors.Length+m_maxLevel){
			SetColorSetArrays();
		}
		
		m_label.text=m_level.ToString()+"x";		
		SetColors();
		AnimateNullColor();
		AnimateColors();
		AnimateCycle();
		AnimateLinear();
		SetPositionAlpha(true);
		SetSides();
		
	}
	
	/// <summary>
	/// Writes the exact target colors in the frame a blend ends.
	/// </summary>
	void LateUpdate(){
		if (m_onNextFrame){
			m_onNextFrame=false;
			ApplyColors(m_newColor);
		}
	}
}
