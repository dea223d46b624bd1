/*
 * Plain arrow action; its code "0" marks an ordinary shot.
 */
using UnityEngine;

public class ActionArrow : ActionBase
{
	public override string GetCode()
	{
		return "0";
	}
}
