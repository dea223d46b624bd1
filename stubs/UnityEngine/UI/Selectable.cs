// Stand-in for Unity's engine: UnityEngine.UI.Selectable (a field type only: the game reads no member).
namespace UnityEngine.UI
{
    public class Selectable : Behaviour
    {
    }
}
