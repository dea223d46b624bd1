/*
 * Base for cap list entries: it holds the containers, the button and a count label, and forwards
 * button presses to the onClick delegate. Setting the count writes the label, and OnEnable
 * reapplies the serialized count. It runs in edit mode too.
 */
using UnityEngine;

using System;

[ExecuteInEditMode]

public class UICapItemBase : MonoBehaviour {
	
	public delegate void ButtonClick (UICapItemBase capBase);
	public ButtonClick onClick;
	
	public UIWidget m_masterContainer;
	public UIWidget m_container;
	
	public UIButton m_button;
	public UILabel m_label;
	
	[SerializeField]
	private string m_prefix = string.Empty;
	
	[SerializeField]
	protected int _count = 888;
	public int m_count { get { return _count; } set { SetCounter(value, m_label); _count = value; }}
	
	
	protected void SetCounter (int i, UILabel l) {
		SetCounter(i, l, string.Empty);
	}
	
	protected void SetCounter (int i, UILabel l, string prefix) {
		// Counts of 0 and 1 show a blank label. Other counts get m_prefix in front, so 5 with the
		// prefix "x" shows "x5".
		if (l) l.text = (i == 0 || i == 1) ? string.Empty : m_prefix+i.ToString();
		else Console.LogError("(UICapItemBase)'" + name + "': m_label is a null reference.");
	}
	
	/////
	//
	// MAIN FUNCTIONS
	//
	/////
	void Start () {
	}
	
	void OnEnable () {
		SetCounter(_count, m_label);
	}

	void Update () {
	}
	
	public virtual void ButtonPressed () {
		if (onClick != null) onClick(this);
	}
}
