// Stand-in for UnityEngine.UI controls (com.unity.ugui): Selectable, Button, Slider.
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        [SerializeField] private bool m_Interactable = true;

        public bool interactable { get => m_Interactable; set => m_Interactable = value; }

        /// <summary>Active in hierarchy, enabled and interactable.</summary>
        public bool IsInteractable() => this != null && enabled && gameObject.activeInHierarchy && m_Interactable;
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        [SerializeField] private ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick { get => m_OnClick; set => m_OnClick = value; }

        /// <summary>
        /// The pointer button is not checked; Unity's Button reacts only to the left button.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData) => Press();

        /// <summary>Runs onClick when the button is active, enabled and interactable; true if it ran.</summary>
        internal bool Press()
        {
            // CanvasGroup settings are not considered here, unlike Unity.
            if (!IsInteractable()) return false;
            m_OnClick.Invoke();
            return true;
        }
    }

    public class Slider : Selectable
    {
        [SerializeField] private RectTransform m_HandleRect;
        [SerializeField] private float m_MinValue = 0f;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;

        public RectTransform handleRect { get => m_HandleRect; set => m_HandleRect = value; }
        /// <summary>
        /// No onValueChanged is sent when the value changes, unlike Unity's Slider.
        /// </summary>
        public float maxValue { get => m_MaxValue; set { m_MaxValue = value; this.value = m_Value; } }
        /// <summary>Clamped to minValue..maxValue.</summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp(value, m_MinValue, m_MaxValue); }
    }
}
