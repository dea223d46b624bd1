/*
 * Shows a cap as a textured front and back. The front image is one cell of a square atlas grid,
 * and the visible side flips depending on whether the cap faces the camera. One serializable
 * helper maps a cap index to a UV rect on a divisions×divisions grid. The other toggles the front
 * and back widgets and sets shadow alpha from the angle to the camera. Each frame, Update pushes
 * the cap number into the texture helper and then refreshes both helpers.
 */
using UnityEngine;

using System;

public class UICap : MonoBehaviour {
	
	[Serializable]
	public class UICapElementsTextures {
		[SerializeField]
		private int _capNum = 0;
		[SerializeField]
		private int _divisions = 8;
		
		private int _oldCapNum = 0;
		private int _oldDivisions = 8;
		
		public UITexture frontTexture;
		public UITexture backTexture;
		
		public int divisions { get { return _divisions; } set { _divisions = value; SetDivisions(); } }
		public int capNum { get { return _capNum; } set { _capNum = value; SetCapNum(); } }
		/// <summary>
		/// The grid holds divisions squared cells, so 8 divisions give 64.
		/// </summary>
		public int maxCaps { get { return _divisions*_divisions;} }
		
		void SetDivisions () {
			// When the grid size changes and the index no longer fits, the index is set through
			// the property to maxCaps-2, which runs SetCapNum.
			if (_divisions != _oldDivisions && capNum > maxCaps-1)
				capNum = maxCaps-2;
		}
		
		void SetCapNum () {
			// An out-of-range index is logged and reverted to the last accepted one; the UVs are
			// recomputed when the index changes.
			if (_capNum != _oldCapNum || _capNum > maxCaps-1) {
				if (_capNum > maxCaps-1) {
					Console.LogError("UICap.UICapElements.'': cap index out of range.");
					_capNum = _oldCapNum;
				} else _oldCapNum = _capNum;
				
				SetTextureRects();
			}
		}
		
		void SetTextureRects () {
			// With 8 divisions and cap 10, a cell is 0.125 wide. Column 10%8 = 2 gives x = 0.25,
			// and row floor(10*0.125) = 1 gives y = (8-1-1)*0.125 = 0.75, so rows count down from
			// the top. The back always uses the bottom-right cell.
			float sideUnit = 1.0f / _divisions;
			if (backTexture) 
				backTexture.uvRect = new Rect(1.0f-sideUnit, 0, sideUnit, sideUnit);
			if (frontTexture) 
				frontTexture.uvRect = new Rect(
					(_capNum % _divisions) * sideUnit,
					(_divisions - Mathf.Floor(_capNum * sideUnit) - 1) * sideUnit,
					sideUnit, sideUnit
				);
		}
		
		public void Start () {
			SetCapNum();
		}
		
		public void Update () {
			SetDivisions();
			SetCapNum();
			SetTextureRects();
		}
	}
	[Serializable]
	public class UICapElementSides {
		
		public Transform transform;
		public Camera camera;
		public UIWidget front;
		public UIWidget back;
		
		public UISprite shadowFront;
		public UISprite shadowBack;
		
		private bool m_forward = true;
		private float m_lookat;
		
		public float shadowIntensity = 0.25f;
		
		public void Start () {
			if (camera == null)
				camera = UICamera.mainCamera;
		}
		
		public void Update () {
			if (camera == null)
				camera = UICamera.mainCamera;
			
			if (camera != null) {
				// The dot product of forward with the direction to the camera is 0 or less when
				// the front faces the camera. The shadow alpha is that value's magnitude times the
				// intensity, so facing head-on (-1) gives 0.25.
				m_lookat = Vector3.Dot(transform.forward, (camera.transform.position-transform.position).normalized);
				m_forward = (m_lookat <= 0);
				
				if (back) NGUITools.SetActive(back.gameObject, !m_forward);
				if (front) NGUITools.SetActive(front.gameObject, m_forward);
				
				if (m_forward) {
					if (shadowFront) shadowFront.alpha = -m_lookat * shadowIntensity;
				} else {
					if (shadowBack) shadowBack.alpha = m_lookat * shadowIntensity;
				}
			}
		}
	}
	
	[SerializeField]
	private int _capNum = 0;
	
	public UIWidget m_widget;
	
	[SerializeField]
	private UICapElementsTextures m_capElementsTextures;
	
	[SerializeField]
	private UICapElementSides m_capElementsSides;
	
	/// <summary>
	/// The setter refreshes the helper with its current index. The new value reaches the helper on
	/// the next Update, which copies it before refreshing.
	/// </summary>
	public int m_capNum { get { return _capNum; } set { _capNum = value; m_capElementsTextures.Update(); } }
	
	void Start () {
		m_capElementsTextures.Start();
		// The sides helper needs this transform before its Start runs.
		m_capElementsSides.transform = transform;
		m_capElementsSides.Start();
	}
	
	void Update () {
		m_capElementsTextures.capNum = _capNum;
		m_capElementsTextures.Update();
		
		m_capElementsSides.Update();
	}
}
