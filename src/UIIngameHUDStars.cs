/*
 * Animates a row of star widgets between an unlit and a lit pose whenever the public m_stars flags
 * change. Update compares each flag with its last settled value in m_old. A mismatch starts a run
 * whose direction is +1 (star turned on) or -1 (turned off), and advances anim from 0 to 1. While
 * the run lasts, AnimateElement drives rotation, alpha and uniform scale through SetAnimatedValue.
 * When anim passes 1, the flag is committed to m_old and the element is marked late, so LateUpdate
 * keeps applying the settled pose. m_elements, m_stars and m_old are indexed together.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIIngameHUDStars : MonoBehaviour
{
	[System.Serializable]
	public class UIIngameHUDStarsElement
	{
		public UIWidget widget;
		public float anim = 0.0f;
		public int isAnimating = 0;
		public bool late = false;
	}

	[SerializeField] Vector2 		m_timeMinMax 		= new Vector2(1.0f, 1.0f);
	[SerializeField] Vector2 		m_angleMinMax 		= new Vector2(0f, 0f);
	/// <summary>
	/// Each In curve is used while a star turns on and each Out curve while it turns off. The
	/// MinMax x is the unlit value and y is the lit value.
	/// </summary>
	[SerializeField] AnimationCurve m_angleCurveIn 		= new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	[SerializeField] AnimationCurve m_angleCurveOut 	= new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	[SerializeField] Vector2 		m_alphaMinMax 		= new Vector2(0f, 1f);
	[SerializeField] AnimationCurve m_alphaCurveIn 		= new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	[SerializeField] AnimationCurve m_alphaCurveOut 	= new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	[SerializeField] Vector2 		m_scaleMinMax 		= new Vector2(0f, 1f);
	[SerializeField] AnimationCurve m_scaleCurveIn 		= new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	[SerializeField] AnimationCurve m_scaleCurveOut 	= new AnimationCurve(new Keyframe(0f, 0f), new Keyframe(1f, 1f));
	
	[SerializeField] public UIIngameHUDStarsElement[] 	m_elements 	= new UIIngameHUDStarsElement[3] { new UIIngameHUDStarsElement(), new UIIngameHUDStarsElement(), new UIIngameHUDStarsElement() };
	public bool[] 						m_stars 	= new bool[3];
	/// <summary>
	/// Starts as all lit, while m_stars starts all false, so all three stars play their turn-off
	/// run when the component first updates.
	/// </summary>
	private bool[]  					m_old 		= new bool[3]{ true, true, true, };

	/// <summary>
	/// With isInput true, the value goes from input at time 0 to output at time 1 along curveIn.
	/// Otherwise it goes from output at time 0 to input at time 1 along curveOut. Time is mapped
	/// onto the curve's key span: keys at 0 and 2 with time 0.5 evaluate the curve at 1.
	/// LerpUnclamped lets curve values above 1 overshoot the endpoints, but the two ends return the
	/// exact values.
	/// </summary>
	private float SetAnimatedValue(AnimationCurve curveIn, AnimationCurve curveOut, float input, float output, float time, bool isInput)
	{
		if (isInput)
		{
			if (Mathf.Approximately(Mathf.Clamp01(time), 1f) || time >= 1f)
			{
				return output;
			}
			if (Mathf.Approximately(Mathf.Clamp01(time), 0f) || time <= 0f)
			{
				return input;
			}
			return Mathf.LerpUnclamped(input, output, curveIn.Evaluate(Mathf.Lerp(curveIn.keys[0].time, curveIn.keys[curveIn.keys.Length - 1].time, Mathf.Clamp01(time))));
		}
		else
		{
			if (Mathf.Approximately(Mathf.Clamp01(time), 1f) || time >= 1f)
			{
				return input;
			}
			if (Mathf.Approximately(Mathf.Clamp01(time), 0f) || time <= 0f)
			{
				return output;
			}
			return Mathf.LerpUnclamped(output, input, curveOut.Evaluate(Mathf.Lerp(curveOut.keys[0].time, curveOut.keys[curveOut.keys.Length - 1].time, Mathf.Clamp01(time))));
		}
	}

	void Start ()
	{
		foreach (var current in m_elements)
		{
			// Throws on the first misconfigured element, so a bad setup fails at start instead of
			// in every Update.
			if (current == null) throw new System.Exception("UIIngameHUDStars.'" + name + "': there are no stars on the behavior.");
			if (current.widget == null) throw new System.Exception("UIIngameHUDStars.'" + name + "': star widgets not properly configured.");
		}
	}

	void Update ()
	{
		for (int i = 0; i < m_elements.Length; i++)
		{
			if (m_elements[i].isAnimating == 0)
			{
				if (m_stars[i] != m_old[i])
				{
					m_elements[i].isAnimating = m_stars[i] ? 1 : -1;
					m_elements[i].anim = 0f;
				}
				else
				{
					// At rest, a lit star keeps anim 0 and an unlit one keeps anim 1. The
					// LateUpdate pass, which runs with isAnimating 0, turns these into the y value
					// and the x value respectively.
					m_elements[i].anim = m_stars[i] ? 0f : 1f;
				}
			}
			else
			{
				// With m_timeMinMax.x = 0.5 and a 0.016 s frame, anim grows by 0.032 per frame, so
				// a turn-on run lasts about 31 frames.
				m_elements[i].anim += Time.deltaTime / (m_elements[i].isAnimating == 1 ? (m_timeMinMax.x) : (m_timeMinMax.y));
				
				float output = 0f;
				if (m_elements[i].anim > 1f)
				{
					m_elements[i].anim = 1f;
					m_old[i] = m_stars[i];
					m_elements[i].isAnimating = 0;
					// late is never cleared, so from here on LateUpdate re-applies this element's
					// pose every frame.
					m_elements[i].late = true;
				}
				else
				{
					AnimateElement(i);
				}
			}
		}
	}

	void LateUpdate()
	{
		for (int i = 0; i < m_elements.Length; i++)
		{
			if (m_elements[i].late)
			{
				AnimateElement(i);
			}
		}
	}

	void AnimateElement(int i)
	{
		float output = 0f;
		
		output = SetAnimatedValue(m_angleCurveIn, m_angleCurveOut, m_angleMinMax.x, m_angleMinMax.y, m_elements[i].anim, m_elements[i].isAnimating > 0);
		m_elements[i].widget.transform.localEulerAngles = new Vector3(0f, 0f, output);
		
		output = SetAnimatedValue(m_alphaCurveIn, m_alphaCurveOut, m_alphaMinMax.x, m_alphaMinMax.y, m_elements[i].anim, m_elements[i].isAnimating > 0);
		m_elements[i].widget.alpha = output;
		
		output = SetAnimatedValue(m_scaleCurveIn, m_scaleCurveOut, m_scaleMinMax.x, m_scaleMinMax.y, m_elements[i].anim, m_elements[i].isAnimating > 0);
		m_elements[i].widget.transform.localScale = new Vector3(output, output, output);
		
		// Marks the widget dirty so the alpha change is redrawn.
		m_elements[i].widget.SetDirty();
	}
}
