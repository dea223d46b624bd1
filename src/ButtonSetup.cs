using UnityEngine;

/// <summary>
/// This script was designed for assets following the pattern: Base, shadow, glyph.
/// In the inspector, there are references to each sprite, plus the option to setup the colors
/// of each child and the button itself.
/// </summary>
[ExecuteInEditMode]
public class ButtonSetup : MonoBehaviour
{
    /// <summary>
    /// A colour set per button style; hover is the average of face and pressed.
    /// </summary>
    [System.Serializable]
    public class ButtonSetupColor
    {
        public Color glyph = Color.white; // Color for glyph (Skull, Hidden X, etc);
        public Color face = Color.white;  // The default color of the button (as well as its gradient base normal color);
        public Color pressed = Color.white; // Color used when pressed (this + normal color is the hover color);
        public Color highlight = Color.white; // Color for the shiny part of the button face;
        public Color shadowBase = Color.white; // Color for the base part of the button face gradient (Darker);
        public Color shadowBottom = Color.white; // Color for the bottom part of the button face gradient (Normal color)
    }
    [Header("Colors:", order = 1)]
    public ButtonSetupColor m_blue;
	public ButtonSetupColor m_green;
	public ButtonSetupColor m_yellow;
	public ButtonSetupColor m_red;

    [Header("Controls:", order = 2)]
    public UISprite m_buttonGlyph; // Reference to glyph (skull, X, etc);
    public UILabel m_buttonText;
    public UILocalize m_buttonLocalize;
    public UISprite m_buttonFace; // Reference to object that controls the button face;
    public UISprite m_buttonHighlight; // Reference to object that controls the highlight;
    public UISprite m_buttonBase; // Reference to object that controls the gradient (base and bottom colors);
    public UISprite m_buttonShadow; // object that controls how the shadow looks;

    public UIWidget m_self; // the widget used when we need to increase the depth.

    /// <summary>
    /// -999999 means no depth read yet; SetDepth then reads it from the widget first.
    /// </summary>
    int m_depth = -999999;
    [HideInInspector]
    public int depth
    {
        get { return m_depth; }
        set { m_depth = value; SetDepth(); }
    }

    void GetDepthFromWidget()
    {
        if (m_self == null)
        {
            m_self = GetComponent<UIWidget>();
        }
        m_depth = m_self.depth;
    }

    void Start ()
    {
        GetDepthFromWidget();
    }

    /// <summary>
    /// Only the stored value changes here; call SetDepth to apply it to the sprites.
    /// </summary>
    public void IncreaseDepth()
    {
        m_depth += 1;
    }
    public void DecreaseDepth()
    {
        m_depth -= 1;
    }

	/// <summary>
	/// Sets the depth of the button graphics
	/// </summary>
	public void SetDepth()
	{
	    // GetDepthFromWidget fetches the widget if missing and fails when there is none.
	    if (m_depth == -999999)
	    {
            GetDepthFromWidget();
	    }

        // Layers from back to front: shadow, base, highlight, face, text, glyph, each one above
        // the button's own depth, so that depth and the five above it are taken.
        if (m_buttonGlyph != null)
        {
            m_buttonGlyph.depth = m_depth + 6;
        }
        if (m_buttonText != null)
        {
            m_buttonText.depth = m_depth + 5;
        }
        if (m_buttonFace != null)
        {
            m_buttonFace.depth = m_depth + 4;
        }
        if (m_buttonHighlight != null)
        {
            m_buttonHighlight.depth = m_depth + 3;
        }
        if (m_buttonBase != null)
        {
            m_buttonBase.depth = m_depth + 2;
        }
        if (m_buttonShadow != null)
        {
            m_buttonShadow.depth = m_depth + 1;
        }
        if (m_self != null)
        {
            m_self.depth = m_depth;
        }
	}

	/// <summary>
	/// Sets the color of the button (from ButtonSetupColor type).
	/// </summary>
	/// <param name="c">Button colors.</param>
	public void SetColor(ButtonSetupColor c)
	{
        Console.Log("ButtonSetup.cs: setting color on " + name + ".");

        UIButton uiButton = GetComponent <UIButton>();
		if(uiButton != null)
		{
			// Hover is halfway between face and pressed; for example white and black give mid
			// grey.
			uiButton.hover = (c.face + c.pressed) / 2.0f;
			uiButton.pressed = c.pressed;
            uiButton.defaultColor = c.face;
        }

        if(m_buttonGlyph != null)
		{
			m_buttonGlyph.color = c.glyph;
		}
        else
        {
            Console.LogError("ButtonSetup.cs: failed to set m_buttonGlyph color button on " + name + ".");
        }

        if(m_buttonFace != null)
		{
			m_buttonFace.color = c.face;
		}
        else
        {
            Console.LogError("ButtonSetup.cs: failed to set m_buttonFace color on " + name + ".");
        }

        if (m_buttonHighlight != null)
		{
			m_buttonHighlight.color = c.highlight;
		}
        else
        {
            Console.LogError("ButtonSetup.cs: failed to set m_buttonHighlight color on " + name + ".");
        }

        // The base colour is set to white so the gradient colours show unchanged.
        if (m_buttonBase != null)
		{
			m_buttonBase.color = Color.white;
			m_buttonBase.gradientTop = c.shadowBase;
			m_buttonBase.gradientBottom = c.shadowBottom;
		}
        else
        {
            Console.LogError("ButtonSetup.cs: failed to set m_buttonBase color on " + name + ".");
        }
	}
}
