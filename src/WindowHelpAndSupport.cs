/*
 * Holds the inspector-set parts of a help and support list (item prefab, table, refresher, scroll
 * view, end widget) and two arrays of localization tags for titles and descriptions; no behaviour
 * is defined here.
 */
using UnityEngine;
using System;

public class WindowHelpAndSupport : ScreenBase
{
    [Header("Help and Support", order=2)]
    public UIHelpAndSupportItem m_prefab;
    public UITable m_table;
    public UITableRefreshOnNext m_tableRefresher;
    public UIScrollView m_scrollview;
    public UIWidget m_viewEnder;
    public String[] m_localizeTagsTitles;
    public String[] m_localizeTagsDescriptions;
}
