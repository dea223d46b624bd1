using UnityEngine;

/// <summary>
/// The base control class is intended to act as a routing system. 
/// </summary>
public class ControlBase : MonoBehaviour
{
}
