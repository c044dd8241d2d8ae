// A stand-in for Unity UI (UnityEngine.UI, UnityEngine.EventSystems) and TextMeshPro: the widgets hold their values.
using System;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour { }

    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject firstSelectedGameObject;
        public GameObject currentSelectedGameObject { get; private set; }
        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
        void OnEnable() { current = this; }
    }
}

namespace UnityEngine.UI
{
    public class Graphic : EventSystems.UIBehaviour
    {
        public Color color { get; set; } = Color.white;
        public Material material { get; set; }
    }
    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        public Sprite sprite { get; set; }
        public float fillAmount { get; set; } = 1;
    }

    public class Selectable : EventSystems.UIBehaviour
    {
        public bool interactable { get; set; } = true;
        public virtual void Select() => EventSystems.EventSystem.current?.SetSelectedGameObject(gameObject);
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }
    }

    public class Slider : Selectable
    {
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
