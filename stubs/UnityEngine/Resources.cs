// A stand-in for UnityEngine.Resources: assets by path from the JSON placeholders under Assets/Resources.
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Resources
    {
        internal static string Root => Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path) => Load(path, typeof(Object));
        public static Object Load(string path, Type type)
        {
            string file = Path.Combine(Root, path + ".json");
            return File.Exists(file) ? Assets.Load(path, type) : null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            string dir = Path.Combine(Root, path);
            if (!Directory.Exists(dir)) return new Object[0];
            return Directory.GetFiles(dir, "*.json", SearchOption.AllDirectories).OrderBy(f => f, StringComparer.Ordinal)
                .Select(f => Path.GetRelativePath(Root, f)[..^5].Replace('\\', '/'))
                .Select(p => Assets.Load(p, type)).Where(a => a != null).ToArray();
        }
    }

    // Reads one asset placeholder; the format is in the project's design notes.
    internal static class Assets
    {
        internal static Object Load(string path, Type type) => throw new NotSupportedException("Asset placeholders are not read yet: " + path);
    }
}
