/*
 * Shows a training coat with a row of mango sprites that tracks how many tutorial wins have been
 * made. SetupUICoat hides every mango particle effect, adds the click callback, shows one mango
 * per recorded win, and shows the complete sprite only when ManagerTutorial does not report
 * only-training. UnlockNextMango then reveals the mango at the shared static index with its
 * particles and resyncs that index from the manager.
 */
using UnityEngine;
using cherrydev;

public class UICoatTraining : UICoatBase
{
	[Header("Training:")]
	[SerializeField]
	private UISprite m_main;
	[SerializeField]
	private UISprite mainComplete;
	[SerializeField]
	private UISprite[] m_mangos;
	[SerializeField]
	private ParticleSystem[] m_mangosParticles;

	/// <summary>
	/// Static, so it is shared by every instance and kept between setups. It is the index of the
	/// next mango to reveal. For example, with 2 wins at first setup it holds 2, and after a third
	/// win UnlockNextMango reveals m_mangos[2] and sets it to 3. It must stay below the length of
	/// both arrays, or the indexing throws.
	/// </summary>
	public static int m_winMangosValue = 0;

	// Animation variables:
	private static bool m_firstStart = true;
	private float m_timerFeedback = -1;

	protected override void LateUpdate()
	{
		base.LateUpdate();
	}

	public override void SetupUICoat(string groupName, UnlockableStage stage, CallbackButtonClick callback = null)
	{
		// This is seeded only on the first setup of any instance. Later setups keep the older
		// count so UnlockNextMango can animate each new win.
		if (m_firstStart)
		{
			m_firstStart = false;
			m_winMangosValue = ManagerTutorial.instance.TotalWinMangos();
		}

		foreach (var m in m_mangosParticles)
		{
			NGUITools.SetActive(m.gameObject, false);
		}

		// The callback is added with +=, so each setup with a callback adds another subscriber.
		if (callback != null) onButtonClick += callback;
		m_groupName = groupName;
		m_stage = stage;

		NGUITools.SetActive(m_button.gameObject, ManagerTutorial.instance.ShowOnlyTrainingCoat());
		for (int i = 0; i < m_mangos.Length; i++)
		{
			// With TotalWinMangos 2 and three mangos, this shows indices 0 and 1 and hides index
			// 2.
			NGUITools.SetActive(m_mangos[i].gameObject, ManagerTutorial.instance.TotalWinMangos() > i);
		}

		NGUITools.SetActive(mainComplete.gameObject, !ManagerTutorial.instance.ShowOnlyTrainingCoat());
	}

	public void TurnGold()
	{
		NGUITools.SetActive(mainComplete.gameObject, true);
	}

	public void UnlockNextMango()
	{
		NGUITools.SetActive(m_mangos[m_winMangosValue].gameObject, true);
		NGUITools.SetActive(m_mangosParticles[m_winMangosValue].gameObject, true);
		m_mangosParticles[m_winMangosValue].Play();

		m_winMangosValue = ManagerTutorial.instance.TotalWinMangos();
	}
}
