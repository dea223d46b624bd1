// Stand-in for the NGUI toolkit: UIFont, a bitmap font asset (state only; nothing is drawn).
using UnityEngine;

/// <summary>A bitmap font; labels refer to it.</summary>
public class UIFont : MonoBehaviour
{
}
