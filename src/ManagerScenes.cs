/*
 * Keeps one persistent scene manager alive across loads and brings in the game's scenes
 * additively, at most one new load per call, tracking loaded scene types in a static flag array.
 * Awake claims the singleton slot and marks its own scene as loaded. Unless it is the Base
 * manager, it then starts loading the rest, and Update keeps calling LoadOtherScenes until every
 * type is marked. LoadGameLevel unloads every scene except Base and resets the flags so the
 * following Update passes load the World scene again, firing the stored callback once all types
 * are marked.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Linq;
using System.Collections.Generic;

public class ManagerScenes : MonoBehaviour
{
    /// <summary>
    /// Set by the first instance to wake; any later instance removes its own component in Awake.
    /// </summary>
    public static ManagerScenes instance = null;
    /// <summary>
    /// Scene type of this manager's own scene; it picks the flag Awake marks and whether the UI
    /// switches to in-game when loading ends.
    /// </summary>
    public SceneType m_type;
    /// <summary>
    /// False while scenes remain to load; Update calls LoadOtherScenes only while it is false.
    /// </summary>
    bool m_loadingIsDone;

    /// <summary>
    /// Stored by LoadGameLevel, then invoked with true and cleared when loading finishes, so it
    /// fires once.
    /// </summary>
    LoadLevelCallback m_loadLevelCallback;
    /// <summary>
    /// The additive load in progress; LoadOtherScenes starts nothing new until it reports done.
    /// </summary>
    private AsyncOperation m_asyncOp;
    /// <summary>
    /// Holds one loaded flag per SceneType, indexed by the enum's integer value; Awake marks the
    /// manager's own scene, LoadOtherScenes an entry as it starts that load.
    /// </summary>
    private static bool[] m_typeLoaded = new bool[3];
    public void LoadGameLevel(int worldIndex, int levelIndex, LoadLevelCallback cb)
    {
        // Runs before the selection, so even a failed selection leaves only the Base scene open.
        UnloadGameLevel();

        var result = MapLoader.SelectLevel(worldIndex, levelIndex);
        // A false result from MapLoader.SelectLevel goes straight to the callback and leaves
        // m_loadingIsDone unchanged.
        if (!result)
        {
            if (cb != null)
            {
                cb(false);
            }
            return;
        }

        // Nothing loads here: clearing the flag makes the next Update call LoadOtherScenes, which
        // loads World because its flag was reset.
        m_loadingIsDone = false;
        m_loadLevelCallback = cb;
    }
    public void UnloadGameLevel()
    {
        DestroyGameLevesScenes();
    }

    void Awake()
    {
        // Both calls run on every Awake, duplicates included; InitQualitySettings ignores repeat
        // calls.
        g_Bootstrap.InitQualitySettings();
        MapLoader.LoadLevels(false);

        if (instance == null)
        {
            instance = this;
            Console.Log("ControlScene: " + m_type);
            // This manager's own scene is already open, so its first pass does not load it again.
            m_typeLoaded[(int)m_type] = true;

            // m_firstLoad is static, so only the first manager ever to wake records its scene
            // name.
            if (m_firstLoad)
            {
                m_firstSceneName = GetSceneName(m_type);
            }

            // A Base manager is done at once, so neither Awake nor Update loads anything until
            // LoadGameLevel clears the flag.
            if (m_type == SceneType.Base)
            {
                // No additional scenes to load
                m_loadingIsDone = true;

                if (m_loadLevelCallback != null)
                {
                    m_loadLevelCallback(true);
                    m_loadLevelCallback = null;
                }
            }

            DontDestroyOnLoad(this);
            m_firstLoad = false;
        }
        else
        {
            // Destroys only this component, not its GameObject, and returns before any loading.
            Destroy(this);
            return;
        }

        if (!m_loadingIsDone)
        {
            LoadOtherScenes();
        }
    }


    void Update()
    {
        if (!m_loadingIsDone)
        {
            LoadOtherScenes();
        }
    }

    static bool m_firstLoad = true;
    static string m_firstSceneName = string.Empty;

    static void DestroyAllScenes(string reloadSceneName = "")
    {
        for (int i = 0; i < SceneManager.sceneCount; ++i)
            SceneManager.UnloadScene(SceneManager.GetSceneAt(i).name);
       
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene sc = SceneManager.GetSceneAt(i);
            
            GameObject[] scObjs = sc.GetRootGameObjects();
            for (int j = 0; j < scObjs.Length; ++j)
                DestroyImmediate(scObjs[j]);
        }

        var gos = new List<GameObject>();
        foreach (Transform tr in GameObject.FindObjectsOfType<Transform>())
        {
            if (tr.parent == null)
                DestroyImmediate(tr.gameObject);
        }

        m_typeLoaded = new bool[3];

        if (reloadSceneName.Length > 0)
            SceneManager.LoadScene(reloadSceneName);
    }

    static void DestroyGameLevesScenes()
    {
        // Scenes whose path contains the Base scene name are kept; every other scene is unloaded
        // and its root objects destroyed.
        string sceneName = GetSceneName(SceneType.Base);
        for (int i = 0; i < SceneManager.sceneCount; ++i)
        {
            Scene sc = SceneManager.GetSceneAt(i);
            if (!sc.path.Contains(sceneName))
                SceneManager.UnloadScene(sc.path);
        }
        for (int i = 0; i < SceneManager.sceneCount; i++)
        {
            Scene sc = SceneManager.GetSceneAt(i);
            if (!sc.path.Contains(sceneName))
            {
                GameObject[] scObjs = sc.GetRootGameObjects();
                for (int j = 0; j < scObjs.Length; ++j)
                    DestroyImmediate(scObjs[j]);
            }
        }

        // Index 0 is SceneType.Base, so the next loading pass starts at World.
        m_typeLoaded = new bool[] { true, false, false }; // Only base is loaded
    }

    static string GetSceneName(SceneType type)
    {
        string sceneName = string.Empty;
        switch (type)
        {
            case SceneType.Base:
                sceneName = "Scenes/InGame/Base";
                break;
            case SceneType.World:
                // The world number is padded to two digits: world 3 gives
                // Scenes/InGame/World_03/Base.
                sceneName = "Scenes/InGame/World_" + MapLoader.GetWorldNumber().ToString("D2") + "/Base";
                break;
        }
        // Level gets an empty name, which LoadOtherScenes skips as nothing to load.
        return sceneName;
    }

    private bool LoadOtherScenes()
    {
        // While the previous load is still running, the pass returns without touching the flags.
        if (m_asyncOp != null)
        {
            if (!m_asyncOp.isDone)
                return false;
            else
                m_asyncOp = null;
        }
        
        bool result = false;

        lock (m_typeLoaded)
        {
            int index = 0;
            // Walks types in enum order and starts at most one load per call, marking its flag at
            // once so the next pass moves on.
            for (int i = 0; i < SceneType.GetNames(typeof(SceneType)).Length; i++)
            {
                string sceneName = GetSceneName((SceneType)i);
                if (m_typeLoaded[i] == false && sceneName.Length > 0)
                {
                    m_asyncOp = SceneManager.LoadSceneAsync(sceneName, LoadSceneMode.Additive);
                    if (m_asyncOp == null)
                    {
                        Console.LogError("SceneManager.LoadSceneAsync");
                        return false;
                    }

                    m_typeLoaded[i] = true;
                    break;
                }
                // index counts types passed over; a break leaves it below the type count, so
                // completion is seen only on a pass that starts no load. With flags
                // {true,false,false}, World starts and the loop breaks at 1; once it finishes, the
                // next pass skips all three and index reaches 3.
                ++index;
            }

            if (index == SceneType.GetNames(typeof(SceneType)).Length)
            {
                m_loadingIsDone = true;

                if (m_loadLevelCallback != null)
                {
                    m_loadLevelCallback(true);
                    m_loadLevelCallback = null;
                }

                // Game play is fully loaded, switch the UI to the in-game state
                if (m_type != SceneType.Base)
                {
                    ManagerUIMain.instance.EnterState(UIState.InGame);
                }
            }
        }

        return result;
    }
}

/// <summary>
/// The scenes a ManagerScenes loads; the value indexes its loaded flags. Base and World have scenes to
/// load, Level (a level inside a world scene) has none of its own.
/// </summary>
public enum SceneType
{
    Base,
    World,
    Level,
}

/// <summary>
/// Called once every scene of a level load is in.
/// </summary>
public delegate void LoadLevelCallback(bool ok);
