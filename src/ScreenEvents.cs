/*
 * Lists event stages as table rows. SetupEventList keeps the events that are unlocked or whose
 * current wins equal the target. RepopulateNow sorts unlocked events first and then by id, and
 * replaces every table child except Z_EnderObject with new UIEventItem rows. Each row's click goes
 * to PlaySelectedEvent, which starts an online multiplayer intro for unlocked stages only, and
 * Start fills any unassigned references from the children.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ScreenEvents : ScreenBase {

	[Header("ScreenEvents elements:")]
	[SerializeField]private UIEventItem m_prefab;
	[SerializeField]private Transform m_ender;
	[SerializeField]private UIScrollView m_scrollview;
	[SerializeField]private UITable m_table;
	[SerializeField]private UITableRefreshOnNext m_tableRefresher;

	[ContextMenu("Start")]
	private void Start() {
		if(m_table == null) { m_table = GetComponentInChildren<UITable>(); }
		if(m_tableRefresher == null) { m_tableRefresher = GetComponentInChildren<UITableRefreshOnNext>(); }
		if(m_scrollview == null) { m_scrollview = GetComponentInChildren<UIScrollView>(); }
		if(m_ender == null) { m_ender = GetComponentInChildren<UIScrollViewEnder>().transform; }
	}

	public void SetupEventList(UnlockableStage[] events) {
		List<UnlockableStage> list = new List<UnlockableStage>();
		for (int i = 0; i < events.Length; ++i) {
			if(events[i].m_unlocked || events[i].m_tgtWins == events[i].m_curWins) {
				list.Add(events[i]);
			}
		}

		// The check uses the unfiltered input length. If every event is filtered out,
		// RepopulateNow still runs with an empty array and simply clears the rows.
		bool notEmpty = events.Length > 0;
		if (notEmpty) {
			RepopulateNow(list.ToArray());
		} else {
			Console.Log("EVENT LIST IS EMPTY!");
		}
	}

	[ContextMenu("Repopulate Now")]
	public void RepopulateNow(UnlockableStage[] events) {
		// OrderByDescending on a bool puts unlocked (true) stages before locked ones.
		events = events.OrderByDescending(s=>s.m_unlocked).ThenBy(s=>s.m_id).ToArray();
		if(m_table != null && m_scrollview != null && m_prefab != null) {
			foreach (Transform child in m_table.transform) {
				if(child.name != "Z_EnderObject") {
					Destroy(child.gameObject);
				}
			}

			for (int i = 0; i < events.Length; ++i) {
				UIEventItem newItem = NGUITools.AddChild(m_table.gameObject, m_prefab.gameObject).GetComponent<UIEventItem>();
				// Zero-padded names such as Event_0003 keep the rows in sorted order by name.
				newItem.name = "Event_" + i.ToString("0000");				
				newItem.SetupEvent(events[i], PlaySelectedEvent);
			}

			m_table.repositionNow = true;
		}
	}

	private void PlaySelectedEvent(UIEventItem item) {
		// Clicks on locked events are ignored.
		if(item != null && item.m_stage.m_unlocked) {
			GameMode mode = GameMode.OnlineMultiplayer;
			ManagerGame.instance.SetGameMode(mode, item.m_stage);			
			ManagerUIMain.instance.SetupIntroMatch(item.m_stage);
		}
	}
}
