/*
 * Indexes its clips by name once, then plays one-shots through the object's AudioSource; a delayed
 * sound waits frame by frame in a coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Gamelogic;
using UnityEngine;

namespace Assets.Scripts.Controllers
{
    /// <summary>Plays the named clips of its list through its AudioSource.</summary>
    public class SoundController : Singleton<SoundController>
    {
        public AudioClip[] clips;

        private AudioSource source;
        private Dictionary<string, AudioClip> clipsByName;

        public void ManualAwake()
        {
            source = GetComponent<AudioSource>();
            // ManualAwake must run before Play, and ToDictionary throws if two clips share a name.
            clipsByName = clips.ToDictionary(clip => clip.name);
        }

        public void Play(string clipName, float volume = 1, float delay = 0)
        {
            if (delay > 0)
            {
                // The target time is fixed now: a delay of 0.5 at Time.time 10 plays on the first
                // frame at or after 10.5.
                StartCoroutine(PlayLater(clipName, volume, Time.time + delay));
                return;
            }

            // An unknown clip name throws KeyNotFoundException.
            source.PlayOneShot(clipsByName[clipName], volume);
        }

        private IEnumerator PlayLater(string clipName, float volume, float time)
        {
            while (Time.time < time) yield return null;
            // Called with no delay, so it plays at once.
            Play(clipName, volume);
        }
    }
}
