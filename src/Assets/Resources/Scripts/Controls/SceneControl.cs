/*
 * Keeps the static state passed between the main scenario scene and a scene opened on top of it.
 * pauseGameWithScene tells GameControl that focus was lost, remembers the scene and a callback,
 * and loads the scene additively. resumeMainScene later unloads that scene, re-enables the main
 * camera, restores focus and rebuilds messages for the scenario scene. It then hands the stored
 * parameters, changed items, items and passed steps to the callback. The set* methods are meant to
 * be called from the overlay scene before resuming, so the callback receives their data; the quest
 * fork point is a separate value that is stored and returned as is.
 */
using System;
using System.Collections.Generic;
using Assets.Resources.Scripts.GameObjects.Enums;
using Assets.Resources.Scripts.MiniQuest;
using Assets.Resources.Scripts.SaveLoad;
using Assets.Resources.Scripts.Utils;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Assets.Resources.Scripts.Controls {
    public static class SceneControl {
        /// <summary>
        /// Name of the overlay scene currently open; resumeMainScene unloads the scene with this
        /// name and then resets it to ScenarioScene.
        /// </summary>
        public static TScenes pausingScene = TScenes.ScenarioScene;
        private static readonly GameObject mainCamera;
        private static IDictionary<string, string> _parameters;
        private static List<ChangedItemObj> _changedItemsList;
        private static List<ItemObj> _itemsObjList;
        private static List<int> _passedSteps;
        private static SaveLoader.QuestForkPoint lastQuestForkPoint;

        /// <summary>
        /// Runs once, before the first use of the class, so the main camera must already exist in
        /// the loaded scene at that moment; the reference is kept for the whole run.
        /// </summary>
        static SceneControl() {
            mainCamera = GameObject.Find("Main Camera");
            ErrorUtil.isNotNull(mainCamera, "Main camera object not found!");
        }

        /// <summary>
        /// Открывает сцену без выгрузки предыдущей, скрыв камеру основной сцены. Пауза игры (автоматически за сценой блокируется ввод)
        ///Параметры цели передавать через SceneParameters
        /// </summary>
        /// <param name="scene">Имя сцены</param>
        /// <param name="callbackAction">Метод, выполняющийся после выхода из сцены</param>
        public static void pauseGameWithScene(TScenes scene,
            Action<IDictionary<string, string>, List<ChangedItemObj>, List<ItemObj>,
                List<int>> callbackAction) {
            GameControl.applicationChangedFocus(false);
            pausingScene = scene;
            callback = callbackAction;
            // Additive mode keeps the scenario scene loaded underneath, so its state survives
            // until resumeMainScene unloads only the overlay.
            SceneManager.LoadScene(pausingScene.ToString(), LoadSceneMode.Additive);
        }

        /// <summary>
        /// Only one callback is held, so a second pause before a resume replaces the first
        /// callback.
        /// </summary>
        private static Action<IDictionary<string, string>, List<ChangedItemObj>, List<ItemObj>, List<int>> callback;

        /// <summary>
        /// Открывает сцену без выгрузки предыдущей, скрыв камеру основной сцены. Пауза игры (автоматически за сценой блокируется ввод)
        ///Параметры цели передавать через SceneParameters
        /// </summary>
        /// <param name="scene">Имя сцены</param>
        public static void pauseGameWithScene(TScenes scene) {
            // An empty lambda is stored so that resumeMainScene still finds a non-null callback
            // and simply does nothing.
            pauseGameWithScene(scene,
                (stub, stubList, stubDescriptionList, stubStepList) => { });
        }

        public static void setLastQuestForkPoint(SaveLoader.QuestForkPoint lastQuestForkPointLoading) {
            lastQuestForkPoint = lastQuestForkPointLoading;
        }

        public static SaveLoader.QuestForkPoint getLastQuestForkPoint() {
            return lastQuestForkPoint;
        }

        /// <summary>
        /// Закрывает сцену с показом основной камеры. Продолжение сюжета
        /// </summary>
        public static void resumeMainScene() {
            mainCamera.SetActive(true);
            // The overlay must be unloaded by its name before pausingScene is reset below;
            // otherwise the scenario scene's own name would be used.
            SceneManager.UnloadScene(pausingScene.ToString());
            pausingScene = TScenes.ScenarioScene;
            GameControl.applicationChangedFocus(true);
            MessageControl.instantiateForNewScene(TScenes.ScenarioScene);
            if (callback != null) {
                // The lists are passed as they were last set and are not cleared here, so a later
                // resume without new set* calls passes the same data again.
                callback(_parameters, _changedItemsList, _itemsObjList, _passedSteps);
            }
        }

        /// <summary>
        /// Словарь параметров текущей сцены. Задаётся особыми значениями в плейсхолдерах. Необходим для каждой новой сцены
        /// /// </summary>
        public static IDictionary<string, string> getSceneParameters() {
            // Creates the dictionary on first request, so callers can fill it directly.
            return _parameters ?? (_parameters = new Dictionary<string, string>());
        }

        /// <summary>
        /// Returns string.Empty when no parameter has been set yet, but null when the dictionary
        /// exists and lacks this key.
        /// </summary>
        public static string getStringParam(SceneParameterEnum paramKey) {
            if (_parameters == null) {
                return string.Empty;
            }

            string paramValue;
            if (!_parameters.TryGetValue(paramKey.ToString(), out paramValue))
                return null;
            return paramValue;
        }

        public static void setStringParam(SceneParameterEnum parameter, string paramValue) {
            setStringParam(parameter.ToString(), paramValue);
        }

        public static void setStringParam(string paramKey, string paramValue) {
            if (_parameters == null) {
                _parameters = new Dictionary<string, string>();
            }

            // Overwrites an existing key instead of calling Add, which throws on a duplicate; e.g.
            // setting "a" to "1" and then to "2" leaves "a" = "2".
            if (_parameters.ContainsKey(paramKey)) {
                _parameters[paramKey] = paramValue;
            }
            else {
                _parameters.Add(paramKey, paramValue);
            }
        }

        /// <summary>
        /// Requires setItemList to have run first. Each element is rebuilt through new
        /// ChangedItemObj(item), so the returned list is a separate list from the stored one.
        /// </summary>
        public static List<ChangedItemObj> getItemListCopy() {
            List<ChangedItemObj> copy = new List<ChangedItemObj>();
            foreach (ChangedItemObj item in _changedItemsList) {
                copy.Add(new ChangedItemObj(item));
            }

            return copy;
        }

        /// <summary>
        /// Replaces the stored list rather than appending to it, so adding to or removing from the
        /// caller's list later doesn't change it.
        /// </summary>
        public static void setItemList(List<ChangedItemObj> itemsList) {
            _changedItemsList = new List<ChangedItemObj>();
            foreach (ChangedItemObj item in itemsList) {
                _changedItemsList.Add(new ChangedItemObj(item));
            }
        }

        public static void setItemsObjList(List<ItemObj> itemsList) {
            _itemsObjList = new List<ItemObj>();
            foreach (ItemObj item in itemsList) {
                _itemsObjList.Add(new ItemObj(item));
            }
        }

        /// <summary>
        /// Integers are values, so this yields an independent list of the same steps in the same
        /// order.
        /// </summary>
        public static void setPassedSteps(List<int> passedSteps) {
            _passedSteps = new List<int>();
            foreach (int step in passedSteps) {
                _passedSteps.Add(step);
            }
        }
    }
}
