/*
 * Plays the award sound once when the object starts. A new AudioSource is added, given the effects
 * volume from the scene's MusicControl and a clip loaded from Resources. A missing MusicControl or
 * any other failure is logged, and no sound plays.
 */
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.Utils;
using UnityEngine;

namespace Assets.Resources.Scripts.GameObjects.InterfaceShortScripts
{
    public class AwardSoundPlayOnAppear : MonoBehaviour
    {

        private const string AWARD_SOUND_PATH = "Sound/Award/award_sound";

        void Start()
        {
            try
            {
                AudioSource audio = gameObject.AddComponent<AudioSource>();
                audio.volume = FindObjectOfType<MusicControl>().getEffectsVolume();
                audio.clip = UnityEngine.Resources.Load<AudioClip>(AWARD_SOUND_PATH);
                audio.Play();
            }
            catch(System.Exception ex)
            {
                SimpleLogger.Error("Award sound play error. ", ex);
            }
        }

    }
}
