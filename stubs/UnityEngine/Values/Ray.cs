// Stand-in for Unity's engine: UnityEngine.Ray, an origin and a unit direction.
namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_origin;
        private Vector3 m_direction;

        /// <summary>Makes a ray; the direction is normalized.</summary>
        public Ray(Vector3 origin, Vector3 direction) { m_origin = origin; m_direction = direction.normalized; }

        public Vector3 origin { get { return m_origin; } set { m_origin = value; } }
        public Vector3 direction { get { return m_direction; } set { m_direction = value.normalized; } }

        /// <summary>The point at distance along the ray.</summary>
        public Vector3 GetPoint(float distance) { return m_origin + m_direction * distance; }
    }
}
