using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using ControlFreak2;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static UnityEngine.Engine;

// The engine stand-in holds one static scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    /// <summary>
    /// These remote settings have Universal off and Granabke on; an online boot with them is
    /// expected to end in the Choose scene.
    /// </summary>
    const string Plain = "{ \"Universal\": false, \"Granabke\": true }";
    /// <summary>
    /// Static field initialisers run before the static constructor, so the listener is up and its
    /// port known before any scene is registered or any test runs.
    /// </summary>
    static readonly int port = Serve();

    static GameTests() => Scenes.Register();

    // The internet for the connection check: a loopback listener that answers every request with 200.
    static int Serve()
    {
        // Port 0 lets the system pick a free port, which is read back from LocalEndpoint once
        // Start has bound it.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        new Thread(() =>
        {
            // The loop never ends; IsBackground lets the test process exit while this thread is
            // still blocked in AcceptTcpClient.
            while (true)
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    var reader = new StreamReader(client.GetStream());
                    // This discards the request line and headers up to the blank line that ends
                    // them; a null at end of stream fails the pattern too and stops the loop.
                    while (reader.ReadLine() is { Length: > 0 }) { }
                    // Content-Length 2 matches the two-byte body, and Connection: close together
                    // with disposing the client gives each request its own connection.
                    client.GetStream().Write(Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: 2\r\nConnection: close\r\n\r\nok"));
                }
        }) { IsBackground = true }.Start();
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    /// <summary>
    /// This counts matching lines, not occurrences; for example, a line "Loaded scene Choose"
    /// counts for both "Loaded scene" and "Loaded scene Choose".
    /// </summary>
    static int Count(string text) => Engine.Logs.Count(l => l.Contains(text));

    // A scene afresh, as after LoadScene: its scripts started, no input held, an empty log.
    static void Load(string scene)
    {
        // Zeroing these axes keeps an axis held by an earlier test from moving the player in this
        // one.
        foreach (string axis in new[] { "Horizontal", "Vertical", "Mouse X" }) CF2Input.Hold(axis, 0);
        Engine.Logs.Clear();
        Engine.Load(scene);
        Engine.Frame();
    }

    // Online through the listener, or offline through a closed port; settings null: unreachable.
    static void Boot(bool online, string settings)
    {
        // Requests using the default proxy reach the listener when online and loopback port 1
        // otherwise.
        WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + (online ? port : 1));
        string file = Path.Combine(Path.GetTempPath(), "remote-settings-test.json");
        // For null settings the file is still written, as an empty file, but the variable below is
        // cleared so nothing names it.
        File.WriteAllText(file, settings ?? "");
        // A null value removes the variable from the process environment.
        Environment.SetEnvironmentVariable("REMOTE_SETTINGS", settings == null ? null : file);
        Load("Init");
    }

    // The round from gameplay on; seed 18 brings the granny, seed 0 doesn't.
    static Player Round(int seed = 0)
    {
        // Reseeding replaces the shared System.Random, so the same seed gives the same draws
        // whatever earlier tests consumed.
        UnityEngine.Random.InitState(seed);
        Load("1");
        Engine.Play(17.2f);
        return Named("Player").GetComponent<Player>();
    }

    [Fact]
    public void BootOfflineShowsFailedInternet()
    {
        Boot(false, Plain);
        Engine.Play(4);
        Assert.True(Named("FailedInternet").activeSelf);
        Assert.Equal(1, Count("Loaded scene"));
    }

    [Fact]
    public void BootOnlineAsksOnceThenLoadsChoose()
    {
        // With prefs cleared no consent answer is saved, so the boot is expected to show the
        // internet notice and then the consent panel.
        PlayerPrefs.DeleteAll();
        Boot(true, Plain);
        Engine.Play(2.1f);
        Assert.True(Named("internetNotif").activeSelf);
        Assert.False(Named("gdpr").activeSelf);
        // The test hides the notice itself, in place of the player's tap, and the consent panel is
        // expected 2/60 seconds later.
        Named("internetNotif").SetActive(false);
        Engine.Play(2 / 60f);
        Assert.True(Named("gdpr").activeSelf);
        // GDPRConsent is expected to save the answer at once, with no frame in between, as the
        // HasKey check requires.
        Named("Init").GetComponent<Init>().GDPRConsent("yes");
        Assert.True(PlayerPrefs.HasKey("gdpr"));
        Named("gdpr").SetActive(false);
        Engine.Play(2 / 60f);
        Assert.True(Named("Loading").activeSelf);
        // Checked mid-load, the bar must be partly filled, neither empty nor full.
        Assert.InRange(Named("Bar").GetComponent<Image>().fillAmount, 0.1f, 0.9f);
        Engine.Play(5 / 60f);
        Assert.Equal(1, Count("Loaded scene Choose"));

        // Boot clears the log, so the single count below is a fresh load of Choose within 2.2
        // seconds, with no notice or consent step now that the gdpr key is saved.
        Boot(true, Plain);
        Engine.Play(2.2f);
        Assert.Equal(1, Count("Loaded scene Choose"));
    }

    [Fact]
    public void BootFollowsUniversalAndFailsWithoutRemoteSettings()
    {
        // Universal true is expected to send the boot to the scene lol within 3.2 seconds instead
        // of Choose.
        Boot(true, "{ \"Universal\": true }");
        Engine.Play(3.2f);
        Assert.Equal(1, Count("Loaded scene lol"));

        // With the variable cleared the settings can't be read, and the failure screen is expected
        // even though the listener answers.
        Boot(true, null);
        Engine.Play(2.1f);
        Assert.True(Named("FailedInternet").activeSelf);
    }

    [Fact]
    public void BootCarriesGranabkeToTheRound()
    {
        // With a consent answer saved beforehand, the boot finishes without the consent panel.
        PlayerPrefs.SetString("gdpr", "yes");
        Boot(true, "{ \"Granabke\": false }");
        Engine.Play(2.2f);
        // Loading scene 1 right after the boot checks that the Granabke value read at boot
        // outlives the scene change.
        Load("1");
        Assert.Equal("GrannyAlt", Named("G").GetComponent<SkinnedMeshRenderer>().material.name);
        Assert.False(Named("Teeth").activeSelf || Named("Eyes").activeSelf);
        Assert.True(Named("Hair").activeSelf);

        Boot(true, Plain);
        Engine.Play(2.2f);
        Load("1");
        Assert.Equal("Granny", Named("G").GetComponent<SkinnedMeshRenderer>().material.name);
        Assert.True(Named("Teeth").activeSelf);
        Assert.False(Named("Hair").activeSelf);
    }

    [Fact]
    public void QuitShowsAnAdAndQuits()
    {
        Boot(false, Plain);
        // QuitGame acts at once: the ad line and the quitting flag are checked without advancing a
        // frame.
        Named("Init").GetComponent<Init>().QuitGame();
        Assert.Equal(1, Count("Ads: interstitial"));
        Assert.True(Engine.Quitting);
    }

    [Fact]
    public void RoundPlaysIntroThenCountsDown()
    {
        // Constants.startedGame is static and survives between tests, so it is reset before the
        // intro is expected.
        Constants.startedGame = false;
        UnityEngine.Random.InitState(0);
        Load("1");
        Assert.False(Named("Player").activeSelf || Named("G").activeSelf);
        Engine.Play(14);
        Assert.True(Named("Intro").activeSelf);
        Engine.Play(4.25f);
        Assert.False(Named("Intro").activeSelf || Named("SkitBald").activeSelf);
        Assert.True(Named("GamePlay").activeSelf && Named("Player").activeSelf);
        Text timer = Named("Timer").GetComponent<Text>();
        Assert.Equal("02:28", timer.text);
        Assert.Equal(Color.yellow, timer.color);
        Engine.Play(90);
        Assert.Equal(Color.red, timer.color);
        Assert.Equal(1, Count("Ads: interstitial"));

        Load("1");
        // The reload cleared the log, so zero here means the fresh round has logged no
        // interstitial yet.
        Assert.Equal(0, Count("Ads: interstitial"));

        // At 120 frames a second the countdown keeps to game time too.
        Application.targetFrameRate = 120;
        Load("1");
        // Here 42.75 seconds is 24.5 more than the 18.25 that showed 02:28, and 02:28 less 24
        // whole seconds is 02:04, so the same play time gives the same reading at twice the frame
        // rate.
        Engine.Play(42.75f);
        // This is restored before the assertion, so a failing assertion still leaves 60 for later
        // tests.
        Application.targetFrameRate = 60;
        Assert.Equal("02:04", Named("Timer").GetComponent<Text>().text);
    }

    [Fact]
    public void TimeRunningOutLosesAndReloads()
    {
        Round();
        // The pause screen is opened first so the test can check that losing hides it along with
        // the controls.
        Named("PauseScreen").SetActive(true);
        Engine.Play(150);
        Assert.Equal("", Named("Timer").GetComponent<Text>().text);
        foreach (string hidden in new[] { "Controls", "OpenButton", "PauseButton", "DropButton", "PauseScreen", "MDoor", "plank_001", "plank_002", "Player" })
            Assert.False(Named(hidden).activeSelf, hidden);
        Assert.True(Named("LoseSet").activeSelf);
        Engine.Play(9.5f);
        Assert.Equal(1, Count("Loaded scene 1"));
        Engine.Play(1);
        Assert.Equal(2, Count("Loaded scene 1"));
    }

    [Fact]
    public void GrannyCatchesAVisiblePlayerOnce()
    {
        Player p = Round(18);
        Engine.Play(3);
        // Three seconds in, the catch is expected to have stopped the player walking and blanked
        // the timer.
        Assert.False(p.GetComponent<FirstPersonController>().canWalk);
        Assert.Equal("", Named("Timer").GetComponent<Text>().text);
        Engine.Play(12);
        Assert.Equal(1, Count("Ads: game interstitial"));
        Assert.Equal(1, Count("Loaded scene 1"));

        p = Round(18);
        // While invisible, the player is not caught, and the granny is expected still at (0,0,6).
        p.invisible = true;
        Engine.Play(3);
        Assert.Equal(new Vector3(0, 0, 6), Named("G").transform.position);

        p = Round(18);
        // While invincible, the player keeps walking and no game interstitial is logged.
        p.invincible = true;
        Engine.Play(3);
        Assert.True(p.GetComponent<FirstPersonController>().canWalk);
        Assert.Equal(0, Count("Ads: game interstitial"));
    }

    [Fact]
    public void AllyKillsGrannyInFourHitsThenIdles()
    {
        Load("Mod");
        while (Count("Granny plays") == 0) Engine.Frame();
        Engine.Play(1.75f);
        Assert.Equal(3, Count("Granny plays"));
        Assert.NotNull(Named("Granny"));
        Engine.Play(0.2f);
        Assert.Equal(4, Count("Granny plays"));
        Assert.Null(Named("Granny"));
        Assert.Equal(new Vector3(0, 0, 6), Named("DeadGranny(Clone)").transform.position);
        Engine.Play(1);
        Animator anim = Named("Ally").GetComponent<Animator>();
        Assert.True(anim.GetBool("idle") && !anim.GetBool("walk"));
        Assert.Equal(0, Count("Exception"));

        // An ally given her target in the inspector beats her too.
        Engine.Load("Mod");
        Named("Ally").GetComponent<GrannyAI>().target = Named("Granny").transform;
        Engine.Play(4);
        Assert.Null(Named("Granny"));
        Assert.Equal(0, Count("Exception"));
    }

    [Fact]
    public void WalkingMovesTheWayThePlayerFaces()
    {
        Load("Mod");
        GameObject player = Named("Player");
        Animator anim = Named("Hands").GetComponent<Animator>();
        // Facing 90 degrees about y, Horizontal is expected to move the player toward -z, to about
        // -1.25 in half a second, and Vertical toward +x.
        player.transform.rotation = Quaternion.Euler(0, 90, 0);
        CF2Input.Hold("Horizontal", 1);
        Engine.Play(0.5f);
        Assert.InRange(player.transform.position.z, -1.3f, -1.2f);
        Assert.True(anim.GetBool("walk"));
        Assert.Equal(1, Count("Player plays step"));

        CF2Input.Hold("Horizontal", 0);
        CF2Input.Hold("Vertical", 1);
        Engine.Play(0.5f);
        Assert.InRange(player.transform.position.x, 1.2f, 1.3f);
        Assert.True(anim.GetBool("idle") && !anim.GetBool("walk"));
    }

    [Fact]
    public void CrouchJumpAndStairsSetSpeedAndHeight()
    {
        GameObject player = Round().gameObject;
        FirstPersonController fpc = player.GetComponent<FirstPersonController>();
        CapsuleCollider coll = player.GetComponent<CapsuleCollider>();
        // Each press gets exactly one frame, so the key is read once.
        void Press(KeyCode key) { CF2Input.Press(key); Engine.Frame(); }
        Press(KeyCode.C);
        // Each press of C toggles crouching: height 1 and speed 0.02, then back to height 2 and
        // speed 0.05.
        Assert.Equal((1f, 0.02f), (coll.height, fpc.Speed));
        Press(KeyCode.C);
        Assert.Equal((2f, 0.05f), (coll.height, fpc.Speed));

        // Space does nothing until the player has touched the floor; after that touch, a jump sets
        // velocity to (0,5,0).
        Press(KeyCode.Space);
        Assert.Equal(Vector3.zero, player.GetComponent<Rigidbody>().velocity);
        Engine.Touch(player, Named("Floor"));
        Press(KeyCode.Space);
        Assert.Equal(new Vector3(0, 5, 0), player.GetComponent<Rigidbody>().velocity);

        // Touching the stairs raises the speed to 0.07 and parting restores the walk speed; after
        // crouching again, the speed stays 0.02 once the stairs are left.
        Engine.Touch(player, Named("Stairs"));
        Assert.Equal(0.07f, fpc.Speed);
        Engine.Part(player, Named("Stairs"));
        Assert.Equal(0.05f, fpc.Speed);
        Press(KeyCode.C);
        Engine.Touch(player, Named("Stairs"));
        Engine.Part(player, Named("Stairs"));
        Assert.Equal(0.02f, fpc.Speed);
    }

    [Fact]
    public void LookSpeedIsSavedAndTurnsThePlayer()
    {
        Load("Mod");
        // The value is set in one load and read after a fresh load, so it must outlive the scene.
        Named("Player").GetComponent<FirstPersonController>().OnSliderChange(3);
        Load("Mod");
        GameObject player = Named("Player");
        Assert.Equal(3, player.GetComponent<RotateCamera>().RotationSpeed);
        CF2Input.Hold("Mouse X", 1);
        Engine.Frame();
        // One frame with Mouse X at 1 and speed 3 turns the player 3 degrees about y; the y
        // components are compared to five decimal places.
        Assert.Equal(Quaternion.Euler(0, 3, 0).y, player.transform.rotation.y, 5);
    }

    [Fact]
    public void StopHaltsThePlayerAndShowsIdle()
    {
        Load("Mod");
        GameObject player = Named("Player");
        CF2Input.Hold("Horizontal", 1);
        Engine.Play(0.2f);
        // Horizontal stays held after Stop, yet the position must not change over the next 0.3
        // seconds.
        player.GetComponent<FirstPersonController>().Stop();
        Vector3 at = player.transform.position;
        Engine.Play(0.3f);
        Assert.Equal(at, player.transform.position);
        Animator anim = Named("Hands").GetComponent<Animator>();
        Assert.True(anim.GetBool("idle") && !anim.GetBool("walk"));
    }

    [Fact]
    public void HeadFollowsItsTargetUntilReDo()
    {
        Load("Mod");
        Transform head = Named("Head").transform, player = Named("Player").transform;
        player.position = new Vector3(6, 0, 6);
        Engine.Play(0.1f);
        // Vector3 equality allows 1e-5 of error, so the head's forward vector only has to point
        // nearly along +x, toward the player at (6,0,6).
        Assert.True(head.rotation * new Vector3(0, 0, 1) == new Vector3(1, 0, 0));
        head.GetComponent<FollowLook>().ReDo();
        player.position = new Vector3(-6, 0, 6);
        Engine.Play(0.1f);
        // After ReDo the player moved to the opposite side, yet the head still faces +x, so it no
        // longer follows.
        Assert.True(head.rotation * new Vector3(0, 0, 1) == new Vector3(1, 0, 0));
    }

    [Fact]
    public void FpsCounterShowsTheFrameRate()
    {
        Load("1");
        Engine.Play(0.5f);
        // The countdown test sets the target frame rate back to 60, and at that rate the counter
        // is expected to read 60.00 after half a second.
        Assert.Equal("60.00", Named("FPS").GetComponent<Text>().text);
    }

    [Fact]
    public void ItemsAreHeldAndDropped()
    {
        Player p = Round();
        Item plank = Named("doorPlank").GetComponent<Item>(), melon = Named("Melon").GetComponent<Item>();
        // Both items are set up; the melon, set up last, is expected as the current item while the
        // plank stays parented to the sway.
        plank.Setup();
        melon.Setup();
        Engine.Frame();
        // The tuple comparison checks parent and local position together: the plank sits under
        // p.sway at its ChildSwayVector.
        Assert.Equal((p.sway, plank.ChildSwayVector), (plank.transform.parent, plank.transform.localPosition));
        Assert.Null(plank.GetComponent<Rigidbody>());
        Assert.False(plank.GetComponent<BoxCollider>().enabled);
        Assert.False(melon.GetComponent<CapsuleCollider>().enabled);
        Assert.Equal(melon, p.curItem);

        plank.DropReset();
        Assert.Null(plank.transform.parent);
        // Dropping is expected to unparent the plank, give it back a Rigidbody with velocity
        // (0,-120,0) and re-enable its collider.
        Assert.Equal(new Vector3(0, -120, 0), plank.GetComponent<Rigidbody>().velocity);
        Assert.True(plank.GetComponent<BoxCollider>().enabled);
        // Two floor landings give one sound line, so a dropped item sounds only on its first
        // landing.
        for (int i = 0; i < 2; i++)
        {
            Engine.Touch(plank.gameObject, Named("Floor"));
            Engine.Part(plank.gameObject, Named("Floor"));
        }
        Assert.Equal(1, Count("doorPlank plays"));

        Item plank1 = Named("doorPlank1").GetComponent<Item>();
        plank1.Setup();
        // DropReset(true) is expected to re-enable the collider as well.
        plank1.DropReset(true);
        Assert.True(plank1.GetComponent<BoxCollider>().enabled);
    }

    [Fact]
    public void SandboxSpawnsAndDeletesItems()
    {
        Load("Mod");
        // The spawnable templates start hidden, while NonSpawnable stays active.
        Assert.False(Named("Hammer").activeSelf || Named("Melon").activeSelf);
        Assert.True(Named("NonSpawnable").activeSelf);
        ItemSpawner spawner = Named("ItemSpawner").GetComponent<ItemSpawner>();
        // Spawn(0) is expected to place a hammer clone at the origin, show Line and make the clone
        // PlayerMod's current item.
        spawner.Spawn(0);
        GameObject hammer = GameObject.Find("Hammer(Clone)");
        Assert.Equal(Vector3.zero, hammer.transform.position);
        Assert.True(Named("Line").activeSelf);
        Assert.Equal(hammer.transform, Named("Player").GetComponent<PlayerMod>().curItem);
        spawner.SpawnVix(0);
        // Only the x components are compared, exactly, against a -90 degree turn about x.
        Assert.Equal(Quaternion.Euler(-90, 0, 0).x, GameObject.Find("Lamp").transform.rotation.x);

        // The lamp, spawned last, goes on the first delete, and the hammer clone only after later
        // calls.
        spawner.DeleteCloneItem();
        Engine.Frame();
        Assert.Null(GameObject.Find("Lamp"));
        Assert.NotNull(GameObject.Find("Hammer(Clone)"));
        spawner.DeleteCloneItem();
        Engine.Frame();
        spawner.DeleteCloneItem();
        Assert.Null(GameObject.Find("Hammer(Clone)"));
    }

    [Fact]
    public void FurnitureSpawnsAndShowsAds()
    {
        Load("Mod");
        FurnitureSpawner spawner = Named("FurnitureSpawner").GetComponent<FurnitureSpawner>();
        string[] pieces = { "Cabinet(Clone)", "Couch(Clone)", "Door(Clone)", "FloorLamp(Clone)" };
        // Indices 0 and 5 spawn none of the four pieces; indices 1 to 4 place one each at
        // (-7,2,14).
        spawner.Spawn(0);
        spawner.Spawn(5);
        Assert.All(pieces, piece => Assert.Null(Named(piece)));
        for (int i = 1; i <= 4; i++) spawner.Spawn(i);
        Assert.All(pieces, piece => Assert.Equal(new Vector3(-7, 2, 14), Named(piece).transform.position));

        // Counting from the load, one game interstitial is expected after 1 second, none more by
        // 120.9 seconds, and a second by 121.1.
        Engine.Play(1);
        Assert.Equal(1, Count("Ads: game interstitial"));
        Engine.Play(119.9f);
        Assert.Equal(1, Count("Ads: game interstitial"));
        Engine.Play(0.2f);
        Assert.Equal(2, Count("Ads: game interstitial"));
    }
}
