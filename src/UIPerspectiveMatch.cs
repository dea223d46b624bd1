/*
 * Scales this object in proportion to its distance from a perspective camera, so its on-screen
 * size stays fixed, then runs m_adjustWidth when one is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIPerspectiveMatch : MonoBehaviour 
{
	public float m_scale = 1;
	public Camera m_camera;
	
	public AdjustWidth m_adjustWidth;
	
	public bool m_executeOnUpdate = false;
	
	[ContextMenu("Execute Now")]
	public void ExecuteNow()
	{
		if(m_camera != null)
		{
			MatchCamera();
		}
		if(m_adjustWidth != null)
		{
			m_adjustWidth.Adjust();
		}
	}

	void Start()
	{
		if(m_camera == null)
		{
			m_camera = UICamera.mainCamera;
			return;
		}
		
		MatchCamera();
	}
	
	void Update()
	{
		if(m_executeOnUpdate)
		{
			ExecuteNow();
		}
	}
	
	private void MatchCamera()
	{
		// 1/tan(90° − fov/2) equals tan(fov/2): at distance 10 with a 60° FOV, v ≈ 5.77.
		float v = Vector3.Distance(transform.position, m_camera.transform.position)/Mathf.Tan(Mathf.Deg2Rad*(90 - m_camera.fieldOfView/2));
		transform.localScale = new Vector3(m_scale*v, m_scale*v, m_scale*v);
	}
}
