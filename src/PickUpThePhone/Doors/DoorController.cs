/*
 * Connects one door to its Interactable. Setup stores the door's config and prompt text, and Lock
 * and Unlock switch whether the door can be targeted. A player interaction is forwarded as the
 * config's DoorEvent through OnDoorChosen, so it does nothing until Setup supplies a config with
 * an event.
 */
using System;
using PickUpThePhone.Interaction;
using PickUpThePhone.Data;
using UnityEngine;

namespace PickUpThePhone.Doors
{
    [RequireComponent(typeof(Interactable))]
    public class DoorController : MonoBehaviour
    {
        private Interactable _interactable;
        private DoorConfig _config;

        public event Action<DoorEvent> OnDoorChosen;

        private void Awake()
        {
            _interactable = GetComponent<Interactable>();
            _interactable.onInteract.AddListener(OnPlayerInteract);
            Lock(); // начинаем заблокированными, откроем когда придёт время
        }

        public void Setup(DoorConfig config)
        {
            _config = config;
            // A null config or empty label falls back to the generic prompt; otherwise the label
            // is used, e.g. "Exit" becomes "Exit [E]".
            _interactable.promptText = string.IsNullOrEmpty(config?.label)
                ? "Открыть дверь [E]"
                : $"{config.label} [E]";
        }

        public void Lock()
        {
            _interactable.isActive = false;
        }

        public void Unlock()
        {
            _interactable.isActive = true;
        }

        private void OnPlayerInteract()
        {
            if (_config?.doorEvent == null)
                return;

            OnDoorChosen?.Invoke(_config.doorEvent);
        }

        private void OnDestroy()
        {
            if (_interactable != null)
                _interactable.onInteract.RemoveListener(OnPlayerInteract);
        }
    }
}
