/*
 * Gives fixed level walls their arrow behaviour and a short visual pulse when side walls are hit.
 * Each wall joins the static m_allWalls list in Start and leaves it in OnDestroy. ArrowHit decides
 * the outcome by wall type and triggers PulseWall, which Update then plays out on m_visual's alpha
 * and width. ToggleWarp switches a wall between the normal and warp layer and enables any parent
 * ControlWarp, which makes ArrowHit ignore hits.
 */
using UnityEngine;
using System.Collections.Generic;

public class ControlWall : ControlEntity
{
    public WallType         m_type;
    public Transform        m_visual;
    public Transform        m_visualWarp;

    private Vector3         m_originalScale;
    private float           m_originalAlpha;
    private float           m_pulseAmount;
    private float           m_punchAmount;
    private int             m_pulseDir = 1;

    /// <summary>
    /// Shared by every wall instance; membership lasts from Start until the object is destroyed.
    /// </summary>
    public static List<ControlWall>     m_allWalls = new List<ControlWall>();

    public override bool IsDestructible()
    {
        return false;
    }

    public override bool ArrowBounce()
    {
        // Bottom limit walls are the only type that does not bounce arrows.
        return m_type != WallType.LimitsBottom;
    }

    public void ToggleWarp(bool option)
    {
        if (option)
        {
            g_Misc.SetLayer(transform, LayerMask.NameToLayer("WallWarp"));
        }
        else
        {
            g_Misc.SetLayer(transform, LayerMask.NameToLayer("Wall"));
        }

        if (m_visualWarp)
        {
            m_visualWarp.gameObject.SetActive(option);
        }

        // The warp component is looked up in the parents, so a wall nested under a ControlWarp
        // turns that warp on or off along with its own layer.
        ControlWarp ctrlWarp = NGUITools.FindInParents<ControlWarp>(gameObject);
        if (ctrlWarp)
        {
            ctrlWarp.enabled = option;
        }
    }

    protected virtual void Start()
    {
        m_allWalls.Add(this);
        InitWall();
        // Scale and alpha are captured once here and used as the resting values that Update
        // returns toward, so m_visual must be assigned before Start.
        m_originalScale = m_visual.localScale;
        m_originalAlpha = m_visual.GetComponent<Renderer>().material.color.a;
    }

    protected void OnDestroy()
    {
        m_allWalls.Remove(this);
    }

    // Use this for initialization
    public void InitWall()
    {
    }

    public void PulseWall(int dir)
    {
        m_pulseDir      = dir;
        m_pulseAmount   = 2.0f;
        // Each pulse lowers the punch value by 0.5, floored at -1.
        m_punchAmount   = Mathf.Max(-1.0f, m_punchAmount - 0.5f);
    }

    // Update is called once per frame
    void Update()
    {
        // Runs only while a pulse or punch is still positive; otherwise the visual keeps its last
        // values.
        if (m_pulseAmount > 0.0f || m_punchAmount > 0.0f)
        {
            float dt = Time.deltaTime;
            m_punchAmount -= dt;
            m_pulseAmount -= dt * 2;

            // With m_pulseAmount at 2 this gives round(cos(20) * 4) = round(1.63) = 2.
            int newPulseAmount = Mathf.RoundToInt(Mathf.Cos(m_pulseAmount * 5 * m_pulseAmount) * 2 * m_pulseAmount);
            Color color = m_visual.GetComponent<Renderer>().material.color;
            color.a = g_Misc.InterpolRealWithTime(color.a, Mathf.Max(m_originalAlpha, m_pulseAmount * 0.5f), 6.0f);
            m_visual.GetComponent<Renderer>().material.color = color;
            // The width offset is rounded to whole units, so a pulse value of 2 adds nothing and
            // the width grows by one only when the pulse value reaches 3 or more.
            m_visual.localScale = new Vector3(m_originalScale.x + Mathf.RoundToInt(newPulseAmount * 0.2f), m_visual.localScale.y, m_visual.localScale.z);
        }
    }

    public override bool ArrowHit(ControlPlayer ctrlPlayer, Vector3 hitPos, Vector3 hitNormal, bool forceDestroy = false)
    {
        // While the parent warp is enabled the wall neither pulses nor absorbs the arrow.
        if (GetComponentInParent<ControlWarp>() != null && GetComponentInParent<ControlWarp>().enabled) return false;

        if (m_type == WallType.LimitsSide)
        {
            // The pulse direction comes from which side of its parent the visual sits on.
            PulseWall(m_visual.localPosition.x > 0.0f ? 1 : -1);
        }

        return m_type == WallType.LimitsBottom;
    }
}
