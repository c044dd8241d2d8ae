// A stand-in for Cinemachine and the Visual Effect Graph (UnityEngine.VFX).
using System.Collections.Generic;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTargetGroup : MonoBehaviour
    {
        internal readonly List<(Transform t, float weight, float radius)> members = new List<(Transform, float, float)>();
        public void AddMember(Transform t, float weight, float radius) => members.Add((t, weight, radius));
        public void RemoveMember(Transform t) => members.RemoveAll(m => m.t == t);
    }

    public class CinemachineComponentBase : MonoBehaviour
    {
        public Transform FollowTarget => GetComponent<CinemachineVirtualCamera>()?.Follow;
    }

    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public float m_MaximumDistance = 5000;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public Transform Follow;
        public bool PreviousStateIsValid { get; set; }
        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponent<T>();
    }
}

namespace UnityEngine.VFX
{
    public class VisualEffect : Behaviour
    {
        readonly Dictionary<string, object> values = new Dictionary<string, object>();
        public Vector4 GetVector4(string name) => values.TryGetValue(name, out object v) ? (Vector4)v : default;
        public void SetVector4(string name, Vector4 v) => values[name] = v;
        public void Play() { }
        public void Stop() { }
        public Gradient GetGradient(string name) => values.TryGetValue(name, out object v) ? (Gradient)v : new Gradient();
        public void SetGradient(string name, Gradient g) => values[name] = g;
    }
}
