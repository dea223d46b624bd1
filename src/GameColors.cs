using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

/// <summary>
/// The game's colour tables and the colour-dependent art. Colour tables are indexed by the
/// GameColor value (the regular colours first, Null last, used as the neutral entry), card
/// textures by the Card value and the archer palettes by the ArcherColor value. The colours have
/// their defaults here; art the scene does not provide is taken from Resources in Awake.
/// </summary>
public class GameColors : MonoBehaviour
{
    public static GameColors instance = null;

    /// <summary>
    /// The regular colours in GameColor order; cycling targets and cycling powers step through it.
    /// </summary>
    public static GameColor[] m_cycleColors = BuildCycleColors();

    public Color[] m_gameColors = BuildColors(1.0f, 0.0f, 1.0f);
    /// <summary>
    /// Outline colour of the text drawn over each colour.
    /// </summary>
    public Color[] m_fontColor = BuildColors(0.45f, 0.0f, 1.0f);
    public Color[] m_arrowLineBackgroundColors = BuildColors(0.6f, 0.0f, 1.0f);
    public Color[] m_arrowLineForegroundColors = BuildColors(1.0f, 0.5f, 1.0f);
    public Color[] m_targetWaterBubbleColors = BuildColors(1.0f, 0.6f, 0.8f);

    public Material[] m_colorMaterials;
    public Texture2D[] m_targetFrameTex;
    public Texture2D[] m_targetCycleFrameTex;
    public Texture2D[] m_targetWaterFrameTex;
    public Texture2D[] m_targetWaterTex;
    public Texture2D[] m_jellyBaseTex;
    public Texture2D[] m_jellyTex;
    public Texture2D[] m_itemFrameTex;
    public Texture2D[] m_itemHearthTex;
    /// <summary>
    /// Plume effect prefab of the heart item, per colour.
    /// </summary>
    public Transform[] m_itemHearthPlumeFX;

    public Texture2D[] m_cardTexturesFire;
    public Texture2D[] m_cardTexturesIce;
    public Texture2D[] m_cardTexturesMagic;

    /// <summary>
    /// Clothes palettes of Bo and Kikki, one per ArcherColor.
    /// </summary>
    public BoAndKikkiColor[] m_playerBoAndKikkiColors = BuildArcherPalettes();

    public static GameColors GetInstance()
    {
        if (instance == null)
        {
            instance = FindObjectOfType<GameColors>();
        }
        return instance;
    }

