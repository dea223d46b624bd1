/*
 * Scales each child of m_transforms according to where it sits relative to this transform.
 * Children shrink to zero as they leave an angular wedge whose edges change with distance.
 * UpdateAngles runs at Start and on every Update. It turns the inspector angles and this
 * transform's z rotation into edge cosines for four distance rings. Update puts each child's
 * offset into local space and normalizes its distance. It then picks the two rings around that
 * distance, interpolates their edge cosines, and compares them with the cosine between the child's
 * direction and local right. Children with y >= 0 use the left angles and curve, and the others
 * use the right ones.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UILogoStarFade : MonoBehaviour
{
	public Transform m_transforms;
	public Transform m_root;
	public bool m_active = true;
	public bool m_debug = true;
	public float m_distance = 232.0f;
	public Vector3 m_dir = Vector3.forward;
	public Vector2 m_angleLeft3 = new Vector2(30.0f, 45.0f);
	public Vector2 m_angleLeft2 = new Vector2(30.0f, 45.0f);
	public Vector2 m_angleLeft1 = new Vector2(30.0f, 45.0f);
	public Vector2 m_angleLeft0 = new Vector2(30.0f, 45.0f);
	public AnimationCurve m_animCurveLeft = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
	public Vector2 m_angleRight3 = new Vector2(30.0f, 45.0f);
	public Vector2 m_angleRight2 = new Vector2(30.0f, 45.0f);
	public Vector2 m_angleRight1 = new Vector2(30.0f, 45.0f);
	public Vector2 m_angleRight0 = new Vector2(30.0f, 45.0f);
	public AnimationCurve m_animCurveRight = AnimationCurve.EaseInOut(0.0f, 0.0f, 1.0f, 1.0f);
	private Vector4 m_normalizedAngles3;
	private Vector4 m_normalizedAngles2;
	private Vector4 m_normalizedAngles1;
	private Vector4 m_normalizedAngles0;
	private Vector4 m_ang3;
	private Vector4 m_ang2;
	private Vector4 m_ang1;
	private Vector4 m_ang0;
	private void UpdateAngles()
	{
		m_dir = transform.localToWorldMatrix.MultiplyVector(Vector3.right).normalized;
		float z = transform.localEulerAngles.z;
		// Left edges are shifted by -z + 90 and right edges by +z - 90. For example, z = 0 with a
		// left angle of 30 gives 120 degrees, whose cosine is -0.5.
		m_ang3.x = m_angleLeft3.x - z + 90.0f;
		m_ang3.y = m_angleLeft3.y - z + 90.0f;
		m_ang3.z = m_angleRight3.x + z - 90.0f;
		m_ang3.w = m_angleRight3.y + z - 90.0f;
		m_ang2.x = m_angleLeft2.x - z + 90.0f;
		m_ang2.y = m_angleLeft2.y - z + 90.0f;
		m_ang2.z = m_angleRight2.x + z - 90.0f;
		m_ang2.w = m_angleRight2.y + z - 90.0f;
		m_ang1.x = m_angleLeft1.x - z + 90.0f;
		m_ang1.y = m_angleLeft1.y - z + 90.0f;
		m_ang1.z = m_angleRight1.x + z - 90.0f;
		m_ang1.w = m_angleRight1.y + z - 90.0f;
		m_ang0.x = m_angleLeft0.x - z + 90.0f;
		m_ang0.y = m_angleLeft0.y - z + 90.0f;
		m_ang0.z = m_angleRight0.x + z - 90.0f;
		m_ang0.w = m_angleRight0.y + z - 90.0f;
		m_normalizedAngles3 = new Vector4(Mathf.Cos(Mathf.Deg2Rad * m_ang3.x), Mathf.Cos(Mathf.Deg2Rad * m_ang3.y), Mathf.Cos(Mathf.Deg2Rad * m_ang3.z), Mathf.Cos(Mathf.Deg2Rad * m_ang3.w));
		m_normalizedAngles2 = new Vector4(Mathf.Cos(Mathf.Deg2Rad * m_ang2.x), Mathf.Cos(Mathf.Deg2Rad * m_ang2.y), Mathf.Cos(Mathf.Deg2Rad * m_ang2.z), Mathf.Cos(Mathf.Deg2Rad * m_ang2.w));
		m_normalizedAngles1 = new Vector4(Mathf.Cos(Mathf.Deg2Rad * m_ang1.x), Mathf.Cos(Mathf.Deg2Rad * m_ang1.y), Mathf.Cos(Mathf.Deg2Rad * m_ang1.z), Mathf.Cos(Mathf.Deg2Rad * m_ang1.w));
		m_normalizedAngles0 = new Vector4(Mathf.Cos(Mathf.Deg2Rad * m_ang0.x), Mathf.Cos(Mathf.Deg2Rad * m_ang0.y), Mathf.Cos(Mathf.Deg2Rad * m_ang0.z), Mathf.Cos(Mathf.Deg2Rad * m_ang0.w));
		if (m_animCurveLeft.length == 0 || m_animCurveRight.length == 0)
		{
			// The error is only logged, and Update still reads the last key of each curve.
			Console.LogError("UILogoStarFade.'" + name + "': One or more animation curves are not defined for this behavior.");
		}
	}

	private void Start()
	{
		UpdateAngles();
	}

	private void Update()
	{
		UpdateAngles();
		if (m_active)
		{
			float scale = 0f;
			float num = 0f;
			float t = 0f;
			Vector3 vector = Vector3.zero;
			// Only the direct children of m_transforms are visited.
			foreach (Transform tran in m_transforms.transform)
			{
				vector = transform.worldToLocalMatrix.MultiplyVector(tran.position - transform.position);
				// The distance is divided by m_distance times this transform's and the root's x
				// scale. With 232, 1 and 1, an offset of 116 gives num 0.5, which selects the 0.5
				// to 0.75 band with t = 0.
				num = vector.magnitude / (m_distance * transform.localScale.x * m_root.localScale.x);
				if (vector.y >= 0f)
				{
					if (num >= 0.25f)
					{
						if (num >= 0.5f)
						{
							if (num >= 0.75f)
							{
								// Past 1, InverseLerp clamps t to 1, so ring 3 holds for all
								// farther children.
								t = Mathf.InverseLerp(0.75f, 1f, num);
								// Dot with local right is the x of the unit offset. InverseLerp
								// gives 0 at the y edge cosine and 1 at the x edge cosine, clamped
								// between them.
								scale = Mathf.Max(0.0f, Mathf.InverseLerp(Mathf.Lerp(m_normalizedAngles2.y, m_normalizedAngles3.y, t), Mathf.Lerp(m_normalizedAngles2.x, m_normalizedAngles3.x, t), Vector3.Dot(vector.normalized, Vector3.right)));
							}
							else
							{
								t = Mathf.InverseLerp(0.5f, 0.75f, num);
								scale = Mathf.Max(0.0f, Mathf.InverseLerp(Mathf.Lerp(m_normalizedAngles1.y, m_normalizedAngles2.y, t), Mathf.Lerp(m_normalizedAngles1.x, m_normalizedAngles2.x, t), Vector3.Dot(vector.normalized, Vector3.right)));
							}
						}
						else
						{
							t = Mathf.InverseLerp(0.25f, 0.5f, num);
							scale = Mathf.Max(0.0f, Mathf.InverseLerp(Mathf.Lerp(m_normalizedAngles0.y, m_normalizedAngles1.y, t), Mathf.Lerp(m_normalizedAngles0.x, m_normalizedAngles1.x, t), Vector3.Dot(vector.normalized, Vector3.right)));
						}
					}
					else
					{
						scale = Mathf.Max(0.0f, Mathf.InverseLerp(m_normalizedAngles0.y, m_normalizedAngles0.x, Vector3.Dot(vector.normalized, Vector3.right)));
					}
					// The curve value is multiplied by the curve's last key time and then clamped
					// to 0..1 by Lerp. With the default ease curve, whose last key time is 1, an
					// input of 0.5 gives a scale of 0.5.
					scale = Mathf.Lerp(0f, 1f, m_animCurveLeft.Evaluate(scale) * m_animCurveLeft[m_animCurveLeft.length - 1].time);
				}
				else
				{
					if (num >= 0.25f)
					{
						if (num >= 0.5f)
						{
							if (num >= 0.75f)
							{
								t = Mathf.InverseLerp(0.75f, 1f, num);
								scale = Mathf.Max(0.0f, Mathf.InverseLerp(Mathf.Lerp(m_normalizedAngles2.w, m_normalizedAngles3.w, t), Mathf.Lerp(m_normalizedAngles2.z, m_normalizedAngles3.z, t), Vector3.Dot(vector.normalized, Vector3.right)));
							}
							else
							{
								t = Mathf.InverseLerp(0.5f, 0.75f, num);
								scale = Mathf.Max(0.0f, Mathf.InverseLerp(Mathf.Lerp(m_normalizedAngles1.w, m_normalizedAngles2.w, t), Mathf.Lerp(m_normalizedAngles1.z, m_normalizedAngles2.z, t), Vector3.Dot(vector.normalized, Vector3.right)));
							}
						}
						else
						{
							t = Mathf.InverseLerp(0.25f, 0.5f, num);
							scale = Mathf.Max(0.0f, Mathf.InverseLerp(Mathf.Lerp(m_normalizedAngles0.w, m_normalizedAngles1.w, t), Mathf.Lerp(m_normalizedAngles0.z, m_normalizedAngles1.z, t), Vector3.Dot(vector.normalized, Vector3.right)));
						}
					}
					else
					{
						scale = Mathf.Max(0.0f, Mathf.InverseLerp(m_normalizedAngles0.w, m_normalizedAngles0.z, Vector3.Dot(vector.normalized, Vector3.right)));
					}
					// The right side evaluates its curve at 1 - scale, which mirrors the mapping
					// used by the left side.
					scale = Mathf.Lerp(0f, 1f, m_animCurveRight.Evaluate(1f - scale) * m_animCurveRight[m_animCurveRight.length - 1].time);
				}
				tran.localScale = new Vector3(scale, scale, scale);
			}
		}
	}
}
