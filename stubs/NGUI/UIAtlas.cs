// Stand-in for the NGUI toolkit: UIAtlas, a sprite atlas asset (state only; nothing is drawn).
using UnityEngine;

/// <summary>A sprite atlas; sprites refer to it.</summary>
public class UIAtlas : MonoBehaviour
{
}
