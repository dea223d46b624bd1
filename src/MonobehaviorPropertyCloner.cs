using UnityEngine;

/// <summary>
/// Monobehavior property cloner.
/// </summary>
public class MonobehaviorPropertyCloner : MonoBehaviour {
	/// <summary>
	/// Sources scripts.
	/// </summary>
	[Header("SOURCES (multiple? yes!):")]
	[SerializeField]
	MonoBehaviour[] m_monobehaviors;

	/// <summary>
	/// Target script.
	/// </summary>
	[Header("TARGET:")]
	[SerializeField]
	MonoBehaviour m_target;
}
