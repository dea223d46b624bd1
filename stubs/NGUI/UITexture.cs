// Stand-in for the NGUI toolkit: UITexture, a widget showing a whole texture.
using UnityEngine;

/// <summary>
/// A widget showing a texture with a material, shader and UV rectangle.
/// </summary>
public class UITexture : UIBasicSprite
{
    Texture mTexture;
    Material mMaterial;
    Shader mShader;
    Rect mRect = new Rect(0f, 0f, 1f, 1f);

    /// <summary>The texture shown.</summary>
    public Texture mainTexture { get { return mTexture; } set { mTexture = value; mChanged = true; } }

    /// <summary>The material drawn with.</summary>
    public Material material { get { return mMaterial; } set { mMaterial = value; mChanged = true; } }

    /// <summary>The shader drawn with.</summary>
    public Shader shader { get { return mShader; } set { mShader = value; mChanged = true; } }

    /// <summary>The part of the texture shown, in UV coordinates.</summary>
    public Rect uvRect { get { return mRect; } set { mRect = value; mChanged = true; } }
}
