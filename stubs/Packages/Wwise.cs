// A stand-in for the Wwise Unity integration (AkSoundEngine, AK.Wwise): each call prints one line; a state or switch only when it changes.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AkSoundEngine
{
    static readonly Dictionary<string, string> current = new Dictionary<string, string>();

    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        Console.WriteLine("Wwise PostEvent " + eventName + " on " + gameObject?.name);
        // The playing ID is always 1 here, while Wwise gives each post its own ID, or 0 when the
        // post fails.
        return 1;
    }
    public static void SetState(string stateGroup, string state)
    {
        if (Changes("state " + stateGroup, state)) Console.WriteLine("Wwise SetState " + stateGroup + " " + state);
    }
    public static void SetSwitch(string switchGroup, string switchState, GameObject gameObject)
    {
        if (Changes("switch " + switchGroup + " " + gameObject?.GetHashCode(), switchState))
            Console.WriteLine("Wwise SetSwitch " + switchGroup + " " + switchState + " on " + gameObject?.name);
    }

    internal static void Reset() => current.Clear();

    static bool Changes(string key, string value)
    {
        if (current.TryGetValue(key, out string was) && was == value) return false;
        current[key] = value;
        return true;
    }
}

namespace AK.Wwise
{
    [Serializable]
    public class Event
    {
        public string Name = "";
        public bool IsValid() => !string.IsNullOrEmpty(Name);
        public uint Post(GameObject gameObject) => IsValid() ? AkSoundEngine.PostEvent(Name, gameObject) : 0;
    }

    [Serializable]
    public class RTPC
    {
        public string Name = "";
        public void SetValue(GameObject gameObject, float value) => Console.WriteLine("Wwise RTPC " + Name + " " + value + " on " + gameObject?.name);
    }
}
