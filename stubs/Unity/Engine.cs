// Stand-in for Unity's engine (UnityEngine): the engine's internal state. Live objects and scripts,
// coroutines, the destroy queue, scene loading and one frame of the player loop.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {
    /// <summary>
    /// Keeps every live object, script and coroutine in static lists and drives them. frame runs
    /// Start, FixedUpdate, Update and then coroutine steps, in that order, and endOfFrame then
    /// applies the queued destroys and scene loads, repeating while either queue refills. Builders
    /// registered per scene or prefab create the objects, and Awake is held back until the
    /// outermost builder has finished.
    /// </summary>
    internal static class Engine {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        internal static readonly List<SceneRecord> scenes = new List<SceneRecord>();
        internal static readonly List<(string name, LoadSceneMode mode)> sceneLoads = new List<(string, LoadSceneMode)>();
        internal static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Action<GameObject>> prefabBuilders = new Dictionary<string, Action<GameObject>>();
        internal static readonly List<MonoBehaviour> pendingAwake = new List<MonoBehaviour>();
        private static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        /// <summary>Above 0 while a scene or prefab builder runs: Awake waits until it ends.</summary>
        internal static int building;
        internal static bool quitRequested;
        private static float fixedTime;

        internal static SceneRecord newestScene() {
            return scenes.Count == 0 ? null : scenes[scenes.Count - 1];
        }

        /// <summary>0 for the newest scene, growing with age; DontDestroyOnLoad objects last.</summary>
        internal static int sceneRank(GameObject go) {
            SceneRecord scene = go.transform.root.gameObject.ownScene;
            return scene == null ? scenes.Count : scenes.Count - 1 - scenes.IndexOf(scene);
        }

        internal static MethodInfo method(Type type, string name) {
            if (!methods.TryGetValue((type, name), out MethodInfo found)) {
                for (Type t = type; found == null && t != typeof(MonoBehaviour); t = t.BaseType) {
                    found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length <= 1);
                }
                methods[(type, name)] = found;
            }
            return found;
        }

        /// <summary>Calls a lifecycle method if the script has one; an exception is logged.</summary>
        internal static void call(MonoBehaviour script, string name, params object[] args) {
            MethodInfo m = method(script.GetType(), name);
            if (m == null || m.GetParameters().Length != args.Length) {
                return;
            }
            try {
                m.Invoke(script, BindingFlags.DoNotWrapExceptions, null, args, null);
            } catch (Exception e) {
                Debug.LogError(e);
            }
        }

        /// <summary>
        /// Only Awake is called here. Unity also calls OnEnable right after Awake, and again each
        /// time the script or its object is enabled, which this stub never does.
        /// </summary>
        internal static void awake(MonoBehaviour script) {
            script.awoken = true;
            call(script, "Awake");
        }

        /// <summary>Runs the Awake calls held back while a builder ran.</summary>
        internal static void flushAwake() {
            if (building > 0) {
                return;
            }
            List<MonoBehaviour> list = pendingAwake.ToList();
            pendingAwake.Clear();
            foreach (MonoBehaviour script in list) {
                if (!script.awoken && !script.destroyed && script.gameObject.activeInHierarchy) {
                    awake(script);
                }
            }
        }

        /// <summary>The object became active: its scripts and those of its active children awake.</summary>
        internal static void activated(GameObject go) {
            foreach (MonoBehaviour script in go.components.OfType<MonoBehaviour>().ToList()) {
                if (!script.awoken) {
                    if (building > 0) {
                        pendingAwake.Add(script);
                    } else {
                        awake(script);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToList()) {
                if (child.gameObject.selfActive) {
                    activated(child.gameObject);
                }
            }
        }

        /// <summary>
        /// The clone starts empty and is filled only by the builder registered under the original's
        /// prefabPath, so an original without one gives a bare object whose name ends in (Clone).
        /// Unity's Instantiate instead copies the original's components, children and field values.
        /// </summary>
        internal static GameObject instantiate(GameObject original) {
            GameObject clone = new GameObject(original.name + "(Clone)");
            if (prefabBuilders.TryGetValue(original.prefabPath ?? "", out Action<GameObject> build)) {
                building++;
                try {
                    build(clone);
                } finally {
                    building--;
                }
                flushAwake();
            }
            return clone;
        }

        /// <summary>
        /// Objects leave the lists at once, and no OnDisable or OnDestroy is called on their
        /// scripts. Unity calls OnDestroy on each destroyed script that had awoken, also when its
        /// scene unloads.
        /// </summary>
        internal static void destroyNow(Object obj) {
            if (obj.destroyed) {
                return;
            }
            if (obj is GameObject go) {
                foreach (Transform child in go.transform.children.ToList()) {
                    destroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToList()) {
                    c.destroyed = true;
                    components.Remove(c);
                }
                go.transform.parentTransform?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            } else if (obj is Component component) {
                component.destroyed = true;
                component.gameObject.components.Remove(component);
                components.Remove(component);
            }
        }

        internal static void unloadScene(SceneRecord scene) {
            scenes.Remove(scene);
            foreach (GameObject go in objects.Where(o => o.transform.parent is null && o.ownScene == scene).ToList()) {
                destroyNow(go);
            }
        }

        internal static void loadScene(string name, LoadSceneMode mode) {
            SceneRecord scene = new SceneRecord { name = name };
            scenes.Add(scene);
            if (sceneBuilders.TryGetValue(name, out Action build)) {
                building++;
                try {
                    build();
                } catch (Exception e) {
                    Debug.LogError(e);
                } finally {
                    building--;
                }
                flushAwake();
            }
            SceneManager.raiseLoaded(new Scene(scene), mode);
        }

        /// <summary>Runs the coroutine until it yields something to wait on, or ends.</summary>
        internal static void step(Coroutine c) {
            try {
                c.done = !c.routine.MoveNext();
            } catch (Exception e) {
                Debug.LogError(e);
                c.done = true;
            }
            if (!c.done) {
                c.waitingOn = c.routine.Current;
                c.yieldFrame = Time.frameCount;
                c.resumeTime = c.routine.Current is WaitForSeconds wait ? Time.time + wait.seconds : 0;
            }
        }

        private static bool ready(Coroutine c) {
            switch (c.waitingOn) {
                case WaitForSeconds _:
                    return Time.time >= c.resumeTime;
                case AsyncOperation operation:
                    return operation.isDone;
                default:
                    return Time.frameCount > c.yieldFrame;
            }
        }

        /// <summary>True while a coroutine waits on an operation that is not done (real I/O).</summary>
        internal static bool waitingForIo() {
            return coroutines.Any(c => !c.done && c.waitingOn is AsyncOperation op && !op.isDone);
        }

        private static List<MonoBehaviour> liveScripts() {
            return components.OfType<MonoBehaviour>().ToList();
        }

        internal static void broadcast(string name, params object[] args) {
            foreach (MonoBehaviour script in liveScripts()) {
                if (script.awoken && !script.destroyed) {
                    call(script, name, args);
                }
            }
        }

        private static void updateAll(string name) {
            foreach (MonoBehaviour script in liveScripts()) {
                if (script.started && !script.destroyed && script.isActiveAndEnabled) {
                    call(script, name);
                }
            }
        }

        /// <summary>One frame: Start of new scripts, FixedUpdate per fixed step, Update, coroutines;
        /// then destroys and scene loads take effect.</summary>
        internal static void frame(float length) {
            Input.beginFrame();
            Time.frameCount++;
            Time.deltaTime = length;
            Time.time += length;
            foreach (MonoBehaviour script in liveScripts()) {
                if (!script.started && script.awoken && !script.destroyed && script.isActiveAndEnabled) {
                    script.started = true;
                    call(script, "Start");
                }
            }
            while (fixedTime + Time.fixedDeltaTime <= Time.time) {
                fixedTime += Time.fixedDeltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                updateAll("FixedUpdate");
            }
            Time.deltaTime = length;
            updateAll("Update");
            foreach (Coroutine c in coroutines.ToList()) {
                if (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy) {
                    c.done = true;
                } else if (!c.done && ready(c)) {
                    step(c);
                }
            }
            coroutines.RemoveAll(c => c.done);
            endOfFrame();
            Input.endFrame();
        }

        internal static void endOfFrame() {
            while (destroyQueue.Count > 0 || sceneLoads.Count > 0) {
                List<Object> doomed = destroyQueue.ToList();
                destroyQueue.Clear();
                doomed.ForEach(destroyNow);
                var loads = sceneLoads.ToList();
                sceneLoads.Clear();
                foreach (var load in loads) {
                    loadScene(load.name, load.mode);
                }
            }
        }
    }
}
