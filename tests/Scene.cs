/*
 * Readies each test with a fresh temporary prefs file, time scale 1, no quit flag, a Linux
 * platform and both mixer volumes at 0. It then sends console output to Output and starts the
 * given scene; the helpers turn taps, holds and waits into game commands.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test plays a scene of the example as the player would, with settings of its own
public abstract class Scene
{
    protected readonly StringWriter Output = new StringWriter();
    protected readonly string Prefs = Path.GetTempFileName();

    protected Scene(int scene)
    {
        PlayerPrefs.Open(Prefs);
        Time.timeScale = 1;
        Host.Quitted = false;
        Application.platform = RuntimePlatform.LinuxPlayer;
        Game.Mixer.SetFloat("MusicVolume", 0);
        Game.Mixer.SetFloat("EffectsVolume", 0);
        // The game's console lines, such as sounds and "quit", land in Output for the assertions.
        Console.SetOut(Output);
        Game.Start(scene);
    }

    protected static string Screen => Game.Screen();
    protected static void Tap() => Game.Run("tap");
    protected static void Hold(float seconds) => Game.Press(KeyCode.Space, seconds);
    protected static void Wait(float seconds) => Game.Wait(seconds);
    protected static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindAnyObjectByType<T>();
}
