/*
 * Runs in edit mode too; each frame it maps this object's x position through every range entry
 * into left and right absolute anchor offsets for that entry's widget.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIPortraitElement : MonoBehaviour {

	[System.Serializable]
	public class UIPortraitElementRanges {
		public Vector2   range;
		public Vector2   leftAnchor;
		public Vector2   rightAnchor;
		public UIWidget  widget;
		public bool		 useLocalCoords = true;
	}

	public UITexture m_portrait;
	public UIWidget  m_widget;
	public UILabel   m_label;

	public UIPortraitElementRanges[] m_ranges;
	
	public Texture2D m_originalTex2D;

	void Start() {
		if (m_originalTex2D == null) {
			m_originalTex2D = (Texture2D)m_portrait.mainTexture;
		}
	}

	void Update() {
		if (m_ranges != null) {
			foreach (UIPortraitElementRanges range in m_ranges) {
				// Entries with no widget or an unanchored widget are skipped.
				if (range.widget == null || !range.widget.isAnchored) continue;
				// InverseLerp clamps to 0..1: range (0,100) and x 25 give 0.25, so leftAnchor
				// (0,40) yields 10, truncated to int.
				float value = Mathf.InverseLerp(range.range.x, range.range.y, range.useLocalCoords ? this.transform.localPosition.x : this.transform.position.x);
				range.widget.leftAnchor.absolute 	= (int)Mathf.Lerp(range.leftAnchor.x, range.leftAnchor.y, value);
				range.widget.rightAnchor.absolute 	= (int)Mathf.Lerp(range.rightAnchor.x, range.rightAnchor.y, value);
			}
		}
	}
}
