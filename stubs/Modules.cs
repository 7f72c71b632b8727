// Stand-in for Unity's UnityEngine.UI, UnityEngine.SceneManagement and UnityEngine.AI: the members the
// scripts call, doing the plain work.
using System;

using UnityEngine;

namespace UnityEngine.UI
{
    /// <summary>No renderer: cross-fades set the colour at once.</summary>
    public class Graphic : MonoBehaviour
    {
        public Color color = new Color(1, 1, 1);
        public void CrossFadeAlpha(float alpha, float duration, bool ignoreTimeScale) => color.a = alpha;
        public void CrossFadeColor(Color targetColor, float duration, bool ignoreTimeScale, bool useAlpha) =>
            color = new Color(targetColor.r, targetColor.g, targetColor.b, useAlpha ? targetColor.a : color.a);
    }

    public class Text : Graphic
    {
        public string text = "";
    }

    public class Image : Graphic
    {
        public float fillAmount = 1;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The scene changes at the end of the frame, through the host's builder for that name.</summary>
    public static class SceneManager
    {
        public static void LoadScene(string sceneName) => Engine.nextScene = sceneName;
    }
}

namespace UnityEngine.AI
{
    /// <summary>No navigation mesh: each frame the agent moves straight toward its destination, stopping at stoppingDistance.</summary>
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f, stoppingDistance;
        Vector3? destination;
        public float remainingDistance => destination == null ? 0 : (destination.Value - transform.position).magnitude;
        public bool SetDestination(Vector3 target) { destination = target; return true; }

        void Update()
        {
            float left = remainingDistance - stoppingDistance;
            if (left > 0)
                transform.position += (destination.Value - transform.position) / remainingDistance * Math.Min(left, speed * Time.deltaTime);
        }
    }
}
