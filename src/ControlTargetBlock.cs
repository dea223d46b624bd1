/*
 * An empty ControlTarget subclass; its behaviour comes from the base.
 */
using UnityEngine;

/// <summary>
/// Adds no members, so it acts exactly as ControlTarget.
/// </summary>
public class ControlTargetBlock : ControlTarget
{
}
