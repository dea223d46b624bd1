using UnityEngine;


public class UISetDepth : MonoBehaviour {

	public int depth {
		get {
			return m_depth;
		}
		set {
			m_depth = value;
			SetDepth();
		}
	}

#if UNITY_EDITOR
	[HideInInspector]
#endif
	[SerializeField]
	private int m_depth;


	[Header("Elements:", order = 2)]

	public UIWidget[] m_depthWidgets;


	public void SetDepth () {
		if (m_depthWidgets != null) {
			int d = m_depth + 1;
			foreach (UIWidget w in m_depthWidgets) {
				if (w != null) {
					w.depth = d;
					w.SetDirty();
					d++;
				}
			}
		}
	}

	public void IncreaseDepth () {
		m_depth ++;
		SetDepth();
	}

	public void DecreaseDepth () {
		m_depth --;
		SetDepth();
	}

}
