/*
 * Gathers every object of m_object's runtime type and filters them by whether they sit under this
 * transform and are active in the hierarchy. The survivors are stored in m_list sorted by name.
 * Each candidate is logged with both test results. With m_includeInactive set, the search uses
 * Resources.FindObjectsOfTypeAll, which also returns inactive objects and assets.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Collect objects by type.
/// </summary>
public class CollectObjectsByType : MonoBehaviour {
	[Header("Type:", order = 1)]
	public UnityEngine.Object m_object;

	public bool m_includeInactive = true;
	/// <summary>
	/// IsChildOf also counts this transform itself as a child.
	/// </summary>
	public bool m_childOnly = true;
	public bool m_mustBeActiveInHierarchy = false;

	[HideInInspector]
	public List<UnityEngine.Object> m_list;

	public void Remove(UnityEngine.Object o){
		try {
			m_list.Remove(o);
		}catch{}
	}
	[ContextMenu("Collect Objects")]
	public void CollectObjects (){
		if (m_object==null) {
			Console.Log("CollectObjectsByType:: null");
			return;
		}

		m_list.Clear();

		if (!m_includeInactive) {
			foreach (UnityEngine.Object o in UnityEngine.Object.FindObjectsOfType(m_object.GetType())) {
				m_list.Add(o);
			}
		} else {
			foreach (UnityEngine.Object o in Resources.FindObjectsOfTypeAll(m_object.GetType())) {
				m_list.Add(o);
			}
		}

		// ExportDatas
		string s="CollectObjectsByType:: "+m_list.Count+"\n";

		List<UnityEngine.Object> n=new List<UnityEngine.Object>();
		foreach (UnityEngine.Object o in m_list) {
			// Both stay true for types that are neither GameObject nor Component, so such
			// objects pass both filters.
			bool b1=true, b2=true;
			if (o is GameObject) {
				b1=(o as GameObject).transform.IsChildOf(transform);
				b2=(o as GameObject).activeInHierarchy;
			}
			// GameObject is not a Component, so at most one of these two blocks runs for an
			// object.
			if (o is Component) {
				b1=(o as Component).transform.IsChildOf(transform);
				b2=(o as Component).gameObject.activeInHierarchy;
			}
			// Each filter passes when its test holds or its switch is off. With m_childOnly off
			// and m_mustBeActiveInHierarchy on, an inactive object outside this hierarchy is
			// dropped.
			if (b1 || (!m_childOnly)) {
				if (b2 || (!m_mustBeActiveInHierarchy)) {
					n.Add(o);
				}
			}
			s+="    "+o.name+"\t: allow\t"+b1+",\tactive\t"+b2+",\t;\n";
		}

		// Names are compared with the current culture's string comparison.
		n.Sort((i1, i2) => i1.name.CompareTo(i2.name));
		m_list.Clear();
		foreach (var o in n) {
			m_list.Add(o);
		}
		Console.Log(s);
	}

	[ContextMenu("Select all")]
	public void SelectThemAll (){
		if (m_list.Count<=0) {
			Console.LogError("CollectObjectsByType:: no objects in list");
			return;
		}
	}

	[ContextMenu("Select all gameobjects")]
	public void SelectThemAllGameObjects (){
		if (m_list.Count<=0) {
			Console.LogError("CollectObjectsByType:: no objects in list");
			return;
		}
		// wrap objects
		List<GameObject> g=new List<GameObject>();
		foreach (UnityEngine.Object o in m_list) {
			if (o is GameObject){
				g.Add(o as GameObject);
			}
			if (o is MonoBehaviour) {
				if ((o as MonoBehaviour).gameObject!=null) {
					g.Add((o as MonoBehaviour).gameObject);
				}
			}
		}
	}

}
