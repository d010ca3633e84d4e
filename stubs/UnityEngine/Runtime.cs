// Stand-in for Unity, not Unity: time, input, saved settings, the application, sound, animation,
// renderers and attributes, with only the members that the game's scripts call. Nothing is drawn;
// a sound played and the quit are written as a line to standard output.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Static clock values for scripts to read; the setters are internal, so only code in this
    /// assembly advances them.
    /// </summary>
    public static class Time
    {
        public static float timeScale = 1;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float realtimeSinceStartup { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public enum KeyCode { Space, Escape }

    // The keys that the host holds down
    public static class Input
    {
        internal static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        public static bool anyKey => held.Count > 0;
        public static bool GetKey(KeyCode key) => held.Contains(key);
    }

    // Kept in a file on Save, so that the next run reads them
    public static class PlayerPrefs
    {
        private static string file;
        private static Dictionary<string, string> prefs;

        // For the host: where the settings are kept; reads them
        public static void Open(string path)
        {
            file = path;
            prefs = File.Exists(path) ? File.ReadAllLines(path).Select(l => l.Split('=')).ToDictionary(p => p[0], p => p[1]) : new Dictionary<string, string>();
        }

        /// <summary>
        /// Until Open has run, prefs is null and every call here throws, unlike Unity, whose
        /// PlayerPrefs needs no setup.
        /// </summary>
        public static bool HasKey(string key) => prefs.ContainsKey(key);
        public static float GetFloat(string key, float defaultValue = 0) => prefs.TryGetValue(key, out string v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static int GetInt(string key, int defaultValue = 0) => prefs.TryGetValue(key, out string v) ? int.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetFloat(string key, float value) => prefs[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetInt(string key, int value) => prefs[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void Save() => File.WriteAllLines(file, prefs.Select(p => p.Key + "=" + p.Value));
    }

    public enum RuntimePlatform { LinuxPlayer, WebGLPlayer }

    public static class Application
    {
        public static RuntimePlatform platform = RuntimePlatform.LinuxPlayer;

        public static void Quit()
        {
            Console.WriteLine("quit");
            Host.Quitted = true;
        }
    }

    public static class Debug
    {
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
    }

    // A name, no sound data
    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float pitch = 1;

        public void PlayOneShot(AudioClip clip)
        {
            if (enabled)
                Console.WriteLine(FormattableString.Invariant($"sound {clip.name} pitch {pitch:0.00}"));
        }

        /// <summary>
        /// Play only prints as PlayOneShot does and Pause does nothing, whereas Unity's Play starts
        /// the clip so that Pause can halt it.
        /// </summary>
        public void Play() => PlayOneShot(clip);
        public void Pause() { }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> parameters = new Dictionary<string, bool>();
        public void SetBool(string name, bool value) => parameters[name] = value;
        /// <summary>
        /// A trigger stays true until SetBool clears it, unlike Unity, which resets it when a
        /// transition uses it.
        /// </summary>
        public void SetTrigger(string name) => parameters[name] = true;
        public bool GetBool(string name) => parameters.TryGetValue(name, out bool value) && value;
    }

    public class LineRenderer : Component
    {
        public bool useWorldSpace;
        public int positionCount;
        public void SetPositions(Vector3[] positions) { }
    }

    public class SpriteRenderer : Component
    {
        public Color color = Color.white;
    }

    public class ScriptableObject : Object { }
    public class Texture2D : Object { }

    public class SerializeFieldAttribute : Attribute { }
    public class ExecuteInEditModeAttribute : Attribute { }

    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    public class TextAreaAttribute : Attribute
    {
        public TextAreaAttribute(int minLines, int maxLines) { }
    }
}
