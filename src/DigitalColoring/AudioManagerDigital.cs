/*
 * Plays one looping background clip through an AudioSource on a GameObject it creates itself, and
 * mutes or unmutes it by setting volume to 0 or 1 from AppData.SoundsEnabled instead of stopping
 * playback. Awake must run before PlayBackgroundSound or updateSound, because both use the source
 * Awake makes.
 */
using UnityEngine;

namespace DigitalColoring
{
    public class AudioManagerDigital : BaseManager
    {
        private AudioSource audioSource_Bg;

        public AudioManagerDigital(GlobalControl globalControl) : base(globalControl)
        {
        }

        public override void Awake()
        {
            GameObject go = new GameObject("AudioSourceGameObject");
            audioSource_Bg = go.AddComponent<AudioSource>();
        }

        public override void Start()
        {
        }

        public override void Update()
        {
        }

        /// <summary>
        /// When sound is off the clip still starts and loops at volume 0, so a later updateSound
        /// can make it audible without restarting it.
        /// </summary>
        public void PlayBackgroundSound(string clipName)
        {
            if (AppData.SoundsEnabled)
            {
                PlaySound(audioSource_Bg, Resources.Load<AudioClip>(clipName), 1, true);
            }

            else
            {
                PlaySound(audioSource_Bg, Resources.Load<AudioClip>(clipName), 0, true);
            }

        }

        public void updateSound()
        {
            if (AppData.SoundsEnabled)
            {
                audioSource_Bg.volume = 1;
            }
            else
            {
                audioSource_Bg.volume = 0;
            }
        }

        private void PlaySound(AudioSource audioSource, AudioClip audioClip, float volume, bool isLoop = false)
        {
            audioSource.clip = audioClip;
            audioSource.loop = isLoop;
            audioSource.volume = volume;
            audioSource.Play();
        }
    }
}
