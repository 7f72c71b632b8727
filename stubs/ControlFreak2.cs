// Stand-in for the ControlFreak2 input plug-in (CF2Input): keys and axes come from the host (Press, Hold).
using System.Collections.Generic;
using UnityEngine;

namespace ControlFreak2;

public static class CF2Input
{
    static readonly Dictionary<KeyCode, int> pressed = new Dictionary<KeyCode, int>();
    static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

    /// <summary>The key reads as pressed down in the next frame.</summary>
    public static void Press(KeyCode key) => pressed[key] = Time.frameCount + 1;
    /// <summary>The axis reads this value until told otherwise.</summary>
    public static void Hold(string axis, float value) => axes[axis] = value;

    public static bool GetKeyDown(KeyCode key) => pressed.GetValueOrDefault(key) == Time.frameCount;
    public static float GetAxis(string axis) => axes.GetValueOrDefault(axis);
}
