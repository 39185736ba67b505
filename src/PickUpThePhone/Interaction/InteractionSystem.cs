/*
 * Each frame, picks which active Interactable the player is looking at and calls its Interact when
 * E is pressed. Awake resolves the camera (a child camera first, then the main camera) and the
 * prompt label (a loaded-scene object named "Prompt Label", else a UI built in code).
 * CheckForInteractable sphere-casts forward, scores active interactables, stops at solid
 * non-interactable obstacles, and shows or hides the prompt only when the chosen target changes.
 * CheckForInput runs after it in Update, so a keypress acts on the target chosen in the same
 * frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.UI;

namespace PickUpThePhone.Interaction
{
    public class InteractionSystem : MonoBehaviour
    {
        [Header("References")]
        [SerializeField] private Camera playerCamera;
        [SerializeField] private TextMeshProUGUI promptLabel;

        [Header("Settings")]
        [SerializeField] private float maxDistance = 2.2f;
        [SerializeField] private float assistRadius = 0.35f;
        /// <summary>
        /// ~0 sets every bit, so by default the cast tests all layers.
        /// </summary>
        [SerializeField] private LayerMask interactLayer = ~0;

        /// <summary>
        /// Target chosen by the latest CheckForInteractable; CheckForInput reads it.
        /// </summary>
        private Interactable _currentTarget;
        /// <summary>
        /// Object toggled to show or hide the prompt; when null, the label's own GameObject is
        /// toggled instead.
        /// </summary>
        private GameObject promptRoot;

        private void Awake()
        {
            Debug.Log($"[InteractionSystem] Awake called on {gameObject.name}");
            if (playerCamera == null)
            {
                playerCamera = GetComponentInChildren<Camera>();
                if (playerCamera == null)
                    playerCamera = Camera.main;
            }
            Debug.Log($"[InteractionSystem] Resolved playerCamera: {playerCamera}");

            if (promptLabel == null)
            {
                // FindObjectsOfTypeAll also returns inactive objects and assets, so the
                // scene.isLoaded check keeps only instances in loaded scenes; the first match wins
                // and becomes its own prompt root.
                foreach (var tmp in Resources.FindObjectsOfTypeAll<TextMeshProUGUI>())
                {
                    if (tmp.name == "Prompt Label" && tmp.gameObject.scene.isLoaded)
                    {
                        promptLabel = tmp;
                        promptRoot = tmp.gameObject;
                        break;
                    }
                }
            }
            Debug.Log($"[InteractionSystem] Resolved promptLabel: {promptLabel}");

            if (promptLabel == null)
            {
                // Reached when neither the inspector nor the search supplied a label; the built UI
                // also sets promptRoot to its panel.
                CreatePromptUi();
            }
        }

        private void Update()
        {
            CheckForInteractable();
            CheckForInput();
        }

        private void CheckForInteractable()
        {
            if (playerCamera == null)
                return;

            // The origin is moved 0.08 units ahead of the camera along its view direction, so the
            // cast starts just in front of it.
            var rayOrigin = playerCamera.transform.position + playerCamera.transform.forward * 0.08f;
            var ray = new Ray(rayOrigin, playerCamera.transform.forward);
            
            Debug.DrawRay(rayOrigin, playerCamera.transform.forward * maxDistance, Color.red);

            // QueryTriggerInteraction.Collide makes trigger colliders count as hits, so
            // interactables with only trigger colliders are still found.
            var hits = Physics.SphereCastAll(ray, assistRadius, maxDistance, interactLayer, QueryTriggerInteraction.Collide);
            // SphereCastAll returns hits in no set order; sorting nearest first lets the obstacle
            // break below cut off everything behind the first blocking collider.
            System.Array.Sort(hits, (a, b) => a.distance.CompareTo(b.distance));

            Interactable best = null;
            var bestScore = float.NegativeInfinity;

            foreach (var hit in hits)
            {
                // Skips colliders in the player's own hierarchy.
                if (hit.collider.transform.IsChildOf(transform) || hit.collider.gameObject == gameObject)
                    continue;

                var interactable = hit.collider.GetComponentInParent<Interactable>();
                
                if (interactable != null && interactable.isActive)
                {
                    var direction = playerCamera.transform.forward;
                    var target = (interactable.transform.position - playerCamera.transform.position).normalized;
                    var alignment = Vector3.Dot(direction, target);
                    var distanceBonus = 1f - Mathf.Clamp01(hit.distance / maxDistance);
                    // Example: with priority 0, a straight-on view (alignment 1) and a hit at 1.1
                    // of 2.2 units, the score is 0 + 2 + 0.5 = 2.5. Alignment uses the
                    // interactable's transform position, not the hit point.
                    var score = interactable.priority + alignment * 2f + distanceBonus;

                    // Strict greater-than keeps the earlier, nearer hit on a tie.
                    if (score > bestScore)
                    {
                        bestScore = score;
                        best = interactable;
                    }
                }
                else
                {
                    // Triggers never block; a solid collider without an active Interactable blocks
                    // unless it is tied to one.
                    if (!hit.collider.isTrigger)
                    {
                        bool hittingSelf = false;
                        // Looks through all hits for an active Interactable that is an ancestor,
                        // descendant or sibling (same parent) of this collider; such a collider
                        // counts as part of that object and does not block.
                        for (int i = 0; i < hits.Length; i++)
                        {
                            var intr = hits[i].collider.GetComponentInParent<Interactable>();
                            if (intr != null && intr.isActive)
                            {
                                if (intr.transform.IsChildOf(hit.collider.transform) || hit.collider.transform.IsChildOf(intr.transform))
                                {
                                    hittingSelf = true;
                                    break;
                                }
                                else if (hit.collider.transform.parent != null && intr.transform.parent != null && hit.collider.transform.parent == intr.transform.parent)
                                {
                                    hittingSelf = true;
                                    break;
                                }
                            }
                        }

                        if (!hittingSelf)
                        {
                            Debug.Log($"[InteractionSystem] Raycast blocked by solid obstacle: {hit.collider.gameObject.name}");
                            // Breaking ends the scan, so anything farther than this obstacle is
                            // ignored even if it would score higher.
                            break;
                        }
                    }
                }
            }

            if (best != null)
            {
                // The prompt is only rewritten when the target or its text changes, not every frame.
                if (_currentTarget != best || (promptLabel != null && promptLabel.text != FormatPrompt(best.promptText)))
                {
                    _currentTarget = best;
                    ShowPrompt(_currentTarget.promptText);
                }
            }
            else
            {
                // The prompt is hidden once, when the target is lost, not on every frame.
                if (_currentTarget != null)
                {
                    _currentTarget = null;
                    HidePrompt();
                }
            }
        }

        private void CheckForInput()
        {
            if (_currentTarget == null)
                return;

            // Keyboard.current is null when no keyboard is present, so E is read only if one
            // exists.
            if (Keyboard.current != null && Keyboard.current.eKey.wasPressedThisFrame)
            {
                Debug.Log($"[InteractionSystem] E key pressed. Interacting with: {_currentTarget.gameObject.name}");
                _currentTarget.Interact();
            }
        }

        private void ShowPrompt(string text)
        {
            if (promptLabel == null)
                return;

            promptLabel.text = FormatPrompt(text);
            (promptRoot != null ? promptRoot : promptLabel.gameObject).SetActive(true);
        }

        private void HidePrompt()
        {
            if (promptLabel == null)
                return;

            (promptRoot != null ? promptRoot : promptLabel.gameObject).SetActive(false);
        }

        /// <summary>
        /// Builds a screen-space overlay canvas scaled from a 1920x1080 reference, a
        /// semi-transparent black 460x72 panel anchored at 18% of screen height, and an auto-sized
        /// label inset 18 by 8 pixels; the panel starts hidden.
        /// </summary>
        private void CreatePromptUi()
        {
            var canvasGo = new GameObject("Interaction Prompt Canvas");
            var canvasComp = canvasGo.AddComponent<Canvas>();
            canvasComp.renderMode = RenderMode.ScreenSpaceOverlay;
            // Sorting order 90 draws this canvas above overlay canvases with a lower order.
            canvasComp.sortingOrder = 90;
            var scaler = canvasGo.AddComponent<CanvasScaler>();
            scaler.uiScaleMode = CanvasScaler.ScaleMode.ScaleWithScreenSize;
            scaler.referenceResolution = new Vector2(1920f, 1080f);
            canvasGo.AddComponent<GraphicRaycaster>();

            var panelGo = new GameObject("Prompt Panel");
            panelGo.transform.SetParent(canvasGo.transform, false);
            promptRoot = panelGo;
            var bg = panelGo.AddComponent<Image>();
            bg.color = new Color(0f, 0f, 0f, 0.65f);

            var rect = panelGo.GetComponent<RectTransform>();
            rect.anchorMin = new Vector2(0.5f, 0.18f);
            rect.anchorMax = new Vector2(0.5f, 0.18f);
            rect.pivot = new Vector2(0.5f, 0.5f);
            rect.sizeDelta = new Vector2(460f, 72f);

            var labelGo = new GameObject("Prompt Label");
            labelGo.transform.SetParent(panelGo.transform, false);
            promptLabel = labelGo.AddComponent<TextMeshProUGUI>();
            promptLabel.alignment = TextAlignmentOptions.Center;
            promptLabel.color = Color.white;
            promptLabel.fontSize = 30;
            promptLabel.enableAutoSizing = true;
            promptLabel.fontSizeMin = 18;
            promptLabel.fontSizeMax = 30;

            var labelRect = promptLabel.GetComponent<RectTransform>();
            labelRect.anchorMin = Vector2.zero;
            labelRect.anchorMax = Vector2.one;
            labelRect.offsetMin = new Vector2(18f, 8f);
            labelRect.offsetMax = new Vector2(-18f, -8f);

            panelGo.SetActive(false);
        }

        /// <summary>
        /// Makes sure the key hint is present. Blank text gives "[E]", and text containing neither
        /// "[E]" nor " E" is prefixed, e.g. "Open" becomes "[E] Open". Text such as "Open door [E]"
        /// is returned unchanged.
        /// </summary>
        private static string FormatPrompt(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
                return "[E]";

            if (!text.Contains("[E]") && !text.Contains(" E"))
                return $"[E] {text}";

            return text;
        }
    }
}
