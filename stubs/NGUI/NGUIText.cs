// Stand-in for the NGUI toolkit: NGUIText, the text settings' enums.
/// <summary>Text settings shared by labels.</summary>
public static class NGUIText
{
    /// <summary>Horizontal text alignment.</summary>
    public enum Alignment { Automatic, Left, Center, Right, Justified }

    /// <summary>How emoticon symbols are drawn.</summary>
    public enum SymbolStyle { None, Normal, Colored }
}
