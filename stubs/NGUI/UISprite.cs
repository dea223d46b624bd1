// Stand-in for the NGUI toolkit: UISprite, a widget showing one sprite of an atlas.
using UnityEngine;

/// <summary>
/// A widget showing one sprite of an atlas, by name.
/// </summary>
public class UISprite : UIBasicSprite
{
    [SerializeField] string mSpriteName = "";

    /// <summary>Name of the sprite in the atlas.</summary>
    public string spriteName { get { return mSpriteName; } set { if (mSpriteName != value) { mSpriteName = value; mChanged = true; } } }
}
