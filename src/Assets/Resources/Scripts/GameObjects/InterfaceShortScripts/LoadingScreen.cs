/*
 * Shows a loading overlay by instantiating the LoadingScreen prefab under a given parent and
 * keeping it in a static field until hide destroys it. The overlay is placed at the parent's
 * anchor point and widened by the parent's height minus its width.
 */
using Assets.Resources.Scripts.Utils;
using UnityEngine;

namespace Assets.Resources.Scripts.GameObjects.InterfaceShortScripts
{
    /// <summary>
    /// Статический класс помогающий отражать объект загрузки
    /// </summary>
    public static class LoadingScreen
    {
        private static GameObject instance;

        /// <summary>
        /// Отразить загрузку
        /// </summary>
        public static void show(GameObject parent)
        {
            try
            {
                // A null parent shows nothing and leaves any earlier overlay in place.
                if(parent == null)
                {
                    return;
                }

                instance = Object.Instantiate(UnityEngine.Resources.Load("Prefabs/LoadingScreen"), Vector3.zero, Quaternion.identity) as GameObject;

                // Position and scale are reset after reparenting so the overlay sits at the anchor
                // point at unit scale.
                instance.transform.SetParent(parent.transform);

                RectTransform instanceTransform = instance.GetComponent<RectTransform>();

                instanceTransform.anchoredPosition3D = Vector3.zero;
                instanceTransform.localScale = Vector3.one;
               
                var holderHeight = parent.GetComponent<RectTransform>().rect.height;
                var holderWidth = parent.GetComponent<RectTransform>().rect.width;
                // For a parent 1080 wide and 1920 tall, deltaSize is 420, so each side moves 420
                // outward and the width grows by 840. A parent wider than it is tall gives a
                // negative value and narrows the overlay instead.
                var deltaSize = (holderHeight - holderWidth) / 2;
                instanceTransform.offsetMin = new Vector2(-deltaSize, 0);
                instanceTransform.offsetMax = new Vector2(deltaSize, 0);
                
            }
            catch(System.Exception ex)
            {
                SimpleLogger.Error("Error loading screen showing. ", ex);
            }
        }

        /// <summary>
        /// Скрыть загрузку
        /// </summary>
        public static void hide()
        {
            if (instance != null)
            {
                GameObject.Destroy(instance);
            }
        }
    }
}
