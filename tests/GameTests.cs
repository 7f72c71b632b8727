using UnityEngine;
using UnityEngine.UI;
using Xunit;

// The engine stand-in holds one static scene, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class GameTests
{
    [Fact]
    public void FpsCounterShowsTheFrameRate()
    {
        Engine.Load("empty");
        Text text = new GameObject("FPS").AddComponent<Text>();
        text.gameObject.AddComponent<FPS>();
        Engine.Play(0.5f);
        Assert.Equal("60.00", text.text);
    }
}
