/*
 * Scene holder for the level song that ManagerMusic plays during gameplay.
 */
using UnityEngine;

public class ManagerMusicSongInfo : MonoBehaviour
{
    public AudioClip m_levelSong;
    public static ManagerMusicSongInfo instance = null;

    private void Start()
    {
        instance = this;
    }
}
