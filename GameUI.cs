/*
 * Runs the race HUD. Awake loads the saved money, control mode, audio and music flags and lap
 * count from PlayerPrefs, then Update counts down the start timer each frame until gameStart is
 * set. Money lives in myMoney, is shown in the poses text, and is written back to PlayerPrefs on a
 * timer and before leaving the scene. Pause and resume toggle panels and Time.timeScale; restart
 * and menu fade out, then load a scene after 1.5 seconds.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class GameUI : MonoBehaviour {

    //UI Texts
    public Image wrongWay;
    public Text startTimeUI;
    public Text laps;
    public Text poses;
    public Text currentTime;
    public Text bestTime;
    public Text lastTime;

    /// <summary>
    /// Countdown in seconds; Update declares the race started once this drops to 0.5 or lower.
    /// </summary>
    public float startGameTime = 3;

    int myMoney = 0;

    public Text finishYourTime;
    public Text finishBestTime;
    public Text finishYourRank;
    public Text finishBestRank;
    public Text finishLevelBounds;
    public Text finishRankPrize;
    public Text finishRacePrize;
    public Text finishTotalPrize;

    public Toggle audioToggle;
    public Toggle musicToggle;


    [HideInInspector]
    public bool gameStart;

    [HideInInspector]
    public bool gameFinish;

    [HideInInspector]
    public int maxLaps = 1;

    [HideInInspector]
    public List<GameObject> carsPosList = new List<GameObject>();

    [HideInInspector]
    public int levelBounds;

    [HideInInspector]
    public int rankPrize;

    [HideInInspector]
    public int racePrize;

    [HideInInspector]
    public int totalPrize;

    
    Transform target;

    public Transform WheelSteerUI;

    public Transform ButtonsUI;

    public Transform controlButtons;

    public Transform CarPanel;

    public Transform MenuPanel;

    public Transform puasedPanel;

    public Transform FinishPanel;

    string control;

    public Animator FadeBackGround;

    public AudioSource Music;

    public void LoadedLevel(int number)
    {
        Application.LoadLevel(number);
    }


    public void SetMyMoney(int addedMoney)
    {
        // Only updates the in-memory total and the display; it persists later through SaveMyMoney
        // or its 30-second repeat.
        myMoney += addedMoney;
        poses.text = myMoney.ToString();
    }

    public void SetAndSaveMyMoneyTime()
    {
        myMoney += 1000;
        poses.text = myMoney.ToString();
        SaveMyMoney();
    }

    public void SaveMyMoney()
    {
        PlayerPrefs.SetInt("MyMoney", myMoney);
    }

    void Awake()
    {
        myMoney = PlayerPrefs.GetInt("MyMoney", 0);
        // The countdown, both invoke timers and WaitForSeconds all run on scaled time, so a
        // timeScale of 0 would freeze them.
        Time.timeScale = 1;
        // Invoke timers count scaled time, so these repeats halt while the game is paused.
        InvokeRepeating("SaveMyMoney", 30, 30);
        // Adds a 1000 coin bonus after 50 seconds, then every 60.
        InvokeRepeating("SetAndSaveMyMoneyTime", 50, 60);

        // GetString gives an empty string when the key is missing, so the "" case makes wheel
        // steering the default; any other unknown value leaves both panels as they are.
        control = PlayerPrefs.GetString("ControlMode");
        if(control != null)
        {
            switch (control)
            {
                case "":
                case "WheelSteer":
                    WheelSteerUI.gameObject.SetActive(true);
                    ButtonsUI.gameObject.SetActive(false);
                    break;
                case "Buttons":
                    ButtonsUI.gameObject.SetActive(true);
                    WheelSteerUI.gameObject.SetActive(false);
                    break;
            }
        }

        // A stored 0, also returned for a missing key, means enabled, so audio and music start on
        // by default.
        audioToggle.isOn = PlayerPrefs.GetInt("AudioActive") == 0;
        AudioListener.volume = PlayerPrefs.GetInt("AudioActive") == 0 ? 1 : 0;

        musicToggle.isOn = PlayerPrefs.GetInt("MusicActive") == 0;
        Music.mute = PlayerPrefs.GetInt("MusicActive") != 0;
       

        // A missing key yields 0 and replaces the field's default of 1.
        maxLaps = PlayerPrefs.GetInt("MaxLaps");

        // Collects only racers tagged "Racer" that exist at Awake, in the order
        // FindGameObjectsWithTag returns them.
        var cars = GameObject.FindGameObjectsWithTag("Racer");

        foreach (var item in cars)
        {
            carsPosList.Add(item);
        }

    }

    public void DisableAudioButton(Toggle toggle)
    {
        // Writes the same inverted flag Awake reads: 0 for on, 1 for off.
        if (toggle.isOn)
        {
            AudioListener.volume = 1;
            PlayerPrefs.SetInt("AudioActive", 0);
        }
        else
        {
            AudioListener.volume = 0;
            PlayerPrefs.SetInt("AudioActive", 1);
        }
    }

    public void DisableMusicButton(Toggle toggle)
    {
        if (toggle.isOn)
        {
            Music.mute = false;           
            PlayerPrefs.SetInt("MusicActive", 0);
        }
        else
        {
            Music.mute = true;           
            PlayerPrefs.SetInt("MusicActive", 1);
        }
    }

    public void RestLevel()
    {
        // myMoney exists only in memory until saved; timeScale is reset so the coroutine's scaled
        // WaitForSeconds can finish when called from the paused panel.
        SaveMyMoney();
        Time.timeScale = 1;
        FadeBackGround.SetBool("FadeOut", true);
        StartCoroutine(LoadLevelGame(1.5f, Application.loadedLevel));
    }

    public void MenuLevel()
    {
        SaveMyMoney();
        Time.timeScale = 1;
        FadeBackGround.SetBool("FadeOut", true);
        StartCoroutine(LoadLevelGame(1.5f, 0));
    }

    public void PuasedLevel()
    {
        puasedPanel.gameObject.SetActive(true);
        controlButtons.gameObject.SetActive(false);
        // With a timeScale of 0, Time.deltaTime is 0, so the countdown stops too.
        Time.timeScale = 0;
    }


    public void ResumeLevel()
    {
        puasedPanel.gameObject.SetActive(false);
        controlButtons.gameObject.SetActive(true);
        Time.timeScale = 1;
    }

    IEnumerator LoadLevelGame(float waitTime, int number)
    {
        yield return new WaitForSeconds(waitTime);
        Application.LoadLevel(number);
    }

    void Update()
    {       
        if(startGameTime <= 0.5f)
        {
            gameStart = true;
            startTimeUI.gameObject.SetActive(false);
        }
        else
        {
            StartingGameTimer();
        }
    }

    void StartingGameTimer()
    {
        if(gameStart == false)
        {
            // Lowers the timer by the frame time without going below 0.
            startGameTime = Mathf.MoveTowards(startGameTime, 0, Time.deltaTime);
            // Under one second the text reads "Go !" and fades toward transparent; since Update
            // stops calling this at 0.5, it shows for about half a second.
            if (startGameTime < 1f)
            {
                startTimeUI.text = "Go !";
                startTimeUI.color = Color.Lerp(startTimeUI.color, new Color(0, 0, 0, 0), Time.deltaTime * 5);
            }
            else
            {
                // "F0" rounds, so 2.6 shows "3" and 1.4 shows "1".
                startTimeUI.text = startGameTime.ToString("F0");
            }
        }
        else
        {
            startTimeUI.gameObject.SetActive(false);
        }
    }

    string FormatSeconds(float elapsed)
    {
        // Works in truncated hundredths, so 75.456 gives d = 7545, minutes 1, seconds 15,
        // hundredths 45, which formats as "01:15.45".
        int d = (int)(elapsed * 100.0f);
        int minutes = d / (60 * 100);
        int seconds = (d % (60 * 100)) / 100;
        int hundredths = d % 100;
        return System.String.Format("{0:00}:{1:00}.{2:00}", minutes, seconds, hundredths);
    }
}
