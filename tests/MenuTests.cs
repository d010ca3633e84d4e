/*
 * Plays the main menu scene (index 0) through taps and holds, and checks the selection, choosing,
 * loading the level, the volume sliders, the language, saved settings, exit and the rich-text
 * maker. Item reads the menu's Elements array by field name; index 0 is the Play item. Saved
 * settings are checked in the Prefs file that the base class opened.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MenuTests : Scene
{
    public MenuTests() : base(0) { }

    private static GameObject Item(int id) => Game.Field<GameObject[]>(Find<MainMenuManager>(), "Elements")[id];

    [Fact]
    public void ATapMovesTheSelectionWhichPulsesAndWraps()
    {
        // One tap selects Music volume. After 0.25 s the old item is back at scale 1 while the new
        // one pulses, and six taps in all bring the selection back to Play.
        Tap();
        Assert.Contains("[Music volume]", Screen);
        Assert.Contains("sound Select", Output.ToString());
        Wait(0.25f);
        Assert.Equal(1, Item(0).transform.localScale.x);
        Assert.NotEqual(1, Item(1).transform.localScale.x);
        for (int i = 0; i < 5; i++)
            Tap();
        Assert.Contains("[Play]", Screen);
    }

    [Fact]
    public void AHoldChoosesAndOneLetGoEarlyEmptiesTheFill()
    {
        // A 0.6 s hold only part-fills the item. Letting go early drains it to 0 within 0.3 s with
        // no sound, and only a full 1 s hold chooses.
        Hold(0.6f);
        Assert.InRange(Item(0).GetComponent<Image>().fillAmount, 0.01f, 0.99f);
        Wait(0.3f);
        Assert.Contains("[Play] fill 0.00", Screen);
        Assert.DoesNotContain("sound", Output.ToString());
        Hold(1);
        Assert.Contains("sound Choose", Output.ToString());
        Assert.True(Item(0).GetComponent<Animator>().GetBool("Choose"));
    }

    [Fact]
    public void PlayFadesToBlackThenLoadsTheLevel()
    {
        // Partway through the fade, alpha lies between 0.1 and 0.99; a second later the level's
        // player exists.
        Hold(1);
        Wait(1);
        Assert.InRange(Game.Field<Image>(Find<MainMenuManager>(), "FadeImage").color.a, 0.1f, 0.99f);
        Wait(1);
        Assert.NotNull(Find<PlayerCtrl>());
    }

    [Fact]
    public void VolumeTapsLowerTheSliderAndAHoldLeavesAndSavesIt()
    {
        // Choosing the music item enlarges it to scale 2 or more, and a tap then lowers
        // MusicVolume from 0 to -1. A hold leaves with Cancel and writes the value to the prefs
        // file.
        Tap();
        Hold(1);
        Wait(0.6f);
        Assert.True(Item(1).transform.localScale.x >= 2);
        Tap();
        Game.Mixer.GetFloat("MusicVolume", out float volume);
        Assert.Equal(-1, volume);
        Assert.Contains("music -1", Screen);
        Hold(1);
        Wait(0.6f);
        Assert.Contains("sound Cancel", Output.ToString());
        Assert.Contains("MusicVolume=-1", File.ReadAllText(Prefs));
    }

    [Fact]
    public void AtItsMinimumATapWrapsTheSliderToItsMaximum()
    {
        Tap();
        Tap();
        Hold(1);
        Wait(0.6f);
        // The slider is set directly through its clamped setter, so the next tap starts from the
        // bottom and wraps to 0.
        Game.Field<Slider>(Find<MainMenuManager>(), "EffectsSlider").value = -10;
        Tap();
        Assert.Contains("effects 0", Screen);
    }

    [Fact]
    public void TheLanguageChosenHoldsInTheLevel()
    {
        // Four taps reach the language item. Choosing it changes the Play label to Russian and
        // saves Language=1, and the level loaded next shows its pause menu in Russian too.
        for (int i = 0; i < 4; i++)
            Tap();
        Hold(1);
        Wait(0.6f);
        Assert.Equal("Играть", Item(0).GetComponentInChildren<Text>().text);
        Assert.Contains("Language=1", File.ReadAllText(Prefs));
        Host.Load(1);
        Game.Run("pause");
        Assert.Contains("[Продолжить]", Screen);
    }

    [Fact]
    public void TheFirstRunSavesZeroVolumesAndTheNextReadsTheSavedSettings()
    {
        // The first frame writes zero volumes. After the file is rewritten and reopened, a fresh
        // start shows -3, -4 and Russian.
        Wait(Game.FrameTime);
        Assert.Contains("EffectsVolume=0", File.ReadAllText(Prefs));
        File.WriteAllText(Prefs, "MusicVolume=-3\nEffectsVolume=-4\nLanguage=1");
        PlayerPrefs.Open(Prefs);
        Game.Start(0);
        Wait(Game.FrameTime);
        Assert.Contains("[Играть] fill 0.00 music -3 effects -4 language Rus", Screen);
    }

    [Fact]
    public void ExitFadesToBlackThenQuits()
    {
        // Five taps select Exit; after the 2 s fade the host is marked as quitted and "quit" is
        // written.
        for (int i = 0; i < 5; i++)
            Tap();
        Hold(1);
        Wait(2);
        Assert.True(Host.Quitted);
        Assert.Contains("quit", Output.ToString());
    }

    [Fact]
    public void AWebBuildHasNoExit()
    {
        // On WebGL the Exit object is inactive, so five taps wrap round to Play.
        Application.platform = RuntimePlatform.WebGLPlayer;
        for (int i = 0; i < 5; i++)
            Tap();
        Assert.Contains("[Play]", Screen);
        Assert.False(Host.Objects.Single(o => o.name == "Exit").activeSelf);
    }

    [Fact]
    public void StyliishTextMakerTurnsTheTextIntoRichText()
    {
        // Host.Set assigns the named fields. One frame later, Result wraps the text in color,
        // size, italic and bold tags, outermost first.
        var maker = Host.Set(new GameObject("Title").AddComponent<StyliishTextMaker>(), ("MainText", "Hop"), ("Bold", true),
            ("Italic", true), ("Size", 20), ("TextColor", new Color(1, 0, 0)), ("MakeIT", true));
        Wait(Game.FrameTime);
        Assert.Equal("<color=#FF0000><size=20><i><b>Hop</b></i></size></color>", Game.Field<string>(maker, "Result"));
    }
}
