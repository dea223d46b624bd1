// Stand-in for the NGUI toolkit: Localization, the text table read from the Resources CSV "Localization".
using System.Collections.Generic;
using System.Text;
using UnityEngine;

/// <summary>
/// The localized texts: the CSV TextAsset "Localization" from Resources, whose first row is
/// <c>KEY,language1,language2,...</c>. The language is chosen by its column name; Get gives the text of a key
/// in that language, or the key itself when it is missing.
/// </summary>
public static class Localization
{
    static string[] s_languages;
    static Dictionary<string, string[]> s_table;
    static int s_column;
    static HashSet<string> s_missing = new HashSet<string>();

    static void Load()
    {
        if (s_table != null) return;
        s_table = new Dictionary<string, string[]>();
        s_languages = new string[0];
        TextAsset asset = Resources.Load<TextAsset>("Localization");
        if (asset == null || string.IsNullOrEmpty(asset.text)) { Debug.LogError("Localization: no Resources/Localization"); return; }
        List<List<string>> rows = ParseCsv(asset.text);
        if (rows.Count == 0) return;
        s_languages = rows[0].GetRange(1, rows[0].Count - 1).ToArray();
        for (int i = 1; i < rows.Count; ++i)
        {
            List<string> row = rows[i];
            if (row.Count == 0 || string.IsNullOrEmpty(row[0])) continue;
            s_table[row[0]] = row.GetRange(1, row.Count - 1).ToArray();
        }
    }

    /// <summary>Parses CSV: commas between fields, double quotes around fields with commas, quotes or line breaks.</summary>
    static List<List<string>> ParseCsv(string text)
    {
        List<List<string>> rows = new List<List<string>>();
        List<string> row = new List<string>();
        StringBuilder field = new StringBuilder();
        bool quoted = false;
        for (int i = 0; i < text.Length; ++i)
        {
            char ch = text[i];
            if (quoted)
            {
                if (ch != '"') field.Append(ch);
                else if (i + 1 < text.Length && text[i + 1] == '"') { field.Append('"'); ++i; }
                else quoted = false;
            }
            else if (ch == '"') quoted = true;
            else if (ch == ',') { row.Add(field.ToString()); field.Length = 0; }
            else if (ch == '\r') { }
            else if (ch == '\n') { row.Add(field.ToString()); field.Length = 0; rows.Add(row); row = new List<string>(); }
            else field.Append(ch);
        }
        if (field.Length > 0 || row.Count > 0) { row.Add(field.ToString()); rows.Add(row); }
        return rows;
    }

    /// <summary>The current language: a column name of the CSV. Setting an unknown name keeps the current one.</summary>
    public static string language
    {
        get { Load(); return s_column < s_languages.Length ? s_languages[s_column] : ""; }
        set
        {
            Load();
            int i = System.Array.IndexOf(s_languages, value);
            if (i < 0) { Debug.LogWarning("Localization: unknown language " + value); return; }
            if (i == s_column) return;
            s_column = i;
            foreach (UILocalize loc in Object.FindObjectsOfType<UILocalize>()) loc.OnLocalize();
        }
    }

    /// <summary>The text of key in the current language; the first language's when that cell is empty; the key when missing
    /// (with a warning, once a key).</summary>
    public static string Get(string key)
    {
        Load();
        string[] values;
        if (key == null || !s_table.TryGetValue(key, out values))
        {
            if (key != null && s_missing.Add(key)) Debug.LogWarning("Localization key not found: " + key);
            return key;
        }
        if (s_column < values.Length && values[s_column].Length > 0) return values[s_column];
        return values.Length > 0 && values[0].Length > 0 ? values[0] : key;
    }
}
