// Stand-in for Unity's scene management (UnityEngine.SceneManagement). A scene holds what the
// start's builder for it makes; loading takes effect at the end of the frame.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement {
    internal sealed class SceneRecord {
        internal string name;
    }

    public struct Scene {
        private readonly SceneRecord record;

        internal Scene(SceneRecord record) {
            this.record = record;
        }

        public string name {
            get { return record?.name; }
        }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        internal static void raiseLoaded(Scene scene, LoadSceneMode mode) {
            sceneLoaded?.Invoke(scene, mode);
        }

        /// <summary>Loads at the end of the frame, over the loaded scenes (the game loads additively).</summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode) {
            Engine.sceneLoads.Add((sceneName, mode));
        }

        /// <summary>Destroys the objects of the newest loaded scene of that name at once.</summary>
        public static bool UnloadScene(string sceneName) {
            SceneRecord scene = Engine.scenes.FindLast(s => s.name == sceneName);
            if (scene != null) {
                Engine.unloadScene(scene);
            }
            return scene != null;
        }
    }
}
