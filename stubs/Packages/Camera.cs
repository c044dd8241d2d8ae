// A stand-in for Cinemachine (a target group and a virtual camera that frames it, posing the main camera) and the Visual Effect Graph.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    public class CinemachineTargetGroup : MonoBehaviour, ITicked
    {
        internal readonly List<(Transform t, float weight, float radius)> members = new List<(Transform, float, float)>();
        public void AddMember(Transform t, float weight, float radius) => members.Add((t, weight, radius));
        public void RemoveMember(Transform t) => members.RemoveAll(m => m.t == t);

        // The group's transform stands at the weighted centre of its members.
        void ITicked.Tick(int phase)
        {
            var live = members.Where(m => m.t && m.weight > 0).ToList();
            if (phase != 1 || live.Count == 0) return;
            transform.position = live.Aggregate(Vector3.zero, (sum, m) => sum + m.t.position * m.weight) / live.Sum(m => m.weight);
        }

        internal float Spread => members.Where(m => m.t).Select(m => Vector3.Distance(m.t.position, transform.position) + m.radius).DefaultIfEmpty(0).Max();
    }

    public class CinemachineComponentBase : MonoBehaviour
    {
        public Transform FollowTarget => GetComponent<CinemachineVirtualCamera>()?.Follow;
    }

    public class CinemachineFramingTransposer : CinemachineComponentBase
    {
        public float m_MaximumDistance = 5000;
    }

    // Looks along its own forward at what it follows, from a distance that fits a target group's spread, and poses the main camera.
    public class CinemachineVirtualCamera : MonoBehaviour, ITicked
    {
        const float MinimumDistance = 10;
        public Transform Follow;
        public bool PreviousStateIsValid { get; set; }

        public T GetCinemachineComponent<T>() where T : CinemachineComponentBase => GetComponent<T>();

        // It takes its pose when it starts and after each LateUpdate.
        void Start() => ((ITicked)this).Tick(1);

        void ITicked.Tick(int phase)
        {
            if (phase != 1 || !isActiveAndEnabled || Follow == null) return;
            Camera main = Camera.main;
            float fov = main ? main.fieldOfView : 60;
            float spread = Follow.GetComponent<CinemachineTargetGroup>()?.Spread ?? 0;
            float max = GetComponent<CinemachineFramingTransposer>()?.m_MaximumDistance ?? float.MaxValue;
            float needed = Mathf.Max(MinimumDistance, spread / Mathf.Tan(fov * Mathf.Deg2Rad / 2));
            // At the cap it stays a hair beyond it, so that the distance measured back is not short of it.
            float distance = needed < max ? needed : max * 1.0001f;
            transform.position = Follow.position - transform.forward * distance;
            PreviousStateIsValid = true;
            if (main) main.transform.SetPositionAndRotation(transform.position, transform.rotation);
        }
    }
}

namespace UnityEngine.VFX
{
    // A visual effect's exposed properties, by name: vectors and gradients.
    public class VisualEffect : Behaviour
    {
        [Serializable]
        internal class Property
        {
            public string name = "";
            public Vector4 vector;
            public Gradient gradient = new Gradient();
        }
        [SerializeField] internal List<Property> m_Properties = new List<Property>();

        Property Find(string name)
        {
            Property p = m_Properties.FirstOrDefault(x => x.name == name);
            if (p == null) m_Properties.Add(p = new Property { name = name });
            return p;
        }
        public void Play() { }
        public void Stop() { }
        public Vector4 GetVector4(string name) => Find(name).vector;
        public void SetVector4(string name, Vector4 v) => Find(name).vector = v;
        public Gradient GetGradient(string name) => Find(name).gradient;
        public void SetGradient(string name, Gradient g) => Find(name).gradient = g;
    }
}
