/*
 * Keeps the star choice in a static rating field that the rating popup reads when a button is
 * clicked. Start collects each child that has a Button, darkens its Image and resets rating to -1.
 * selectedChanged then stores the choice and repaints the stars.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Resources.Scripts.GameObjects.Rating.RateUsWindow
{
    /// <summary>
    /// Хайлайтит звезды для меню обратной связи с пользователем
    /// Запускать только в текущем окне обратной связи с пользователем
    /// </summary>
    public class StarHighlighter : MonoBehaviour
    {
        /// <summary>
        /// Static, so it is shared by every instance and outlives this component; the last Start or
        /// selectedChanged call wins.
        /// </summary>
        public static int rating;
        private static readonly Color colorActive = Color.white;
        private static readonly Color colorNotActive = Color.black;
        private List<GameObject> highligtingObjects;


        // Use this for initialization
        private void Start()
        {
            highligtingObjects = new List<GameObject>();
            rating = -1;
            foreach (Transform child in transform)
            {
                if (child.GetComponent<Button>() != null)
                {
                    highligtingObjects.Add(child.gameObject);
                    child.GetComponent<Image>().color = colorNotActive;
                }
            }
        }

        public void selectedChanged(int index)
        {
            // Example: index 2 gives rating 3 and paints stars 0, 1 and 2 white and the rest
            // black.
            rating = index + 1;
            for (var i = 0; i < highligtingObjects.Count; i++)
            {
                highligtingObjects[i].GetComponent<Image>().color = i <= index ? colorActive : colorNotActive;
            }
        }
    }
}
