/*
 * Builds a scrolling credits list from a text asset. Load splits the text into lines, removes the
 * table's old entries except the ender, and adds one widget per line, picking the widget type from
 * the line's first character. Lines starting with '@' become a randomly picked cell of a
 * sprite-sheet texture. Lines starting with ':' or '*' use their own label prefabs with the marker
 * removed, and all other lines, empty ones included, use the position prefab. Load runs from Start
 * and can be rerun from the context menu, and ResetTweens replays every child tween each time the
 * screen is enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenCredits : ScreenBase {

	[Header("Credits:")]
	public UITable m_table;
	public UIScrollView m_scrollview;

	public UILabel m_prefabCommon = null;
	public UILabel m_prefabPerson = null;
	public UILabel m_prefabPosition = null;

	public UIScrollViewEnder m_ender;

	public TextAsset m_textfile;
	public Texture m_capTexture;

	[SerializeField]public string[] m_strings;
	public int m_capDivisions = 8;
	/// <summary>
	/// Index of the last cap drawn. It is -1 until the first '@' line, so nothing is excluded then,
	/// and it persists across Load calls so that two consecutive caps differ.
	/// </summary>
	private int m_lastCap = -1;

	void Start(){
		Load ();
	}

	private void LateUpdate() {
		// Escape closes the screen only while no modal dialog is open, and only on Android or in
		// the Windows editor.
		if(ScreenBase.m_modalDialogActiveCounter == 0){
			if(Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.WindowsEditor) {
				if(Input.GetKeyDown(KeyCode.Escape)) {
					ButtonCloseClick();
				}
			}
		}
	}	

	protected override void OnEnable() {
		base.OnEnable();
		ResetTweens();
	}

	private void SetTextureRects(UITexture t, int capnum){
		// The sheet is a square grid of m_capDivisions cells per side, and rows are counted from
		// the top because UV y grows upward. With 8 divisions and cap 10, the cell size is 0.125,
		// the column is 10 % 8 = 2 (x = 0.25) and the row is floor(10 * 0.125) = 1, so y = (8 - 1
		// - 1) * 0.125 = 0.75.
		float decimalDivisions = 1.0f / m_capDivisions;
		if(t){
			t.uvRect = new Rect ((capnum % m_capDivisions)*decimalDivisions, (m_capDivisions - Mathf.Floor (capnum * decimalDivisions) - 1)*decimalDivisions, decimalDivisions, decimalDivisions);
		}
	}
		
	[ContextMenu("Reset Tweens")]
	public void ResetTweens () {
		UITweener[] tweened = GetComponentsInChildren<UITweener> ();
		foreach (UITweener i in tweened) {
			i.ResetToBeginning();
			i.PlayForward();
		}
	}

	[ContextMenu("Load")]
	public void Load(){
		// Splits on the newline character, then turns literal backslash-n sequences in each line
		// into real line breaks inside that line's label.
		m_strings = m_textfile.text.Split ("\n" [0]);
		for (int i = 0; i < m_strings.Length; i++) {
			m_strings [i] = m_strings [i].Replace ("\\n", "\n");
		}
		// The ender stays in place. Other children are deactivated before they are destroyed so
		// that they disappear at once.
		foreach (Transform t in m_table.GetChildList()) {
			if(!object.Equals(t,m_ender.transform)){
				NGUITools.SetActive(t.gameObject, false);
				NGUITools.Destroy(t.gameObject);
			}
		}

		UILabel label;
		UITexture tex;
		UIWidget widget;

		Troschuetz.Random.StandardGenerator StringRandomGenerator = new Troschuetz.Random.StandardGenerator ();
		int id = 0;
		foreach (string i in m_strings) {
			if(i.Length > 0){
				switch (i[0]){
				case '@':
					tex = NGUITools.AddChild<UITexture>(m_table.gameObject);
					int CapToPlay = 0;
					// Rerolls until the index is neither 0 nor the previous cap, so cap 0 is never
					// shown and the same cap never appears twice in a row.
					while(CapToPlay == m_lastCap || CapToPlay == 0){
						CapToPlay = PlayerProfile.gameData.collection.GetRandomStickerIndex(StringRandomGenerator);
					}
					SetTextureRects(tex, CapToPlay);
					tex.width = 192;
					tex.height = 192;
					tex.mainTexture =  m_capTexture;
					widget = tex; 
					m_lastCap = CapToPlay;
					break;	
				case ':':
					label = NGUITools.AddChild(m_table.gameObject, m_prefabCommon.gameObject).GetComponent<UILabel>();
					label.text = i.Remove(0,1);
					widget = label;
					break;
				case '*':
					label = NGUITools.AddChild(m_table.gameObject, m_prefabPerson.gameObject).GetComponent<UILabel>();
					label.text = i.Remove(0,1);	
					widget = label;
					break;
				default:
					label = NGUITools.AddChild(m_table.gameObject, m_prefabPosition.gameObject).GetComponent<UILabel>();
					// Plain lines get a trailing line break. Empty lines become a label holding
					// only a line break, which acts as vertical spacing.
					label.text = i + "\n";
					widget = label;
					break;
				}
			}else{
				label = NGUITools.AddChild(m_table.gameObject, m_prefabPosition.gameObject).GetComponent<UILabel>();
				label.text = "\n";
				widget = label;
			}
			// Zero-padded names such as CreditElement_0007 make the child names sort in line
			// order.
			widget.name = "CreditElement_" + id.ToString("0000");
			id++;
		}
		// Repositions now, flags the table to reposition again, and asks the ender's refresher to
		// reposition too.
		m_table.Reposition();
		m_table.repositionNow = true;
		m_ender.m_refresher.m_reposition = true;
	}
}
