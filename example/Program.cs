// The host's part: loads the race scene as Unity would, runs its frames and clicks its buttons.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class Program
{
    /// <summary>
    /// Each call makes its own GameObject, which adds itself to the scene, so every part of the UI
    /// is a separate scene object.
    /// </summary>
    static T New<T>() where T : Component, new() => new GameObject().AddComponent<T>();
    static Transform Panel() => new GameObject().transform;

    // The race screen's GameUI wired to its texts, toggles, panels, fade and music, and two racers.
    public static GameUI LoadRace()
    {
        var ui = New<GameUI>();
        (ui.startTimeUI, ui.poses, ui.audioToggle, ui.musicToggle) = (New<Text>(), New<Text>(), New<Toggle>(), New<Toggle>());
        (ui.WheelSteerUI, ui.ButtonsUI, ui.controlButtons, ui.puasedPanel) = (Panel(), Panel(), Panel(), Panel());
        // Only the pause panel starts inactive; the other panels keep the default active state.
        ui.puasedPanel.gameObject.SetActive(false);
        (ui.FadeBackGround, ui.Music) = (New<Animator>(), New<AudioSource>());
        // Two tagged objects, so a lookup by the Racer tag finds exactly two.
        new GameObject { tag = "Racer" };
        new GameObject { tag = "Racer" };
        return ui;
    }

    public static void Run(int frames)
    {
        // Each frame advances 0.1 s scaled by Time.timeScale, so 10 frames are one second at
        // normal speed.
        for (var frame = 0; frame < frames; frame++)
            Engine.Step(0.1f);
    }

    public static void Main()
    {
        // Downloads go to this local server unless WWW_HOST is already set.
        if (Environment.GetEnvironmentVariable("WWW_HOST") == null)
            Environment.SetEnvironmentVariable("WWW_HOST", "http://127.0.0.1:8000");
        // Set before the first frame, when the race UI reads its setup.
        PlayerPrefs.SetInt("MaxLaps", 3);
        var ui = LoadRace();
        var gizmo = New<GizmoObject>();
        (gizmo.transform.position, gizmo.transform.rotation) = (new Vector3(1, 0, 2), Quaternion.Euler(0, 90, 0));
        New<ADSDownload>();
        // Calls OnDrawGizmos on every active behaviour before any frame has run.
        Engine.DrawGizmos();
        var shown = "";
        // 700 frames are 70 s of game time; the countdown line is printed only when its text
        // changes.
        for (var frame = 0; frame < 700; frame++)
        {
            Run(1);
            if (ui.startTimeUI.text != shown)
                Console.WriteLine("Countdown: " + (shown = ui.startTimeUI.text));
        }
        ui.SetMyMoney(250);
        Console.WriteLine($"Coins {ui.poses.text} (saved {PlayerPrefs.GetInt("MyMoney")}), ad delay {PlayerPrefs.GetInt("AdsDelay")}, " +
            $"laps {ui.maxLaps}, racers {ui.carsPosList.Count}, wheel UI {ui.WheelSteerUI.gameObject.activeSelf}");
        void Panels(string what) => Console.WriteLine($"{what}: panel {ui.puasedPanel.gameObject.activeSelf}, " +
            $"control buttons {ui.controlButtons.gameObject.activeSelf}, timeScale {Time.timeScale}");
        ui.PuasedLevel();
        Panels("Paused");
        ui.ResumeLevel();
        Panels("Resumed");
        // Both toggles are switched off first, because the two handlers read isOn.
        ui.audioToggle.isOn = ui.musicToggle.isOn = false;
        ui.DisableAudioButton(ui.audioToggle);
        ui.DisableMusicButton(ui.musicToggle);
        Console.WriteLine($"Sound off: volume {AudioListener.volume}, music mute {ui.Music.mute}");
        ui.MenuLevel();
        Console.WriteLine($"Menu: coins saved {PlayerPrefs.GetInt("MyMoney")}, FadeOut {ui.FadeBackGround.GetBool("FadeOut")}");
        // 20 frames give the 1.6 s that the scene change takes after MenuLevel.
        Run(20);
    }
}
