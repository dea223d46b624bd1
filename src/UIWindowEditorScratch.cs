/*
 * Keeps one scene object that carries a disabled UIWindow used as scratch space, plus a set of
 * strings and colours stored on that object. Every static property goes through instance, which
 * finds the existing object or creates one, so any access may add a GameObject to the scene.
 * scratch adds the UIWindow component on first use and forces it disabled on every read. Awake
 * destroys any leftover scratch component, and OnApplicationQuit drops the cached references so
 * the next lookup starts over.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UIWindowEditorScratch : MonoBehaviour
{
    /// <summary>
    /// Cached result of the scene search; it stays null until instance is first read.
    /// </summary>
    static UIWindowEditorScratch s_instance = null;

    protected UIWindow _scratch = null;
    protected string _bases = string.Empty;
    protected string _onScreenVals = string.Empty;
    protected string _fadeInVals = string.Empty;
    protected string _fadeInCurves = string.Empty;
    protected string _fadeOutVals = string.Empty;
    protected string _fadeOutCurves = string.Empty;

    protected Color _colorbases = Color.black;
    protected Color _coloronScreenVals = Color.black;
    protected Color _colorfadeInVals = Color.black;
    protected Color _colorfadeInCurves = Color.black;
    protected Color _colorfadeOutVals = Color.black;
    protected Color _colorfadeOutCurves = Color.black;

    public static UIWindowEditorScratch instance           //  public accessor for singleton instance
    {
        get
        {
            // Searches the scene only when nothing is cached; a destroyed object compares equal to
            // null under Unity's comparison, so it is looked up again too.
            if (s_instance == null)
                s_instance = FindObjectOfType(typeof(UIWindowEditorScratch)) as UIWindowEditorScratch;        //  find the singleton instance the hacky way

            if (s_instance == null)                                     //  if it hasn't been instantiated yet...
            {
                // Reached only when no UIWindowEditorScratch exists in the scene; the new
                // component is added to the new object and cached.
                GameObject singletonObject = new GameObject("_UIWindowEditorScratch___delete_me");   //  instantiate the singleton instance
                s_instance = singletonObject.AddComponent<UIWindowEditorScratch>();
            }

            return s_instance;            //  return singleton instance
        }
    }

    public static UIWindow scratch
    {
        get
        {
            if (instance != null)
            {
                if (instance._scratch == null)
                {
                    // Added to the same object as this component and left disabled, so Unity does
                    // not call its Start or Update, which keeps it out of UIWindow's shared window
                    // list and its state machine.
                    instance._scratch = instance.gameObject.AddComponent<UIWindow>();
                    instance._scratch.enabled = false;
                }
                if (instance._scratch == null) { return null; }
                // Disabled again on every read, since a caller may have enabled the returned
                // component.
                instance._scratch.enabled = false;
                return instance._scratch;
            }
            else    {   return null;    }
        }
    }

    #region Property Editor

    //  These are here to make it easier to sync serialized data from the INSPECTOR editor back to custom component instances.

    public static string nameBases
    {
        get
        {
            return instance._bases;
        }
        set
        {
            instance._bases = value;
        }
    }

    public static string nameOnScreenVals
    {
        get
        {
            return instance._onScreenVals;
        }
        set
        {
            instance._onScreenVals = value;
        }
    }

    public static string nameFadeInVals
    {
        get
        {
            return instance._fadeInVals;
        }
        set
        {
            instance._fadeInVals = value;
        }
    }

    public static string nameFadeInCurves
    {
        get
        {
            return instance._fadeInCurves;
        }
        set
        {
            instance._fadeInCurves = value;
        }
    }

    public static string nameFadeOutVals
    {
        get
        {
            return instance._fadeOutVals;
        }
        set
        {
            instance._fadeOutVals = value;
        }
    }

    public static string nameFadeOutCurves
    {
        get
        {
            return instance._fadeOutCurves;
        }
        set
        {
            instance._fadeOutCurves = value;
        }
    }

    public static Color colorBases
    {
        get
        {
            return instance._colorbases;
        }
        set
        {
            instance._colorbases = value;
        }
    }

    public static Color colorOnScreenVals
    {
        get
        {
            return instance._coloronScreenVals;
        }
        set
        {
            instance._coloronScreenVals = value;
        }
    }

    public static Color colorFadeInVals
    {
        get
        {
            return instance._colorfadeInVals;
        }
        set
        {
            instance._colorfadeInVals = value;
        }
    }

    public static Color colorFadeInCurves
    {
        get
        {
            return instance._colorfadeInCurves;
        }
        set
        {
            instance._colorfadeInCurves = value;
        }
    }

    public static Color colorFadeOutVals
    {
        get
        {
            return instance._colorfadeOutVals;
        }
        set
        {
            instance._colorfadeOutVals = value;
        }
    }

    public static Color colorFadeOutCurves
    {
        get
        {
            return instance._colorfadeOutCurves;
        }
        set
        {
            instance._colorfadeOutCurves = value;
        }
    }
    #endregion Property Editor

    /// <summary>
    /// Clearing the static cache makes the next read of instance search the scene again rather than
    /// keep this object.
    /// </summary>
    void OnApplicationQuit()
    {
        s_instance = null;
        _scratch = null;
    }

    void Awake()
    {
        // Reading instance here may itself find or create the singleton; a scratch component it
        // already holds is disabled at once because Destroy only takes effect later in the frame,
        // and the scratch getter adds a fresh one after that.
        if (instance._scratch != null)
        {
            instance._scratch.enabled = false;
            Destroy(instance._scratch);
        }
    }
}
