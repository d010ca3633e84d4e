// The start: the host's part that Unity's player and the scene files play. It builds scene 0 (main menu)
// and scene 1 (level) from the game's classes, runs frames of 1/60 s, presses the one button as standard
// input says and prints what the screen shows. Clips and art are blank placeholders: a name each.
using System.Globalization;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

public static class Game
{
    /// <summary>
    /// Every Host.Frame advances time by this step. Wait rounds seconds to a whole count of these
    /// frames, so 0.5 s is 30 frames and under half a frame runs none.
    /// </summary>
    public const float FrameTime = 1 / 60f;
    /// <summary>
    /// Kept in a static field and handed to both scenes' menus, so values set on it outlast
    /// Host.Load. SetFloat on any name but these two returns false.
    /// </summary>
    public static readonly AudioMixer Mixer = new AudioMixer("MusicVolume", "EffectsVolume");

    public static void Main()
    {
        PlayerPrefs.Open("PlayerPrefs.txt");
        Start(0);
        string line;
        while (!Host.Quitted && (line = System.Console.ReadLine()) != null)
            System.Console.WriteLine(Run(line) ? Screen() : "can't read: " + line);
    }

    public static void Start(int scene)
    {
        // The fade alpha and slider values are formatted with the current culture, so the
        // invariant culture keeps a dot as the decimal separator on any machine.
        CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
        // These are registered before loading because Host.Load builds a scene by calling its
        // entry here. So does a SceneManager.LoadScene at the end of a frame.
        Host.Scenes[0] = MainMenu;
        Host.Scenes[1] = Level;
        Host.Load(scene);
    }

