// A stand-in for Unity UI (UnityEngine.UI, UnityEngine.EventSystems) and TextMeshPro: the widgets hold their values.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    /// <summary>
    /// There are only two event kinds here, while Unity's EventTriggerType has many more, such as
    /// PointerClick.
    /// </summary>
    public enum EventTriggerType { Select, Submit }

    // Calls wired to a UI object's events, as the inspector wires them.
    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class Entry
        {
            public EventTriggerType eventID;
            public UnityEvent callback = new UnityEvent();
        }
        public List<Entry> triggers = new List<Entry>();
        internal void Raise(EventTriggerType id) { foreach (Entry e in triggers.Where(e => e.eventID == id)) e.callback.Invoke(); }
    }

    public class EventSystem : UIBehaviour
    {
        static readonly List<EventSystem> enabled = new List<EventSystem>();
        // The first event system enabled, as in Unity.
        public static EventSystem current => enabled.FirstOrDefault();
        public GameObject firstSelectedGameObject;
        [NonSerialized] internal GameObject selected;

        internal void Select(GameObject go)
        {
            if (go == selected) return;
            selected = go;
            go?.GetComponent<EventTrigger>()?.Raise(EventTriggerType.Select);
        }

        void OnEnable()
        {
            enabled.Add(this);
            if (firstSelectedGameObject) Select(firstSelectedGameObject);
        }

        void OnDisable() => enabled.Remove(this);

        // Navigate moves the selection to the next or previous active button in the hierarchy; Submit clicks it.
        internal void Navigate(Vector2 direction)
        {
            List<UI.Button> buttons = FindObjectsOfType<UI.Button>().Where(b => b.interactable).ToList();
            int at = buttons.FindIndex(b => b.gameObject == selected);
            int step = direction.y < 0 || direction.x > 0 ? 1 : -1;
            if (at < 0) Select(buttons.FirstOrDefault()?.gameObject);
            else if (at + step >= 0 && at + step < buttons.Count) Select(buttons[at + step].gameObject);
        }

        internal void Submit()
        {
            var button = selected ? selected.GetComponent<UI.Button>() : null;
            if (button == null || !button.isActiveAndEnabled || !button.interactable) return;
            selected.GetComponent<EventTrigger>()?.Raise(EventTriggerType.Submit);
            button.onClick.Invoke();
        }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        Material m_Material;
        // Without a material of its own a graphic uses a default one.
        public Material material { get => m_Material ?? (m_Material = new Material { name = "Default UI Material" }); set => m_Material = value; }
    }
    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        /// <summary>
        /// The amount is kept as given, while Unity's Image clamps fillAmount to between 0 and 1.
        /// </summary>
        public float fillAmount { get; set; } = 1;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual void Select() { if (EventSystems.EventSystem.current) EventSystems.EventSystem.current.Select(gameObject); }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Slider : Selectable
    {
        /// <summary>
        /// The value is stored as given, while Unity's Slider clamps it to its minimum and maximum
        /// (0 to 1 by default) and raises onValueChanged.
        /// </summary>
        public float value { get; set; }
    }

}

namespace UnityEngine
{
    public class Canvas : Behaviour { }
}

namespace TMPro
{
    public class TMP_Text : UnityEngine.UI.MaskableGraphic
    {
        public string text { get; set; } = "";
        public float alpha { get => color.a; set => color = new UnityEngine.Color(color.r, color.g, color.b, value); }
        public void SetText(string sourceText) => text = sourceText;
    }
    public class TextMeshProUGUI : TMP_Text { }
}
