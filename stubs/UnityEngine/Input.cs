// A stand-in for Unity's old input manager (Input.GetKey/GetKeyDown) and Gizmos.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        None, Escape, Space, Return, UpArrow, DownArrow, LeftArrow, RightArrow,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>();
        static readonly Dictionary<KeyCode, int> pressedFrame = new Dictionary<KeyCode, int>(), releasedFrame = new Dictionary<KeyCode, int>();

        public static bool GetKey(KeyCode key) => held.Contains(key) || releasedFrame.TryGetValue(key, out int f) && f == Time.frameCount;
        public static bool GetKeyDown(KeyCode key) => pressedFrame.TryGetValue(key, out int f) && f == Time.frameCount;

        // A key that goes down counts as pressed in the next frame; one let go before that frame is still held in it.
        internal static void SetKey(KeyCode key, bool down)
        {
            if (down && held.Add(key)) pressedFrame[key] = Time.frameCount + 1;
            if (down || !held.Remove(key)) return;
            if (pressedFrame.TryGetValue(key, out int f) && f > Time.frameCount) releasedFrame[key] = f;
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawLineList(Vector3[] points) { }
        public static void DrawMesh(Mesh mesh, Vector3 position, Quaternion rotation) { }
    }
}
