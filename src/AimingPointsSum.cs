/*
 * Shows a points breakdown on a label. Each positive entry is tinted with the game colour for its
 * index, and the entries are ordered largest first and joined with plus signs. The GameObject is
 * hidden at Start, on reset, and when nothing scores. Every call restarts the tweens from their
 * beginning.
 */
using UnityEngine;
using System.Collections.Generic;

public class AimingPointsSum : MonoBehaviour {

	public UILabel m_uiLabel;
	public UITweener[] m_tweens;

	// Use this for initialization
	void Start () {
		gameObject.SetActive(false);
		m_uiLabel.applyGradient=true;
	}
	
	public void ResetPoints () {
		gameObject.SetActive(false);
	}
	public void SetPoints (int[] points) {
		gameObject.SetActive(true);

		foreach (var t in m_tweens) {
			t.ResetToBeginning();
			t.PlayForward();
		}

		int sum = 0;
		List<System.Tuple<int,string>> colorPoints=new List<System.Tuple<int,string>>();
		// Indices past the end of the colour table reuse its last colour.
		for (int i=0; i<points.Length; i++) {
			// use gradient anyway:
			Color c=GameColors.instance.m_gameColors[Mathf.Min((GameColors.instance.m_gameColors.Length-1),i)];

			if (points[i]>0) {
				colorPoints.Add(new System.Tuple<int, string>(points[i], string.Format("[{0}]{1}[-]",UnityEngine.ColorUtility.ToHtmlStringRGB(c),points[i]) ) );
				sum+=points[i];
			}
		}

		if (sum>0) {
			// This sorts in descending order: points {3,7,0} give the text "7+3", in the colours
			// of indices 1 and 0.
			colorPoints.Sort((a,b) => (b.Item1-a.Item1));

			string s=string.Empty;
			for (int i=0; i<colorPoints.Count; i++) {
				if (i!=0) {
					s+="+";
				}
				s+=colorPoints[i].Item2;
			}
			m_uiLabel.text=s;
		} else if (sum==0) {
			gameObject.SetActive(false);
		} else {
			m_uiLabel.text="?";
		}
	}
}
