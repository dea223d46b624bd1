// Stand-in for the NGUI toolkit: UIBasicSprite, the shared state of sprites and textures.
using UnityEngine;

/// <summary>
/// Shared state of sprites and textures: flip, fill amount, border types and gradient.
/// </summary>
public abstract class UIBasicSprite : UIWidget
{
    /// <summary>Mirroring of the image.</summary>
    public enum Flip { Nothing, Horizontally, Vertically, Both }

    /// <summary>How a border or the centre of a sliced image is drawn.</summary>
    public enum AdvancedType { Invisible, Sliced, Tiled }

    [SerializeField] protected Flip mFlip = Flip.Nothing;
    [SerializeField] protected float mFillAmount = 1f;

    public AdvancedType leftType = AdvancedType.Sliced;
    public AdvancedType rightType = AdvancedType.Sliced;
    public bool applyGradient = false;
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f, 1f);

    /// <summary>Mirroring.</summary>
    public Flip flip { get { return mFlip; } set { if (mFlip != value) { mFlip = value; mChanged = true; } } }

    /// <summary>Filled part, 0 to 1.</summary>
    public float fillAmount { get { return mFillAmount; } set { float v = Mathf.Clamp01(value); if (mFillAmount != v) { mFillAmount = v; mChanged = true; } } }
}
