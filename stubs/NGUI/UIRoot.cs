// Stand-in for the NGUI toolkit: UIRoot, the top of a UI hierarchy with its fixed virtual height.
using UnityEngine;

/// <summary>
/// Top of a UI hierarchy; the UI is laid out for a fixed height in virtual pixels.
/// </summary>
public class UIRoot : MonoBehaviour
{
    [SerializeField] int m_manualHeight = 2048;

    /// <summary>Height of the screen in UI pixels.</summary>
    public int activeHeight { get { return m_manualHeight; } }
}
