/*
 * Drives the in-game countdown display, which is a label plus a radial fill sprite, with a short
 * pop effect and a warning colour tween. DoPopAnimation resets the text and fill and sets
 * m_animTimer to 1. Update lowers the timer by 3 per second, so the scale eases from 1.5 back to 1
 * in about a third of a second. SetTweenState also retargets the HUD bar's two background tweens
 * to the timeout or normal colour reached through ManagerGame.instance.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIIngameHUDTimer : MonoBehaviour
{
	public UILabel 		m_label;
	public UISprite 	m_spriteFill;
	public TweenColor 	m_timerTween;
	private float 		m_animTimer;

	public string m_text
	{
		get
		{
			return m_label.text;
		}
		set
		{
			m_label.text = value;
		}
	}

	private string text = string.Empty;

	public float m_fill
	{
		get
		{
			return m_spriteFill.fillAmount;
		}
		set
		{
			m_spriteFill.fillAmount = value;
			// The sprite is marked dirty so the new fill is redrawn.
			m_spriteFill.SetDirty();
		}
	}

	private float fill = 1.0f;

	public void DoPopAnimation()
	{
		m_animTimer = 1.0f;
		m_label.gameObject.SetActive(true);
		m_fill = 1.0f;
		m_text = "30s";
		SetTweenState(false);
	}
	
	public void Update()
	{
		if (m_animTimer >= 0f)
		{
			m_animTimer -= Time.deltaTime * 3.0f;
			// On the last step the timer can fall below 0, and Lerp clamps it, so the scale
			// settles at exactly 1.
			transform.localScale = Vector3.one * Mathf.Lerp(1.0f, 1.5f, m_animTimer);
		}
	}

	public void SetTweenState(bool enable)
	{
		// Returning early when the state is unchanged keeps repeated calls from restarting the
		// tween.
		if (m_timerTween.enabled == enable)
		{
			return;
		}
		if (enable)
		{
			m_timerTween.enabled = enable;
			m_timerTween.ResetToBeginning();
			m_timerTween.PlayForward();
			ManagerGame.instance.m_managerHUD.m_ingameHUDBar.m_p1TweenBG.to = ManagerGame.instance.m_managerHUD.m_ingameHUDBar.m_barColorTimeOut;
			ManagerGame.instance.m_managerHUD.m_ingameHUDBar.m_p2TweenBG.to = ManagerGame.instance.m_managerHUD.m_ingameHUDBar.m_barColorTimeOut;
		}
		else
		{
			// The tween's progress is reset before it is disabled, so the next enable starts from
			// the beginning.
			m_timerTween.ResetToBeginning();
			m_timerTween.enabled = enable;
			ManagerGame.instance.m_managerHUD.m_ingameHUDBar.m_p1TweenBG.to = ManagerGame.instance.m_managerHUD.m_ingameHUDBar.m_barColorNormal;
			ManagerGame.instance.m_managerHUD.m_ingameHUDBar.m_p2TweenBG.to = ManagerGame.instance.m_managerHUD.m_ingameHUDBar.m_barColorNormal;
		}
	}

}
