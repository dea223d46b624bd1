/*
 * Boots the game from a loading scene. It starts loading scene index 1 in the background, plays an
 * intro clip after a delay, and waits until the load is nearly done and a minimum time has passed.
 * It then fades a quad to opaque and lets the new scene activate. Update drives a small BootState
 * machine: the Null state moves on to LoadMainMenu, LoadMainMenu starts the coroutine and runs the
 * fade, and ActivateScene releases the scene.
 */
using UnityEngine;
using System.Collections;

public class ManagerBoot : MonoBehaviour
{	
	/// <summary>
	/// Static so that other code can reach the fade quad; it is assigned in Start.
	/// </summary>
	public static Transform m_fadeOutTransform = null;
	private BootState m_bootState = BootState.Null;
	private AsyncOperation m_asyncOp = null;
	private bool m_startCoroutineLoadMainMenu = false;
	private bool m_firstUpdate = true;
	/// <summary>
	/// A state queued for the next frame; Update applies it before its own switch, and Null here
	/// means nothing is queued.
	/// </summary>
	private BootState m_nextBootState = BootState.Null;
	
	public AudioClip m_introSound = null;
	public float m_minLoadingMinTime = 5f;
	public float m_introSoundDelay = 3f;
	public Transform m_fadeOut = null;
	private float m_fadeOutAlpha = 0f;
	
	/// <summary>
	/// Keeps the material's current RGB and replaces only the alpha of "_Color".
	/// </summary>
	private void SetFadeOutAlpha(float alpha)
	{
		m_fadeOutAlpha = alpha;
		MeshRenderer meshRenderer = m_fadeOut.GetComponent<MeshRenderer>();
		meshRenderer.material.SetColor("_Color", new Color(meshRenderer.material.color.r, meshRenderer.material.color.g, meshRenderer.material.color.b, m_fadeOutAlpha));
	}	
	
	private void Start()
	{
		g_Bootstrap.InitQualitySettings();
		Application.backgroundLoadingPriority = ThreadPriority.High;
		SetFadeOutAlpha(0f);
		m_fadeOutTransform = m_fadeOut;
	}
	
	private IEnumerator LoadMainMenu()
	{
		m_asyncOp = Application.LoadLevelAsync(1);
		if( m_asyncOp != null )
		{
			// Holding activation keeps the loaded scene from replacing this one until the fade is
			// done; the yield then waits until activation is allowed.
			m_asyncOp.allowSceneActivation = false;
			yield return m_asyncOp;
		}
		else
			yield return null;
	}
	
	private void EnterBootState(BootState newBootState)
	{
		m_bootState = newBootState;
		switch(m_bootState)
		{
		case BootState.Null:
			break;
		case BootState.LoadMainMenu:
			m_startCoroutineLoadMainMenu = true;
			break;
		case BootState.ActivateScene:
			m_asyncOp.allowSceneActivation = true;
			break;
		}
	}
	
	void LateUpdate()
	{
	}
	
	private void Update()
	{
		float time = Time.deltaTime;
		// Keeps counting below zero; only its sign is checked.
		m_minLoadingMinTime -= time;
		if(m_introSoundDelay > 0)
		{
			m_introSoundDelay -= time;
			if(m_introSoundDelay <= 0f)
			{
				m_introSoundDelay = 0f;
				ManagerSounds.PlayAudioClip(m_introSound);
			}
		}
		if(m_nextBootState != BootState.Null)
		{
			BootState nextState = m_nextBootState;
			m_nextBootState = BootState.Null;
			EnterBootState(nextState);
		}
		
		switch(m_bootState)
		{
		case BootState.Null:
			EnterBootState(BootState.LoadMainMenu);
			break;
		case BootState.LoadMainMenu:
			if(m_startCoroutineLoadMainMenu)
			{
				m_startCoroutineLoadMainMenu = false;
				StartCoroutine( LoadMainMenu() );
			}
			if( m_asyncOp != null )
			{
				// While activation is held, Unity's progress stops at 0.9, so 0.89 means loaded.
				// Alpha rises 2 per second, so 0 to 1 takes about half a second, e.g. 30 frames at
				// 60 fps.
				if( m_asyncOp.progress >= 0.89f && m_minLoadingMinTime <= 0f)
				{
					SetFadeOutAlpha( Mathf.Min(1f,m_fadeOutAlpha + time*2f) );
				}
			}
			// Alpha only grows once m_asyncOp exists, so ActivateScene, which dereferences it, is
			// reached only after the load has started.
			if(m_fadeOutAlpha >= 1f)
			{
			    EnterBootState(BootState.ActivateScene);
			}
			break;
		case BootState.ActivateScene:
			break;
		}		
	}
}

/// <summary>
/// Step of the boot sequence.
/// </summary>
public enum BootState
{
    /// <summary>
    /// Initial state; Update moves it to LoadMainMenu on the first frame.
    /// </summary>
    Null,
    LoadMainMenu,
    ActivateScene,
}
