using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.GameObjects.InterfaceObjects
{
    /// <summary>
    /// Класс отвечает за обработку событий связанных с объектом входа в историю
    /// </summary>
    public class ScenarioLockPanel : MonoBehaviour
    {
        private static Text textCost;
        private static GameObject thisObject;

        // Use this for initialization
        void Start()
        {
            try
            {
                thisObject = gameObject;
                textCost = gameObject.transform.Find("Panel/Text").gameObject.GetComponent<Text>();
            }
            catch (Exception ex)
            {
                SimpleLogger.Error(ex);
            }

        }

        /// <summary>
        /// Показать входа в историю
        /// </summary>
        /// <param name="cost">Цена для входа в историю</param>
        public static void show(int cost)
        {
            if (textCost != null)
            {
                textCost.text = cost.ToString();
            }
            
            if (thisObject != null)
            {
                thisObject.SetActive(true);
            }
        }

        /// <summary>
        /// Скрыть вход в историю
        /// </summary>
        public static void hide()
        {
            if (thisObject != null)
            {
                thisObject.SetActive(false);
            }
        }
    }
}
