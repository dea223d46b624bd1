using UnityEngine;
using System;

[System.Serializable]
public class Gem {
	public const int m_valueMin = 1;
	public const int m_valueMax = 10;
	/// <summary>
	/// One gem type per regular colour (the first three GameColor values); they size the score arrays.
	/// </summary>
	public const int m_numGemTypes = 3;
	public const int m_numRegularColorTypes = 3;

	public int m_value;
	public GameColor m_color;
	public Item m_item;

	public Gem(int value, GameColor color, Item item) {
		m_value = value;
		m_color = color;
		m_item = item;
	}

	/// <summary>
	/// Item and color are copied by value, so the copy shares no state with the original.
	/// </summary>
	public Gem GetCopy() {
		return new Gem(m_value, m_color, m_item);
	}

	/// <summary>
	/// other must not be null. Two gems are equal when value, color and item all match.
	/// </summary>
	public bool Equals(Gem other) {
		return m_value == other.m_value && m_color == other.m_color && m_item == other.m_item;

	}

	public override string ToString() {
		// Value padded to two digits, then the first letter of the color, then "_item" when an
		// item is set. Value 7 with no item gives "07" plus one letter.
		return string.Empty + m_value.ToString("00") + m_color.ToString().ToCharArray()[0] + (m_item != Item.Null ? "_" + m_item.ToString() : string.Empty);
	}
}
