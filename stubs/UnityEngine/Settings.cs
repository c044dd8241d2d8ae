// A stand-in for Unity's tag and layer table, read from the project's ProjectSettings/TagManager.json.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
    internal static class Tags
    {
        static HashSet<string> tags;
        static Dictionary<int, string> layers;
        static HashSet<(int, int)> ignored;

        static void Read()
        {
            if (tags != null) return;
            using var doc = JsonDocument.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "TagManager.json")));
            tags = doc.RootElement.GetProperty("tags").EnumerateArray().Select(e => e.GetString()).ToHashSet();
            layers = doc.RootElement.GetProperty("layers").EnumerateObject().ToDictionary(p => int.Parse(p.Name), p => p.Value.GetString());
            ignored = doc.RootElement.GetProperty("ignoredLayerCollisions").EnumerateArray()
                .Select(pair => pair.EnumerateArray().Select(n => Layer(n.GetString())).OrderBy(l => l).ToArray()).Select(l => (l[0], l[1])).ToHashSet();
        }

        internal static void Check(string tag)
        {
            Read();
            // An undefined tag throws InvalidOperationException in this stub, where Unity throws a
            // UnityException with the same kind of message.
            if (!tags.Contains(tag)) throw new InvalidOperationException("Tag: " + tag + " is not defined.");
        }

        // The pairs of layers whose colliders pass through each other.
        internal static bool Ignored(int a, int b)
        {
            Read();
            return ignored.Contains((Math.Min(a, b), Math.Max(a, b)));
        }

        internal static int Layer(string name)
        {
            Read();
            return layers.FirstOrDefault(p => p.Value == name, new KeyValuePair<int, string>(-1, null)).Key;
        }
    }

    public struct LayerMask
    {
        int mask;
        public int value { get { return mask; } set { mask = value; } }
        public static implicit operator int(LayerMask m) => m.mask;
        public static implicit operator LayerMask(int m) => new LayerMask { mask = m };
        public static int NameToLayer(string layerName) => Tags.Layer(layerName);
        public static int GetMask(params string[] layerNames) =>
            layerNames.Select(Tags.Layer).Where(l => l >= 0).Aggregate(0, (m, l) => m | 1 << l);
    }
}