    // tap, hold SECONDS, wait SECONDS, pause
    public static bool Run(string command)
    {
        string[] words = command.Split(' ', System.StringSplitOptions.RemoveEmptyEntries);
        float seconds = 0;
        // Only a second word that parses as a non-negative number makes a timed command: "hold
        // 0.5" holds Space for 30 frames, while "hold", "hold x", "hold -1" and "hold NaN" make
        // Run return false.
        bool timed = words.Length == 2 && float.TryParse(words[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds) && seconds >= 0;
        string verb = words.FirstOrDefault();
        if (verb == "tap" && words.Length == 1)
            Press(KeyCode.Space, 0.1f);
        else if (verb == "pause" && words.Length == 1)
            Press(KeyCode.Escape, 0.1f);
        else if (verb == "hold" && timed)
            Press(KeyCode.Space, seconds);
        else if (verb == "wait" && timed)
            Wait(seconds);
        else
            return false;
        return true;
    }

    /// <summary>
    /// After the hold, one more frame runs with the key up so readers see the release. A tap is 6
    /// frames down, then 1 up.
    /// </summary>
    public static void Press(KeyCode key, float seconds)
    {
        Host.Press(key, true);
        Wait(seconds);
        Host.Press(key, false);
        Wait(FrameTime);
    }

    public static void Wait(float seconds)
    {
        for (int frames = (int)System.Math.Round(seconds / FrameTime); frames > 0 && !Host.Quitted; frames--)
            Host.Frame(FrameTime);
    }

    /// <summary>
    /// Tells the scenes apart by whether a MainMenuManager is active. Host.Load drops every object
    /// of the old scene, so only the current scene's objects are found.
    /// </summary>
    public static string Screen()
    {
        var menu = Object.FindAnyObjectByType<MainMenuManager>();
        if (menu != null)
            return "menu: " + MenuText(menu);
        var player = Object.FindAnyObjectByType<PlayerCtrl>().GetComponent<Rigidbody>();
        var pause = Object.FindAnyObjectByType<PauseMenu>();
        string text = $"level: player {player.position} velocity {player.linearVelocity} fade {Field<Image>(pause, "FadeImage").color.a:0.00}";
        if (!Field<GameObject>(pause, "PauseWindow").activeSelf)
            return text;
        // GameManager sits on the same Pause object as PauseMenu. Only the first hint is checked,
        // as EnableShowMorse sets them all alike.
        bool morse = Field<GameObject[]>(pause.GetComponent<GameManager>(), "MorseHints")[0].activeSelf;
        return text + " | pause: " + MenuText(pause) + " morse hints " + (morse ? "shown" : "hidden");
    }

    // The selected item and its fill, both sliders and the language
    private static string MenuText(MonoBehaviour menu)
    {
        // SelectedID indexes Elements, and the label is the first Text in the item or its
        // children, that is the Label child made by Menu. Language 1 reads as Rus, any other value
        // as Eng.
        GameObject item = Field<GameObject[]>(menu, "Elements")[Field<int>(menu, "SelectedID")];
        return $"[{item.GetComponentInChildren<Text>().text}] fill {item.GetComponent<Image>().fillAmount:0.00} music {Field<Slider>(menu, "MusicSlider").value}"
            + $" effects {Field<Slider>(menu, "EffectsSlider").value} language {(PlayerPrefs.GetInt("Language") == 1 ? "Rus" : "Eng")}";
    }

    /// <summary>
    /// These flags find only non-public instance fields visible on the runtime type, not private
    /// fields of base classes, which Host.Set walks up to. A name not found gives null and a
    /// NullReferenceException here.
    /// </summary>
    public static T Field<T>(object target, string name)
    {
        return (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(target);
    }

    private static void MainMenu()
    {
        new GameObject("AnyInput").AddComponent<AnyInput>();
        var canvas = new GameObject("Menu");
        Menu<MainMenuManager>(canvas, canvas.transform, Fade(), "Play|Music volume|Effects volume|Eng|Rus|Exit",
            "Играть|Громкость музыки|Громкость эффектов|Eng|Rus|Выход");
    }

    private static void Level()
    {
        new GameObject("AnyInput").AddComponent<AnyInput>();
        Image fade = Fade();

        var player = new GameObject("Player") { tag = "Player" };
        // With the default unit box, the player spans y 0 to 1 and rests on the ground's top at y
        // 0. Overlap needs strict overlap, so the touching faces cause no push.
        player.transform.position = new Vector3(0, 0.5f, 0);
        // Damping 1 scales velocity by 1 - 1/60 each frame, before the body moves.
        player.AddComponent<Rigidbody>().linearDamping = 1;
        player.AddComponent<BoxCollider>();
        player.AddComponent<Animator>();
        var voice = player.AddComponent<AudioSource>();
        Host.Set(player.AddComponent<PlayerCtrl>(), ("height", 0.6f), ("MainDirection", new Vector3(0, 1, 1)),
            ("TurnParticle", Host.Prefab("TurnParticle")), ("LongHopParticle", Host.Prefab("LongHopParticle")));
        Host.Set(player.AddComponent<PlayerFailCheck>(), ("FadeImage", fade), ("YLevelToRespawn", -10f));
        GameObject path = Child("Trajectory", player.transform);
        path.AddComponent<LineRenderer>();
        GameObject dot = Host.Prefab("Dot");
        dot.AddComponent<SpriteRenderer>();
        Host.Set(path.AddComponent<TrajectoryPredictor>(), ("DotPrefab", dot));

        var sounds = new GameObject("SoundManager");
        sounds.AddComponent<AudioSource>().clip = Clip("Music");
        var soundManager = Host.Set(sounds.AddComponent<SoundManager>(), ("PlayerSound", voice));
        // Each word names both a SoundManager field and its clip, so Host.Set finds the field by
        // that name.
        foreach (string clip in "SpringBoing HarderSpringBoing WindingSpring BouncyBoing TreeBoing Poping".Split(' '))
            Host.Set(soundManager, (clip, Clip(clip)));

        var pause = new GameObject("Pause");
        GameObject window = Child("PauseWindow", pause.transform);
        // The window starts hidden, and the menu items and sliders under it are inactive in
        // hierarchy with it.
        window.SetActive(false);
        var hints = new GameObject("MorseHints");
        hints.SetActive(false);
        Host.Set(pause.AddComponent<GameManager>(), ("MorseHints", new[] { hints }));
        var menu = Menu<PauseMenu>(pause, window.transform, fade, "Resume|Show Morse|Music volume|Effects volume|Eng|Rus|Exit",
            "Продолжить|Показать морзянку|Громкость музыки|Громкость эффектов|Eng|Rus|Выход");
        Host.Set(menu, ("PauseWindow", window));
        Child("Toggle", Field<GameObject[]>(menu, "Elements")[1].transform).AddComponent<Toggle>();

        new GameObject("Camera").AddComponent<CameraCtrl>();

        Box("Ground", new Vector3(0, -0.5f, 30), new Vector3(6, 1, 66), false);
        int[] legs = { 1, 2, -1, -2 };
        // Legs 1, 2, -1 and -2 get pads centred at z 10, 20, 30 and 40, each 6 long, over ground
        // that runs z -3 to 63. A pad spans y 0 to 0.1, so the standing player (y 0 to 1) overlaps
        // it.
        for (int i = 0; i < legs.Length; i++)
            Host.Set(Pad("Tutorial " + legs[i], 10 + 10 * i, 6).AddComponent<TutorialZone>(), ("Leg", legs[i]));
        GameObject checkpoint = Box("Checkpoint", new Vector3(0, 0.5f, 50), new Vector3(6, 0.1f, 4));
        checkpoint.tag = "Checkpoint";
        // The transform sits at standing height y 0.5, while the box, shifted down by -0.45, spans
        // y 0 to 0.1 like a pad.
        checkpoint.GetComponent<BoxCollider>().center = new Vector3(0, -0.45f, 0);
        Obstacle<Obstalce>(Box("Bush", new Vector3(0, 0.5f, 55), new Vector3(6, 1, 1)));
        Obstacle<MudObstacle>(Pad("Mud", 59, 1));
    }

    // A menu as both scenes have it: items with an Image, an Animator and a label in two languages, the sliders and the sounds
    private static T Menu<T>(GameObject owner, Transform window, Image fade, string english, string russian) where T : MonoBehaviour, new()
    {
        owner.AddComponent<AudioSource>();
        // English names also name the item objects. The Russian list needs at least as many
        // entries, since ChangeLanguageManager indexes both lists by label.
        string[] names = english.Split('|');
        var items = new GameObject[names.Length];
        for (int i = 0; i < items.Length; i++)
        {
            items[i] = Child(names[i], window);
            // An Image starts full, so each item's fill is cleared to 0.
            items[i].AddComponent<Image>().fillAmount = 0;
            items[i].AddComponent<Animator>();
            Child("Label", items[i].transform).AddComponent<Text>();
        }
        Host.Set(owner.AddComponent<ChangeLanguageManager>(), ("Labels", items.Select(i => i.GetComponentInChildren<Text>()).ToArray()),
            ("English", names), ("Russian", russian.Split('|')));
        return Host.Set(owner.AddComponent<T>(), ("SelectSFX", Clip("Select")), ("ChooseSFX", Clip("Choose")), ("CancelSFX", Clip("Cancel")),
            ("MusicSlider", Slider(window)), ("EffectsSlider", Slider(window)), ("AudioMixer", Mixer), ("Elements", items), ("FadeImage", fade));
    }

    private static GameObject Child(string name, Transform parent)
    {
        var child = new GameObject(name);
        child.transform.parent = parent;
        return child;
    }

    private static Slider Slider(Transform window)
    {
        var slider = Child("Slider", window).AddComponent<Slider>();
        slider.minValue = -10;
        slider.maxValue = 0;
        return slider;
    }

    private static Image Fade()
    {
        var fade = new GameObject("Fade").AddComponent<Image>();
        fade.color = new Color(0, 0, 0, 0);
        return fade;
    }

    private static AudioClip Clip(string name) => new AudioClip { name = name };

    private static GameObject Box(string name, Vector3 position, Vector3 size, bool isTrigger = true)
    {
        var box = new GameObject(name);
        box.transform.position = position;
        var collider = box.AddComponent<BoxCollider>();
        collider.size = size;
        collider.isTrigger = isTrigger;
        return box;
    }

    // A thin trigger on the ground, touched by the player standing on it
    private static GameObject Pad(string name, float z, float length) => Box(name, new Vector3(0, 0.05f, z), new Vector3(6, 0.1f, length));

    private static void Obstacle<T>(GameObject box) where T : Obstalce, new()
    {
        // The clip and the effect prefab are both named after the box, for example "Mud" and "Mud
        // effect". Host.Set finds effect even when it is declared on the Obstalce base class.
        box.AddComponent<AudioSource>().clip = Clip(box.name);
        Host.Set(box.AddComponent<T>(), ("effect", Host.Prefab(box.name + " effect")));
    }
}
