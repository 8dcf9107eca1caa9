/*
 * Flips one boolean animator parameter per call on the Animator it is given: "isOpen", "show" or
 * "isShowing". Each is read and written back negated, so repeated calls alternate between open and
 * closed. Any exception from the animator is caught and logged with a message naming the action.
 */
using Assets.Resources.Scripts.Controls;
using Assets.Resources.Scripts.Utils;
using UnityEngine;

/// <summary>
/// Класс отвечает за обработку анимации
/// </summary>
public class AnimStarter : MonoBehaviour
{
    public void settingsClick(Animator animator)
    {
        try
        {
            animator.SetBool("isOpen", !animator.GetBool("isOpen"));
        }
        catch(System.Exception ex)
        {
            SimpleLogger.Error("Settings click error.", ex);
        }
    }

    public void showScenarioInfo(Animator animator)
    {
        try
        {
            animator.SetBool("show", !animator.GetBool("show"));
        }
        catch(System.Exception ex)
        {
            SimpleLogger.Error("Show scenario info error.", ex);
        }
    }


    public void questSettingsClick(Animator animator)
    {
        try
        {
            animator.SetBool("isShowing", !animator.GetBool("isShowing"));
        }
        catch (System.Exception ex)
        {
            SimpleLogger.Error("Show quest settings error.", ex);
        }
    }
}
