/*
 * Saves the player's nickname from a referenced Text object to player prefs when this object's
 * button is clicked, using a default nickname when there is no text.
 */
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.GameObjects.InterfaceShortScripts
{
    [RequireComponent(typeof(Button))]
    public class PlayerNickSaver : MonoBehaviour
    {
        private const string PLAYER_NICK_HOLDER = "TextPlayerName";
        public static string DEFAUL_PLAYER_NICK = "Questomaniac";

        public GameObject gameObj;

        void Start()
        {
            GetComponent<Button>().onClick.AddListener(saveNickName);
        }

        public void saveNickName()
        {
            string name = null;
            if (gameObj == null)
            {
                SimpleLogger.Error("Not found object with for obtaining player nick: " + PLAYER_NICK_HOLDER);
            }
            else
            {           
                name = gameObj.GetComponent<Text>().text;
            }
            
            // Emptiness is checked before the stripping below, so input made only of quotes or
            // angle brackets is saved as an empty string.
            if (string.IsNullOrEmpty(name))
            {
                name = DEFAUL_PLAYER_NICK; ;
            }
            else
            {
                // Removes double quotes and angle brackets: "<b>Ann</b>" becomes "bAnn/b".
                name = name.Replace("\"", string.Empty).Replace("<", string.Empty).Replace(">", string.Empty);
            }

            SaveLoader.savePlayerPref(PrefsEnum.NICK, name);
        }
    }
}
