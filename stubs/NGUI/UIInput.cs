// Stand-in for the NGUI toolkit: UIInput, a text field.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A text field: keeps its value, shows it on the label below it, runs onChange when it changes and
/// onSubmit when submitted, with <see cref="current"/> set.
/// </summary>
public class UIInput : MonoBehaviour
{
    /// <summary>The input whose callbacks are running.</summary>
    public static UIInput current;

    public List<EventDelegate> onSubmit = new List<EventDelegate>();
    public List<EventDelegate> onChange = new List<EventDelegate>();

    [SerializeField] string mValue = "";
    bool mSelected;

    /// <summary>The text typed.</summary>
    public string value
    {
        get { return mValue; }
        set
        {
            string v = value ?? "";
            if (mValue == v) return;
            mValue = v;
            UILabel label = GetComponentInChildren<UILabel>(true);
            if (label != null) label.text = v;
            Run(onChange);
        }
    }

    /// <summary>Whether the field has the keyboard focus.</summary>
    public bool isSelected { get { return mSelected; } set { mSelected = value; } }

    /// <summary>Runs the onSubmit callbacks, as pressing Return does.</summary>
    public void Submit()
    {
        Run(onSubmit);
    }

    void Run(List<EventDelegate> list)
    {
        if (current != null) return;
        current = this;
        try { EventDelegate.Execute(list); }
        finally { current = null; }
    }
}
