// Stand-in for Unity's player loop, Time and immediate-mode GUI labels (no rendering).
//
// Host-facing API (a host program plays the Unity player's part; these are the only members made
// for it, everything else is Unity's own API):
//   PlayerLoop.RunFrame(float deltaTime)            one frame: pending scene load, Start (creation order,
//                                                   only active and enabled), UI pointer/keyboard
//                                                   events, Update, coroutines, LateUpdate, OnGUI,
//                                                   end-of-frame coroutines, then the deferred Destroys.
//   PlayerLoop.SetKey(KeyCode key, bool down)       key state; Backspace/Return also type '\b'/'\n'.
//   PlayerLoop.SetMouseButton(int button, bool down)
//   PlayerLoop.SetMousePosition(float x, float y)   screen pixels, origin bottom-left.
//   PlayerLoop.Scroll(float delta)                  this frame's "Mouse ScrollWheel" value.
//   PlayerLoop.AllGameObjects                       live scene objects, in creation order.
//   PlayerLoop.GuiLabels                            (rect, text) of the GUI.Label calls of the last frame.
//   PlayerLoop.GetScreenRect(RectTransform rt)      screen rectangle of a UI element.
//   Resources.Register(string path, params Object[] assets)               what Resources.Load returns
//   SceneManager.SceneBuilder = (string sceneName) => { ... }             builds a loaded scene
//   PlayerPrefs.FilePath      (else $UNITY_PLAYERPREFS, else ~/.unity-playerprefs.json)
//   Application.dataPath      (else $UNITY_DATA_PATH, else the current folder)
// Unity behaviours the host should know: a root Canvas that is not WorldSpace covers the screen (UI
// world coordinates are screen pixels); a WorldSpace canvas is hit by the EventSystem only with a
// GraphicRaycaster; Camera defaults to orthographic; objects registered with Resources.Register
// become prefabs (out of the scene); Awake/OnEnable of a scene's objects run after SceneBuilder returns.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        internal static int s_SuspendActivation;
        private static readonly List<(Object obj, float time)> s_DestroyQueue = new List<(Object, float)>();
        internal static List<(Rect rect, string text)> s_GuiLabels = new List<(Rect, string)>();
        private static List<(Rect rect, string text)> s_LastGuiLabels = new List<(Rect, string)>();

        public static IReadOnlyList<(Rect rect, string text)> GuiLabels => s_LastGuiLabels;

        public static GameObject[] AllGameObjects => s_Objects.FindAll(go => !go.m_Destroyed).ToArray();

        public static void SetKey(KeyCode key, bool down) => Input.SetKey(key, down);

        public static void SetMouseButton(int button, bool down) => Input.SetKey(KeyCode.Mouse0 + button, down);

        public static void SetMousePosition(float x, float y) => Input.s_MousePosition = new Vector3(x, y, 0);

        public static void Scroll(float delta) => Input.s_Scroll += delta;

        public static Rect GetScreenRect(RectTransform rt)
        {
            Vector2[] c = new Vector2[4];
            if (!EventSystem.ScreenCorners(rt, c))
                return Rect.zero;
            Vector2 min = Vector2.Min(Vector2.Min(c[0], c[1]), Vector2.Min(c[2], c[3]));
            Vector2 max = Vector2.Max(Vector2.Max(c[0], c[1]), Vector2.Max(c[2], c[3]));
            return new Rect(min, max - min);
        }

        public static void RunFrame(float deltaTime)
        {
            Time.Advance(deltaTime);
            SceneManagement.SceneManager.ProcessPendingLoad();

            MonoBehaviour[] behaviours = s_Behaviours.ToArray();
            foreach (MonoBehaviour mb in behaviours)
            {
                if (!mb.m_Started && mb.m_Awoken && mb.isActiveAndEnabled)
                {
                    mb.m_Started = true;
                    mb.Send(Messages.Kind.Start);
                }
            }

            Call(EventSystem.ProcessFrame);
            SendAll(Messages.Kind.Update);
            ResumeCoroutines(false);
            SendAll(Messages.Kind.LateUpdate);
            s_GuiLabels = new List<(Rect, string)>();
            SendAll(Messages.Kind.OnGUI);
            s_LastGuiLabels = s_GuiLabels;
            ResumeCoroutines(true);
            ProcessDestroyQueue();

            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
            s_Coroutines.RemoveAll(c => c.m_Done);
            Input.EndFrame();
        }

        private static void SendAll(Messages.Kind kind)
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.MessageTable.Get(kind) != null && mb.m_Started && mb.isActiveAndEnabled)
                    mb.Send(kind);
            }
        }

        private static void ResumeCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToArray())
            {
                if (c.m_Done)
                    continue;
                if (Object.IsNull(c.m_Owner) || !c.m_Owner.m_GameObject.activeInHierarchy)
                    c.m_Done = true;
                else if (c.Ready(endOfFrame))
                    c.Step();
            }
        }

        /// <summary>Runs a callback; an exception is logged and the loop goes on, as in Unity.</summary>
        internal static void Call(Action action)
        {
            try
            {
                action();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static void ScheduleDestroy(Object obj, float delay) => s_DestroyQueue.Add((obj, Time.time + delay));

        private static void ProcessDestroyQueue()
        {
            for (int round = 0; round < 100 && s_DestroyQueue.Count > 0; round++)
            {
                List<(Object obj, float time)> due = s_DestroyQueue.FindAll(d => d.time <= Time.time);
                if (due.Count == 0)
                    break;
                s_DestroyQueue.RemoveAll(d => d.time <= Time.time);
                foreach ((Object obj, float _) in due)
                    DestroyNow(obj);
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj))
                return;
            switch (obj)
            {
                case GameObject go:
                    go.transform.m_Parent?.m_Children.Remove(go.transform);
                    DestroyTree(go);
                    break;
                case Transform _:
                    Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
                    break;
                case Component c:
                    c.Kill();
                    c.m_GameObject.m_Components.Remove(c);
                    break;
                default:
                    obj.m_Destroyed = true;
                    break;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            if (go.m_Destroyed)
                return;
            foreach (Transform child in go.transform.m_Children.ToArray())
                DestroyTree(child.m_GameObject);
            foreach (Component c in go.m_Components.ToArray())
                c.Kill();
            go.m_Destroyed = true;
        }

        /// <summary>Destroys every scene object (for a scene load).</summary>
        internal static void DestroyScene()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.m_Parent is null)
                    DestroyNow(go);
            }
            s_Objects.RemoveAll(go => go.m_Destroyed);
            s_Behaviours.RemoveAll(mb => mb.m_Destroyed);
        }

        /// <summary>Awake/OnEnable for every scene object, once activation is no longer suspended.</summary>
        internal static void ActivateAll()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.transform.m_Parent is null)
                    GameObject.RefreshActivation(go);
            }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float time { get; private set; }
        public static float unscaledTime { get; private set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            dt = Math.Max(0f, dt);
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            deltaTime = Math.Min(dt, 1f / 3f) * timeScale;
            time += deltaTime;
        }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; } = Color.black;
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; } = new GUIStyleState();
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
    }

    /// <summary>Immediate-mode GUI: labels drawn in OnGUI are kept for the host to print.</summary>
    public static class GUI
    {
        public static void Label(Rect position, string text) => PlayerLoop.s_GuiLabels.Add((position, text));

        public static void Label(Rect position, string text, GUIStyle style) => Label(position, text);
    }
}
