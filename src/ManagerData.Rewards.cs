/*
 * Seed rewards per element, either equal for all three or summed from the stars taken.
 */
using System;
using UnityEngine;

[System.Serializable]
public class Rewards
{
	public int fire;
	public int ice;
	public int magic;

	public Rewards(int seeds)
	{
		fire = ice = magic = seeds;
	}

	public Rewards(int seeds, GameColor[] starsTaken)
	{
		// Yellow, Blue and Red stars add seeds to fire, ice and magic. For example, seeds 5 with
		// Yellow, Yellow, Red gives 10, 0, 5.
		if (starsTaken != null)
		{
			foreach (GameColor color in starsTaken)
			{
				switch (color)
				{
					case GameColor.Yellow: fire += seeds; break;
					case GameColor.Blue: ice += seeds; break;
					case GameColor.Red: magic += seeds; break;
				}
			}
		}
	}
}
