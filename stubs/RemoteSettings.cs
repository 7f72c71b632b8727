// Stand-in for Unity's Remote Settings service: a fetch reads the key/values of the JSON file that the
// environment variable REMOTE_SETTINGS names (stubs/remote-settings.json holds the plain values).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine;

public static class RemoteSettings
{
    public delegate void UpdateCompletedHandler(bool wasUpdatedFromServer, bool settingsChanged, int serverResponse);
    static Dictionary<string, bool> values = new Dictionary<string, bool>();
    static UpdateCompletedHandler completed;

    public static event Action Updated;

    /// <summary>Subscribing starts a fetch that answers on the next frame.</summary>
    public static event UpdateCompletedHandler Completed
    {
        add { completed += value; Engine.later.Add(Fetch); }
        remove { completed -= value; }
    }

    public static bool GetBool(string key) => values.GetValueOrDefault(key);

    static void Fetch()
    {
        try
        {
            values = JsonSerializer.Deserialize<Dictionary<string, bool>>(File.ReadAllText(Environment.GetEnvironmentVariable("REMOTE_SETTINGS")));
        }
        catch (Exception)
        {
            completed?.Invoke(false, false, 0);
            return;
        }
        Updated?.Invoke();
        completed?.Invoke(true, true, 200);
    }
}
