/*
 * Shows or hides m_go depending on how the UI width, derived from the UIRoot's active height and
 * the camera aspect, compares with m_width under m_condition. Start caches the height and picks a
 * camera, then ActivateGO runs once and, while m_onUpdateToo is set, on every Update.
 */
using UnityEngine;


[ExecuteInEditMode]
public class UIActivateByWidth : MonoBehaviour {

	public enum UIActivateByWidthType {
		GreaterThan,
		GreaterOrEqualThan,
		Equal,
		Different,
		LesserThan,
		LesserOrEqualThan

	}

	public GameObject m_go;
	public UIActivateByWidthType m_condition;
	public int m_width;

	private float m_UIHeight;
	private float m_UIWidth;


	public Camera m_UICameraObject;
	public bool m_AutoSetUICameraToMainCamera;

	public bool m_onUpdateToo = true;

	void Start () {
		m_UIHeight = NGUITools.FindInParents<UIRoot>(gameObject).activeHeight;
		if(m_AutoSetUICameraToMainCamera || m_UICameraObject == null)  { m_UICameraObject = Camera.main;}
		ActivateGO ();
	}
	
	void Update () {
		if (m_onUpdateToo) {
			ActivateGO ();
		}
	}
	
	public void ActivateGO() {
		
		// Width is height times aspect: activeHeight 720 with a 16:9 camera gives 1280. With no
		// camera the screen's pixel ratio is used, and the float cast keeps that division from
		// truncating.
		m_UIWidth = m_UIHeight * (m_UICameraObject != null ? m_UICameraObject.aspect : Screen.width / (float)Screen.height);

		bool activate = true;

		// The width is rounded before comparing, so 1279.6 counts as Equal to 1280.
		switch (m_condition) {
		case UIActivateByWidthType.GreaterThan: 				activate = Mathf.RoundToInt(m_UIWidth) > m_width; 	break;
		case UIActivateByWidthType.GreaterOrEqualThan: 	activate = Mathf.RoundToInt(m_UIWidth) >= m_width; 	break;
		case UIActivateByWidthType.Equal: 							activate = Mathf.RoundToInt(m_UIWidth) == m_width; 	break;
		case UIActivateByWidthType.Different: 					activate = Mathf.RoundToInt(m_UIWidth) != m_width; 	break;
		case UIActivateByWidthType.LesserThan: 					activate = Mathf.RoundToInt(m_UIWidth) < m_width; 	break;
		case UIActivateByWidthType.LesserOrEqualThan: 	activate = Mathf.RoundToInt(m_UIWidth) <= m_width; 	break;
		}
		NGUITools.SetActive(m_go, activate);
	}

}
