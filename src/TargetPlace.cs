using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Struct to hold information about the vector2 direction.
/// With this struct it is also possible to know if the direction
/// is possible without hitting another place.
/// </summary>
public struct TargetAngle
{
	public float m_angle;
	public bool m_ghostArrow;
	
	public TargetAngle(float angle, bool ghostArrow)
	{
		m_angle = angle;
		m_ghostArrow = ghostArrow;
	}
}

/// <summary>
/// A board cell; neighbours are indexed by the Side enum values, so m_neighbours[(int)Side.Up] is
/// the cell above.
/// </summary>
public class TargetPlace 
{
	/// <summary>
	/// The order Left, Right, Up, Down is relied on when neighbour slots are filled and walked by
	/// index 0 to 3.
	/// </summary>
	public enum Side
	{
		Left,
		Right,
		Up,
		Down
	}
	
	public TargetPlace m_blockUp;
	public TargetPlace m_blockDown;
	public int m_height;
	/// <summary>
	/// Position of this cell in the board list; copies of the board link cells by looking up this
	/// index.
	/// </summary>
	public int m_index;
	public TargetPlace[] m_neighbours = new TargetPlace[4];
	public List<TargetAngle> m_angles = new List<TargetAngle>();
	
	/// <summary>
	/// Only overridden by TargetPlaceGame; the base cell never reports falling out.
	/// </summary>
	public virtual bool FallOutOfBoard()
	{
		return false;
	}
}
