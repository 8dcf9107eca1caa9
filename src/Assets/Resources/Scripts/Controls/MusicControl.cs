/*
 * Keeps one persistent object with two AudioSources: one for looping background music and one for
 * one-shot sound effects. Awake keeps the object across scene loads, and Start creates both
 * sources and begins the menu loop. The sources are stored in static fields so static methods can
 * be called from anywhere. They are null until Start runs: stop and the volume getters check for
 * that, and the play methods catch the resulting errors. A new effect replaces the clip on the
 * single effects source, which interrupts any effect still playing.
 */
using System;
using UnityEngine;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Utils;

namespace Assets.Resources.Scripts.Controls
{
    public class MusicControl : MonoBehaviour
    {
        void Awake()
        {
            // Keeps the music object, and so the playing music, alive across scene loads.
            DontDestroyOnLoad(transform.gameObject);
        }

        void Start()
        {
            // Sources are added at runtime. Because the fields are static, a second MusicControl
            // running Start would redirect them to its own sources.
            audioSourceBackground = this.gameObject.AddComponent<AudioSource>();
            audioSourceBackground.loop = true;
            audioSourceBackground.playOnAwake = true;

            audioSourceSounds = this.gameObject.AddComponent<AudioSource>();
            audioSourceSounds.loop = false;
            audioSourceSounds.playOnAwake = true;

            playMainBackgroundTheme(MAIN_BCKGR_PATH);
        }

        /// <summary>
        /// Safe to call before Start: it does nothing while no background source exists.
        /// </summary>
        public static void stop()
        {
            if (audioSourceBackground != null)
            {
                audioSourceBackground.Stop();
            }
        }

        /// <summary>
        /// AudioSource volume runs from 0 to 1. These setters have no null check, unlike the
        /// getters below.
        /// </summary>
        public void setMusicVolume(float volume)
        {
            audioSourceBackground.volume = volume;
        }

        public void setSoundVolume(float volume)
        {
            audioSourceSounds.volume = volume;
        }

        public void playMightClick()
        {
            playSound(MIGHT_CLICK_SOUND_PATH);
        }

        public static void playPageSlipSound()
        {
            playSound(PAGE_SLIP_SOUND);
        }

        public void playHardClick()
        {
            playSound(HARD_CLICK_SOUND_PATH);
        }

        /// <summary>
        /// Returns 0 before Start has created the source, so settings UI can read a value at any
        /// time.
        /// </summary>
        public float getMusicVolume()
        {
            if (audioSourceBackground != null)
            {
                return audioSourceBackground.volume;
            }
            else
            {
                return 0f;
            }
        }

        public float getEffectsVolume()
        {
            if (audioSourceSounds != null)
            {
                return audioSourceSounds.volume;
            }

            return 0f;
        }

        /// <summary>
        /// Loads clips from the "Sound/QuestBackground/" resource folder. A null or empty name is
        /// logged and leaves the current music playing.
        /// </summary>
        public static void playMusic(string clipName)
        {
            try
            {
                if (String.IsNullOrEmpty(clipName))
                {
                    SimpleLogger.Error("Wrong name of clip: " + clipName);
                    return;
                }
                audioSourceBackground.Stop();
                audioSourceBackground.clip = UnityEngine.Resources.Load<AudioClip>("Sound/QuestBackground/" + clipName);
                audioSourceBackground.Play();
            }
            catch (Exception e)
            {
                SimpleLogger.Error("Error during playing clip with name: " + clipName, e);
            }
        }

        /// <summary>
        /// Swaps the clip on the shared effects source and plays it. Failures are only written to
        /// the Unity log.
        /// </summary>
        private static void playSound(string path)
        {
            try
            {
                audioSourceSounds.clip = UnityEngine.Resources.Load<AudioClip>(path);
                audioSourceSounds.Play();
            }
            catch (Exception e)
            {
                Debug.Log("Sound play problem: " + e.Message);
            }
        }

        /// <summary>
        /// Only called from Start, to begin the looping menu theme.
        /// </summary>
        private void playMainBackgroundTheme(string path)
        {
            try
            {
                audioSourceBackground.Stop();
                audioSourceBackground.clip = UnityEngine.Resources.Load<AudioClip>(path);
                audioSourceBackground.Play();
            }
            catch (Exception e)
            {
                Debug.Log("Background play problem: " + e.Message);
            }
        }

        /* Music */
        private static AudioSource audioSourceBackground;
        /// <summary>
        /// Static so the static play methods can reach the sources created by whichever instance
        /// ran Start.
        /// </summary>
        private static AudioSource audioSourceSounds;

        /* Sounds */
        private const string MIGHT_CLICK_SOUND_PATH = "Sound/Menu/buttons/might_button_blick";
        private const string PAGE_SLIP_SOUND = "Sound/Quests/page_slip";
        private const string HARD_CLICK_SOUND_PATH = "Sound/Menu/buttons/hard_button_click";
        private const string MAIN_BCKGR_PATH = "Sound/Menu/menu_bckgr_loop";
    }
}
