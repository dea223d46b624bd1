using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The match levels: worlds of levels read from the TextAsset Resources/Levels (JSON), the level
/// selected for the next match, and the building of its board.
///
/// Format: { "worlds": [ { "name": "...", "levels": [ level, ... ] }, ... ] } where a level is
/// { "scale": 1-3, "mode": BoardMode name or "", "wallWarp": bool, "items": [Item names],
///   "spawns": [x, ...], "rows": ["...", ...] }.
/// rows draw the board from the top row down, one character per cell: '.' no cell, '*' a target of
/// random colour, or the first letter of a regular GameColor (Y, B, R) for a target of that colour.
/// Rows have 9, 11 or 13 cells for scale 1, 2 or 3, so the board is always 30 units wide; the
/// middle cell sits on x = 0 and the bottom row is the first grid row at or above y = -7. The grid
/// is ControlBoard.BoardPosToWorldPos's: cell (i, j) is at (i, j) times the scale's cell size.
/// scale is ControlBoard's board scale, items the items targets may carry (ControlTarget.SetItems),
/// mode the board mode (ControlBoard.SetBoardMode), wallWarp whether the side walls warp arrows
/// across, spawns the x of the players' spawn points on the archers' line.
/// Worlds and levels are numbered from 1, as in the stages' "W2 L3".
/// </summary>
public static class MapLoader
{
    [Serializable]
    public class MapLevel
    {
        public int scale = 1;
        public string mode = string.Empty;
        public bool wallWarp;
        public string[] items = new string[0];
        public float[] spawns = new float[0];
        public string[] rows = new string[0];
    }

    [Serializable]
    public class MapWorld
    {
        public string name = string.Empty;
        public MapLevel[] levels = new MapLevel[0];
    }

    [Serializable]
    public class MapData
    {
        public MapWorld[] worlds = new MapWorld[0];
    }

    private const string m_levelsResource = "Levels";
    /// <summary>
    /// The bottom row of every board is the first grid row at or above this height.
    /// </summary>
    private const float m_boardBottomY = -7f;
    /// <summary>
    /// Height above its place from which a new target falls in (as ControlBoard's refills).
    /// </summary>
    private const float m_fallHeight = 40f;

    private static MapData m_data;
    private static int m_world;
    private static int m_level;
    private static GameObject m_levelRoot;

    /// <summary>
    /// Reads the level data once; reload reads it again.
    /// </summary>
    public static void LoadLevels(bool reload)
    {
        if (m_data != null && !reload)
        {
            return;
        }
        TextAsset asset = Resources.Load(m_levelsResource, typeof(TextAsset)) as TextAsset;
        if (asset == null)
        {
            Console.LogError("MapLoader: no level data in Resources/" + m_levelsResource);
            m_data = new MapData();
            return;
        }
        m_data = JsonUtility.FromJson<MapData>(asset.text);
        if (m_data == null || m_data.worlds == null)
        {
            Console.LogError("MapLoader: unreadable level data");
            m_data = new MapData();
        }
        Console.Log("MapLoader: " + m_data.worlds.Length + " worlds loaded");
    }

    public static int GetNumWorlds()
    {
        LoadLevels(false);
        return m_data.worlds.Length;
    }

    /// <summary>
    /// Number of levels of a world given by its zero-based index, as the level grid counts them.
    /// </summary>
    public static int GetNumLevels(int worldIndex)
    {
        LoadLevels(false);
        if (worldIndex < 0 || worldIndex >= m_data.worlds.Length || m_data.worlds[worldIndex].levels == null)
        {
            return 0;
        }
        return m_data.worlds[worldIndex].levels.Length;
    }

    /// <summary>
    /// Selects the level of the next match. A world or level of 0 or less (a stage with no "W L"
    /// or no level, like the training stages) means the first one. False when it does not exist.
    /// </summary>
    public static bool SelectLevel(int world, int level)
    {
        LoadLevels(false);
        world = world > 0 ? world : 1;
        level = level > 0 ? level : 1;
        if (world > m_data.worlds.Length || level > GetNumLevels(world - 1))
        {
            Console.LogError("MapLoader: no level W" + world + " L" + level);
            return false;
        }
        m_world = world;
        m_level = level;
        Console.Log("MapLoader: selected W" + world + " L" + level);
        return true;
    }

