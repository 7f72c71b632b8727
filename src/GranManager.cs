/*
 * Runs one round. It hides the player and the G object, plays a timed intro, then enables gameplay
 * and a countdown. When the countdown reaches zero, it hides the HUD and plays a lose sequence
 * that reloads scene 1. Start calls Cache, which finds scene objects by name or type and starts
 * StartGame; StartGame starts the timer by repeatedly invoking UpdateTimer. The lost flag, shared
 * by UpdateTimer and L, halts the countdown and lets Lose start at most once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GranManager : MonoBehaviour
{
    /// <summary>
    /// Seconds left, so the round lasts 2:30; the text set in StartCoundownTimer is replaced on the
    /// first tick, which has no delay.
    /// </summary>
    private float time = 150;
    UI ui;
    GameObject skit, granny;
    Player p;
    AudioSource sfx;
    public GameObject intro, gamePlay, loseSet;
    public Text timerTxt;
    bool lost;
    float lastTick;
    

    // Start is called before the first frame update
    void Start()
    {
        Cache();
    }

    void Cache ()
    {
        p = FindObjectOfType<Player>();
        ui = FindObjectOfType<UI>();
        skit = GameObject.Find("SkitBald");
        granny = GameObject.Find("G");
        sfx = GameObject.Find("SFX").GetComponent<AudioSource>();

        p.gameObject.SetActive(false);
        granny.SetActive(false);

        StartCoroutine(StartGame());

        if(!Constants.startedGame) //once per game session
        {
            Ads.Interstitial();
            Constants.startedGame = true;
        }
    }

    IEnumerator StartGame ()
    {
        // Waits 12 seconds on the opening scene, fades blk to opaque over 1 second, shows the
        // intro under it, then fades back over 0.5 seconds and holds the intro for 3 more.
        yield return new WaitForSeconds(12);
        ui.blk.CrossFadeAlpha(1f, 1, false);

        yield return new WaitForSeconds(1);
        intro.SetActive(true);

        yield return new WaitForSeconds(1);
        ui.blk.CrossFadeAlpha(0f, 0.5f, false);
        yield return new WaitForSeconds(3);

        intro.SetActive(false);

        //SetActive gameplay
        gamePlay.SetActive(true);
        p.gameObject.SetActive(true);
        skit.SetActive(false);

        //start timer
        StartCoundownTimer();


        //randomly spawn granny
        if (Random.Range(0, 10) == 1)
        {
            // Integer Random.Range excludes the upper bound, so the roll is 0 to 9 and G appears
            // in 1 round out of 10.
            granny.SetActive(true);
        }
    }

    void StartCoundownTimer ()
    {
        timerTxt.text = "Time : 3:00:000";
        lastTick = Time.time;
        // 0.01667 seconds is about one call per frame at the 60 fps target set in Init.
        InvokeRepeating("UpdateTimer", 0.0f, 0.01667f);
    }

    void UpdateTimer()
    {
        if (timerTxt != null)
        {
            if (time > 0)
            {
                if(!lost)
                {
                    // Yellow from the start until time drops to 120; between 60 and 120 nothing
                    // changes, so it stays yellow until the red band below 60.
                    if(time > 120 && time < 180)
                        if (timerTxt.color != Color.yellow)
                            timerTxt.color = Color.yellow;

                    if (time > 0 && time < 60)
                        if (timerTxt.color != Color.red)
                            timerTxt.color = Color.red;

                    // Ticks can come late, so the time since the last one is taken off.
                    time -= Time.time - lastTick;
                    lastTick = Time.time;
                    // Example: time 125.4 gives floor(2.09) = 2 as "02" and floor(5.4) = 5 as
                    // "05", shown as 02:05.
                    string minutes = Mathf.Floor(time / 60).ToString("00");
                    string seconds = Mathf.Floor(time % 60).ToString("00");
                    timerTxt.text = minutes + ":" + seconds;
                }
                else
                {
                    timerTxt.text = "";
                }
            }
            else
            {
                // Reached once: after lost is set, every later tick with time at or below zero
                // does nothing, though the repeating invoke keeps running.
                if(!lost)
                {
                    timerTxt.text = "";
                    lost = true;
                    StartCoroutine(Lose());

                    if (ui.controls.activeInHierarchy)
                    {
                        ui.controls.SetActive(false);
                    }
                    if (ui.openButton.activeInHierarchy)
                    {
                        ui.openButton.SetActive(false);
                    }
                    if (ui.pauseBtn.activeInHierarchy)
                    {
                        ui.pauseBtn.SetActive(false);
                    }
                    if (ui.dropButton.activeInHierarchy)
                    {
                        ui.dropButton.SetActive(false);
                    }
                    if (ui.pauseScreen.activeInHierarchy)
                    {
                        ui.pauseScreen.SetActive(false);
                    }
                }
            }
        }
    }

    IEnumerator Lose ()
    {
        // GameObject.Find only returns active objects, so these three must still be active when
        // the round is lost.
        GameObject.Find("MDoor").SetActive(false);
        GameObject.Find("plank_001").SetActive(false);
        GameObject.Find("plank_002").SetActive(false);
        p.gameObject.SetActive(false);

        loseSet.SetActive(true);
        yield return new WaitForSeconds(6);
        ui.blk.CrossFadeAlpha(1, 0, false);
        yield return new WaitForSeconds(4);
        SceneManager.LoadScene("1");

    }

    /// <summary>
    /// Sets lost without ending the round: later ticks blank the timer text, and because lost is
    /// already true when time reaches zero, Lose never starts.
    /// </summary>
    void L ()
    {
        lost = true;
        Ads.InterstitialGame();

    }
}
