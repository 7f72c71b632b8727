using UnityEngine;
using UnityEngine.UI;

public class FPS : MonoBehaviour
{
    Text t;
    private float updateInterval = 0.5f;
    private float timeLeft = 0f;
    private float accum = 0f;
    private int frames = 0;

    // Start is called before the first frame update
    void Start()
    {
        t = GetComponent<Text>();
    }

    // Update is called once per frame
    void Update()
    {
        timeLeft -= Time.deltaTime;
        // Sums per-frame rates scaled by timeScale. The text shows their mean, refreshed about
        // every 0.5 s.
        accum += Time.timeScale/Time.deltaTime;
        ++frames;

        if (timeLeft <= 0)
        {
            t.text = (accum/frames).ToString("f2");
            timeLeft = updateInterval;
            accum = 0;
            frames = 0;
        }
    }
}
