using UnityEngine;
using System.Collections.Generic;
using System;

[ExecuteInEditMode]
/// <summary>
/// Label fixer would fix runtime labels and icons (by fonts and icons fixing procedures).
/// </summary>
public class LabelFixer : MonoBehaviour {
	public CollectObjectsByType m_collector;

	/// <summary>
	/// How many labels of what sizes would have this UI.
	/// </summary>
	public List<LabelFixerSizes> m_bySizes;

	[Serializable]
	public class LabelFixerSizes {
		public string name=string.Empty;
		public List<UILabel> labels;
		int _count=0;
		public int count {
			get {return _count;}
			// Setting count or size rebuilds name.
			set {_count=value; SetName();}
		}
		int _size=0;
		public int size {
			get {return _size;}
			set {_size=value; SetName();}
		}
		public void SetName(){
			// Size 24 with 3 labels gives "024 (3 labels)".
			name=_size.ToString("000")+" ("+count+((count==1)?(" label)"):(" labels)"));
		}
		public void Add(UILabel l){
			if (labels==null) {
				labels=new List<UILabel>();
			}
			labels.Add(l);
			count=labels.Count;
		}
	}
	public enum SortLF {
		SizeGreater=0,
		CountGreater,
		SizeLesser,
		CountLesser,
	}
	public SortLF m_sortMode=SortLF.CountGreater;

	void Start(){
		if (m_collector==null) {
			m_collector=GetComponent<CollectObjectsByType>();
		}
	}
	[ContextMenu("Collect by Sizes")]
	public void CollectBySizes(){
		List<LabelFixerSizes> sizes=new List<LabelFixerSizes>();
		m_bySizes=new List<LabelFixerSizes>();

		// collect sizes
		foreach (UILabel l in m_collector.m_list) {
			LabelFixerSizes ls=null;
			// One group per distinct font size, kept in first-seen order.
			foreach (LabelFixerSizes s in sizes) {
				if (s.size==l.fontSize) {
					ls=s;
				}
			}
			if (ls==null) {
				ls=new LabelFixerSizes();
				ls.size=l.fontSize;
				sizes.Add(ls);
			}
			ls.Add(l);
		}

		// save list!
		int maxSize=99999;
		while (sizes.Count > 0 || maxSize<0) {

			// just to be safe
			maxSize--;
		
			// sort size
			LabelFixerSizes max=sizes[0];
			
			// Selection sort: pick the best group for the mode and move it out; strict comparisons
			// keep the earlier group on ties.
			foreach (LabelFixerSizes s in sizes) {
				switch (m_sortMode){
				case SortLF.SizeGreater:
					if (s.size > max.size) {
						max=s;
					}
					break;
				case SortLF.CountGreater:
					if (s.count > max.count) {
						max=s;
					}
					break;
				case SortLF.SizeLesser:
					if (s.size < max.size) {
						max=s;
					}
					break;
				case SortLF.CountLesser:
					if (s.count < max.count) {
						max=s;
					}
					break;
				}
			}

			// move sorted size to list
			sizes.Remove(max);
			m_bySizes.Add(max);
		}
	}
}
