/*
 * Cap list entry that owns a UICap under a spawn point, scales itself by its distance from the
 * panel center, and reports when it is centered. Reading or writing the cap number passes through
 * to the cap and spawns it lazily: an existing UICap under the spawn point is reused, and
 * otherwise the prefab is instantiated after the spawn point's children are cleared. onCenterCap
 * fires once each time the item enters the center.
 */
using UnityEngine;

using System;

public class UICapItem : UICapItemBase {
	
	public delegate void CallbackOnCenterCap (UICapItem cap);
	public CallbackOnCenterCap onCenterCap = null;
	
	[HideInInspector]
	public bool m_onCenter;

	public Transform m_paperSide;
	public UICap m_cap;
	[SerializeField]
	private Transform m_spawn;
	[SerializeField]
	private UICap m_prefab;
	public int m_listIndex;
	
	
	[SerializeField]
	private int _capNum;
	private float m_lastDist;

	[SerializeField] 
	private bool		m_haltAutoCapSpawn = false;
	
	public int m_capNum { 
		get { 
			// The getter refreshes the cached number from the cap; the setter mirrors a new value
			// onto it.
			if (m_cap != null) {
				_capNum = m_cap.m_capNum;
				return _capNum; 
			} else {
				SpawnCap();
				if (m_cap == null)
					Console.LogError("(UICapItem)'" + name + "': m_cap is a null reference.");
				return _capNum; 
			}
		} 
		set {
			_capNum = value;
			if (m_cap != null) {
				m_cap.m_capNum = value; 
			} else {
				SpawnCap(); 
				if (m_cap == null)
					Console.LogError("(UICapItem)'" + name + "': m_cap is a null reference.");
			}
		} 
	}
	
	
	/////
	//
	// Cap Spawner
	//
	/////
	[ContextMenu("Spawn Cap")]
	void SpawnCap () {
		
		// The halt flag blocks all spawning, the context menu included, so m_cap can stay null and
		// the property logs errors.
		if (m_haltAutoCapSpawn) 
			return;
		
		if (m_cap == null) {
			if (m_spawn == null) {
				Console.LogError("(UICapItem)'" + name + "': m_spawn point is a null reference!");
				return;
			}
			m_cap = m_spawn.GetComponentInChildren<UICap>();
			if (m_cap == null) {
				SpawnCapFromPrefab();
			} else
				m_cap.m_capNum = _capNum;
		} else _capNum = m_cap.m_capNum;
	}
	
	void SpawnCapFromPrefab () {
		if (m_prefab == null) {
			Console.LogError("(UICapItem)'" + name + "': m_prefab is a null reference!");
			return;
		}
		// Existing children of the spawn point are destroyed before the prefab is added.
		NGUITools.DestroyChildren(m_spawn);
		m_cap = NGUITools.AddChild(m_spawn.gameObject, m_prefab.gameObject).GetComponent<UICap>();
		
		if (m_cap != null) m_cap.m_capNum = _capNum;
		else Console.LogError("(UICapItem)'" + name + "': could not spawn a cap.");		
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
		SpawnCap();
	}

	void Update () {
	}
	
	/// <summary>
	///  Late Update because some objects need it to know the correct positions and if there are inside parent panel.
	/// </summary>
	void LateUpdate () {
		if (m_masterContainer.panel != null) {
			/// Min screen on X axis.
			Vector3 minScreenX = m_masterContainer.panel.worldCorners[0];
			/// Central screen on X axis.
			Vector3 centralScreen = (m_masterContainer.panel.worldCorners[0] + m_masterContainer.panel.worldCorners[1] + m_masterContainer.panel.worldCorners[2] + m_masterContainer.panel.worldCorners[3]) * 0.25f;
			/// Calcule distance.
			float distCorner = Mathf.Abs(minScreenX.x - centralScreen.x);
			// The fraction is the horizontal offset of the container from the panel center over
			// half the panel width, clamped to 0–1, and the scale is lerp(0.75, 1, (1-d)^0.75).
			// For example, d = 0.5 gives about 0.595, so the scale is about 0.90.
			if (distCorner > 0) {
				float minScale = 0.75f;
				float maxScale = 1f;
				float delimiter = 0.75f;
				
				Vector3 centralContainer = (m_masterContainer.worldCorners[0] + m_masterContainer.worldCorners[1] + m_masterContainer.worldCorners[2] + m_masterContainer.worldCorners[3]) * 0.25f;
				
				float distanceCenter = Vector3.Distance(centralContainer, centralScreen);
				// The callback fires only on entering the 0.1 world-unit center zone, not while
				// the item stays inside it.
				if (!m_onCenter && distanceCenter < 0.1f && onCenterCap != null) {
					onCenterCap(this);
				}
				m_onCenter = distanceCenter < 0.1f;
				
				float distance = Mathf.Clamp(Mathf.Abs(centralContainer.x - centralScreen.x) / Mathf.Abs(minScreenX .x - centralScreen.x), 0.0f, 1.0f);
				float value = Mathf.Pow(1.0f - distance, delimiter);
				m_masterContainer.transform.localScale = Vector3.Lerp(new Vector3(minScale, minScale, 1.0f) , new Vector3(maxScale, maxScale, 1.0f), value);
				m_lastDist = distance;
			}

			// Update "culling".
			NGUITools.SetActive(m_container.gameObject, UIWindow.WidgetInsidePanel(m_masterContainer, m_masterContainer.panel));
		}
	}
}
