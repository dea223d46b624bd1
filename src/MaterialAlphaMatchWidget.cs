/*
 * Every LateUpdate, in the editor as well, copies the widget's final alpha into each listed colour
 * property of the renderer's material, keeping that colour's RGB.
 */
using UnityEngine;

[ExecuteInEditMode]
public class MaterialAlphaMatchWidget : MonoBehaviour
{
    public UIWidget m_widget = null;
    public MeshRenderer m_renderer = null;

    public string[] m_shaderParams = new string[1] { "_TintColor" };

    void LateUpdate()
    {
        SetAlpha();
    }

    private void SetAlpha()
    {
        if (m_shaderParams != null && m_renderer != null && m_widget != null)
        {
            Color color;
            for (int i = 0; i < m_shaderParams.Length; i++)
            {
                color = m_renderer.sharedMaterial.GetColor(m_shaderParams[i]);
                // Writing to sharedMaterial changes every renderer that uses this material, not
                // just this one.
                m_renderer.sharedMaterial.SetColor(m_shaderParams[i], new Color(color.r, color.g, color.b, m_widget.finalAlpha));
            }
        }
    }
}
