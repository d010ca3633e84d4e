// Stand-in for Unity, not Unity: the UI, the audio mixer and the scene manager, with only the members
// that the game's scripts call.
using System;
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Color color = Color.white;
        private float fill = 1;
        public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
    }

    public class Slider : Behaviour
    {
        public float minValue, maxValue = 1;
        private float current;
        public float value { get => current; set => current = Math.Clamp(value, minValue, maxValue); }
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }

    public class Text : Behaviour
    {
        public string text;
    }
}

namespace UnityEngine.Audio
{
    // An asset: one mixer serves every scene
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> parameters = new Dictionary<string, float>();

        public AudioMixer(params string[] exposed)
        {
            foreach (string name in exposed)
                parameters[name] = 0;
        }

        public bool SetFloat(string name, float value)
        {
            if (!parameters.ContainsKey(name))
                return false;
            parameters[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => parameters.TryGetValue(name, out value);
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        // at the end of the frame
        public static void LoadScene(int sceneBuildIndex) => Host.sceneToLoad = sceneBuildIndex;
    }
}
