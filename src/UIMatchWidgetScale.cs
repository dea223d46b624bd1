using UnityEngine;

public class UIMatchWidgetScale : MonoBehaviour
{
	public UIWidget m_source;
	public Vector2 m_originalSize;

	public Transform m_target;
	
	private Vector2 m_v;
	
	void Update()
	{
		// The size checks prevent division by zero before an original size is set.
		if(m_source != null && m_target != null && m_originalSize.x > 0 && m_originalSize.y > 0)
		{
			m_v = new Vector2(m_source.width / m_originalSize.x, m_source.height / m_originalSize.y);
			// X and Y follow the size ratio. Z is the ratio vector's length times the constant, so
			// ratios of 1 and 1 give z ≈ 1.
			m_target.localScale = new Vector3(m_v.x, m_v.y, m_v.magnitude * ManagerConstants.rootOfTwoOverTwo);
		}
	}
}

/// <summary>
/// Constants shared by the managers.
/// </summary>
public static class ManagerConstants
{
	/// <summary>
	/// The square root of 2 over 2 (1 over the square root of 2), so a vector of two 1s has a
	/// scaled length of 1.
	/// </summary>
	public const float rootOfTwoOverTwo = 0.70710678f;
}
