/*
 * PlayPing hands the object's first child to onPlayPing when a listener is set, so the object
 * needs at least one child.
 */
using UnityEngine;

public class HighlightPing : MonoBehaviour
{
    public delegate void CallbackPlayPing(Transform child);
    public CallbackPlayPing onPlayPing = null;

    void Start()
    {

    }

    void Update()
    {

    }

    private void PlayPing()
    {
        if (onPlayPing != null)
        {
            onPlayPing(transform.GetChild(0));
        }
    }
}
