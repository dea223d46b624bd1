/*
 * Scales a transform uniformly in proportion to a widget's width or height relative to a reference
 * dimension, both in play mode and in the editor.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UICardPickerEmptySlotScaler : MonoBehaviour
{
	public enum UICardPickerEmptySlotScalerEnum
	{
		Height,
		Width,
	}

	public UICardPickerEmptySlotScalerEnum m_dimension;
	public UIWidget m_lookAt;
	public Transform m_target;
	public float m_baseDimension = 452f;
	public float m_baseScale = 1.00f;
	public bool m_updateEveryFrame = true;

	public float GetTargetDimension()
	{
		if (m_lookAt != null)
		{
			switch (m_dimension)
			{
				case UICardPickerEmptySlotScalerEnum.Height:
					return m_lookAt.height;
				case UICardPickerEmptySlotScalerEnum.Width:
					return m_lookAt.width;
				default:
					break;
			}
		}
		return m_baseDimension;
	}

	[ContextMenu("Adjust now!")]
	void AdjustScale ()
	{
		// Example: a widget height of 226 with base 452 and base scale 1 gives 0.5; with no widget
		// the target equals the base, so the scale is just m_baseScale.
		float targetScale = (GetTargetDimension()/m_baseDimension)*m_baseScale;
		this.m_target.localScale = new Vector3(targetScale, targetScale, targetScale);
	}

	void Start ()
	{
		if (m_target == null)
		{
			m_target = this.transform;
		}
		AdjustScale();
	}

	void Update ()
	{
		if (m_updateEveryFrame)
		{
			AdjustScale();
		}
	}
}
