/*
 * Slides a drawer between its starting local position and that position plus openOffset each time
 * its Interactable fires. ToggleDrawer only flips the target and the prompt text. Update then
 * moves the transform toward the target at speed units per second, so a toggle during motion
 * simply reverses direction.
 */
using PickUpThePhone.Interaction;
using UnityEngine;

namespace PickUpThePhone.Furniture
{
    [RequireComponent(typeof(Interactable))]
    public class InteractiveDrawer : MonoBehaviour
    {
        [Header("Movement Settings")]
        public Vector3 openOffset = new Vector3(0f, 0f, 0.35f);
        [SerializeField] private float speed = 3f;

        private Interactable _interactable;
        private Vector3 _closedPosition;
        private Vector3 _openPosition;
        private bool _isOpen;
        private Vector3 _targetPosition;

        private void Awake()
        {
            _interactable = GetComponent<Interactable>();
            _interactable.onInteract.AddListener(ToggleDrawer);
            // Priority 0 adds nothing to the InteractionSystem score, so a drawer is picked only
            // through alignment and distance.
            _interactable.priority = 0;
            _interactable.promptText = "Открыть ящик [E]";
        }

        private void Start()
        {
            // Positions are local, so they follow the parent; with the default offset the open
            // point lies 0.35 units along local z.
            _closedPosition = transform.localPosition;
            _openPosition = _closedPosition + openOffset;
            _targetPosition = _closedPosition;
        }

        private void Update()
        {
            if (transform.localPosition != _targetPosition)
            {
                transform.localPosition = Vector3.MoveTowards(
                    transform.localPosition,
                    _targetPosition,
                    speed * Time.deltaTime
                );
            }
        }

        public void ToggleDrawer()
        {
            _isOpen = !_isOpen;
            _targetPosition = _isOpen ? _openPosition : _closedPosition;

            _interactable.promptText = _isOpen ? "Закрыть ящик [E]" : "Открыть ящик [E]";
        }

        private void OnDestroy()
        {
            if (_interactable != null)
                _interactable.onInteract.RemoveListener(ToggleDrawer);
        }
    }
}
