using UnityEngine;
using UnityEngine.Events;

namespace PickUpThePhone.Interaction
{
    /// <summary>
    /// Attach to any object the player can interact with.
    /// Works with UnityEvent.
    /// </summary>
    public class Interactable : MonoBehaviour
    {
        [Tooltip("Prompt text shown when the player looks at this object")]
        public string promptText = "Взаимодействовать [E]";

        [Tooltip("Fired when the player interacts with this object")]
        public UnityEvent onInteract = new UnityEvent();

        [Tooltip("Can the player currently interact with this object?")]
        public bool isActive = true;

        [Tooltip("Higher priority wins when multiple interactables are close to the crosshair")]
        public int priority = 0;

        /// <summary>Called by InteractionSystem when the player hits E/Click.</summary>
        public void Interact()
        {
            // Disabling is done through isActive. Listeners stay attached but are not called.
            if (!isActive) return;
            onInteract?.Invoke();
        }
    }
}
