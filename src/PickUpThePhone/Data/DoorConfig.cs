using UnityEngine;

// Что происходит когда дверь выбрана
namespace PickUpThePhone.Data
{
    [System.Serializable]
    public class DoorEvent
    {
        public enum EventType
        {
            NextRoom,           // перейти в следующую комнату
            /// <summary>
            /// nightmareIncrease gives the amount.
            /// </summary>
            IncreaseNightmare,  // усложнить сценарий +N раз
            Death,              // игрок умирает
            Custom              // вызвать UnityEvent (например анимация двери)
        }

        [Tooltip("What happens when this door is chosen")]
        public EventType eventType;

        [Tooltip("Custom event fired when this door is chosen (only for Custom)")]
        public UnityEngine.Events.UnityEvent onCustomEvent;

        [Tooltip("How much to increase nightmare level (only for IncreaseNightmare)")]
        [Range(0, 3)]
        public int nightmareIncrease = 1;
    }

    // Данные одной двери — подпись и событие при выборе
    [System.Serializable]
    public class DoorConfig
    {
        [Tooltip("Label for debugging in the inspector")]
        public string label;

        [Tooltip("Event triggered when the player chooses this door")]
        public DoorEvent doorEvent;
    }
}
