/*
 * Plays clips through a growing pool of AudioSource copies while the mode stored in PlayerPrefs is
 * On. Initialize must come first: it sets the MonoBehaviour that runs the end-of-sound coroutines
 * and the config with clips and the source to copy. Play by name picks the clip, takes a source
 * and hands both to Play with a source, which runs the callback when the sound stops.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace UnityApp.Foundation
{
    public enum SoundMode
    {
        On,
        Off
    }

    [System.Serializable]
    public class SoundConfig
    {
        public Transform sourceParent;
        public AudioSource sourceToRecycle;
        /// <summary>
        /// Clips by SoundName.
        /// </summary>
        public AudioClip[] clips = new AudioClip[0];
    }

    /// <summary>
    /// Plays sounds while the stored mode is on; spare sources are copies of the recycled one.
    /// </summary>
    public static class SoundManager
    {
        private const string SOUND_MODE = "sound_mode";

        private static MonoBehaviour mono;
        private static SoundConfig config;
        private static readonly List<AudioSource> sources = new List<AudioSource>();

        public static SoundMode soundMode { get; private set; }

        public static void Initialize(MonoBehaviour _mono, SoundConfig _config)
        {
            mono = _mono;
            config = _config;
            sources.Clear();
            // An unset key reads 0, which is On, so sound starts on.
            soundMode = (SoundMode)PlayerPrefs.GetInt(SOUND_MODE);
        }

        public static void Toggle()
        {
            // Flips and stores the mode at once; a sound already playing is not stopped.
            soundMode = soundMode == SoundMode.On ? SoundMode.Off : SoundMode.On;
            PlayerPrefs.SetInt(SOUND_MODE, (int)soundMode);
        }

        /// <summary>
        /// The callback runs when the sound ends, at once when sound is off or there is no clip.
        /// </summary>
        public static void Play(AudioSource source, Action callback)
        {
            if (soundMode == SoundMode.On && source.clip != null)
            {
                source.Play();
                if (callback != null)
                {
                    mono.StartCoroutine(WaitForEnd(source, callback));
                }
            }
            else if (callback != null)
            {
                callback();
            }
        }

        public static void Play(SoundName name, Action callback = null)
        {
            // The enum number indexes clips, so Button (0) uses clips[0]; a name past the array's
            // end gets no clip and only runs the callback.
            AudioClip clip = (int)name < config.clips.Length ? config.clips[(int)name] : null;
            if (soundMode == SoundMode.Off || clip == null)
            {
                if (callback != null)
                {
                    callback();
                }
                return;
            }

            AudioSource source = GetFreeSource();
            source.clip = clip;
            Play(source, callback);
        }

        private static AudioSource GetFreeSource()
        {
            // The first source not playing is reused, so the pool grows only to the most sounds
            // heard at once.
            foreach (AudioSource source in sources)
            {
                if (!source.isPlaying)
                {
                    return source;
                }
            }
            AudioSource copy = UnityEngine.Object.Instantiate(config.sourceToRecycle);
            copy.transform.SetParent(config.sourceParent);
            // Copies never loop, so WaitForEnd can finish.
            copy.loop = false;
            sources.Add(copy);
            return copy;
        }

        private static IEnumerator WaitForEnd(AudioSource source, Action callback)
        {
            // Checks once a frame; a source stopped or paused by other code also ends the wait.
            while (source.isPlaying)
            {
                yield return null;
            }
            callback();
        }
    }
}
