/*
 * Plays background music through two looping non-spatial AudioSources, one for the main menu and
 * one for gameplay. LateUpdate matches them each frame to the static m_songType. It pauses both
 * once while IsGamePaused is set and stops both when music or sound is off or the mute timer is
 * still positive. The gameplay clip is fetched from ManagerMusicSongInfo.instance when missing,
 * and playback starts on a later frame.
 */
using UnityEngine;

public class ManagerMusic : MonoBehaviour
{
    public AudioClip m_songMainMenu;
    /// <summary>
    /// Static, so every ManagerMusic reads the same choice; other code writes it to switch songs.
    /// </summary>
    [HideInInspector] public static SongType m_songType;
    /// <summary>
    /// Seconds of forced silence; counted down in LateUpdate and ignored once at or below zero.
    /// </summary>
    [HideInInspector] public float m_songMuteTimer;
    [HideInInspector] public AudioSource m_srcSongMainMenu;
    [HideInInspector] public AudioSource m_srcSongGameplay;
    /// <summary>
    /// Static pause flag read each LateUpdate; while set, the timer below does not advance.
    /// </summary>
    public static bool IsGamePaused = false;

    /// <summary>
    /// Tracks whether the pause has already been applied, so Pause is called once per pause.
    /// </summary>
    private bool m_prevPaused = false;

    private void Start()
    {
        // Setup menu song
        m_srcSongMainMenu = gameObject.AddComponent<AudioSource>();
        m_srcSongMainMenu.clip = m_songMainMenu;
        m_srcSongMainMenu.loop = true;
        m_srcSongMainMenu.volume = 0.75f;
        m_srcSongMainMenu.spatialBlend = 0f;

        // Setup gameplay song
        m_srcSongGameplay = gameObject.AddComponent<AudioSource>();
        m_srcSongGameplay.clip = null;
        m_srcSongGameplay.loop = true;
        m_srcSongGameplay.volume = 0.25f;
        m_srcSongGameplay.spatialBlend = 0f;
    }

    private void LateUpdate()
    {
        if (IsGamePaused)
        {
            if (!m_prevPaused)
            {
                m_prevPaused = true;
                m_srcSongMainMenu.Pause();
                m_srcSongGameplay.Pause();
            }
            // Returning here skips the mute-timer countdown, so it freezes while paused.
            return;
        }
        else
        {
            m_prevPaused = false;
        }
        

        if (PlayerProfile.gameData.config.IsMusicOn() && PlayerProfile.gameData.config.IsSoundOn() && m_songMuteTimer <= 0f)
        {
            switch (m_songType)
            {
                case SongType.None:
                    if (m_srcSongMainMenu.isPlaying) { m_srcSongMainMenu.Stop(); }
                    if (m_srcSongGameplay.isPlaying) { m_srcSongGameplay.Stop(); }
                    // Clearing the clip makes the next switch to Gameplay fetch the current
                    // level's song again.
                    m_srcSongGameplay.clip = null;
                    break;
                case SongType.MainMenu:
                    if (!m_srcSongMainMenu.isPlaying) { m_srcSongMainMenu.Play(); }
                    if (m_srcSongGameplay.isPlaying) { m_srcSongGameplay.Stop(); }
                    m_srcSongGameplay.clip = null;
                    break;

                case SongType.Gameplay:
                    if (m_srcSongGameplay.clip != null)
                    {
                        if (!m_srcSongGameplay.isPlaying)
                        {
                            m_srcSongGameplay.Play();
                        }
                    }
                    else if (ManagerMusicSongInfo.instance != null)
                    {
                        // The clip is only assigned here; the gameplay source starts on a later
                        // LateUpdate once the clip is non-null.
                        m_srcSongGameplay.clip = ManagerMusicSongInfo.instance.m_levelSong;
                    }
                    if (m_srcSongMainMenu.isPlaying) { m_srcSongMainMenu.Stop(); }
                    break;
            }
        }
        else
        {
            if (m_srcSongMainMenu.isPlaying) { m_srcSongMainMenu.Stop(); }
            if (m_srcSongGameplay.isPlaying) { m_srcSongGameplay.Stop(); }
        }

        // Keeps counting down below zero.
        m_songMuteTimer -= Time.deltaTime;
    }
}

/// <summary>
/// Which song plays.
/// </summary>
public enum SongType
{
    None,
    MainMenu,
    Gameplay,
}
