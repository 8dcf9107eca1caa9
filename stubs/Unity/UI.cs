// Stand-in for Unity's UI system (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems):
// the widgets keep their values; nothing is drawn. The frame loop's commands read and press them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Events {
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    /// <summary>Invoke runs the listeners present when it began; an exception in one is logged.</summary>
    public class UnityEventBase<T> {
        private readonly List<T> listeners = new List<T>();

        public void AddListener(T call) {
            listeners.Add(call);
        }

        public void RemoveAllListeners() {
            listeners.Clear();
        }

        internal void invokeAll(Action<T> call) {
            foreach (T listener in listeners.ToList()) {
                try {
                    call(listener);
                } catch (Exception e) {
                    Debug.LogError(e);
                }
            }
        }
    }

    public class UnityEvent : UnityEventBase<UnityAction> {
        public void Invoke() {
            invokeAll(l => l());
        }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>> {
        /// <summary>
        /// Invoke is internal here but public in Unity, so game code cannot raise this event
        /// itself.
        /// </summary>
        internal void Invoke(T0 arg0) {
            invokeAll(l => l(arg0));
        }
    }
}

namespace UnityEngine.EventSystems {
    public class UIBehaviour : MonoBehaviour {
        protected virtual void Start() {
        }
    }

    public class EventSystem : UIBehaviour {
        public int pixelDragThreshold { get; set; } = 10;
    }

    public class PointerEventData {
    }

    public interface IPointerClickHandler {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI {
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : UIBehaviour {
        public Color color { get; set; } = Color.white;
    }

    public class Text : Graphic {
        public string text { get; set; } = "";
        public Font font { get; set; }
        public FontStyle fontStyle { get; set; }
        public int resizeTextMaxSize { get; set; } = 40;
    }

    public class Image : Graphic {
        private float fill = 1f;
        /// <summary>Set once the code fills it (a progress bar): the screen shows it then.</summary>
        internal bool filled;

        public Sprite sprite { get; set; }

        /// <summary>
        /// Unity clamps fillAmount to 0..1. This stub stores any value and marks the image filled.
        /// </summary>
        public float fillAmount {
            get { return fill; }
            set {
                fill = value;
                filled = true;
            }
        }
    }

    public class Selectable : UIBehaviour {
        public bool interactable { get; set; } = true;
    }

    /// <summary>A tap on it clicks it when interactable.</summary>
    public class Button : Selectable, IPointerClickHandler {
        public class ButtonClickedEvent : UnityEvent {
        }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();

        /// <summary>
        /// Unity's button also needs the left button in eventData, an active object and any
        /// enclosing canvas groups to allow interaction. This stub ignores eventData and checks
        /// only its own interactable flag.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) {
            if (interactable) {
                onClick.Invoke();
            }
        }
    }

    public class Slider : Selectable {
        public float value { get; set; }
    }

    public class Toggle : Selectable {
        public bool isOn { get; set; }
    }

    /// <summary>Setting text raises onValueChanged when it changes, as typing would.</summary>
    public class InputField : Selectable {
        private string current = "";

        public UnityEvent<string> onValueChanged { get; } = new UnityEvent<string>();

        public string text {
            get { return current; }
            set {
                if (current != value) {
                    current = value;
                    onValueChanged.Invoke(value);
                }
            }
        }
    }

    public class ScrollRect : UIBehaviour {
        public float verticalNormalizedPosition { get; set; } = 1f;
    }

    public class Scrollbar : Selectable {
        public float value { get; set; }
    }

    public class LayoutElement : UIBehaviour {
        public float minHeight { get; set; } = -1;
        public float preferredHeight { get; set; } = -1;
    }

    public class GridLayoutGroup : UIBehaviour {
        public Vector2 cellSize { get; set; } = new Vector2(100, 100);
    }
}
