// A stand-in for Unity's Input System package: action assets and maps, PlayerInput delivery, PlayerInputManager and devices.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.InputSystem
{
    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }
    /// <summary>
    /// Only two device changes exist here, while the Input System's InputDeviceChange also has
    /// others, such as Disconnected and Reconnected.
    /// </summary>
    public enum InputDeviceChange { Added, Removed }

    public class InputDevice
    {
        internal readonly int number;
        internal InputDevice(int number) { this.number = number; }
    }

    public sealed class InputAction
    {
        internal readonly bool isValue;
        public string name { get; }
        internal InputAction(string name, bool isValue) { this.name = name; this.isValue = isValue; }

        public struct CallbackContext
        {
            internal object value;
            public InputAction action { get; internal set; }
            public InputActionPhase phase { get; internal set; }
            public bool started => phase == InputActionPhase.Started;
            public bool performed => phase == InputActionPhase.Performed;
            public bool canceled => phase == InputActionPhase.Canceled;
            /// <summary>
            /// A value of another type gives that type's default here, unlike the Input System,
            /// which throws when the value is read as a type it does not have.
            /// </summary>
            public T ReadValue<T>() where T : struct => value is T t ? t : default;
        }
    }

    public sealed class InputActionMap
    {
        public string name { get; }
        internal readonly List<InputAction> actions;
        internal InputActionMap(string name, IEnumerable<InputAction> actions) { this.name = name; this.actions = actions.ToList(); }
        internal InputAction Find(string action) => actions.FirstOrDefault(a => a.name == action);
    }

    // An actions asset: its maps, each with its actions; those listed as values carry a Vector2, the rest are buttons.
    public class InputActionAsset : ScriptableObject
    {
        [Serializable]
        internal class Map
        {
            public string name = "";
            public List<string> actions = new List<string>(), values = new List<string>();
        }
        [SerializeField] internal List<Map> m_ActionMaps = new List<Map>();
        [NonSerialized] List<InputActionMap> maps;

        internal List<InputActionMap> Maps => maps ?? (maps = m_ActionMaps.Select(m => new InputActionMap(m.name, m.actions.Select(a => new InputAction(a, m.values.Contains(a))))).ToList());
        internal InputActionMap FindActionMap(string map) => Maps.FirstOrDefault(m => m.name == map);
    }

    public class InputValue
    {
        internal object value;
        /// <summary>
        /// As with ReadValue here, asking for the wrong type gives its default rather than throwing
        /// as the Input System does.
        /// </summary>
        public T Get<T>() where T : struct => value is T t ? t : default;
    }

    public class PlayerInput : MonoBehaviour
    {
        [Serializable]
        public class ActionEvent : UnityEvent<InputAction.CallbackContext>
        {
            public string actionName = "";
        }

        [SerializeField] internal InputActionAsset m_Actions;
        [SerializeField] string m_DefaultActionMap = "";
        [SerializeField] internal List<ActionEvent> m_ActionEvents = new List<ActionEvent>();
        internal InputDevice device;
        internal PlayerInputManager manager;
        InputActionMap current;
        readonly HashSet<string> held = new HashSet<string>();

        void OnDestroy() { if (manager) manager.Left(this); }

        public InputActionAsset actions => m_Actions;
        internal InputActionMap currentActionMap => current ?? (current = m_Actions?.FindActionMap(m_DefaultActionMap) ?? m_Actions?.Maps.FirstOrDefault());
        public void SwitchCurrentActionMap(string mapNameOrId)
        {
            // The old map's held actions are canceled as it is left.
            InputActionMap next = m_Actions.FindActionMap(mapNameOrId);
            if (next != currentActionMap) foreach (string action in held.ToList()) Deliver(action, true, null);
            current = next;
        }

        // One change of an action: a press (started, performed), a release (canceled) or a new value.
        internal void Deliver(string actionName, bool release, Vector2? axis)
        {
            InputAction action = currentActionMap?.Find(actionName);
            if (action == null || !isActiveAndEnabled) return;
            object value = action.isValue ? axis ?? Vector2.zero : (object)(release ? 0f : 1f);
            bool cancel = release || action.isValue && (Vector2)value == Vector2.zero;
            if (cancel) held.Remove(actionName); else held.Add(actionName);
            var phases = cancel ? new[] { InputActionPhase.Canceled } : new[] { InputActionPhase.Started, InputActionPhase.Performed };
            List<ActionEvent> wired = m_ActionEvents.Where(e => e.actionName == actionName || e.actionName.EndsWith("/" + actionName)).ToList();
            if (m_ActionEvents.Count > 0)
            {
                foreach (InputActionPhase p in phases)
                    foreach (ActionEvent e in wired) e.Invoke(new InputAction.CallbackContext { action = action, phase = p, value = value });
                return;
            }
            // Without wired events the actions go to the On<Action> methods of the object's components.
            var ctx = new InputAction.CallbackContext { action = action, phase = phases.Last(), value = value };
            foreach (MonoBehaviour b in gameObject.GetComponents<MonoBehaviour>())
            {
                var m = Messages.Find(b.GetType(), "On" + actionName);
                if (m == null) continue;
                var ps = m.GetParameters();
                if (ps.Length == 0) { if (!cancel) Messages.Invoke(b, m, null); }
                else if (ps[0].ParameterType == typeof(InputValue)) { if (!cancel || action.isValue) Messages.Invoke(b, m, new object[] { new InputValue { value = value } }); }
                else if (ps[0].ParameterType == typeof(InputAction.CallbackContext)) Messages.Invoke(b, m, new object[] { ctx });
            }
        }
    }

    public class PlayerInputManager : MonoBehaviour
    {
        public GameObject playerPrefab;
        public event Action<PlayerInput> onPlayerJoined;
        public event Action<PlayerInput> onPlayerLeft;
        [SerializeField] int m_MaxPlayerCount = -1;
        int playerCount;

        // A new device joins: a player from the prefab, paired with it, with its own copy of the actions; none past the scene's limit.
        internal void Join(InputDevice device)
        {
            if (m_MaxPlayerCount >= 0 && playerCount >= m_MaxPlayerCount)
            {
                Debug.Log("No player joins: " + m_MaxPlayerCount + " players at most");
                return;
            }
            playerCount++;
            PlayerInput player = Instantiate(playerPrefab).GetComponent<PlayerInput>();
            player.device = device;
            player.manager = this;
            player.m_Actions = Instantiate(player.m_Actions);
            onPlayerJoined?.Invoke(player);
        }

        internal void Left(PlayerInput player)
        {
            playerCount--;
            onPlayerLeft?.Invoke(player);
        }
    }

    public static class InputSystem
    {
        public static event Action<InputDevice, InputDeviceChange> onDeviceChange;
        // Each listener is called on its own; what one throws is logged, as the Input System does.
        internal static void RaiseDeviceChange(InputDevice device, InputDeviceChange change)
        {
            foreach (Action<InputDevice, InputDeviceChange> listener in onDeviceChange?.GetInvocationList() ?? new Delegate[0])
            {
                try { listener(device, change); }
                catch (Exception e) { Debug.LogError(e.GetType().Name + ": " + e.Message); }
            }
        }
    }
}

namespace UnityEngine.InputSystem.UI
{
    public class InputSystemUIInputModule : EventSystems.UIBehaviour
    {
        public InputActionAsset actionsAsset { get; set; }

        // The UI actions of a device: Navigate moves the event system's selection, Submit clicks it.
        internal void Process(string action, bool release, Vector2? axis)
        {
            var events = GetComponent<EventSystems.EventSystem>();
            if (!isActiveAndEnabled || release || events == null) return;
            if (action == "Navigate" && axis != null && axis != Vector2.zero) events.Navigate(axis.Value);
            if (action == "Submit") events.Submit();
        }
    }

    public class MultiplayerEventSystem : EventSystems.EventSystem { }
}
