// Stand-in for the Unity player's frame loop: keeps the scene, sends the scripts' messages,
// resumes coroutines, holds the host's input for a frame and writes the screen text (the
// renderer's stand-in). The host (the example, the tests) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> Scene = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static int frame;

        // What the host sets: each holds for the next frame only, but the axes and the mouse button.
        public static string Click;
        public static readonly HashSet<string> Keys = new HashSet<string>();
        internal static readonly HashSet<string> KeysBefore = new HashSet<string>();
        public static readonly Dictionary<string, float> Axes = new Dictionary<string, float>();
        public static bool MouseDown;
        public static Vector2? Scroll;

        // What the scripts did: the log, the level asked for and the controls of the last frame.
        public static readonly List<string> Log = new List<string>();
        public static string Level;
        public static readonly List<Control> Controls = new List<Control>();

        public record Control(string Area, int Row, string Label, Color Color);

        // Empties the scene and puts every setting back as at launch.
        public static void Reset()
        {
            foreach (GameObject g in Scene.ToList())
                Object.Destroy(g);
            coroutines.Clear();
            Click = Level = null;
            Scroll = null;
            MouseDown = false;
            Keys.Clear();
            KeysBefore.Clear();
            Axes.Clear();
            Log.Clear();
            Controls.Clear();
            PlayerPrefs.DeleteAll();
            RenderSettings.skybox = null;
            Application.platform = RuntimePlatform.LinuxEditor;
            Screen.width = 1200;
            Screen.height = 700;
        }

        // Takes an object and its children out of the scene, to be copied by Instantiate.
        public static GameObject Prefab(GameObject g)
        {
            Scene.Remove(g);
            foreach (Transform child in g.transform.children)
                Prefab(child.gameObject);
            return g;
        }

        internal static List<GameObject> Active() => Scene.Where(g => g.activeInHierarchy).ToList();

        internal static void Remove(GameObject g)
        {
            foreach (Transform child in g.transform.children.ToList())
                Object.Destroy(child.gameObject);
            g.transform.parent?.children.Remove(g.transform);
            Scene.Remove(g);
            foreach (Component c in g.components)
                c.destroyed = true;
        }

        internal static Object Copy(Object original, Action<Transform> place)
        {
            GameObject source = original as GameObject ?? ((Component)original).gameObject;
            GameObject copy = CopyTree(source, null);
            copy.name = source.name + "(Clone)";
            place?.Invoke(copy.transform);
            return original is GameObject ? copy : copy.components[source.components.IndexOf((Component)original)];
        }

        static GameObject CopyTree(GameObject source, Transform parent)
        {
            GameObject copy = new GameObject(source.name) { tag = source.tag, activeSelf = source.activeSelf };
            copy.components.Clear();
            foreach (Component c in source.components)
                copy.Attach(c.Copy());
            if (parent)
            {
                Transform t = copy.transform;
                Vector3 p = t.localPosition;
                Quaternion r = t.localRotation;
                t.parent = parent;
                t.localPosition = p;
                t.localRotation = r;
            }
            foreach (Transform child in source.transform.children)
                CopyTree(child.gameObject, copy.transform);
            return copy;
        }

        static List<MonoBehaviour> Behaviours() =>
            Active().SelectMany(g => g.components.OfType<MonoBehaviour>()).ToList();

        // Calls a method by name, private ones included; null when the object has none.
        internal static object Call(object target, string method, params object[] args)
        {
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic,
                args.Select(a => a.GetType()).ToArray());
            return m?.Invoke(target, BindingFlags.DoNotWrapExceptions, null, args, null);
        }

        // A message that throws is logged as Unity logs it, and the frame goes on.
        static object Message(MonoBehaviour b, string method)
        {
            try
            {
                return Call(b, method);
            }
            catch (Exception e)
            {
                Debug.LogError(e.GetType().Name + ": " + e.Message + " (" + b.GetType().Name + "." + method + ")");
                return null;
            }
        }

        // What a web page's SendMessage does: the method of that name on each script of the object.
        public static void SendMessage(string objectName, string method, object value)
        {
            foreach (MonoBehaviour b in GameObject.Find(objectName).GetComponents<MonoBehaviour>())
                Call(b, method, value);
        }

        internal static Coroutine Run(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Step(c);
            return c;
        }

        static void Step(Coroutine c)
        {
            if (!c.owner)
            {
                c.done = true;
                return;
            }
            if (c.routine.Current is Coroutine wait && !wait.done)
                return;
            c.steppedInFrame = frame;
            try
            {
                c.done = !c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e.GetType().Name + ": " + e.Message + " (coroutine of " + c.owner.GetType().Name + ")");
                c.done = true;
            }
        }

        // One frame: Start, Update, coroutines, LateUpdate, then OnGUI; it lasts Time.deltaTime.
        public static void Frame()
        {
            Stopwatch clock = Stopwatch.StartNew();
            frame++;
            foreach (MonoBehaviour b in Behaviours().Where(b => !b.started))
            {
                b.started = true;
                if (Message(b, "Start") is IEnumerator routine)
                    Run(b, routine);
            }
            Send("Update");
            foreach (Coroutine c in coroutines.ToList())
                if (c.steppedInFrame != frame)
                    Step(c);
            coroutines.RemoveAll(c => c.done);
            Send("LateUpdate");
            // As in Unity, a click or a scroll is an event of its own: OnGUI sees it in a pass
            // before the Repaint pass, whose controls are the ones on the screen.
            if (Click != null || Scroll.HasValue)
            {
                Event.current = new Event { type = Scroll.HasValue ? EventType.ScrollWheel : EventType.MouseUp, delta = Scroll ?? default };
                Send("OnGUI");
                Click = null;
                Scroll = null;
            }
            Controls.Clear();
            Event.current = new Event();
            Send("OnGUI");
            KeysBefore.Clear();
            KeysBefore.UnionWith(Keys);
            Keys.Clear();
            Thread.Sleep(Math.Max(0, (int)(Time.deltaTime * 1000 - clock.ElapsedMilliseconds)));
        }

        static void Send(string message)
        {
            foreach (MonoBehaviour b in Behaviours().Where(b => b.started && b))
            {
                GUI.backgroundColor = Color.white;
                GUILayout.area = "screen";
                Message(b, message);
            }
        }

        // The screen text: the GUI of the last frame, then the scene, the level, skybox and prefs.
        public static string ScreenText()
        {
            StringBuilder s = new StringBuilder("== frame " + frame + " ==\n");
            foreach (IGrouping<string, Control> area in Controls.GroupBy(c => c.Area))
            {
                s.Append("area " + area.Key + "\n");
                foreach (IGrouping<int, Control> row in area.GroupBy(c => c.Row))
                    s.Append("  " + string.Join(" | ", row.Select(c => c.Label + (c.Color.Equals(Color.white) ? "" : " (" + c.Color + ")"))) + "\n");
            }
            foreach (GameObject g in Scene.Where(g => g.transform.parent == null))
                Dump(s, g, "");
            s.Append("level: " + Level + "\nskybox: " + RenderSettings.skybox?.name + "\nprefs: " + PlayerPrefs.Text() + "\n");
            return s.ToString();
        }

        static void Dump(StringBuilder s, GameObject g, string indent)
        {
            s.Append(indent + g.name + " " + g.transform.position + (g.tag == "Untagged" ? "" : " tag " + g.tag) + (g.activeSelf ? "" : " inactive") + "\n");
            foreach (Component c in g.components.Skip(1))
                s.Append((indent + "  - " + c.GetType().Name + " " + (c.GetType().Assembly == typeof(Engine).Assembly ? c.State()
                    : string.Join(" ", c.GetType().GetFields().Select(f => f.Name + "=" + (f.GetValue(c) ?? "null"))))).TrimEnd() + "\n");
            foreach (Transform child in g.transform.children)
                Dump(s, child.gameObject, indent + "    ");
        }
    }
}
