/*
 * Startup loader. It first fetches a page to test the connection, then waits for RemoteSettings to
 * report from the server. If the remote Universal flag is on, it loads the scene named lol.
 * Otherwise it shows a one-time notice and consent screen, loads an AUDCLIPS prefab with a
 * progress bar, and opens the Choose scene. Config runs these steps in order and polls
 * updatedServer, which the RemoteSettingsUpdateCompleted callback sets; the HandleRemoteUpdate
 * callback copies the remote flags. GDPRConsent and QuitGame are public entry points for the UI.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

using System.Net;
using System.IO;

using ControlFreak2;

public class Init : MonoBehaviour
{
    public Image bar;
    public GameObject FailedInternet, gdpr, internetNotif;

    [HideInInspector]
    public float loadProgress;
    public static bool Universal{
        get ;
        private set;
    }
    public static bool Granabke{
        get;
        private set;
    }
    /// <summary>
    /// 0 while waiting, 1 after a server update with response 200, 2 after any other completion;
    /// Config polls until it leaves 0.
    /// </summary>
    int updatedServer;

    /// <summary>
    /// Never assigned, so both hold false; Config applies them as the flag values before remote
    /// settings arrive.
    /// </summary>
    readonly bool UniversalDef, GranabkeDef;

    private void Awake()
    {
        Application.targetFrameRate = 60;
    }

    // Start is called before the first frame update
    void Start()
    {
        StartCoroutine(Config());
    }


    IEnumerator Config ()
    {
        // GetResponse is synchronous, so this check runs before the coroutine's first yield; an
        // empty result means an exception or a status outside 200 to 298.
        if (GetHtmlFromUri("http://google.com") == "")
        {
            FailedInternet.SetActive(true);
        }
        else
        {
            Ads.Config();
            Granabke = GranabkeDef;
            Universal = UniversalDef;

            RemoteSettings.Updated += HandleRemoteUpdate;
            RemoteSettings.Completed += RemoteSettingsUpdateCompleted;

            // Fixed two-second wait, then the loop yields one frame at a time until
            // RemoteSettingsUpdateCompleted sets updatedServer.
            yield return new WaitForSeconds(2);

            while (updatedServer == 0)
            {
                yield return null;
            }

            if (updatedServer == 1)
            {
                // The Completed callback reads Universal again, so this branch uses the server
                // value.
                if(Universal)
                {
                    StartCoroutine(LoadUniversal());
                }
                else 
                {
                    StartCoroutine(SuccessLoad());
                }
            }
            else
            {
                FailedInternet.SetActive(true);
            }
        }
        yield return null;
    }

    IEnumerator LoadUniversal ()
    {
        if (FailedInternet.activeInHierarchy)
            FailedInternet.SetActive(false);

        yield return new WaitForSeconds(1);
        SceneManager.LoadScene("lol");
    }

    IEnumerator SuccessLoad()
    {
        if (!PlayerPrefs.HasKey("gdpr"))
        {
            internetNotif.SetActive(true);
            // Each panel stays up until something else deactivates it, checked once per frame;
            // GDPRConsent writes the gdpr key, so these panels show only until consent is given
            // once.
            while (internetNotif.activeInHierarchy)
            {

                yield return null;

            }
            gdpr.SetActive(true);
            while (gdpr.activeInHierarchy)
            {

                yield return null;

            }
        }

        bar.transform.parent.gameObject.SetActive(true);
        bar.fillAmount = loadProgress;
        ResourceRequest r = Resources.LoadAsync("AUDCLIPS");

        while (!r.isDone)
        {
            // progress runs from 0 to 1; loadProgress keeps a whole percent, so 0.456 becomes 45,
            // while the bar takes the raw fraction.
            loadProgress = (int)(r.progress * 100);
            bar.fillAmount = r.progress;
            bar.CrossFadeColor(Color.grey, 3, false, false);

            yield return null;
        }

        // The cast needs the AUDCLIPS resource to be a GameObject prefab.
        Instantiate((GameObject)r.asset);

        SceneManager.LoadScene("Choose");
    }

    void HandleRemoteUpdate() 
    {
        Granabke = RemoteSettings.GetBool("Granabke");
        Universal = RemoteSettings.GetBool("Universal");

        // Pushes the remote flag into the static that GranChanger checks in Awake, before any
        // scene using it loads.
        GranChanger.granabke = Granabke;
        
    }

   public void RemoteSettingsUpdateCompleted(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse) {
        // Success needs both a 200 response and data from the server; the else-if is the exact
        // opposite, so every call sets updatedServer to 1 or 2.
        if (serverResponse == 200 && wasUpdatedFromServer)
        {
            print("inti was complete!");

            updatedServer = 1;

            Universal = RemoteSettings.GetBool("Universal");
        }
        else if (serverResponse != 200 || !wasUpdatedFromServer)
        {
            updatedServer = 2;
        }
    }

    public string GetHtmlFromUri(string resource)
    {
        string html = string.Empty;
        WebRequest req = WebRequest.Create(resource);
        try
        {
            using (HttpWebResponse resp = (HttpWebResponse)req.GetResponse())
            {
                bool isSuccess = (int)resp.StatusCode < 299 && (int)resp.StatusCode >= 200;
                if (isSuccess)
                {
                    using (StreamReader reader = new StreamReader(resp.GetResponseStream()))
                    {
                        //We are limiting the array to 80 so we don't have
                        //to parse the entire html document feel free to 
                        //adjust (probably stay under 300)
                        char[] cs = new char[80];
                        // Reads at most 80 characters; unread slots stay '\0' and are still
                        // appended, so a successful result is always 80 characters long and never
                        // empty.
                        reader.Read(cs, 0, cs.Length);
                        foreach (char ch in cs)
                        {
                            html += ch;
                        }
                    }
                }
            }
        }
        catch
        {
            return "";
        }
        return html;
    }
    public void GDPRConsent(string yayNay)
    {
        PlayerPrefs.SetString("gdpr", yayNay);
        // Ads.Config runs again once the choice is stored.
        Ads.Config();
    }

    public void QuitGame()
    {
        Ads.Interstitial();
        Application.Quit();
    }
}