    /// <summary>
    /// Number (from 1) of the selected world; it names the world scene.
    /// </summary>
    public static int GetWorldNumber()
    {
        return m_world;
    }

    /// <summary>
    /// Number (from 1) of the selected level (a match with no stage, the debug level selector's, plays it).
    /// </summary>
    public static int GetLevelNumber()
    {
        return m_level;
    }

    /// <summary>
    /// Builds the selected level's board for a new match and leaves it ready to fall in: the
    /// previous board is removed; the level's items and board mode are set; one target (a copy of
    /// targetPrefab) per cell is made under the board's pivot, started, given its TargetPlaceGame
    /// (through ManagerGame.CreateTargetPlaceObj), linked, initialised with the cell's colour, then
    /// lifted above its place. The board limits are fitted around it, the side walls warp or not,
    /// and the level's spawn points are made. The caller seeds ControlTarget first and then runs
    /// board.Init() and board.StartBoardFall(). False when no level is selected.
    /// </summary>
    public static bool BuildBoard(ControlBoard board, ControlTarget targetPrefab)
    {
        LoadLevels(false);
        if (m_world <= 0 || m_level <= 0)
        {
            Console.LogError("MapLoader: no level selected");
            return false;
        }
        MapLevel level = m_data.worlds[m_world - 1].levels[m_level - 1];
        ClearBoard();

        ControlTarget.SetItems(ParseItems(level.items));
        ControlBoard.SetBoardMode(ParseMode(level.mode));

        Transform pivot = board.m_allTargetsPivot;
        pivot.position = Vector3.zero;
        pivot.rotation = Quaternion.identity;

        float cell = board.BoardPosToWorldPos(Vector3.one, level.scale).x;
        float baseCell = board.BoardPosToWorldPos(Vector3.one, 1).x;
        int bottomRow = Mathf.CeilToInt(m_boardBottomY / cell);

        List<ControlTarget> targets = new List<ControlTarget>();
        List<GameColor> colors = new List<GameColor>();
        int halfWidth = 0;
        int topRow = bottomRow;
        for (int r = 0; r < level.rows.Length; r++)
        {
            string row = level.rows[r];
            int boardY = bottomRow + level.rows.Length - 1 - r;
            halfWidth = Mathf.Max(halfWidth, row.Length / 2);
            for (int i = 0; i < row.Length; i++)
            {
                if (row[i] == '.' || row[i] == ' ')
                {
                    continue;
                }
                int boardX = i - row.Length / 2;
                ControlTarget target = Object.Instantiate(targetPrefab);
                target.name = "Target " + boardX + " " + boardY;
                target.transform.parent = pivot;
                target.transform.position = board.BoardPosToWorldPos(new Vector3(boardX, boardY, 0f), level.scale);
                target.transform.localScale = Vector3.one * (cell / baseCell);
                target.gameObject.SetActive(true);
                SnapToGrid snap = target.GetComponent<SnapToGrid>();
                if (snap == null)
                {
                    snap = target.gameObject.AddComponent<SnapToGrid>();
                }
                snap.m_gridStep = cell;
                target.StartTarget();
                targets.Add(target);
                colors.Add(ParseColor(row[i]));
                topRow = Mathf.Max(topRow, boardY);
            }
        }

        List<TargetPlaceGame> places = new List<TargetPlaceGame>();
        foreach (ControlTarget target in targets)
        {
            places.Add(new TargetPlaceGame(target));
        }
        TargetPlaceGame.LinkAllPlaces();
        for (int k = 0; k < targets.Count; k++)
        {
            targets[k].InitTarget(places[k], colors[k]);
            targets[k].transform.position = places[k].GetPosition() + new Vector3(0f, m_fallHeight, 0f);
        }

        // Left and right enclose the rows, the top is the top row's edge and the bottom lies below
        // the archers, so every cell between them and the board can take a warp.
        float half = cell * 0.5f;
        FitLimit(board.m_boardLeft, new Vector3(-(halfWidth * cell + half), 0f, 0f), Vector3.left);
        FitLimit(board.m_boardRight, new Vector3(halfWidth * cell + half, 0f, 0f), Vector3.right);
        FitLimit(board.m_boardTop, new Vector3(0f, topRow * cell + half, 0f), Vector3.up);
        FitLimit(board.m_boardBottom, new Vector3(0f, ControlPlayer.m_arrowOrigin.y - cell, 0f), Vector3.down);

        foreach (ControlWall wall in ControlWall.m_allWalls)
        {
            if (wall.m_type == WallType.LimitsSide)
            {
                wall.ToggleWarp(level.wallWarp);
            }
        }

        m_levelRoot = new GameObject("Level W" + m_world.ToString("00") + " L" + m_level.ToString("00"));
        for (int s = 0; s < level.spawns.Length; s++)
        {
            GameObject spawn = new GameObject("SpawnPoint_" + s.ToString("00"));
            spawn.transform.parent = m_levelRoot.transform;
            spawn.transform.position = new Vector3(level.spawns[s], ControlPlayer.m_arrowOrigin.y, 0f);
            spawn.AddComponent<ControlSpawnPoint>();
        }

        Console.Log("MapLoader: built W" + m_world + " L" + m_level + " with " + targets.Count + " targets");
        return true;
    }

