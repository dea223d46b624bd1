/*
 * Handles a collection item's display. Activating an item eases it up to 1.2 times its original
 * scale. Deactivating it eases it back, straightens its parent's rotation and reports through a
 * callback. Disabled items are greyed out. Awake records the starting scale. ScaleModel sets the
 * target and flags, and LateUpdate moves toward them each frame.
 */
using UnityEngine;

public class UIItemCollection : MonoBehaviour
{
	public ItemRotateOk onRotateOk;

	[HideInInspector] public Transform 	m_model;
	[HideInInspector] public bool 		m_isEnable;
	private Vector3 					m_originalScale;
	private Vector3 					m_targetScale;
	private bool 						m_scale;
	private bool 						m_rotate;
	private bool 						m_callback;

	private void Awake()
	{
		if (m_model == null)
		{
			// Falls back to the first child, so an object left without m_model needs at least one
			// child.
			m_model = transform.GetChild(0);
		}
		m_originalScale = transform.localScale;
		m_targetScale = m_originalScale;
	}
	
	private void LateUpdate()
	{
		if (m_scale)
		{
			transform.localScale = Vector3.Lerp(transform.localScale, m_targetScale, Time.deltaTime * 6.0f);
			// Only a shrink sets m_callback, and the callback fires on every frame that the scale
			// stays within 0.1 of the target.
			if (m_callback && Vector3.Distance(transform.localScale, m_targetScale) < 0.1f)
			{
				if (onRotateOk != null)
	            {
	               	onRotateOk();
	            }
			}
		}
		if (m_rotate)
		{
			// Rotates the parent, not this transform, toward identity at rate 12.
			transform.parent.localRotation = Quaternion.Lerp(transform.parent.localRotation, Quaternion.identity, Time.deltaTime * 12.0f);
		}
	}

	public void SetupItemCollection(bool enable)
	{
		m_isEnable = enable;
		
		if (!enable)
		{
			// Every material slot of every renderer under the model is replaced with the shared
			// disabled material, and enabling does not restore the old materials.
			Renderer[] children = m_model.GetComponentsInChildren<Renderer>();
			foreach(var current in children)
			{
				Material[] newMaterials = new Material[current.materials.Length];
				for (int i = 0; i < newMaterials.Length; i++)
				{
					newMaterials[i] = ManagerUIMain.instance.m_itemCollectionDisableMat;
				}
				current.material = ManagerUIMain.instance.m_itemCollectionDisableMat;
				current.materials = newMaterials;
			}
		}
		
	}

	public void ScaleModel(bool active, ItemRotateOk callback = null)
	{
		onRotateOk = callback;
		m_rotate = !active;
		m_callback = !active;
		// For an original scale of 1, activating targets 1.2 and deactivating targets 1.
		m_targetScale = (active) ? (m_originalScale * 1.2f) : (m_originalScale);
		m_scale = true;
	}

	public delegate void ItemRotateOk();
}
