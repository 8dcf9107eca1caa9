/*
 * On start, adds the scene MusicControl's hard-click sound to this button's click listeners. If
 * that fails, for instance with no MusicControl in the scene, the reason goes only to the debug
 * log.
 */
using Assets.Resources.Scripts.Controls;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.GameObjects.InterfaceShortScripts
{
    [RequireComponent(typeof(Button))]
    public class HardClickSoundButtonAttacher : MonoBehaviour
    {
        void Start()
        {
            try
            {
                GetComponent<Button>().onClick.AddListener(FindObjectOfType<MusicControl>().playHardClick);
            }
            catch(System.Exception ex)
            {
                Debug.Log("Failed attach HARD click sound to object " + gameObject.name + "\nBecause of error: " + ex.Message);
            }
        }
    }
}
