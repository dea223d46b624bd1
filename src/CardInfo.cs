/*
 * Serializable record pairing an ActionPower with a count and deck position; the constructor seeds
 * both deckIndex and deckPos from one argument.
 */
using System;
using UnityEngine;

[Serializable]
public class CardInfo
{
   	public CardInfo(ActionPower power, int count, int deckPos = 0, bool isNew = false)
	{
		actionPower = power;
		this.count = count;
		deckIndex = deckPos;
		this.deckPos = deckPos;
		this.isNew = isNew;
	}

    public ActionPower actionPower;
    public int count = 0;
    public int deckIndex = 0;
    public int deckPos = 0;
    public bool isNew = false;
}
