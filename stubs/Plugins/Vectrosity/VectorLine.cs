// Stand-in for Vectrosity's VectorLine: keeps the line's points, width, colour and texture values; drawing renders nothing.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum LineType { Discrete }
    public enum Joins { None }

    public class VectorLine
    {
        private readonly string m_name;
        private readonly List<Vector3> m_points;
        private readonly Texture2D m_texture;
        private readonly LineType m_lineType;
        private readonly Joins m_joins;
        private Color m_color = Color.white;

        public float lineWidth;
        public bool smoothColor;
        public float textureOffset;
        public float textureScale;

        /// <summary>A line over the given list of points (kept by reference, so later edits of the list show on Draw).</summary>
        public VectorLine(string name, List<Vector3> points, Texture2D texture, float width, LineType lineType, Joins joins)
        {
            m_name = name;
            m_points = points;
            m_texture = texture;
            lineWidth = width;
            m_lineType = lineType;
            m_joins = joins;
        }

        /// <summary>Gives every segment this colour.</summary>
        public void SetColor(Color color) { m_color = color; }

        /// <summary>Checks the points as Vectrosity does (a discrete line takes them in pairs); there is no screen to draw on.</summary>
        public void Draw()
        {
            if (m_lineType == LineType.Discrete && m_points.Count % 2 != 0)
            {
                Debug.LogError("VectorLine.Draw: " + m_name + " is a discrete line and needs an even number of points, it has " + m_points.Count + ".");
            }
        }
    }
}
