/*
 * Points an NGUI widget's four edge anchors at the transforms given in the inspector and
 * recalculates the widget, run from the context menu; sides left empty are skipped.
 */
using UnityEngine;

/// <summary>
/// Sets up advanced anchors for complex situations
/// </summary>
[ExecuteInEditMode]
public class AdvancedAnchorSetter : MonoBehaviour {
	[Header("Anchors:")]
	public UIWidget m_widget;

	[Header("Anchors:")]
	public Transform m_left;
	public Transform m_right;
	public Transform m_bottom;
	public Transform m_top;
	
	void Start(){
		// Only a missing widget is looked up here, so SetAdvancedAnchors needs Start to have run
		// first or m_widget to be assigned in the inspector.
		if (m_widget==null) {
			m_widget=GetComponent<UIWidget>();
		}
	}

	[ContextMenu("Set Advanced Anchors")]
	public void SetAdvancedAnchors (){
		m_widget.ResetAnchors();
		if (m_left!=null) {
			m_widget.leftAnchor.target=m_left;
		}
		if (m_right!=null) {
			m_widget.rightAnchor.target=m_right;
		}
		if (m_bottom!=null) {
			m_widget.bottomAnchor.target=m_bottom;
		}
		if (m_top!=null) {
			m_widget.topAnchor.target=m_top;
		}
		m_widget.UpdateAnchors();
	}
}
