using UnityEngine;
using System;

/// <summary>
/// The bo and kikki have two clothes that can be recolored, the ControlArcher will recolor the clothes given this data
/// </summary>
[Serializable]
public class BoAndKikkiColor
{
	/// <summary>
	/// The selector texture is a non secret value which determines what each archer looks like on the character select screens
	/// </summary>
	public Texture2D m_selectorTex;

	/// <summary>
	/// The clothes A_dark.  Dark green default for bo and red default for kikki
	/// </summary>
	public Color m_clothesA_Dark;

	/// <summary>
	/// The clothes light.
	/// </summary>
	public Color m_clothesA_Light;

	/// <summary>
	/// The clothes B dark.
	/// </summary>
	public Color m_clothesB_Dark;

	/// <summary>
	/// The clothes B light.
	/// </summary>
	public Color m_clothesB_Light;
}