    /// <summary>
    /// Removes the previous match's board at once (so its places are not found by the new links):
    /// targets with their items, dropped items, places and their objects, and spawn points.
    /// </summary>
    private static void ClearBoard()
    {
        foreach (TargetPlaceInGame placeObj in Object.FindObjectsOfType<TargetPlaceInGame>())
        {
            TargetPlaceGame place = placeObj.m_tgtPlace as TargetPlaceGame;
            if (place != null && TargetPlaceGame.m_allPlacesGame.Contains(place))
            {
                Object.DestroyImmediate(placeObj.gameObject);
            }
        }
        TargetPlaceGame.ClearPlaces();
        foreach (ControlTarget target in new List<ControlTarget>(ControlTarget.m_allTargets))
        {
            Object.DestroyImmediate(target.gameObject);
        }
        ControlTarget.m_allTargets.Clear();
        ControlTarget.m_recycleTargets.Clear();
        foreach (ControlItem item in new List<ControlItem>(ControlItem.m_droppedItems))
        {
            Object.DestroyImmediate(item.gameObject);
        }
        ControlItem.m_droppedItems.Clear();
        if (m_levelRoot != null)
        {
            Object.DestroyImmediate(m_levelRoot);
            m_levelRoot = null;
        }
    }

    /// <summary>
    /// Moves a board limit so that its inner face lies on the given edge point, the collider
    /// extending outward from it.
    /// </summary>
    private static void FitLimit(Collider2D limit, Vector3 innerFace, Vector3 outward)
    {
        if (limit == null)
        {
            return;
        }
        Vector3 size = limit.bounds.size;
        Vector3 pos = limit.transform.position;
        if (outward.x != 0f)
        {
            pos.x = innerFace.x + outward.x * size.x * 0.5f;
        }
        else
        {
            pos.y = innerFace.y + outward.y * size.y * 0.5f;
        }
        limit.transform.position = pos;
    }

    /// <summary>
    /// '*' is a random colour (Null); any other character the regular colour with that initial.
    /// </summary>
    private static GameColor ParseColor(char cellChar)
    {
        if (cellChar != '*')
        {
            foreach (GameColor color in GameColors.m_cycleColors)
            {
                if (char.ToUpperInvariant(color.ToString()[0]) == char.ToUpperInvariant(cellChar))
                {
                    return color;
                }
            }
            Console.LogError("MapLoader: unknown cell '" + cellChar + "'");
        }
        return GameColor.Null;
    }

    private static Item[] ParseItems(string[] names)
    {
        List<Item> items = new List<Item>();
        foreach (string name in names)
        {
            Item item;
            if (Enum.TryParse<Item>(name, out item))
            {
                items.Add(item);
            }
            else
            {
                Console.LogError("MapLoader: unknown item " + name);
            }
        }
        return items.ToArray();
    }

    private static BoardMode ParseMode(string name)
    {
        BoardMode mode = default(BoardMode);
        if (!string.IsNullOrEmpty(name) && !Enum.TryParse<BoardMode>(name, out mode))
        {
            Console.LogError("MapLoader: unknown board mode " + name);
        }
        return mode;
    }
}
