/*
 * Each frame, while the left mouse button is held and the animator's "isShowing" flag is set,
 * clears the flag if the pointer lies outside this object's RectTransform as seen by the main
 * camera.
 */
using Assets.Resources.Scripts.Utils;
using UnityEngine;

namespace Resources.Scripts.GameObjects.InterfaceShortScripts
{
    public class HidePanelIfClickOutside : MonoBehaviour
    {
        public Animator animator;

        void Update()
        {
            hideIfClickedOutside();
        }

        private void hideIfClickedOutside()
        {
            if (Input.GetMouseButton(0) && animator.GetBool("isShowing"))
            {
                if (!RectTransformUtility.RectangleContainsScreenPoint(GetComponent<RectTransform>(), Input.mousePosition, Camera.main))
                {
                    animator.SetBool("isShowing", false);
                }
            }
        }
    }
}
