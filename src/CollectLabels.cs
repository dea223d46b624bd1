/*
 * Finds the UILabels under this GameObject and keeps those that pass each filter switched on in
 * the inspector: encoding flag, overflow method, bitmap or TrueType font, and symbol style.
 * Context-menu actions then write one chosen symbol style, overflow method or encoding flag to
 * every collected label. The setters only touch m_labelList, so a collect must run first.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

/// <summary>
/// Collects UILabels by their sizes.
/// </summary>
public class CollectLabels : MonoBehaviour {
	/// <summary>
	/// Passed to GetComponentsInChildren, so labels on inactive children are collected too.
	/// </summary>
	public bool m_includeInactive=true;

	/// <summary>
	/// This is the search value for overflow. m_overflowMethod below is the separate value that
	/// SetShrinkToFit writes.
	/// </summary>
	public UILabel.Overflow m_labelOverflowMethod=UILabel.Overflow.ClampContent;
	public NGUIText.SymbolStyle m_labelSymbolStyle=NGUIText.SymbolStyle.Colored;

	[Space(10, order = 0), Header("Search values:", order = 1), Space(10, order = 2)]
	public bool m_labelFontConsider=false;
	/// <summary>
	/// Inverts the font test, so labels using any listed font are dropped instead of kept.
	/// </summary>
	public bool m_labelFontExclude=false;
	public UIFont[] m_labelFont;
	public Font[] m_labelFontUnity;

	public bool m_labelShrinkToFitConsider=false;

	public bool m_labelSymbolStyleConsider=false;

	public bool m_labelSupportEncodingConsider=false;
	public bool m_labelSupportEncoding=false;

	[Space(10, order = 3), Header("Set values:", order = 4), Space(10, order = 5)]
	public UILabel.Overflow m_overflowMethod=UILabel.Overflow.ClampContent;
	public NGUIText.SymbolStyle m_setToSymbolStyle=NGUIText.SymbolStyle.Colored;
	public bool m_setToSupportEncoding=false;

	UILabel[] m_labels;
	public List<UILabel> m_labelList;

	[ContextMenu("Collect Labels")]
	public void CollectSprites () {
		m_labelList = new List<UILabel>();
		m_labelList.Clear();
		m_labels = gameObject.GetComponentsInChildren<UILabel>(m_includeInactive);

		bool b=true;
		foreach (var l in m_labels) {
			// Each enabled filter ANDs its test into b. A label passes when no filters are on, or
			// when it passes all of them.
			b=true;

			// collect by support encoding: TO ISOLATE HYPERLINKS
			if (m_labelSupportEncodingConsider) {
				b &= (l.supportEncoding==m_labelSupportEncoding);
			}

			// collect by resize type (overflow)
			if (m_labelShrinkToFitConsider) {
 				b &= (m_labelOverflowMethod==l.overflowMethod);
			}
			// by font
			if (m_labelFontConsider) {
				// If both font arrays are empty, an error is logged once per label and the font
				// test is skipped, so the label is not filtered by font.
				if ((m_labelFont.Length + m_labelFontUnity.Length) < 1) {
					Console.LogError(gameObject.name + ":CollectLabels: fonts marked to be considered, but no fonts were chosen.");
				} else {
					// all bitmap fonts
					if (m_labelFont.Length>0) {
						bool fontMatches=false;
						foreach (var f in m_labelFont) {
							if (f!=null) {
								// Null entries are ignored, and one matching font is enough.
								fontMatches |= object.Equals(l.bitmapFont,f);
							}
						}
						if (!m_labelFontExclude) {
							b &= fontMatches;
						} else {
							b &= !fontMatches;
						}
					}
					// all truetype fonts
					if (m_labelFontUnity.Length>0) {
						bool fontMatches = false;
						foreach (var f in m_labelFontUnity) {
							if (f!=null) {
								fontMatches |= object.Equals(l.trueTypeFont,f);
							}
						}
						if (!m_labelFontExclude) {
							b &= fontMatches;
						} else {
							b &= !fontMatches;
						}
					}
				}
			}
			// by style
			if (m_labelSymbolStyleConsider) {
				b &= (m_labelSymbolStyle==l.symbolStyle);
			}

			if (b) {
				m_labelList.Add(l);
			}
		}
		ExportLog();
	}

	public void ExportLog(){
		string s="CollectLabels: \n";
		foreach (var l in m_labelList){
			s+=l.name+"\n    ";
		}
		Console.Log(s);
	}

	[ContextMenu("Set: Symbol Style")]
	public void SetSymbolStyle(){
		int setCount = 0;
		foreach (var l in m_labelList){
			l.symbolStyle=m_setToSymbolStyle;
			setCount++;
		}
		Console.Log ("CollectLabels::SetSymbolStyle: "+setCount+" labels set;");
	}

	[ContextMenu("Set: Shrink To Fit")]
	public void SetShrinkToFit(){
		int setCount = 0;
		foreach (var l in m_labelList){
			l.overflowMethod=m_overflowMethod;
			setCount++;
		}
		Console.Log ("CollectLabels::SetShrinkToFit: "+setCount+" labels set;");
	}

	[ContextMenu("Set: Support Encoding")]
	public void SetSupportEncoding(){
		int setCount = 0;
		foreach (var l in m_labelList){
			l.supportEncoding=m_setToSupportEncoding;
			setCount++;
		}
		Console.Log ("CollectLabels::SetSupportEncoding: "+setCount+" labels set;");
	}
}
