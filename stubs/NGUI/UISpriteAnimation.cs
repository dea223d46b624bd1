// Stand-in for the NGUI toolkit: UISpriteAnimation, a flip-book of sprites sharing a name prefix.
using UnityEngine;

/// <summary>
/// Plays the atlas sprites whose names start with <see cref="namePrefix"/> at framesPerSecond; the atlas
/// holds no sprite list here, so the sprite shows the sequence's name.
/// </summary>
public class UISpriteAnimation : MonoBehaviour
{
    [SerializeField] int mFPS = 30;
    [SerializeField] string mPrefix = "";

    /// <summary>Frames per second.</summary>
    public int framesPerSecond { get { return mFPS; } set { mFPS = value; } }

    /// <summary>The prefix of the sequence's sprite names; setting it restarts on that sequence.</summary>
    public string namePrefix
    {
        get { return mPrefix; }
        set
        {
            mPrefix = value ?? "";
            UISprite sprite = NGUITools.Get<UISprite>(gameObject);
            if (sprite != null) sprite.spriteName = mPrefix;
        }
    }
}
