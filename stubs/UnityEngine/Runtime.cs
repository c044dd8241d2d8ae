// A stand-in for Unity's Time, Debug, Random, Application and Cursor.
using System;

namespace UnityEngine
{
    public static class Time
    {
        static float frameDelta;
        static bool inFixed;
        /// <summary>
        /// Here time keeps the frame's value inside the fixed step, unlike Unity, where Time.time
        /// read during FixedUpdate gives Time.fixedTime.
        /// </summary>
        public static float time { get; private set; }
        internal static float unscaledTime { get; private set; }
        internal static float fixedTime { get; private set; }
        public static float unscaledDeltaTime { get; private set; }
        public static float deltaTime => inFixed ? fixedDeltaTime : frameDelta;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float timeScale { get; set; } = 1;
        internal static int frameCount { get; private set; }

        internal static void Advance(float dt)
        {
            frameCount++;
            unscaledDeltaTime = dt;
            unscaledTime += dt;
            frameDelta = dt * timeScale;
            time += frameDelta;
        }
        internal static void BeginFixed() { inFixed = true; fixedTime += fixedDeltaTime; }
        internal static void EndFixed() { inFixed = false; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        /// <summary>
        /// Both draw methods do nothing in this stub, unlike Unity, which draws the line in the
        /// Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color = default, float duration = 0) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color = default, float duration = 0) { }
    }

    public static class Random
    {
        static System.Random generator = new System.Random();
        /// <summary>
        /// This uses System.Random, so a seed gives other numbers here than it does in Unity.
        /// </summary>
        public static void InitState(int seed) => generator = new System.Random(seed);
        public static int Range(int minInclusive, int maxExclusive) => maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (float)generator.NextDouble() * (maxInclusive - minInclusive);
    }

    public static class Application
    {
        public static event Action quitting;
        // The build output stands for the project's Assets folder; where it is, is printed when it is asked for.
        public static string dataPath
        {
            get
            {
                Console.WriteLine("Application.dataPath " + AppContext.BaseDirectory);
                return AppContext.BaseDirectory.TrimEnd('/', '\\');
            }
        }
        public static void Quit()
        {
            Console.WriteLine("Application.Quit");
            Close();
        }

        // The player is closed: what listens for quitting hears of it.
        internal static void Close() => quitting?.Invoke();
    }

    public static class Cursor
    {
        public static bool visible { get; set; } = true;
    }
}
