/*
 * Holds named colour schemes, each a list of items that pair one or two colours with the widgets
 * they tint, and applies a chosen scheme through SetColors. A context-menu command builds a new
 * scheme from the sprites and labels under this object, one item per widget, and appends it to
 * m_colorSchemes. Setting depth separately renumbers m_depthWidgets in order, starting just above
 * it.
 */
using System.Collections.Generic;
using UnityEngine;


public class UIColorScheme : MonoBehaviour {

	public int depth {
		get {
			return m_depth;
		}
		set {
			m_depth = value;
			SetDepth();
		}
	}
	/// <summary>
	/// Not serialized, so it is 0 after every load until the setter runs.
	/// </summary>
	[System.NonSerialized]
	private int m_depth;

	public ColorScheme[] m_colorSchemes;
	public UIWidget[] m_depthWidgets;


	[System.Serializable]
	public class ColorSchemeItem {
		public string name = "Color";
		public Color color1 = Color.white;
		public Color color2 = Color.white;

		public bool gradient;
		public UIWidget[] widgets;
	}

	[System.Serializable]
	public class ColorScheme {
		public string name = "Color scheme";
		public Color color = Color.white;
		public ColorSchemeItem[] items;
	}


	#region grenateScheme
	[ContextMenu("Generate new scheme from assets")]
	void GenerateNewScheme () {
		// Unity's GetComponentsInChildren includes this object's own widgets and skips inactive
		// children.
		UIWidget[] widgets = transform.GetComponentsInChildren<UIWidget>();
		if (widgets.Length > 0) {
		
			//Create new Color scheme
			ColorScheme scheme = new ColorScheme();
			scheme.name = "New Color scheme";
			scheme.color = Color.white;

			List<ColorSchemeItem> listItems = new List<ColorSchemeItem>();


			UISprite s = null;
			UILabel l = null;
			UITexture t = null;

			Color c1 = Color.white;
			Color c2 = Color.white;
			bool gradient = false;
			bool valid = false;
			//Check every widget in the GO children and get the Color from this widget. Its a NEW Color scheme, so each widget will have a different Color
			foreach (UIWidget w in widgets) {
				valid = false;
				if (w is UISprite) {
					s = w as UISprite;
					gradient = s.applyGradient;
					c1 = gradient ? s.gradientTop : s.color;
					c2 = gradient ? s.gradientBottom : c1;
					valid = true;
				}
				if (w is UILabel) {
					l = w as UILabel;
					gradient = l.applyGradient;
					c1 = gradient ? l.gradientTop : l.color;
					c2 = gradient ? l.gradientBottom : c1;
					valid = true;
				}
				// Textures get colours but valid stays false, so only sprites and labels yield
				// items.
				if (w is UITexture) {
					t = w as UITexture;
					gradient = false;
					c1 = t.color;
					c2 = c1;
				}

				//For every widget, create an "scheme item": this will be the "Color" affected by the scheme
				if (valid) {
					ColorSchemeItem item = new ColorSchemeItem();
					item.name = w.name;
					item.color1 = c1;
					item.color2 = c2;
					item.gradient = gradient;
					item.widgets = new [] { w } ;

					listItems.Add(item);

				}
			}

			//Fill the corresponding arrays
			if (listItems.Count > 0) {
				scheme.items = listItems.ToArray();
				// The scheme's own colour is its first item's color1.
				scheme.color = listItems[0].color1;
				// Arrays are fixed size, so the schemes are copied into a list, extended and
				// copied back.
				List<ColorScheme> schemeList = new List<ColorScheme>(m_colorSchemes);
				schemeList.Add(scheme);
				m_colorSchemes = schemeList.ToArray(); 
			}
		}
	}
	#endregion


	public void SetDepth () {
		if (m_depthWidgets != null) {
			// Widgets get m_depth+1, m_depth+2 and so on in array order; null entries use no
			// number, so depth 10 with [a, null, b] gives a 11 and b 12.
			int d = m_depth + 1;
			foreach (UIWidget w in m_depthWidgets) {
				if (w != null) {
					w.depth = d;
					w.SetDirty();
					d++;
				}
			}
		}
	}

	public void SetColors (ColorScheme colorscheme) {
		if (colorscheme != null) {
			foreach (ColorSchemeItem si in colorscheme.items) {
				if (si != null) {
					foreach (UIWidget w in si.widgets) {
						if (w != null) {
							if (w is UISprite) {
								UISprite s = w as UISprite;
								s.applyGradient = si.gradient;
								// For a gradient item the base colour is white and color1/color2
								// go to the top and bottom ends; for a flat item color1 is the
								// base colour and both ends are reset to white.
								s.color = si.gradient ? Color.white : si.color1;
								s.gradientTop = si.gradient ? si.color1 : Color.white;
								s.gradientBottom = si.gradient ? si.color2 : Color.white;
							}
							if (w is UILabel) {
								UILabel l = w as UILabel;
								l.applyGradient = si.gradient;
								l.color = si.gradient ? Color.white : si.color1;
								l.gradientTop = si.gradient ? si.color1 : Color.white;
								l.gradientBottom = si.gradient ? si.color2 : Color.white;
								// Flat labels take color2 as their effect colour; gradient labels
								// keep theirs.
								if (!si.gradient) {
									l.effectColor = si.color2;
								}
							}
							if (w is UITexture) {
								UITexture t = w as UITexture;
								t.color = si.color1;
							}
							w.SetDirty();
						}
					}
				}
			}
		}
	}

}
