/*
 * Base action component whose hooks default to empty strings or nothing.
 */
using UnityEngine;

public class ActionBase : MonoBehaviour 
{
	public virtual string GetCode()
	{
		return string.Empty;
	}
	
	public virtual string GetMessage()
	{
		return string.Empty;
	}
	
	public virtual void ResetAction()
	{} 
}
