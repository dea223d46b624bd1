using UnityEngine;

/// <summary>
/// Blurs the scene behind modal windows. Each frame the open modal windows raise blitFX to the
/// blur they want (0 none, 1 full); the effect takes the strongest request, hands it to its blur
/// material and clears the request for the next frame.
/// </summary>
public class UIBlurFX : MonoBehaviour
{
    /// <summary>
    /// Blur requested during this frame by the modal windows (UIWindow.UpdateBlur).
    /// </summary>
    public static float blitFX = 0f;

    /// <summary>
    /// Material of the blur pass; its "_BlurAmount" follows the requested blur.
    /// </summary>
    public Material m_blurMaterial;

    private float m_blurAmount;

    private void LateUpdate()
    {
        m_blurAmount = Mathf.Clamp01(blitFX);
        blitFX = 0f;
        if (m_blurMaterial != null)
        {
            m_blurMaterial.SetFloat("_BlurAmount", m_blurAmount);
        }
    }
}