    private void Awake()
    {
        instance = this;

        int colorCount = Enum.GetValues(typeof(GameColor)).Length;
        m_gameColors = CompleteColors(m_gameColors, BuildColors(1.0f, 0.0f, 1.0f));
        m_fontColor = CompleteColors(m_fontColor, BuildColors(0.45f, 0.0f, 1.0f));
        m_arrowLineBackgroundColors = CompleteColors(m_arrowLineBackgroundColors, BuildColors(0.6f, 0.0f, 1.0f));
        m_arrowLineForegroundColors = CompleteColors(m_arrowLineForegroundColors, BuildColors(1.0f, 0.5f, 1.0f));
        m_targetWaterBubbleColors = CompleteColors(m_targetWaterBubbleColors, BuildColors(1.0f, 0.6f, 0.8f));

        m_colorMaterials = CompleteAssets(m_colorMaterials, colorCount, "TargetMaterial", ColorName);
        for (int i = 0; i < colorCount; i++)
        {
            if (m_colorMaterials[i] != null)
            {
                m_colorMaterials[i].color = m_gameColors[i];
            }
        }
        m_targetFrameTex = CompleteAssets(m_targetFrameTex, colorCount, "TargetFrame", ColorName);
        m_targetCycleFrameTex = CompleteAssets(m_targetCycleFrameTex, colorCount, "TargetCycleFrame", ColorName);
        m_targetWaterFrameTex = CompleteAssets(m_targetWaterFrameTex, colorCount, "TargetWaterFrame", ColorName);
        m_targetWaterTex = CompleteAssets(m_targetWaterTex, colorCount, "TargetWater", ColorName);
        m_jellyBaseTex = CompleteAssets(m_jellyBaseTex, colorCount, "JellyBase", ColorName);
        m_jellyTex = CompleteAssets(m_jellyTex, colorCount, "Jelly", ColorName);
        m_itemFrameTex = CompleteAssets(m_itemFrameTex, colorCount, "ItemFrame", ColorName);
        m_itemHearthTex = CompleteAssets(m_itemHearthTex, colorCount, "ItemHearth", ColorName);
        m_itemHearthPlumeFX = CompleteAssets(m_itemHearthPlumeFX, colorCount, "ItemHearthPlumeFX", ColorName);

        int cardCount = Enum.GetValues(typeof(Card)).Length;
        m_cardTexturesFire = CompleteAssets(m_cardTexturesFire, cardCount, "CardFire", CardName);
        m_cardTexturesIce = CompleteAssets(m_cardTexturesIce, cardCount, "CardIce", CardName);
        m_cardTexturesMagic = CompleteAssets(m_cardTexturesMagic, cardCount, "CardMagic", CardName);

        if (m_playerBoAndKikkiColors == null || m_playerBoAndKikkiColors.Length < Enum.GetValues(typeof(ArcherColor)).Length)
        {
            m_playerBoAndKikkiColors = BuildArcherPalettes();
        }
        for (int i = 0; i < m_playerBoAndKikkiColors.Length; i++)
        {
            if (m_playerBoAndKikkiColors[i] != null && m_playerBoAndKikkiColors[i].m_selectorTex == null)
            {
                m_playerBoAndKikkiColors[i].m_selectorTex = LoadAsset<Texture2D>("ArcherSelector", i.ToString("00"));
            }
        }
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    private static GameColor[] BuildCycleColors()
    {
        List<GameColor> colors = new List<GameColor>();
        foreach (GameColor c in Enum.GetValues(typeof(GameColor)))
        {
            if (c < GameColor.Rainbow)
            {
                colors.Add(c);
            }
        }
        colors.Sort();
        return colors.ToArray();
    }

    /// <summary>
    /// The base colour of each GameColor: Null is the neutral grey.
    /// </summary>
    private static Color BaseColor(GameColor color)
    {
        switch (color)
        {
            case GameColor.Yellow: return new Color(1.0f, 0.78f, 0.1f);
            case GameColor.Blue: return new Color(0.15f, 0.55f, 1.0f);
            case GameColor.Red: return new Color(0.95f, 0.2f, 0.25f);
            case GameColor.Rainbow: return new Color(0.75f, 0.4f, 1.0f);
            default: return new Color(0.6f, 0.6f, 0.6f);
        }
    }

    /// <summary>
    /// One colour per GameColor value: the base colour scaled by brightness, mixed toward white by
    /// whiten, with the given alpha.
    /// </summary>
    private static Color[] BuildColors(float brightness, float whiten, float alpha)
    {
        Array values = Enum.GetValues(typeof(GameColor));
        Color[] colors = new Color[values.Length];
        foreach (GameColor c in values)
        {
            Color col = Color.Lerp(BaseColor(c) * brightness, Color.white, whiten);
            col.a = alpha;
            colors[(int)c] = col;
        }
        return colors;
    }

    /// <summary>
    /// Eight clothes palettes around the colour wheel, starting with Bo's green (clothes A) and
    /// Kikki's red (clothes B); one per ArcherColor.
    /// </summary>
    private static BoAndKikkiColor[] BuildArcherPalettes()
    {
        int count = Mathf.Max(1, Enum.GetValues(typeof(ArcherColor)).Length);
        BoAndKikkiColor[] palettes = new BoAndKikkiColor[count];
        for (int i = 0; i < count; i++)
        {
            float shift = (float)i / count;
            BoAndKikkiColor p = new BoAndKikkiColor();
            p.m_clothesA_Dark = Color.HSVToRGB((0.36f + shift) % 1f, 0.8f, 0.4f);
            p.m_clothesA_Light = Color.HSVToRGB((0.3f + shift) % 1f, 0.6f, 0.8f);
            p.m_clothesB_Dark = Color.HSVToRGB((0.0f + shift) % 1f, 0.85f, 0.6f);
            p.m_clothesB_Light = Color.HSVToRGB((0.02f + shift) % 1f, 0.6f, 0.95f);
            palettes[i] = p;
        }
        return palettes;
    }

    /// <summary>
    /// Keeps the colours the scene set and adds the defaults of the entries it lacks.
    /// </summary>
    private static Color[] CompleteColors(Color[] table, Color[] defaults)
    {
        if (table != null && table.Length >= defaults.Length)
        {
            return table;
        }
        Color[] result = (Color[])defaults.Clone();
        if (table != null)
        {
            Array.Copy(table, result, table.Length);
        }
        return result;
    }

    /// <summary>
    /// Keeps the art the scene set and loads the missing entries from Resources as
    /// "GameColors/&lt;table&gt;_&lt;entry name&gt;".
    /// </summary>
    private static T[] CompleteAssets<T>(T[] table, int count, string tableName, Func<int, string> entryName) where T : Object
    {
        T[] result = table;
        if (result == null || result.Length < count)
        {
            result = new T[count];
            if (table != null)
            {
                Array.Copy(table, result, table.Length);
            }
        }
        for (int i = 0; i < result.Length; i++)
        {
            if ((object)result[i] == null)
            {
                result[i] = LoadAsset<T>(tableName, entryName(i));
            }
        }
        return result;
    }

    private static T LoadAsset<T>(string tableName, string entry) where T : Object
    {
        T asset = Resources.Load("GameColors/" + tableName + "_" + entry, typeof(T)) as T;
        if (asset == null)
        {
            Console.LogError("GameColors: missing " + tableName + "_" + entry);
        }
        return asset;
    }

    private static string ColorName(int index)
    {
        return ((GameColor)index).ToString();
    }

    private static string CardName(int index)
    {
        return ((Card)index).ToString();
    }
}
