// Stand-in for Unity's engine (UnityEngine): the object model. Objects, game objects in a
// hierarchy, components and the scripts (MonoBehaviour) whose lifecycle the frame loop drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {
    public class Object {
        internal bool destroyed;
        private string objectName;

        public virtual string name {
            get { return objectName; }
            set { objectName = value; }
        }

        /// <summary>A destroyed object equals null.</summary>
        public static bool operator ==(Object x, Object y) {
            bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
            return xNull || yNull ? xNull && yNull : ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) {
            return !(x == y);
        }

        public override bool Equals(object other) {
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode() {
            return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        }

        /// <summary>Takes effect at the end of the frame.</summary>
        public static void Destroy(Object obj) {
            if (obj != null) {
                Engine.destroyQueue.Add(obj);
            }
        }

        /// <summary>Only prefabs are instantiated: the clone is named prefab name + "(Clone)" and
        /// filled by the prefab's registered builder.</summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
            return Engine.instantiate((GameObject)original);
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target is Component c ? c.gameObject : (GameObject)target;
            go.transform.root.gameObject.ownScene = null;
        }

        /// <summary>A live instance on an active object, newest loaded scene first.</summary>
        public static T FindObjectOfType<T>() where T : Object {
            return Engine.components.OfType<T>().Cast<Component>().Where(c => c.gameObject.activeInHierarchy)
                .OrderBy(c => Engine.sceneRank(c.gameObject)).FirstOrDefault() as T;
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal bool selfActive = true;
        /// <summary>Scene of a root object; null for DontDestroyOnLoad objects.</summary>
        internal SceneManagement.SceneRecord ownScene;
        /// <summary>Set on prefabs: they are outside every scene and run no lifecycle.</summary>
        internal bool isAsset;
        internal string prefabPath;
        private readonly Transform rectTransform;

        public GameObject(string name) {
            this.name = name;
            ownScene = Engine.newestScene();
            rectTransform = new RectTransform { owner = this };
            components.Add(rectTransform);
            Engine.objects.Add(this);
        }

        public Transform transform {
            get { return rectTransform; }
        }

        public bool activeSelf {
            get { return selfActive; }
        }

        internal bool activeInHierarchy {
            get {
                return selfActive && !isAsset
                    && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
            }
        }

        public void SetActive(bool value) {
            if (selfActive == value) {
                return;
            }
            bool was = activeInHierarchy;
            selfActive = value;
            if (!was && activeInHierarchy) {
                Engine.activated(this);
            }
        }

        public T AddComponent<T>() where T : Component {
            return (T)AddComponent(typeof(T));
        }

        /// <summary>Adds the engine components named by RequireComponent first. Awake runs at once
        /// when the object is active (after the builder while a scene or prefab is built).</summary>
        public Component AddComponent(Type type) {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true)) {
                GetComponent(required.type);
            }
            Component component = (Component)Activator.CreateInstance(type, true);
            component.owner = this;
            components.Add(component);
            Engine.components.Add(component);
            if (component is MonoBehaviour script) {
                if (Engine.building > 0) {
                    Engine.pendingAwake.Add(script);
                } else if (activeInHierarchy) {
                    Engine.awake(script);
                }
            }
            return component;
        }

        /// <summary>An engine component that is missing is added; a project script is not.</summary>
        public T GetComponent<T>() {
            return (T)(object)GetComponent(typeof(T));
        }

        public Component GetComponent(Type type) {
            foreach (Component c in components) {
                if (type.IsInstanceOfType(c)) {
                    return c;
                }
            }
            bool engineType = type.Assembly == typeof(Object).Assembly && !type.IsAbstract
                && typeof(Component).IsAssignableFrom(type);
            return engineType ? AddComponent(type) : null;
        }

        /// <summary>The active object of that name, newest loaded scene first; made in the newest
        /// scene when there is none.</summary>
        public static GameObject Find(string name) {
            return Enumerable.Reverse(Engine.objects).Where(o => o.name == name && o.activeInHierarchy)
                .OrderBy(Engine.sceneRank).FirstOrDefault() ?? new GameObject(name);
        }
    }

    public class Component : Object {
        internal GameObject owner;

        public GameObject gameObject {
            get { return owner; }
        }

        public Transform transform {
            get { return owner.transform; }
        }

        public override string name {
            get { return owner.name; }
            set { owner.name = value; }
        }

        public T GetComponent<T>() {
            return owner.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable {
        internal Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 position { get; set; }
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent {
            get { return parentTransform; }
        }

        internal Transform root {
            get { return parentTransform is null ? this : parentTransform.root; }
        }

        public void SetParent(Transform newParent) {
            bool was = gameObject.activeInHierarchy;
            SceneManagement.SceneRecord scene = root.gameObject.ownScene;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            gameObject.ownScene = scene;
            if (!was && gameObject.activeInHierarchy) {
                Engine.activated(gameObject);
            }
        }

        /// <summary>Finds a descendant by a path of names ("Panel/Text"); the missing ones are
        /// made, as the prefab would hold them.</summary>
        public Transform Find(string path) {
            Transform current = this;
            foreach (string part in path.Split('/')) {
                Transform next = current.children.FirstOrDefault(c => c.name == part);
                if (next is null) {
                    next = new GameObject(part).transform;
                    next.SetParent(current);
                }
                current = next;
            }
            return current;
        }

        /// <summary>Walks a copy of the children, so destroying them while iterating is safe.</summary>
        public IEnumerator GetEnumerator() {
            return children.ToList().GetEnumerator();
        }
    }

    public class RectTransform : Transform {
        public enum Axis { Horizontal, Vertical }

        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector3 anchoredPosition3D { get; set; }
        public Vector2 anchorMin { get; set; }
        public Vector2 anchorMax { get; set; }
        public Vector2 offsetMin { get; set; }
        public Vector2 offsetMax { get; set; }

        /// <summary>No layout here: the rect is as large as sizeDelta.</summary>
        public Rect rect {
            get { return new Rect(sizeDelta.x, sizeDelta.y); }
        }

        public void SetSizeWithCurrentAnchors(Axis axis, float size) {
            sizeDelta = axis == Axis.Horizontal ? new Vector2(size, sizeDelta.y) : new Vector2(sizeDelta.x, size);
        }
    }

    public class Behaviour : Component {
        public bool enabled { get; set; } = true;

        internal bool isActiveAndEnabled {
            get { return enabled && gameObject.activeInHierarchy; }
        }
    }

    /// <summary>A script. Its lifecycle methods (Awake, Start, FixedUpdate, Update,
    /// OnApplicationFocus/Pause/Quit), public or not, are found by name and called by the engine.</summary>
    public class MonoBehaviour : Behaviour {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) {
            Coroutine coroutine = new Coroutine { owner = this, routine = routine };
            Engine.coroutines.Add(coroutine);
            Engine.step(coroutine);
            return coroutine;
        }
    }

    /// <summary>A running coroutine: its enumerator and what it waits on.</summary>
    public sealed class Coroutine {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal object waitingOn;
        internal float resumeTime;
        internal int yieldFrame;
        internal bool done;
    }

    public sealed class WaitForSeconds {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute {
        internal readonly Type type;

        public RequireComponent(Type type) {
            this.type = type;
        }
    }
}
