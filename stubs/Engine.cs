// Stand-in for the Unity engine: time, input, camera, saved preferences, application, resources and
// the components that keep what the scripts set. No renderer and no sound device: an AudioSource
// counts its plays.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float timeScale = 1f;

        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }

        public static float time { get; internal set; }

        public static float unscaledTime { get; internal set; }
    }

    public sealed class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public sealed class WaitForSecondsRealtime
    {
        internal float seconds;

        public WaitForSecondsRealtime(float time)
        {
            seconds = time;
        }
    }

    public enum KeyCode
    {
        None, Backspace, Tab, Escape, A, D, S, W, UpArrow, DownArrow, RightArrow, LeftArrow, KeypadPlus, Mouse0
    }

    public static class Input
    {
        internal static HashSet<KeyCode> held = new HashSet<KeyCode>();
        internal static Dictionary<KeyCode, int> pressedAt = new Dictionary<KeyCode, int>();

        public static Vector3 mousePosition { get; internal set; }

        public static bool GetKey(KeyCode key)
        {
            return held.Contains(key);
        }

        // True on the first frame that the key is held only.
        public static bool GetKeyDown(KeyCode key)
        {
            return held.Contains(key) && pressedAt[key] == Host.frameCount;
        }

        /// <summary>
        /// Only button 0 can report held here, as KeyCode ends at Mouse0, unlike Unity, which also
        /// reports buttons 1 and 2.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return held.Contains(KeyCode.Mouse0 + button);
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1, SolidColor = 2
    }

    // An orthographic camera on a screen of 800 x 600 pixels.
    public class Camera : Component
    {
        const float Width = 800f, Height = 600f;

        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
        public Color backgroundColor = new Color(0.19f, 0.3f, 0.47f);
        public float orthographicSize = 5f;

        public static Camera main
        {
            get { return Host.Active<Camera>().FirstOrDefault(c => c.tag == "MainCamera"); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            return ViewportToWorldPoint(new Vector3(position.x / Width, position.y / Height, position.z));
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (position.x - 0.5f) * 2f * orthographicSize * Width / Height,
                c.y + (position.y - 0.5f) * 2f * orthographicSize, c.z + position.z);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            return new Vector3((position.x - c.x) / (2f * orthographicSize * Width / Height) + 0.5f,
                (position.y - c.y) / (2f * orthographicSize) + 0.5f, position.z - c.z);
        }
    }

    // Kept in a plain text file of one key=value a line, read on every call and written on every
    // change; with no file set, the values live in memory.
    public static class PlayerPrefs
    {
        public static string file;
        static Dictionary<string, string> memory = new Dictionary<string, string>();

        static Dictionary<string, string> Read()
        {
            if (file == null)
                return memory;
            Dictionary<string, string> values = new Dictionary<string, string>();
            if (File.Exists(file))
                foreach (string line in File.ReadAllLines(file))
                {
                    int i = line.IndexOf('=');
                    if (i > 0)
                        values[line.Substring(0, i)] = line.Substring(i + 1);
                }
            return values;
        }

        public static bool HasKey(string key)
        {
            return Read().ContainsKey(key);
        }

        public static string GetString(string key)
        {
            return Read().TryGetValue(key, out string value) ? value : "";
        }

        public static void SetString(string key, string value)
        {
            Dictionary<string, string> values = Read();
            values[key] = value;
            if (file != null)
                File.WriteAllLines(file, values.Select(p => p.Key + "=" + p.Value));
        }

        /// <summary>
        /// Does nothing here, since SetString already writes the file on each change, unlike Unity,
        /// whose Save writes pending preferences to disk.
        /// </summary>
        public static void Save()
        {
        }
    }

    public static class Application
    {
        // There is no browser: the address is printed.
        public static void OpenURL(string url)
        {
            Console.WriteLine("open " + url);
        }

        public static void Quit()
        {
            Host.quit = true;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public static class Resources
    {
        public static Object Load(string path)
        {
            return Host.prefabs.TryGetValue(path, out GameObject prefab) ? prefab : null;
        }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class TrailRenderer : Component
    {
        public float time = 5f;
        public Color startColor = Color.white;
        public Color endColor = Color.white;
    }

    public class AudioSource : Component
    {
        public float pitch = 1f;
        public int plays;

        public void Play()
        {
            plays++;
        }
    }

    public class Collider2D : Component
    {
    }

    // A circle whose radius grows with the transform's scale.
    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        /// <summary>
        /// Scales by the local scale only, unlike Unity, which uses the world scale, so a parent's
        /// scale is ignored here.
        /// </summary>
        internal float WorldRadius()
        {
            return radius * Math.Max(Math.Abs(transform.localScale.x), Math.Abs(transform.localScale.y));
        }
    }
}
