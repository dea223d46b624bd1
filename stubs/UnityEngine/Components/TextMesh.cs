// Stand-in for Unity's engine: UnityEngine.TextMesh, keeps its text and colour.
namespace UnityEngine
{
    public class TextMesh : Component
    {
        /// <summary>The text shown.</summary>
        public string text { get; set; } = "";
        /// <summary>The text's colour.</summary>
        public Color color { get; set; } = Color.white;
    }
}
