// A stand-in for the Wwise Unity integration (AkSoundEngine, AK.Wwise): each call prints one line.
using System;
using UnityEngine;

public static class AkSoundEngine
{
    public static uint PostEvent(string eventName, GameObject gameObject)
    {
        Console.WriteLine("Wwise PostEvent " + eventName + " on " + gameObject?.name);
        return 1;
    }
    public static void SetState(string stateGroup, string state) => Console.WriteLine("Wwise SetState " + stateGroup + " " + state);
    public static void SetSwitch(string switchGroup, string switchState, GameObject gameObject) =>
        Console.WriteLine("Wwise SetSwitch " + switchGroup + " " + switchState + " on " + gameObject?.name);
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
