/*
 * On start, subscribes the scene MusicControl's might-click sound to this button's clicks. A
 * failure, such as no MusicControl being present, is logged with the object's name, and the button
 * stays silent.
 */
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.GameObjects.InterfaceShortScripts
{
    [RequireComponent(typeof(Button))]
    public class MightClickSoundButtonAttacher : MonoBehaviour
    {
        void Start()
        {
            try
            {
                GetComponent<Button>().onClick.AddListener(FindObjectOfType<MusicControl>().playMightClick);
            }
            catch (System.Exception ex)
            {
                SimpleLogger.Error("Failed attach MIGHT click sound to object " + gameObject.name + "", ex);
            }
        }
    }
}
