/*
 * Drives the level scene (build index 1) through taps, holds and waits, and checks the fade-in,
 * pausing, the pause menu, hops and their predicted path, tutorial legs, slow-motion aiming,
 * checkpoints, the camera, obstacles and locking. The constructor lets one frame pass, then keeps
 * the player, its Rigidbody and the TrajectoryPredictor for every test. The private properties
 * read fields of PauseMenu and TrajectoryPredictor by name through Game.Field, so they depend on
 * the names FadeImage, AllDots and currentTrajectory. Output collects the lines the game writes,
 * such as "sound Name", and some tests clear it just before the step they check.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class LevelTests : Scene
{
    private readonly PlayerCtrl player;
    private readonly Rigidbody body;
    private readonly TrajectoryPredictor path;

    public LevelTests() : base(1)
    {
        // One frame runs first, so the lookups below happen after the scene has started.
        Wait(Game.FrameTime);
        player = Find<PlayerCtrl>();
        body = player.GetComponent<Rigidbody>();
        path = Find<TrajectoryPredictor>();
    }

    private static Image Fade => Game.Field<Image>(Find<PauseMenu>(), "FadeImage");
    private static Vector3 Camera => Find<CameraCtrl>().transform.position;
    private List<GameObject> Dots => Game.Field<List<GameObject>>(path, "AllDots");
    private Vector3[] Points => Game.Field<Vector3[]>(path, "currentTrajectory");

    // Stands the player on the ground at z
    private void StandAt(float z)
    {
        // The velocity is zeroed so the body stays where it was put, and the 0.2 s wait lets it
        // settle and lets any zone at that z react.
        body.position = new Vector3(0, 0.5f, z);
        body.linearVelocity = Vector3.zero;
        Wait(0.2f);
    }

    [Fact]
    public void TheLevelFadesInFromBlack()
    {
        // The fade starts fully opaque and must be clear by 11.5 s.
        Assert.Equal(1, Fade.color.a);
        Wait(11.5f);
        Assert.True(Fade.color.a <= 0);
    }

    [Fact]
    public void PauseStopsTheGameAndResumeGoesOn()
    {
        // The tap starts a hop, so the body is moving when the pause comes; an unchanged position
        // over a second then shows that time has stopped.
        Tap();
        Game.Run("pause");
        Vector3 paused = body.position;
        Wait(1);
        Assert.Equal(paused, body.position);
        Assert.Equal(0, Time.timeScale);
        Assert.False(player.GetComponent<AudioSource>().enabled);
        Assert.Contains("pause: [Resume]", Screen);
        // A 1 s hold chooses the selected Resume item, and the 0.6 s wait lets the menu close.
        Hold(1);
        Wait(0.6f);
        Assert.DoesNotContain("pause:", Screen);
        Assert.True(player.GetComponent<AudioSource>().enabled);
        Assert.Contains("sound Music", Output.ToString());
        // The body moves again within 0.1 s, so time runs again.
        Wait(0.1f);
        Assert.NotEqual(paused, body.position);
    }

    [Fact]
    public void ThePauseMenuShowsMorseHintsSetsVolumeAndLanguageAndExits()
    {
        Game.Run("pause");
        Tap();
        Hold(1);
        Wait(0.6f);
        // After a tap and a 1 s hold on the second item, its toggle shows the morse hints as on.
        Assert.Contains("[Show Morse] fill 0.00 music 0 effects 0 language Eng morse hints shown", Screen);
        Assert.True(Game.Field<GameObject[]>(Find<PauseMenu>(), "Elements")[1].GetComponentInChildren<Toggle>().isOn);
        // Each string is run as a game command: taps move the selection or change a value, "hold
        // 1" chooses, and "wait 0.6" lets the choice finish. The sequence ends with the music at
        // -1 and Russian chosen.
        foreach (string command in "tap|hold 1|wait 0.6|tap|hold 1|wait 0.6|tap|tap|tap|hold 1|wait 0.6".Split('|'))
            Game.Run(command);
        Assert.Contains("[Rus] fill 0.00 music -1 effects 0 language Rus", Screen);
        // The next tap moves on to the exit item; choosing it brings the main menu up within 1.5
        // s.
        Tap();
        Hold(1);
        Wait(1.5f);
        Assert.NotNull(Find<MainMenuManager>());
    }

    [Fact]
    public void AHopOnTheGroundDrawsThePredictedPath()
    {
        // A hop from standing sets the "hop" animator flag, plays SpringBoing and moves the body
        // up and forward. The first dot sits at the start, and the last is more than 2 ahead.
        Tap();
        Assert.True(player.GetComponent<Animator>().GetBool("hop"));
        Assert.Contains("sound SpringBoing", Output.ToString());
        Assert.True(body.linearVelocity.y > 0 && body.linearVelocity.z > 0);
        Assert.Equal(new Vector3(0, 0.5f, 0), Dots[0].transform.position);
        Assert.True(Dots[Points.Length - 1].transform.position.z > 2);
    }

    [Theory]
    [InlineData(-1, 0, "WindingSpring")]
    [InlineData(-1, 21, "HarderSpringBoing")]
    [InlineData(-1, 60, "SpringBoing")]
    [InlineData(2, 0, null)]
    [InlineData(2, 21, "HarderSpringBoing")]
    [InlineData(1, 21, null)]
    [InlineData(1, 60, "SpringBoing")]
    [InlineData(0, 60, null)]
    public void MidAirMovesGoByWhereThePlayerIsOnThePathAndTheLeg(int leg, float percent, string sound)
    {
        // Hops with one frame of Space, then waits frame by frame until the point one unit below
        // the body is at least `percent` along the path, and taps in mid-air. For example, on leg
        // 2 a tap at 0 writes nothing, but at 21 it plays HarderSpringBoing.
        player.TutorialNextLeg(leg);
        Host.Press(KeyCode.Space, true);
        Wait(Game.FrameTime);
        Host.Press(KeyCode.Space, false);
        do Wait(Game.FrameTime);
        while (path.CheckTrajectoryPosition(body.position + Vector3.down) < percent);
        // Earlier sounds are cleared so that only the mid-air tap's output is checked.
        Output.GetStringBuilder().Clear();
        Tap();
        // The space after the name stops a longer sound name that begins with it from matching.
        if (sound == null)
            Assert.Empty(Output.ToString());
        else
            Assert.StartsWith("sound " + sound + " ", Output.ToString());
    }

    [Fact]
    public void TutorialZonesMoveThePlayerThroughTheLegsAndColourTheDots()
    {
        // Standing at z 10, 20 and 30 enters tutorial zones that recolour one more dot each time
        // (WWW, WWG, WYG, OYG), and at z 40 the tutorial ends.
        Assert.Equal("WWW", HopColours());
        StandAt(10);
        Assert.Equal("WWG", HopColours());
        StandAt(20);
        Assert.Equal("WYG", HopColours());
        StandAt(30);
        Assert.Equal("OYG", HopColours());
        StandAt(40);
        Assert.False(player.inTutorial);
    }

    // Hops, and gives the colours of the first, the middle and the last dot of the path
    private string HopColours()
    {
        // The hop is made first, so Points and Dots hold the new path.
        Tap();
        int[] dots = { 0, Points.Length / 2, Points.Length - 1 };
        // The colour is read by thresholds in order. Red above 0.99 gives W; red below 0.5 gives
        // G; otherwise green above 0.95 gives Y, and anything else gives O. For example, red 0.8
        // with green 0.5 gives O.
        return string.Concat(dots.Select(i => Dots[i].GetComponent<SpriteRenderer>().color).Select(c => c.r > 0.99f ? 'W' : c.r < 0.5f ? 'G' : c.g > 0.95f ? 'Y' : 'O'));
    }

    [Fact]
    public void AfterTheTutorialAHoldSlowsTimeSwingsThePathAndLaunches()
    {
        // While the tutorial runs, a 0.6 s hold leaves time at normal speed; after StandAt(40)
        // ends the tutorial, the same hold slows time to 0.1.
        Host.Press(KeyCode.Space, true);
        Wait(0.6f);
        Assert.Equal(1, Time.timeScale);
        Host.Press(KeyCode.Space, false);
        StandAt(40);
        Host.Press(KeyCode.Space, true);
        Wait(0.6f);
        Assert.Equal(0.1f, Time.timeScale);
        // The last predicted point changes while Space is held, so the aim swings.
        Vector3 aimed = Points.Last();
        Wait(0.3f);
        Assert.NotEqual(aimed, Points.Last());
        float speed = body.linearVelocity.magnitude;
        // Letting go launches: within two frames time is back at 1, and the speed has grown by
        // more than 3.
        Host.Press(KeyCode.Space, false);
        Wait(2 * Game.FrameTime);
        Assert.Equal(1, Time.timeScale);
        Assert.True(body.linearVelocity.magnitude > speed + 3);
    }

    [Fact]
    public void ThePathStopsAtTheGroundPutsAwayUnusedDotsAndFades()
    {
        // With leg -1, a hop's path ends in fewer than 50 points once it goes below y 0. A second
        // tap in mid-air gives a shorter path, and the dot at the old last index is moved to
        // Vector3.zero. After 3.1 s the first dot has faded to alpha 0.
        player.TutorialNextLeg(-1);
        Tap();
        int hop = Points.Length;
        Assert.True(hop < 50 && Points.Last().y < 0);
        Tap();
        Assert.True(Points.Length < hop);
        Assert.Equal(Vector3.zero, Dots[hop - 1].transform.position);
        Wait(3.1f);
        Assert.True(Dots[0].GetComponent<SpriteRenderer>().color.a <= 0);
    }

    [Fact]
    public void AFallReturnsToTheLastCheckpointPassed()
    {
        // Waits out the fade-in, passes the checkpoint at z 50, and falls from z 66. Once y is
        // below -10, the camera holds still and the screen starts fading. About 0.3 s later the
        // body is back at the checkpoint and the fade is clear.
        Wait(11.5f);
        StandAt(50);
        StandAt(66);
        do Wait(Game.FrameTime);
        while (body.position.y > -10);
        Vector3 fall = Camera;
        Wait(0.05f);
        Assert.Equal(fall, Camera);
        Assert.True(body.position.y < -10.2f && Fade.color.a > 0.4f);
        Wait(0.3f);
        Assert.Equal(new Vector3(0, 0.5f, 50), body.position);
        // (-10, 3, 0) is CameraCtrl's default Offset.
        Assert.Equal(body.position + new Vector3(-10, 3, 0), Camera);
        Assert.True(Fade.color.a <= 0);
    }

    [Fact]
    public void TheCameraFollowsThePlayer()
    {
        // With no target point set, LateUpdate places the camera at the player plus the offset.
        Tap();
        Assert.Equal(body.position + new Vector3(-10, 3, 0), Camera);
    }

    [Fact]
    public void ObstaclesSoundAndShowTheirEffectAndMudSlowsAndSendsBack()
    {
        // z 54.2 sets off the Bush obstacle, whose effect object is gone within 2 s. Moving
        // forward at 4 from z 59 enters mud, which cuts forward speed below 0.4 within a frame and
        // sends the body back below z 1 within 0.5 s.
        StandAt(54.2f);
        Assert.Contains("sound Bush", Output.ToString());
        Assert.Contains(Host.Objects, o => o.name == "Bush effect(Clone)");
        Wait(2);
        Assert.DoesNotContain(Host.Objects, o => o.name == "Bush effect(Clone)");
        body.position = new Vector3(0, 0.5f, 59);
        body.linearVelocity = new Vector3(0, 0, 4);
        Wait(Game.FrameTime);
        Assert.Contains("sound Mud", Output.ToString());
        Assert.True(body.linearVelocity.z < 0.4f);
        Wait(0.5f);
        Assert.True(body.position.z < 1);
    }

    [Fact]
    public void TheLevelsObjectsPlayPickTreeAndMushroomSounds()
    {
        // The SoundManager is called directly with a new AudioSource. The pattern checks the order
        // of the sounds and lets the mushroom's pitch vary in its first decimal from 0 to 5.
        var sounds = Find<SoundManager>();
        var source = new GameObject("Tree").AddComponent<AudioSource>();
        sounds.PlayerPick();
        sounds.BoingTree(source);
        sounds.BouncyMushroom(source);
        Assert.Matches("sound Poping pitch 1.00\nsound TreeBoing pitch 1.00\nsound BouncyBoing pitch 1.[0-5]", Output.ToString());
    }

    [Fact]
    public void ALockedPlayerStopsAndTakesNoHopOrAim()
    {
        // Locking mid-hop zeroes the velocity, and later taps write nothing; after UnLockPlayer a
        // tap hops again. Locking while aiming in slow motion gives time scale 1 on release and no
        // forward speed.
        Tap();
        player.LockPlayer(Vector3.zero);
        Assert.Equal(Vector3.zero, body.linearVelocity);
        Wait(1);
        Output.GetStringBuilder().Clear();
        Tap();
        Assert.Empty(Output.ToString());
        player.UnLockPlayer();
        Tap();
        Assert.Contains("sound SpringBoing", Output.ToString());
        StandAt(40);
        Host.Press(KeyCode.Space, true);
        Wait(0.6f);
        player.LockPlayer(Vector3.zero);
        Wait(2 * Game.FrameTime);
        Host.Press(KeyCode.Space, false);
        Assert.Equal(1, Time.timeScale);
        Assert.Equal(0, body.linearVelocity.z);
    }
}
