// Stand-in for Unity's engine: UnityEngine.UI.Text (a field type only: the game reads no member).
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
    }
}
