/*
 * Only holds a button and its name and count labels; it has no behaviour of its own.
 */
using UnityEngine;

public class UIPowerButton : MonoBehaviour
{
    public UIButton m_button = null;
    public UILabel m_nameLabel = null;
    public UILabel m_countLabel = null;
}
