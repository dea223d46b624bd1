using UnityEngine;

/// <summary>
/// Attached to each cell pivot object so a raycast hit can find its board cell.
/// </summary>
public class TargetPlaceInGame : MonoBehaviour 
{
	/// <summary>
	/// The target place for storing
	/// </summary>
	public TargetPlace m_tgtPlace;
}
