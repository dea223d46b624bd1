using System;
using UnityEngine;

/// <summary>
/// The class that describes the game configuration.
/// </summary>
[System.Serializable]
public class GameConfig
{
    /// <summary>
    /// Defines the sound state flag.
    /// </summary>
    public bool soundState = true;
    /// <summary>
    /// Defines the chat state flag.
    /// </summary>
    public bool chatState = true;
    /// <summary>
    /// Defines the haptic state flag.
    /// </summary>
    public bool hapticState = true;
    /// <summary>
    /// Defines the music state flag.
    /// </summary>
    public bool musicState = true;
    /// <summary>
    /// Defines the language.
    /// </summary>
    public int language = 0;
    /// <summary>
    /// Defines the iOS Replay Kit flag
    /// </summary>
	public bool iOSReplayKit = false;

    /// <summary>
    /// Reads saved settings from PlayerPrefs, defaulting each flag to on. Haptic is not read here
    /// and starts on each run.
    /// </summary>
    public GameConfig()
    {
        // Reads the previous states.
        soundState = PlayerPrefs.GetInt("GameData_soundState", 1) != 0;
        musicState = PlayerPrefs.GetInt("GameData_musicState", 1) != 0;
        chatState = PlayerPrefs.GetInt("GameData_chatState", 1) != 0;

        // Reads the previous language.
        language = PlayerPrefs.GetInt("GameData_language", -1);
        // -1 means no saved language, so a match with the system language is tried first.
        if (language < 0)
        {
            // Defines the game language.
            bool set = false;
            // Only the first 10 available languages can be chosen, matching the clamp in
            // SetLanguageIndex.
            for (int i = 0; i < Mathf.Min(g_Globals.m_languagesCount, g_Globals.m_availableLanguages.Length); ++i)
            {
                // Substring match on the lowercased system language name.
                if (Application.systemLanguage.ToString().ToLower().Contains(g_Globals.m_availableLanguages[i].ToLower()))
                {
					Console.Log("Language set (system): " + g_Globals.m_availableLanguages[i]);

                    SetLanguageIndex(i);
                    set = true;
                    break;
                }
            }
            if (!set)
            {
				Console.Log("Language set (default): " + g_Globals.m_availableLanguages[0]);
                SetLanguageIndex(0);
            }
        }
        else
        {
            // A saved index is clamped again in case the language list got shorter.
            SetLanguageIndex(language);
        }
    }

	/// <summary>
	/// Get the sound state.
	/// </summary>
	/// <returns><c>true</c>, if the sound is on, <c>false</c> otherwise.</returns>
    public bool IsSoundOn()
    {
        return soundState;
    }

    /// <summary>
    /// Get the chat state.
    /// </summary>
    /// <returns><c>true</c>, if the chat is on, <c>false</c> otherwise.</returns>
    public bool IsChatOn()
    {
        return chatState;
    }

    /// <summary>
    /// Get the haptic state.
    /// </summary>
    /// <returns><c>true</c>, if the haptic is on, <c>false</c> otherwise.</returns>
    public bool IsHapticOn()
    {
        return hapticState;
    }

    /// <summary>
    /// Get the music state.
    /// </summary>
    /// <returns><c>true</c>, if the music is on, <c>false</c> otherwise.</returns>
    public bool IsMusicOn()
    {
        return musicState;
    }

    /// <summary>
    /// Set the sound state.
    /// </summary>
	/// <param name="state">Defines the sound state.</param>
    public void SetSoundState(bool state)
    {
        soundState = state;

        PlayerPrefs.SetInt("GameData_soundState", state ? 1 : 0);
    }

    /// <summary>
    /// Set the chat state.
    /// </summary>
	/// <param name="state">Defines the chat state.</param>
    public void SetChatState(bool state)
    {
        chatState = state;

        PlayerPrefs.SetInt("GameData_chatState", state ? 1 : 0);
    }

    /// <summary>
    /// Set the haptic state.
    /// </summary>
	/// <param name="state">Defines the haptic state.</param>
    public void SetHapticState(bool state)
    {
        hapticState = state;

        PlayerPrefs.SetInt("GameData_hapticState", state ? 1 : 0);
    }

    /// <summary>
    /// Set the music state.
    /// </summary>
	/// <param name="state">Defines the music state.</param>
    public void SetMusicState(bool state)
    {
        musicState = state;

        PlayerPrefs.SetInt("GameData_musicState", state ? 1 : 0);
    }

	/// <summary>
	/// Returns the current language from the languages list available.
	/// </summary>
	/// <returns>The language index.</returns>
	public int GetLanguageIndex()
	{
		return Mathf.Clamp(language, 0, Mathf.Min(g_Globals.m_languagesCount, g_Globals.m_availableLanguages.Length) - 1);
	}

	/// <summary>
	/// Sets the current language from the languages list available.
	/// </summary>
	/// <param name="i">Index of the new language.</param>
	public void SetLanguageIndex(int i)
	{
		// Clamping keeps the index inside the list; it also sets the active localization and saves
		// the choice.
		language = Mathf.Clamp(i, 0, Mathf.Min(g_Globals.m_languagesCount, g_Globals.m_availableLanguages.Length) - 1);
		Localization.language = g_Globals.m_availableLanguages[language].ToLower();

		PlayerPrefs.SetInt("GameData_language", language);
	}

	/// <summary>
	/// Get the name of the language.
	/// </summary>
	public string GetLanguageName()
	{
		return g_Globals.m_availableLanguages[GetLanguageIndex()];
	}
}
