/*
 * Adds no behaviour of its own to ScreenBase.
 */
using UnityEngine;

public class ScreenBackground : ScreenBase
{
    

}
