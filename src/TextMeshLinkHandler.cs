/*
 * Opens external pages when linked text in a TextMeshPro component is clicked, but only while
 * SceneControl.pausingScene is the scenario scene. Awake caches the text component and the camera
 * of the object named "Main Camera" only in that case, and each click repeats the scene check.
 */
using Assets.Resources.Scripts.Controls;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Класс отвечает за обработку ссылок
/// </summary>
public class TextMeshLinkHandler : MonoBehaviour, IPointerClickHandler
{
    TextMeshProUGUI textMeshPro;
    Camera camera;

    void Awake()
    {
        if(SceneControl.pausingScene != Assets.Resources.Scripts.Controls.TScenes.ScenarioScene)
        {
            return;
        }

        textMeshPro = gameObject.GetComponent<TextMeshProUGUI>();
        camera = GameObject.Find("Main Camera").GetComponent<Camera>();
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if(SceneControl.pausingScene != Assets.Resources.Scripts.Controls.TScenes.ScenarioScene)
        {
            return;
        }

        // Returns -1 when the click hit no link; any other value indexes textInfo.linkInfo.
        int linkIndex = TMP_TextUtilities.FindIntersectingLink(textMeshPro, Input.mousePosition, camera);

        if (linkIndex != -1) // was a link clicked?
        {
            TMP_LinkInfo linkInfo = textMeshPro.textInfo.linkInfo[linkIndex];

            // Link IDs other than id_1 and id_2 are ignored.
            switch (linkInfo.GetLinkID())
            {
                case "id_1": // ВК
                        Application.OpenURL("https://community.example/vk");
                    break;

                case "id_2": // ФБ
                        Application.OpenURL("https://community.example/facebook");
                    break;
            }
        }
    }
}
