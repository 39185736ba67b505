/*
 * Runs the room loop. It walks a list of sequence entries, and for each phone call it configures
 * the doors, hands the call to the phone, waits for a door choice and then fades to the next
 * entry. Awake and Start fill in missing scene wiring through name lookups: the phone, the doors
 * sorted left to right, the nightstand drawers and the handset collider. They also build a
 * four-call sequence when none is assigned. Door choices arrive through HandleDoorEvent, which
 * locks every door, applies the event and calls TransitionToNext. The _transitioning flag and the
 * door locks keep a second choice from being handled until the next entry loads. Nightmare level
 * is a running sum of door increases, announced through OnNightmareChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.InputSystem;
using UnityEngine.SceneManagement;
using PickUpThePhone.Data;
using PickUpThePhone.Doors;
using PickUpThePhone.Interaction;
using PickUpThePhone.Phone;
using PickUpThePhone.UI;

namespace PickUpThePhone.Progression
{
    /// <summary>
    /// Main progression controller. Manages the sequence of rooms/calls, 
    /// door logic (fake/real), nightmare levels, and scene transitions.
    /// </summary>
    public class GameProgressionController : MonoBehaviour
    {
        [Header("Data")]
        [SerializeField] private GameSequence gameSequence;

        [Header("Scene References")]
        [SerializeField] private PhoneController phone;
        /// <summary>
        /// Door i in this array gets config i of each call, so the order matters; auto-resolved
        /// arrays are sorted by world x.
        /// </summary>
        [SerializeField] private DoorController[] doors = new DoorController[3];
        [SerializeField] private FadeTransition fadeTransition;

        [Header("Settings")]
        [SerializeField] private float transitionDuration = 1f;

        // --- State ---
        private int _currentIndex;
        /// <summary>
        /// Starts at 0 and changes only by door increases or the debug key; nothing here lowers it
        /// except a negative increase.
        /// </summary>
        private int _nightmareLevel;
        /// <summary>
        /// True from the start of TransitionToNext until just before the next entry loads; both
        /// door events and further transitions are ignored while it is set.
        /// </summary>
        private bool _transitioning;
        /// <summary>
        /// Kept so HandleDoorEvent can swap in the call's ignoreEvent when a door is chosen while
        /// the phone rings.
        /// </summary>
        private PhoneCallData _currentCallData;

        /// <summary>Current nightmare level.</summary>
        public int NightmareLevel => _nightmareLevel;

        /// <summary>Fired when nightmare level changes. Passes new level.</summary>
        public event Action<int> OnNightmareChanged;

        /// <summary>Fired on death / game over.</summary>
        public event Action OnGameOver;

        // ────────────────────────────────────────────
        // Auto-Bootstrap (runs even without GameManager in the scene)
        // ────────────────────────────────────────────
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.AfterSceneLoad)]
        private static void BootstrapRoomScene()
        {
            // If a GameProgressionController already exists in the scene, skip bootstrapping
            if (FindAnyObjectByType<GameProgressionController>() != null)
            {
                // A controller already in the scene wins, so at most one is created here.
                return;
            }

            // Only bootstrap in room scenes (i.e. if Left, Center, Right doors exist)
            if (GameObject.Find("Left") == null || GameObject.Find("Center") == null || GameObject.Find("Right") == null)
            {
                // Scenes that lack any of the objects named Left, Center and Right get no
                // controller.
                return;
            }

            // Create the GameManager object if it wasn't placed in the scene
            var gameManager = new GameObject("GameManager");
            // AddComponent runs Awake at once, so phone and door lookups happen here; Start runs
            // later, before this component's first Update.
            gameManager.AddComponent<GameProgressionController>();

            // Add InteractionSystem to Player if missing
            var player = GameObject.Find("Player");
            if (player != null && player.GetComponent<PickUpThePhone.Interaction.InteractionSystem>() == null)
            {
                // The player is found by the exact name Player; no player object means no
                // InteractionSystem is added.
                player.AddComponent<PickUpThePhone.Interaction.InteractionSystem>();
            }
        }

        // ────────────────────────────────────────────
        // Lifecycle
        // ────────────────────────────────────────────

        private void Awake()
        {
            // Auto-resolve PhoneController reference if not assigned in Inspector
            if (phone == null)
            {
                // Takes any PhoneController in the loaded scenes; with several phones, which one
                // is found is not specified.
                phone = FindAnyObjectByType<PhoneController>();
                if (phone != null)
                {
                    Debug.Log($"[GameProgression] Auto-resolved PhoneController reference: {phone.name}");
                }
            }

            // Auto-resolve DoorControllers if default/empty in Inspector
            if (doors == null || doors.Length == 0 || (doors.Length == 3 && doors[0] == null && doors[1] == null && doors[2] == null))
            {
                // Reached when the array is null, empty, or still three empty slots, which is the
                // Inspector default and is treated as unassigned.
                var foundDoors = FindObjectsByType<DoorController>(FindObjectsSortMode.None);
                if (foundDoors != null && foundDoors.Length > 0)
                {
                    // Sorting by x puts the leftmost door at index 0: doors at x = 2, -3 and 0 end
                    // up ordered -3, 0, 2.
                    System.Array.Sort(foundDoors, (a, b) => a.transform.position.x.CompareTo(b.transform.position.x));
                    doors = foundDoors;
                    Debug.Log($"[GameProgression] Auto-resolved {doors.Length} DoorControllers sorted from left to right.");
                }
                else
                {
                    // Programmatically create and bind doors if missing in the scene
                    doors = SetupSceneDoors();
                }
            }
        }

        private void Start()
        {
            if (phone == null)
            {
                // Second attempt, for the case where no phone was found during Awake.
                phone = FindAnyObjectByType<PhoneController>();
            }

            // Both helpers find objects by name and mostly add only missing components, so a scene
            // that already has them is largely left as is.
            SetupNightstandAndDrawers();
            SetupPhoneHandset();

            // Create a default sequence if none assigned (for quick testing)
            if (gameSequence == null || gameSequence.entries.Count == 0)
            {
                // Also replaces an assigned sequence with no entries; the default holds four
                // calls.
                gameSequence = CreateDefaultDoorSequence();
            }

            // Subscribe to door events
            foreach (var door in doors)
            {
                // Subscribing in Start comes after Awake has settled the doors array; OnDestroy
                // undoes both subscriptions.
                if (door != null)
                    door.OnDoorChosen += HandleDoorEvent;
            }

            // Subscribe to phone events
            if (phone != null)
            {
                phone.OnCallCompleted += OnPhoneCallCompleted;
            }

            _currentIndex = 0;
            // Index is reset before the sequence starts, so the first entry loaded is entry 0.
            StartCoroutine(StartGameSequence());
        }

        private void Update()
        {
            // --- DEBUG ONLY: Hotkeys for testing ---
            // Jump Next Room (N key)
            // Increment Nightmare Level (M key)
            if (Debug.isDebugBuild || Application.isEditor)
            {
                // Hotkeys work only in development builds and the editor; Keyboard.current is null
                // when no keyboard is present, and then nothing happens.
                var kb = Keyboard.current;
                if (kb != null)
                {
                    if (kb.nKey.wasPressedThisFrame) // N
                    {
                        Debug.Log("[GameProgression] Debug Next Room key (N) pressed.");
                        TransitionToNext();
                    }
                    else if (kb.mKey.wasPressedThisFrame) // M
                    {
                        Debug.Log("[GameProgression] Debug Increase Nightmare key (M) pressed.");
                        // M raises the level by exactly 1 and then advances; both keys go through
                        // TransitionToNext, so during a fade the advance is dropped while the M
                        // increment still applies.
                        _nightmareLevel++;
                        OnNightmareChanged?.Invoke(_nightmareLevel);
                        TransitionToNext();
                    }
                }
            }
        }

        // ────────────────────────────────────────────
        // Flow
        // ────────────────────────────────────────────

        private System.Collections.IEnumerator StartGameSequence()
        {
            // Initial fade-in
            if (fadeTransition != null)
            {
                // The first entry loads only after the fade-in finishes; without a FadeTransition
                // it loads at once.
                yield return fadeTransition.FadeIn(transitionDuration);
            }

            LoadEntry(_currentIndex);
        }

        private void LoadEntry(int index)
        {
            // Past the last entry nothing loads, and the doors keep the locked state left by the
            // last choice.
            if (index < 0 || index >= gameSequence.entries.Count)
            {
                Debug.Log("[GameProgression] Reached end of game sequence.");
                return;
            }

            var entry = gameSequence.entries[index];

            switch (entry.type)
            {
                case SequenceEntry.EntryType.PhoneCall:
                    if (entry.phoneCall != null)
                    {
                        LoadPhoneCall(entry.phoneCall);
                    }
                    else
                    {
                        Debug.LogWarning($"[GameProgression] Entry {index} is PhoneCall but phoneCall is null. Skipping.");
                        // Skipped entries advance _currentIndex and recurse, once for each skipped
                        // entry in a row, until a call loads or the end is reached.
                        _currentIndex++;
                        LoadEntry(_currentIndex);
                    }
                    break;

                case SequenceEntry.EntryType.Checkpoint:
                    // Checkpoint entries are logged and skipped the same way as a null call.
                    Debug.Log($"[GameProgression] Checkpoint '{entry.checkpointId}' — not implemented yet. Skipping.");
                    _currentIndex++;
                    LoadEntry(_currentIndex);
                    break;
            }
        }

        private void LoadPhoneCall(PhoneCallData callData)
        {
            _currentCallData = callData;

            // Setup doors from data
            for (int i = 0; i < doors.Length; i++)
            {
                // Null slots come from doors missing in the scene and are skipped.
                if (doors[i] == null) continue;

                // A call with fewer configs than doors leaves the extra doors with whatever setup
                // they had before.
                if (callData.doors != null && i < callData.doors.Length)
                {
                    doors[i].Setup(callData.doors[i]);
                }

                // Doors are interactive from the start of the call
                doors[i].Unlock();
            }

            // Load call in phone
            if (phone != null)
            {
                // The phone starts ringing after the doors are unlocked, so a door can be chosen
                // mid-ring, which HandleDoorEvent treats as ignoring the call.
                phone.LoadCall(callData);
            }
        }

        /// <summary>
        /// Doors were already unlocked by LoadPhoneCall, so this matters only if they were locked
        /// since; when a door is chosen mid-ring, ForceIgnore raises this before HandleDoorEvent
        /// locks the doors, so the lock wins.
        /// </summary>
        private void OnPhoneCallCompleted()
        {
            // When the phone message ends, unlock doors for player to choose
            foreach (var door in doors)
            {
                if (door != null)
                    door.Unlock();
            }
        }

        private void HandleDoorEvent(DoorEvent doorEvent)
        {
            // Choices made during a fade are dropped, so one door event leads to one transition.
            if (_transitioning) return;
            // A null event has no type to switch on and is ignored without locking the doors.
            if (doorEvent == null) return;

            // If doors are clicked while phone is still ringing
            if (phone != null && phone.State == PhoneState.Ringing)
            {
                // Only Ringing triggers this; a door chosen during playback lets the message
                // continue until the phone is reset during the transition.
                phone.ForceIgnore();

                // Use the custom ignore event if configured
                if (_currentCallData?.ignoreEvent != null)
                {
                    // Without a configured ignoreEvent, the chosen door's own event is used.
                    doorEvent = _currentCallData.ignoreEvent;
                }
            }

            // Lock doors immediately so player can't click twice
            foreach (var door in doors)
            {
                // Runs after ForceIgnore, whose completion event unlocks the doors, so the doors
                // end up locked for the transition.
                if (door != null)
                    door.Lock();
            }

            switch (doorEvent.eventType)
            {
                case DoorEvent.EventType.NextRoom:
                    TransitionToNext();
                    break;

                case DoorEvent.EventType.IncreaseNightmare:
                    // Adds the door's increase before moving on: at level 2 with an increase of 1,
                    // the new level 3 is announced and logged.
                    _nightmareLevel += doorEvent.nightmareIncrease;
                    OnNightmareChanged?.Invoke(_nightmareLevel);
                    Debug.Log($"[GameProgression] Nightmare level: {_nightmareLevel}");
                    TransitionToNext();
                    break;

                case DoorEvent.EventType.Death:
                    Debug.Log("[GameProgression] GAME OVER");
                    OnGameOver?.Invoke();
                    // Loads the scene named DeathScreen, which must be in the build's scene list;
                    // no fade runs and _currentIndex is not advanced.
                    SceneManager.LoadScene("DeathScreen");
                    break;

                case DoorEvent.EventType.Custom:
                    // The custom event runs before the transition starts.
                    doorEvent.onCustomEvent?.Invoke();
                    TransitionToNext();
                    break;
            }
        }

        // ────────────────────────────────────────────
        // Transition
        // ────────────────────────────────────────────

        private void TransitionToNext()
        {
            // Drops calls while a transition is in progress, including repeated debug key presses.
            if (_transitioning) return;
            _transitioning = true;
            // The index advances before the fade, so the callback loads the next entry: from entry
            // 0 this sets 1, and LoadEntry(1) follows.
            _currentIndex++;

            if (fadeTransition != null)
            {
                // The phone reset and the next entry load both happen in the callback, so the
                // phone keeps its current state until FadeOutIn invokes it.
                fadeTransition.FadeOutIn(transitionDuration, () =>
                {
                    if (phone != null)
                        phone.ResetPhone();

                    // Cleared before LoadEntry, so door events raised while the next entry loads
                    // are accepted.
                    _transitioning = false;
                    LoadEntry(_currentIndex);
                });
            }
            else
            {
                // No fade — instant transition
                if (phone != null)
                    phone.ResetPhone();

                _transitioning = false;
                LoadEntry(_currentIndex);
            }
        }

        // ────────────────────────────────────────────
        // Cleanup
        // ────────────────────────────────────────────

        private void OnDestroy()
        {
            // Mirrors the subscriptions made in Start; doors that were null then are skipped here
            // as well.
            foreach (var door in doors)
            {
                if (door != null)
                    door.OnDoorChosen -= HandleDoorEvent;
            }

            if (phone != null)
                phone.OnCallCompleted -= OnPhoneCallCompleted;
        }

        // ────────────────────────────────────────────
        // Dynamic/Default Helpers
        // ────────────────────────────────────────────

        private void SetupNightstandAndDrawers()
        {
            // The exact name is tried first; the fallback takes the first MeshRenderer whose name
            // contains the word, in an order left unspecified by FindObjectsSortMode.None.
            var nightstand = GameObject.Find("Nightstand");
            if (nightstand == null)
            {
                // Fallback: search all MeshRenderers for name containing "Nightstand"
                var renderers = UnityEngine.Object.FindObjectsByType<MeshRenderer>(FindObjectsSortMode.None);
                foreach (var r in renderers)
                {
                    if (r.name.Contains("Nightstand"))
                    {
                        nightstand = r.gameObject;
                        break;
                    }
                }
            }

            if (nightstand != null)
            {
                Debug.Log($"[GameProgression] Found Nightstand for auto-setup: {nightstand.name}");
                
                // Searched among descendants only; a missing drawer gives null, which SetupDrawer
                // ignores.
                var drawer1 = FindChildRecursive(nightstand.transform, "N_Drawer_1");
                var drawer2 = FindChildRecursive(nightstand.transform, "N_Drawer_2");

                // Both drawers get the same 0.35 z offset, but it applies only to a drawer that
                // receives a new InteractiveDrawer.
                SetupDrawer(drawer1, new Vector3(0f, 0f, 0.35f)); // Open towards front
                SetupDrawer(drawer2, new Vector3(0f, 0f, 0.35f)); // Open towards front
            }
        }

        private void SetupDrawer(Transform drawerTransform, Vector3 openOffset)
        {
            if (drawerTransform == null) return;

            var go = drawerTransform.gameObject;

            // 1. Ensure a BoxCollider is present for Raycast
            if (go.GetComponent<BoxCollider>() == null)
            {
                // Added so the interaction raycast can hit the drawer.
                go.AddComponent<BoxCollider>();
                Debug.Log($"[GameProgression] Added BoxCollider to {go.name}");
            }

            // 2. Ensure an Interactable component is present
            var interactable = go.GetComponent<Interactable>();
            if (interactable == null)
            {
                interactable = go.AddComponent<Interactable>();
                // A fresh event is assigned before any listener is added to it by other
                // components.
                interactable.onInteract = new UnityEngine.Events.UnityEvent();
                interactable.promptText = "Открыть ящик [E]";
                interactable.isActive = true;
                Debug.Log($"[GameProgression] Added Interactable to {go.name}");
            }
            else if (interactable.onInteract == null)
            {
                // An existing Interactable keeps its prompt and state; only a missing event is
                // filled in.
                interactable.onInteract = new UnityEngine.Events.UnityEvent();
            }

            // 3. Ensure an InteractiveDrawer component is present
            var drawer = go.GetComponent<PickUpThePhone.Furniture.InteractiveDrawer>();
            if (drawer == null)
            {
                drawer = go.AddComponent<PickUpThePhone.Furniture.InteractiveDrawer>();
                // Only a newly added InteractiveDrawer gets this offset; an existing one keeps its
                // own value.
                drawer.openOffset = openOffset;
                Debug.Log($"[GameProgression] Added InteractiveDrawer to {go.name}");
            }
        }

        private void SetupPhoneHandset()
        {
            // Needs the phone reference, so it runs in Start after the second phone lookup.
            if (phone == null) return;

            // Find the transform named "Recover" (should be child of phone or on root)
            var recover = FindChildRecursive(phone.transform, "Recover");
            if (recover != null)
            {
                if (recover.GetComponent<Collider>() == null)
                {
                    // Any existing Collider type counts, so a box is added only when the handset
                    // has no collider at all.
                    recover.gameObject.AddComponent<BoxCollider>();
                    Debug.Log("[GameProgression] Programmatically added BoxCollider to phone handset 'Recover'.");
                }
            }
        }

        private DoorController[] SetupSceneDoors()
        {
            // The fixed names also fix the door indices: Left is 0, Center 1, Right 2.
            string[] doorNames = { "Left", "Center", "Right" };
            var foundDoors = new DoorController[doorNames.Length];

            for (int i = 0; i < doorNames.Length; i++)
            {
                var go = GameObject.Find(doorNames[i]);
                if (go == null)
                {
                    Debug.LogWarning($"[GameProgression] Door '{doorNames[i]}' was not found in the scene.");
                    // A missing door leaves a null slot, and every loop over doors skips nulls.
                    continue;
                }

                // Ensure Interactable is present
                if (go.GetComponent<Interactable>() == null)
                {
                    go.AddComponent<Interactable>();
                }

                // Ensure DoorController is present
                var controller = go.GetComponent<DoorController>();
                if (controller == null)
                {
                    // Each found object ends up with both an Interactable and a DoorController,
                    // adding whichever is missing.
                    controller = go.AddComponent<DoorController>();
                }

                foundDoors[i] = controller;
            }

            return foundDoors;
        }

        private GameSequence CreateDefaultDoorSequence()
        {
            var seq = ScriptableObject.CreateInstance<GameSequence>();

            // One call per value, where each value is the index of the door that leads on: call
            // one uses door 2 (index 1), call two door 1, call three door 3 and call four door 2.
            var answerDoors = new int[] { 1, 0, 2, 1 };

            foreach (int realDoorIdx in answerDoors)
            {
                var call = ScriptableObject.CreateInstance<PhoneCallData>();
                // Three configs, one for each default door slot.
                call.doors = new DoorConfig[3];

                // Set default ignore event
                call.ignoreEvent = new DoorEvent
                {
                    eventType = DoorEvent.EventType.IncreaseNightmare,
                    nightmareIncrease = 1
                };

                // The matching door is NextRoom; the other two raise nightmare by 1 and still
                // advance, because HandleDoorEvent transitions after either event.
                for (int i = 0; i < 3; i++)
                {
                    call.doors[i] = new DoorConfig
                    {
                        label = $"Door {i + 1}",
                        doorEvent = new DoorEvent
                        {
                            eventType = (i == realDoorIdx)
                                ? DoorEvent.EventType.NextRoom
                                : DoorEvent.EventType.IncreaseNightmare,
                            nightmareIncrease = 1
                        }
                    };
                }

                // Entries are added in answerDoors order, so sequence index equals call order.
                seq.entries.Add(new SequenceEntry
                {
                    type = SequenceEntry.EntryType.PhoneCall,
                    phoneCall = call
                });
            }

            return seq;
        }

        /// <summary>
        /// Same depth-first, descendants-only search as in PhoneController; the first match in
        /// pre-order wins.
        /// </summary>
        private Transform FindChildRecursive(Transform parent, string name)
        {
            foreach (Transform child in parent)
            {
                if (child.name == name)
                    return child;
                var found = FindChildRecursive(child, name);
                if (found != null)
                    return found;
            }
            return null;
        }
    }
}
