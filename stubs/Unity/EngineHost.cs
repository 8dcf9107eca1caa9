// Stand-in for Unity's engine (UnityEngine): the host's side, used by the start and the tests.
//
// Host API (static class EngineHost):
//   setup(version, identifier, resourcesRoot, dataPath)  settings; makes the data folder
//   registerScene(name, Action build)      build runs when the scene loads; the root objects it
//                                          makes belong to that scene; Awake runs after it
//   registerPrefab(path, Action<GameObject> build)  fills each instance of Resources.Load(path)
//                                          (e.g. "Prefabs/RatePanel"); Awake runs after it
//   loadScene(name)                        loads the first scene now, then gives the app focus as a
//                                          phone does at launch (OnApplicationPause(false),
//                                          OnApplicationFocus(true)): after Awake, before Start
//   run()                                  the frame loop: a few frames, then commands from standard
//                                          input until quit or end of input; returns exit code 0
//   runFrames(count, length)               count frames of length seconds, without pacing (a frame
//                                          waits up to 2 s real time for pending web requests)
//   execute(command)                       runs one command and a few frames; returns what they
//                                          wrote to standard output
//   fast                                   (env FRAME_LOOP_FAST=1) frames of 1/targetFrameRate s
//                                          take no real time and run only for commands; else
//                                          frames run on, paced at Application.targetFrameRate (60)
// Commands, one a line (output on standard output):
//   look                   "screen <newest scene>", then for each active object of the newest
//                          scene and DontDestroyOnLoad objects, in hierarchy order:
//                          "text <object>: <text>" (Text, TextMeshProUGUI; non-empty; a text of
//                          several pages ends with " [page <shown>/<count>]"),
//                          "input <object>: <text>", "button <object> [<label>]" (+ " disabled"
//                          when not interactable), "image <object>: <sprite>" (+ " color
//                          RRGGBBAA" when not white), "bar <object>: <fill>%" (an image the
//                          code fills, e.g. a progress bar), "slider <object>: <value>",
//                          "toggle <object>: on|off", "animator <object>: <parameters set true>";
//                          line breaks in texts are written as \n
//   click <label or name>  the active button with that label (the text on it or in its children),
//                          else that object name, newest scene first: pressed for a frame
//                          (Input.GetMouseButton(0)), then its onClick runs
//   <Script>.<method> [args]  a tap on a button the editor wires: calls the public instance method on
//                          a live instance of the script Script of the game (Assembly-CSharp), else
//                          an error; args are int, float, bool, string, enum names or
//                          numbers, objects by name; the last string takes the rest of the line;
//                          a returned value is printed as "result <value>"
//   tap <object> <column>  pointer click at that character column of the object's text: sent to
//                          the IPointerClickHandler scripts of the object (or its nearest parent
//                          with some), after a frame with the mouse button down on it; the object
//                          may be a path of names ending in it (e.g. PanelText/Text)
//   set <object> <value>   a drag of the object's Slider to the value, or a tap of its Toggle to
//                          true/false
//   key <KeyCode> [frames] the key goes down and is held for that many frames, else one
//                          (e.g. key Escape, or key Escape 10: held a moment)
//   type <object> <text>   the keyboard: sets the text of the object's InputField, else its Text
//   wait <seconds>         runs frames for that much game time
//   focus false|true       OnApplicationFocus / OnApplicationPause to every live script
//   quit                   OnApplicationQuit to every live script, then the loop ends
// The phone's speaker and screen print as they happen: "sound <object>: <clip>" when an
// AudioSource plays, "sleep timeout: never|as the system sets" when Screen.sleepTimeout changes.
// Errors are written as "error: <message>"; Debug logs go to standard error.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using TMPro;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace UnityEngine {
    public static class EngineHost {
        private const int SETTLE_FRAMES = 3;
        private static readonly Stopwatch clock = Stopwatch.StartNew();
        private static double lastFrame;
        private static bool quitSent;

        public static bool fast { get; set; } = Environment.GetEnvironmentVariable("FRAME_LOOP_FAST") == "1";

        public static void setup(string version, string identifier, string resourcesRoot, string dataPath) {
            Application.version = version;
            Application.identifier = identifier;
            Resources.root = resourcesRoot;
            Directory.CreateDirectory(dataPath);
            Application.persistentDataPath = dataPath;
            PlayerPrefs.reload();
        }

        public static void registerScene(string name, Action build) {
            Engine.sceneBuilders[name] = build;
        }

        public static void registerPrefab(string path, Action<GameObject> build) {
            Engine.prefabBuilders[path] = build;
        }

        /// <summary>The launch: the phone gives the app focus after the first scene's Awake, before its Start.</summary>
        public static void loadScene(string name) {
            Engine.loadScene(name, LoadSceneMode.Single);
            focus(true);
        }

        private static void focus(bool hasFocus) {
            if (hasFocus) {
                Engine.broadcast("OnApplicationPause", false);
                Engine.broadcast("OnApplicationFocus", true);
            } else {
                Engine.broadcast("OnApplicationFocus", false);
                Engine.broadcast("OnApplicationPause", true);
            }
        }

        internal static void print(string line) {
            Console.Out.WriteLine(line);
            Console.Out.Flush();
        }

        private static float frameLength {
            get { return 1f / (Application.targetFrameRate > 0 ? Application.targetFrameRate : 60); }
        }

        public static void runFrames(int count, float length) {
            for (int i = 0; i < count; i++) {
                SpinWait.SpinUntil(() => !Engine.waitingForIo(), 2000);
                Engine.frame(length);
            }
        }

        /// <summary>One frame: of fixed length in fast mode, else after sleeping to the frame rate.</summary>
        private static void frame() {
            if (fast) {
                runFrames(1, frameLength);
                return;
            }
            double wait = frameLength - (clock.Elapsed.TotalSeconds - lastFrame);
            if (wait > 0) {
                Thread.Sleep(TimeSpan.FromSeconds(wait));
            }
            double now = clock.Elapsed.TotalSeconds;
            Engine.frame((float)Math.Min(now - lastFrame, 1 / 3.0));
            lastFrame = now;
        }

        public static int run() {
            var commands = new BlockingCollection<string>();
            new Thread(() => {
                string line;
                while ((line = Console.ReadLine()) != null) {
                    commands.Add(line);
                }
                commands.CompleteAdding();
            }) { IsBackground = true }.Start();
            lastFrame = clock.Elapsed.TotalSeconds;
            for (int i = 0; i < SETTLE_FRAMES; i++) {
                frame();
            }
            while (!Engine.quitRequested) {
                string command;
                if (fast ? commands.TryTake(out command, Timeout.Infinite) : commands.TryTake(out command)) {
                    Console.Out.Write(execute(command));
                    Console.Out.Flush();
                } else if (commands.IsCompleted) {
                    break;
                } else {
                    frame();
                }
            }
            quit();
            return 0;
        }

        private static void quit() {
            Engine.quitRequested = true;
            if (!quitSent) {
                quitSent = true;
                Engine.broadcast("OnApplicationQuit");
            }
        }

        public static string execute(string command) {
            TextWriter console = Console.Out;
            StringWriter output = new StringWriter();
            Console.SetOut(output);
            try {
                perform(command.Trim());
                for (int i = 0; i < SETTLE_FRAMES && !Engine.quitRequested; i++) {
                    frame();
                }
            } catch (Exception e) {
                if (!(e is CommandError)) {
                    Debug.LogError(e);
                }
                print("error: " + e.Message);
            } finally {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        private static void perform(string command) {
            string[] words = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = words.Length > 1 ? words[1].Trim() : "";
            switch (words.Length == 0 ? "" : words[0]) {
                case "":
                    break;
                case "look":
                    look();
                    break;
                case "click":
                    click(rest);
                    break;
                case "tap":
                    int space = rest.LastIndexOf(' ');
                    tap(rest.Substring(0, space), int.Parse(rest.Substring(space + 1)));
                    break;
                case "type":
                    string[] typed = rest.Split(' ', 2);
                    GameObject field = GameObject.Find(typed[0]);
                    string value = typed.Length > 1 ? typed[1] : "";
                    if (field.components.OfType<InputField>().FirstOrDefault() is InputField inputField) {
                        inputField.text = value;
                    } else {
                        field.GetComponent<Text>().text = value;
                    }
                    break;
                case "set":
                    string[] set = rest.Split(' ', 2);
                    GameObject widget = GameObject.Find(set[0]);
                    if (widget.components.OfType<Toggle>().FirstOrDefault() is Toggle toggle) {
                        toggle.isOn = bool.Parse(set[1]);
                    } else {
                        widget.GetComponent<Slider>().value = float.Parse(set[1], CultureInfo.InvariantCulture);
                    }
                    break;
                case "key":
                    string[] held = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries);
                    int frames = held.Length > 1 ? int.Parse(held[1]) : 1;
                    Input.nextKeys[Enum.Parse<KeyCode>(held[0], true)] = frames;
                    // Held through these frames; the frames that follow every command give the last one.
                    for (int i = 1; i < frames; i++) {
                        frame();
                    }
                    break;
                case "wait":
                    float end = Time.time + float.Parse(rest, CultureInfo.InvariantCulture);
                    while (Time.time < end && !Engine.quitRequested) {
                        frame();
                    }
                    break;
                case "focus":
                    focus(bool.Parse(rest));
                    break;
                case "quit":
                    quit();
                    break;
                default:
                    Match call = Regex.Match(command, @"^(\w+)\.(\w+)\s*(.*)$");
                    if (!call.Success) {
                        throw new CommandError("unknown command: " + command);
                    }
                    callMethod(call.Groups[1].Value, call.Groups[2].Value, call.Groups[3].Value.Trim());
                    break;
            }
        }

        /// <summary>The object and its descendants that are active, in hierarchy order.</summary>
        private static IEnumerable<GameObject> tree(GameObject go) {
            return go.activeInHierarchy
                ? go.transform.children.ToList().SelectMany(c => tree(c.gameObject)).Prepend(go)
                : Enumerable.Empty<GameObject>();
        }

        /// <summary>Active objects in hierarchy order, roots in the order made.</summary>
        private static List<GameObject> hierarchy(Func<GameObject, bool> rootFilter) {
            return Engine.objects.Where(o => o.transform.parent is null && rootFilter(o)).ToList().SelectMany(tree).ToList();
        }

        private static string shown(string text) {
            return text.Replace("\r", "").Replace("\n", "\\n");
        }

        private static string textOf(GameObject go) {
            Component c = go.components.FirstOrDefault(x => x is Text || x is TMP_Text);
            return c is Text t ? t.text : (c as TMP_Text)?.text;
        }

        /// <summary>The text on the button's object, else the first one in its active children.</summary>
        private static string label(Button button) {
            return tree(button.gameObject).Select(textOf).FirstOrDefault(t => t != null) ?? "";
        }

        private static void look() {
            SceneRecord newest = Engine.newestScene();
            print("screen " + newest?.name);
            foreach (GameObject go in hierarchy(o => o.ownScene == newest || o.ownScene == null)) {
                foreach (Component c in go.components) {
                    if (c is Behaviour b && !b.enabled) {
                        continue;
                    }
                    string text = c is Text t ? t.text : (c as TMP_Text)?.text;
                    if (!string.IsNullOrEmpty(text)) {
                        TMP_TextInfo pages = (c as TMP_Text)?.textInfo;
                        print("text " + go.name + ": " + shown(text) + (pages?.pageCount > 1
                            ? " [page " + ((TMP_Text)c).pageToDisplay + "/" + pages.pageCount + "]" : ""));
                    } else if (c is InputField input) {
                        print("input " + go.name + ": " + shown(input.text));
                    } else if (c is Button button) {
                        print("button " + go.name + " [" + shown(label(button)) + "]" + (button.interactable ? "" : " disabled"));
                    } else if (c is Image bar && bar.filled) {
                        print("bar " + go.name + ": " + Math.Round(bar.fillAmount * 100) + "%");
                    } else if (c is Image image && image.sprite != null) {
                        Color k = image.color;
                        string tint = k.r == 1 && k.g == 1 && k.b == 1 && k.a == 1 ? ""
                            : " color " + string.Concat(new[] { k.r, k.g, k.b, k.a }.Select(v => ((int)Math.Round(v * 255)).ToString("X2")));
                        print("image " + go.name + ": " + image.sprite.name + tint);
                    } else if (c is Slider slider) {
                        print("slider " + go.name + ": " + slider.value.ToString(CultureInfo.InvariantCulture));
                    } else if (c is Toggle toggle) {
                        print("toggle " + go.name + ": " + (toggle.isOn ? "on" : "off"));
                    } else if (c is Animator animator && animator.trueBools.Any()) {
                        print("animator " + go.name + ": " + string.Join(", ", animator.trueBools));
                    }
                }
            }
        }

        private static void click(string target) {
            List<GameObject> objects = hierarchy(o => true);
            objects.Reverse();
            List<Button> buttons = objects.OrderBy(Engine.sceneRank).SelectMany(o => o.components.OfType<Button>()).ToList();
            Button button = buttons.FirstOrDefault(b => label(b) == target) ?? buttons.FirstOrDefault(b => b.name == target);
            if (button == null) {
                throw new CommandError("no active button " + target);
            }
            if (!button.interactable) {
                throw new CommandError("button " + button.name + " is not interactable");
            }
            press(button.gameObject);
            button.onClick.Invoke();
        }

        /// <summary>The finger is down on the object for a frame; the click follows as it lifts.</summary>
        private static void press(GameObject target) {
            Input.pointerTarget = target;
            Input.nextMouse = true;
            frame();
        }

        private static void tap(string name, int column) {
            GameObject target = name.Contains('/') ? byPath(name) : GameObject.Find(name);
            Input.mousePosition = new Vector3(column, 0, 0);
            press(target);
            var pointer = new PointerEventData();
            for (Transform t = target.transform; t != null; t = t.parent) {
                List<IPointerClickHandler> handlers = t.gameObject.components.OfType<IPointerClickHandler>()
                    .Where(h => !(h is Behaviour b) || b.isActiveAndEnabled).ToList();
                foreach (IPointerClickHandler handler in handlers) {
                    try {
                        handler.OnPointerClick(pointer);
                    } catch (Exception e) {
                        Debug.LogError(e);
                    }
                }
                if (handlers.Count > 0) {
                    break;
                }
            }
        }

        /// <summary>The active object whose names from some ancestor down match the path, newest scene first.</summary>
        private static GameObject byPath(string path) {
            string[] names = path.Split('/');
            List<GameObject> objects = hierarchy(o => true);
            objects.Reverse();
            GameObject found = objects.OrderBy(Engine.sceneRank).FirstOrDefault(o => {
                Transform t = o.transform;
                for (int i = names.Length - 1; i >= 0; i--, t = t.parent) {
                    if (t == null || t.gameObject.name != names[i]) {
                        return false;
                    }
                }
                return true;
            });
            return found ?? throw new CommandError("no active object " + path);
        }

        private static void callMethod(string typeName, string methodName, string args) {
            List<Type> types = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetName().Name == "Assembly-CSharp")
                .SelectMany(a => a.GetTypes()).Where(t => t.Name == typeName).ToList();
            Type type = types.FirstOrDefault(t => Engine.components.Any(t.IsInstanceOfType));
            if (type == null) {
                throw new CommandError("no live " + typeName);
            }
            string[] words = args.Length == 0 ? new string[0] : args.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            var methods = new List<MethodInfo>();
            for (Type t = type; t != null; t = t.BaseType) {
                methods.AddRange(t.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly)
                    .Where(m => m.Name == methodName));
            }
            MethodInfo method = methods.FirstOrDefault(m => m.GetParameters().Length == words.Length)
                ?? methods.FirstOrDefault(m => m.GetParameters().Length > 0 && m.GetParameters().Length < words.Length
                    && m.GetParameters().Last().ParameterType == typeof(string))
                ?? methods.FirstOrDefault(m => m.GetParameters().Count(p => !p.IsOptional) <= words.Length
                    && m.GetParameters().Length > words.Length);
            if (method == null) {
                throw new CommandError("no method " + typeName + "." + methodName + " taking " + words.Length + " arguments");
            }
            ParameterInfo[] parameters = method.GetParameters();
            if (parameters.Length > 0 && words.Length > parameters.Length) {
                words = args.Split(' ', parameters.Length, StringSplitOptions.RemoveEmptyEntries);
            }
            object[] values = parameters.Select((p, i) => i < words.Length ? convert(words[i], p.ParameterType) : p.DefaultValue).ToArray();
            object target = Engine.components.Where(type.IsInstanceOfType)
                .OrderBy(c => c.gameObject.activeInHierarchy ? 0 : 1).ThenBy(c => Engine.sceneRank(c.gameObject)).First();
            object result = method.Invoke(target, BindingFlags.DoNotWrapExceptions, null, values, null);
            if (method.ReturnType != typeof(void)) {
                print("result " + result);
            }
        }

        private sealed class CommandError : Exception {
            public CommandError(string message) : base(message) {
            }
        }

        private static object convert(string word, Type type) {
            if (type.IsEnum) {
                return Enum.Parse(type, word, true);
            }
            if (type == typeof(GameObject)) {
                return GameObject.Find(word);
            }
            if (typeof(Component).IsAssignableFrom(type)) {
                return GameObject.Find(word).GetComponent(type);
            }
            return Convert.ChangeType(word, type, CultureInfo.InvariantCulture);
        }
    }
}
