// Stand-in for the NGUI toolkit: UILabel, a text widget.
using UnityEngine;

/// <summary>
/// A text widget: keeps its text and text settings.
/// </summary>
public class UILabel : UIWidget
{
    /// <summary>What happens when the text does not fit.</summary>
    public enum Overflow { ShrinkContent, ClampContent, ResizeFreely, ResizeHeight }

    [SerializeField] string mText = "";
    UIFont mFont;
    Font mTrueTypeFont;

    public NGUIText.Alignment alignment = NGUIText.Alignment.Automatic;
    public bool applyGradient = false;
    public Color gradientTop = Color.white;
    public Color gradientBottom = new Color(0.7f, 0.7f, 0.7f, 1f);
    public Color effectColor = Color.black;
    public int fontSize = 16;
    public Overflow overflowMethod = Overflow.ShrinkContent;
    public bool supportEncoding = true;
    public NGUIText.SymbolStyle symbolStyle = NGUIText.SymbolStyle.Normal;

    /// <summary>The text shown.</summary>
    public string text { get { return mText; } set { string v = value ?? ""; if (mText != v) { mText = v; mChanged = true; } } }

    /// <summary>The bitmap font.</summary>
    public UIFont bitmapFont { get { return mFont; } set { mFont = value; mChanged = true; } }

    /// <summary>The dynamic font.</summary>
    public Font trueTypeFont { get { return mTrueTypeFont; } set { mTrueTypeFont = value; mChanged = true; } }
}
