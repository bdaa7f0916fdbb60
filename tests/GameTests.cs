/*
 * Tests the race scene built by Program against the stub engine. The constructor resets the scene,
 * the prefs and the network state before each test. Each test then builds objects, steps frames
 * with Run and checks UI components, PlayerPrefs keys and console output. The engine keeps its
 * state in statics and Time.time is never reset, so timings are checked as frames counted from a
 * test's own start.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;
using static Program;

// One class, so the tests run one at a time: the engine keeps its state in statics.
public class GameTests
{
    public GameTests()
    {
        // Clearing the scene stops objects from earlier tests from running in this test's frames.
        Application.LoadLevel(0);
        PlayerPrefs.DeleteAll();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    static GameUI StartRace()
    {
        var ui = LoadRace();
        // One frame runs Awake and Start of the UI.
        Run(1);
        return ui;
    }

    [Theory]
    [InlineData("45", 45)]
    [InlineData("10", 30)]
    [InlineData("500", 180)]
    [InlineData("abc", 150)]
    public void AdDelayIsDownloadedClampedAndSavedOnce(string served, int saved)
    {
        // Port 0 lets the system pick a free port, which WWW_HOST then points the download at.
        var server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        Environment.SetEnvironmentVariable("WWW_HOST", "http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
        // Answers a single request with the served body, then closes.
        Task.Run(() =>
        {
            using var stream = server.AcceptTcpClient().GetStream();
            stream.Read(new byte[4096]);
            stream.Write(Encoding.ASCII.GetBytes($"HTTP/1.1 200 OK\r\nContent-Length: {served.Length}\r\n\r\n{served}"));
        });
        // The cases fix the saved delay: 45 is kept, 10 becomes 30, 500 becomes 180, and text that
        // is not a number gives 150.
        new GameObject().AddComponent<ADSDownload>();
        Run(3);
        server.Stop();
        Assert.Equal(saved, PlayerPrefs.GetInt("AdsDelay"));
        // Another frame must leave the overwritten value alone, so the delay is saved only once.
        PlayerPrefs.SetInt("AdsDelay", 1);
        Run(1);
        Assert.Equal(1, PlayerPrefs.GetInt("AdsDelay"));
    }

    [Fact]
    public void AdDelayStaysAbsentOffline()
    {
        // Offline, even the key set beforehand must be gone after three frames.
        Application.internetReachability = NetworkReachability.NotReachable;
        PlayerPrefs.SetInt("AdsDelay", 99);
        new GameObject().AddComponent<ADSDownload>();
        Run(3);
        Assert.False(PlayerPrefs.HasKey("AdsDelay"));
    }

    [Fact]
    public void GizmoDrawsForwardRayAndCubeUnderTrs()
    {
        var gizmo = new GameObject().AddComponent<GizmoObject>();
        (gizmo.transform.position, gizmo.transform.rotation) = (new Vector3(1, 2, 3), Quaternion.Euler(0, 90, 0));
        (gizmo.GSize, gizmo.GColor) = (2, new Color(1, 0, 0, 1));
        var drawn = new StringWriter();
        // The stub Gizmos write to the console, so the drawing is read back from captured output.
        Console.SetOut(drawn);
        Engine.DrawGizmos();
        // Forward (0, 0, 1) turned by the 90 degree yaw points along x; the test expects a length
        // of 0.5 there.
        Assert.Contains("ray from (1.00, 2.00, 3.00) along (0.50, 0.00, 0.00)", drawn.ToString());
        Assert.Contains("size (2.00, 2.00, 2.00)", drawn.ToString());
        Assert.Equal(Matrix4x4.TRS(new Vector3(1, 2, 3), gizmo.transform.rotation, Vector3.one), Gizmos.matrix);
        Assert.Equal(gizmo.GColor, Gizmos.color);
    }

    [Fact]
    public void CountdownShowsThreeTwoOneGoThenStarts()
    {
        var ui = LoadRace();
        var shown = "";
        // Stops once the race starts or after 30 frames (3 s); each new text is appended once,
        // followed by a bar.
        for (var frame = 0; frame < 30 && !ui.gameStart; frame++)
        {
            Run(1);
            if (!shown.EndsWith(ui.startTimeUI.text + "|"))
                shown += ui.startTimeUI.text + "|";
        }
        Assert.Equal("3|2|1|Go !|", shown);
        Assert.InRange(ui.startGameTime, 0.4f, 0.5f);
        Assert.False(ui.startTimeUI.gameObject.activeSelf);
        Assert.NotEqual(Color.white, ui.startTimeUI.color);
    }

    [Fact]
    public void CoinsAreLoadedAddedSavedEveryThirtySecondsAndTheBonusAtOnce()
    {
        PlayerPrefs.SetInt("MyMoney", 500);
        var ui = StartRace();
        void Coins(string shown, int saved) => Assert.Equal((shown, saved), (ui.poses.text, PlayerPrefs.GetInt("MyMoney")));
        // After SetMyMoney, 295 frames (29.5 s) show 520 with 500 still saved and 305 frames (30.5
        // s) save it; at 495 frames nothing more, at 505 frames (50.5 s) a bonus of 1000 is shown
        // and saved together.
        ui.SetMyMoney(20);
        Run(295);
        Coins("520", 500);
        Run(10);
        Coins("520", 520);
        Run(190);
        Coins("520", 520);
        Run(10);
        Coins("1520", 1520);
    }

    [Theory]
    [InlineData(null, true)]
    [InlineData("Buttons", false)]
    public void ControlModeShowsTheWheelOrTheButtons(string mode, bool wheel)
    {
        // With no ControlMode key, the wheel is expected.
        if (mode != null)
            PlayerPrefs.SetString("ControlMode", mode);
        var ui = StartRace();
        Assert.Equal(wheel, ui.WheelSteerUI.gameObject.activeSelf);
        Assert.Equal(!wheel, ui.ButtonsUI.gameObject.activeSelf);
    }

    [Fact]
    public void AudioAndMusicFollowTheirKeysAndToggles()
    {
        // Keys at 1 mean switched off: both toggles start off, the volume is 0 and the music is
        // muted.
        PlayerPrefs.SetInt("AudioActive", 1);
        PlayerPrefs.SetInt("MusicActive", 1);
        var ui = StartRace();
        Assert.Equal((false, false, 0f, true), (ui.audioToggle.isOn, ui.musicToggle.isOn, AudioListener.volume, ui.Music.mute));
        foreach (var on in new[] { true, false })
        {
            ui.audioToggle.isOn = ui.musicToggle.isOn = on;
            ui.DisableAudioButton(ui.audioToggle);
            ui.DisableMusicButton(ui.musicToggle);
            // A toggle that is on gives volume 1, unmuted music and keys of 0; off gives the
            // reverse.
            Assert.Equal((on ? 1f : 0f, !on, on ? 0 : 1, on ? 0 : 1),
                (AudioListener.volume, ui.Music.mute, PlayerPrefs.GetInt("AudioActive"), PlayerPrefs.GetInt("MusicActive")));
        }
    }

    [Fact]
    public void RaceSetupReadsTheLapsAndListsOnlyTheRacers()
    {
        PlayerPrefs.SetInt("MaxLaps", 3);
        var ui = StartRace();
        Assert.Equal(3, ui.maxLaps);
        // The scene also holds untagged UI objects, yet only the two Racer objects are listed.
        Assert.Equal(new[] { "Racer", "Racer" }, ui.carsPosList.Select(car => car.tag));
    }

    [Fact]
    public void PauseAndResume()
    {
        var ui = StartRace();
        ui.PuasedLevel();
        Assert.Equal((true, false, 0f), (ui.puasedPanel.gameObject.activeSelf, ui.controlButtons.gameObject.activeSelf, Time.timeScale));
        ui.ResumeLevel();
        Assert.Equal((false, true, 1f), (ui.puasedPanel.gameObject.activeSelf, ui.controlButtons.gameObject.activeSelf, Time.timeScale));
    }

    [Fact]
    public void SceneChangesSaveTheCoinsFadeAndLoadAfterTheDelay()
    {
        // Level 2 is current, so the restart is expected to reload level 2.
        Application.LoadLevel(2);
        var ui = StartRace();
        ui.SetMyMoney(70);
        ui.PuasedLevel();
        ui.RestLevel();
        Assert.Equal(70, PlayerPrefs.GetInt("MyMoney"));
        Assert.True(ui.FadeBackGround.GetBool("FadeOut"));
        // The level loads between frame 14 and frame 16 after RestLevel, and loading clears the
        // scene, which removes the racers.
        Run(14);
        Assert.NotEmpty(GameObject.FindGameObjectsWithTag("Racer"));
        Run(2);
        Assert.Empty(GameObject.FindGameObjectsWithTag("Racer"));
        Assert.Equal(2, Application.loadedLevel);
        // A new race UI in the cleared scene; the menu, level 0, loads after the same 16 frames.
        StartRace().MenuLevel();
        Run(16);
        Assert.Equal(0, Application.loadedLevel);
        // Called on the first UI, whose objects were cleared, and checked with no frame run, so
        // this load happens at once.
        ui.LoadedLevel(4);
        Assert.Equal(4, Application.loadedLevel);
    }
}
