/*
 * Plays short one-shot sound effects through temporary 2D audio sources, queuing requests in
 * static lists that a LateUpdate pass drains each frame. Start groups the inspector clips under
 * their names with trailing digits, underscores and spaces removed, so a request by name can pick
 * a random variant. An immediate request is dropped when its clip is already scheduled, while
 * delayed requests count down and join the scheduled list when their delay runs out. PlayAudioClip
 * bypasses the queues and plays at once.
 */
using System.Collections.Generic;
using UnityEngine;
using Troschuetz.Random;

/// <summary>
/// One queued playback; m_time holds the remaining delay while waiting, then the time elapsed since
/// it played.
/// </summary>
public class SoundToPlay
{
    public AudioClip m_clip;
    public float m_volume;
    public float m_pan;
    public float m_pitch;
    public float m_time;

    public SoundToPlay(AudioClip clip, float volume, float pan = 0.0f, float pitch = 1.0f, float time = 0.0f)
    {
        m_clip = clip;
        m_volume = volume;
        m_pan = pan;
        m_pitch = pitch;
        m_time = time;
    }

    public void Play()
    {
        // While sound is off in the player's config, nothing plays and no object is created.
        if (PlayerProfile.gameData.config.IsSoundOn())
        {
            GameObject soundGameObject = new GameObject("TempAudio");
            soundGameObject.transform.position = Vector3.zero;
            AudioSource aSource = soundGameObject.AddComponent<AudioSource>() as AudioSource;
            aSource.clip = m_clip;
            aSource.volume = m_volume;
            aSource.panStereo = m_pan;
            aSource.pitch = m_pitch;
            aSource.spatialBlend = 0.0f;
            aSource.Play();
            // The temporary object is removed after the clip's length in seconds.
            Object.Destroy(soundGameObject, m_clip.length);
        }
    }
    
}

public class ManagerSounds : MonoBehaviour
{
    static List<SoundToPlay> m_scheduledSounds = new List<SoundToPlay>();
    static List<SoundToPlay> m_delayedSounds = new List<SoundToPlay>();
    public static StandardGenerator m_random = new StandardGenerator();

    /// <summary>
    /// How long an entry stays scheduled after playing, blocking immediate repeats of the same
    /// clip.
    /// </summary>
    private const float m_replayMinTime = 0.01f;

    static Dictionary<string, List<AudioClip>> m_namedSoundFX = new Dictionary<string, List<AudioClip>>(System.StringComparer.OrdinalIgnoreCase);

    public AudioClip[] m_soundFX;

    public static bool m_gamePaused = false;

    public static void Play(string name, float delay = 0.0f, float volume = 1.0f, float pan = 0.0f, float pitch = 1.0f, int variation = -1)
    {
        List<AudioClip> sounds = null;
        if (m_namedSoundFX.TryGetValue(name, out sounds))
        {
            // A negative variation picks a random clip among those grouped under the name; an
            // unknown name plays nothing.
            if (variation < 0)
                variation = m_random.Next(0, sounds.Count);
            Play(sounds[variation], delay, volume, pan, pitch);
        }
    }
	
	public static void Play(AudioClip clip, float delay = 0.0f, float volume = 1.0f, float pan = 0.0f, float pitch = 1.0f)
    {
        if (clip)
        {
            // A zero or negative delay schedules the clip unless it is already scheduled, so
            // several requests in one frame give one playback.
            if (delay <= 0.0f)
            {
                bool found = false;
                foreach (SoundToPlay st in m_scheduledSounds)
                {
                    if (st.m_clip == clip)
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    m_scheduledSounds.Add(new SoundToPlay(clip, volume, pan, pitch, 0.0f));
                }
            }
            else
            {
                m_delayedSounds.Add(new SoundToPlay(clip, volume, pan, pitch, delay));
            }
        }
    }

    void Start()
    {
        const string numberTrim = "0123456789_ ";
        foreach (var clip in m_soundFX)
        {
            // Only the end is trimmed: Explosion_02 and explosion 3 both map to one key, compared
            // ignoring case.
            var clipNameNoDigits = clip.name.TrimEnd(numberTrim.ToCharArray());
            List<AudioClip> namedSounds = null;
            if (!m_namedSoundFX.TryGetValue(clipNameNoDigits, out namedSounds))
            {
                namedSounds = new List<AudioClip>();
                m_namedSoundFX[clipNameNoDigits] = namedSounds;
            }
            namedSounds.Add(clip);
        }
    }

    void LateUpdate()
    {
        UpdateAllSounds(Time.deltaTime);
    }

    static void UpdateAllSounds(float dt)
    {
        // Runs backwards so RemoveAt skips nothing; an expired sound has its time set to 0 and
        // moves to the scheduled list, where it plays in this same pass.
        for (int i = m_delayedSounds.Count - 1; i >= 0; --i)
        {
            m_delayedSounds[i].m_time -= dt;
            if (m_delayedSounds[i].m_time <= 0.0f)
            {
                m_delayedSounds[i].m_time = 0.0f;
                m_scheduledSounds.Add(m_delayedSounds[i]);
                m_delayedSounds.RemoveAt(i);
            }
        }

        for (int i = m_scheduledSounds.Count - 1; i >= 0; --i)
        {
            // An entry at time 0 plays, then grows by dt; at 30 fps (dt about 0.033) it is removed
            // next frame, having blocked repeats for one frame. With dt under 0.01 it stays longer
            // without replaying.
            if (m_scheduledSounds[i].m_time == 0.0f)
                m_scheduledSounds[i].Play();
            else
            if (m_scheduledSounds[i].m_time > m_replayMinTime)
            {
                m_scheduledSounds.RemoveAt(i);
                continue;
            }

            m_scheduledSounds[i].m_time += dt;
        }
    }
	
	/// <summary>
	/// Plays at once at normal pitch, with no queue or duplicate check.
	/// </summary>
	public static void PlayAudioClip (AudioClip ac, float volume = 1.0f, float pan = 0.0f)
	{
        if (PlayerProfile.gameData.config.IsSoundOn())
        {
            GameObject soundGameObject = new GameObject("TempAudio");
            soundGameObject.transform.position = Vector3.zero;
            AudioSource aSource = soundGameObject.AddComponent<AudioSource>() as AudioSource;
            aSource.clip = ac;
            aSource.volume = volume;
            aSource.panStereo = pan;
            aSource.spatialBlend = 0.0f;
            aSource.Play ();
            Destroy (soundGameObject, ac.length);
        }
	}
}
