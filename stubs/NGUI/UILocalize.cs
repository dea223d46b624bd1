// Stand-in for the NGUI toolkit: UILocalize, sets its label's text from a localization key.
using UnityEngine;

/// <summary>
/// Sets the UILabel on its object to Localization.Get(key) when enabled, when the key changes and when the
/// language changes.
/// </summary>
public class UILocalize : MonoBehaviour
{
    [SerializeField] string mKey = "";

    /// <summary>The localization key.</summary>
    public string key
    {
        get { return mKey; }
        set { mKey = value; if (isActiveAndEnabled) OnLocalize(); }
    }

    void OnEnable() { OnLocalize(); }

    void Start() { OnLocalize(); }

    /// <summary>Writes the text of the key to the label.</summary>
    public void OnLocalize()
    {
        if (string.IsNullOrEmpty(mKey)) return;
        UILabel label = GetComponent<UILabel>();
        if (label != null) label.text = Localization.Get(mKey);
    }
}
