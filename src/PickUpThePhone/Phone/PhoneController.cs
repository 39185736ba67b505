/*
 * Runs one phone call at a time through Idle, Ringing, Playing and then Finished or Ignored, using
 * the call data handed to LoadCall. Awake hooks the attached Interactable, so a player interaction
 * reaches OnPlayerPickUp, which stops the ring coroutine and then either starts voice playback or
 * completes the call at once. Ringing and playback run as coroutines. Their handles, and any
 * AudioClip generated at runtime, are kept in fields so StopAllPhoneCoroutines can cancel them and
 * free the clip from LoadCall, ForceIgnore, ResetPhone and pickup. Every ending path except
 * ResetPhone raises OnCallCompleted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PickUpThePhone.Data;
using PickUpThePhone.Interaction;
using PickUpThePhone.UI;

namespace PickUpThePhone.Phone
{
    /// <summary>
    /// Manages the phone: ringing, picking up, voice audio playback, subtitles.
    /// Listens for player interaction to pick up.
    /// </summary>
    [RequireComponent(typeof(Interactable))]
    [RequireComponent(typeof(AudioSource))]
    public class PhoneController : MonoBehaviour
    {
        [Header("Audio")]
        [SerializeField] private AudioClip defaultRingSound;
        /// <summary>
        /// Pause added after each ring clip; with a 1 s clip and the default 2 s, a new ring starts
        /// every 3 s.
        /// </summary>
        [SerializeField] private float ringInterval = 2f;

        [Header("UI")]
        [SerializeField] private SubtitleUI subtitleUI;

        /// <summary>
        /// Names are matched exactly against descendants at any depth, not against this object
        /// itself, and only the first match for each name is disabled.
        /// </summary>
        [Header("Animation Setup")]
        [Tooltip("Child gameobject names to disable or hide on start (e.g. 'Recover' to hide handset receiver)")]
        [SerializeField] private List<string> childObjectsToHide = new List<string>();

        // ── State ──
        private AudioSource _audioSource;
        private Interactable _interactable;
        /// <summary>
        /// Set by LoadCall and cleared only by ResetPhone, which stops both coroutines first,
        /// because they read this field while running.
        /// </summary>
        private PhoneCallData _currentCall;
        private PhoneState _state;
        /// <summary>
        /// Handles are kept so a ring or playback can be cancelled from outside the coroutine; they
        /// are nulled after stopping, so a repeated stop does nothing.
        /// </summary>
        private Coroutine _ringCoroutine;
        private Coroutine _playCoroutine;
        /// <summary>
        /// Holds the clip most recently generated at runtime (beep or silence), so it can still be
        /// destroyed when the coroutine that made it is stopped before reaching its own cleanup.
        /// </summary>
        private AudioClip _generatedClip;

        /// <summary>Current phone state.</summary>
        public PhoneState State => _state;

        /// <summary>Fired when phone call has finished (player ignored or message ended).</summary>
        public event System.Action OnCallCompleted;

        // ────────────────────────────────────────────
        // Lifecycle
        // ────────────────────────────────────────────

        private void Awake()
        {
            _audioSource = GetComponent<AudioSource>();
            _interactable = GetComponent<Interactable>();

            // Programmatically add Interactable if missing
            if (_interactable == null)
            {
                // Reached when GetComponent found none; the component is added before any of its
                // fields are touched below.
                _interactable = gameObject.AddComponent<Interactable>();
                Debug.Log($"[PhoneController] Programmatically added missing Interactable component to {gameObject.name}");
            }

            // The coroutines start clips by hand, and PlayVoiceMessage waits for isPlaying to turn
            // false at the end of the clip, which a looping source would never do.
            _audioSource.playOnAwake = false;
            _audioSource.loop = false;

            // Ensure Interactable has an initialized onInteract event
            if (_interactable.onInteract == null)
            {
                _interactable.onInteract = new UnityEngine.Events.UnityEvent();
            }

            // Pickup goes through Interactable.Interact, which does nothing while isActive is
            // false, so the isActive flag set below and by the other methods decides when pickup
            // is possible.
            _interactable.onInteract.AddListener(OnPlayerPickUp);

            // Initially inactive
            _interactable.isActive = false;

            // Hide configured child objects for animation setup
            HideConfiguredChildren();
        }

        // ────────────────────────────────────────────
        // Public API
        // ────────────────────────────────────────────

        /// <summary>Load a new call and start ringing.</summary>
        public void LoadCall(PhoneCallData callData)
        {
            // Cancels any earlier ring or playback and destroys its generated clip, so loading a
            // call mid-ring or mid-message starts over with the new call.
            StopAllPhoneCoroutines();

            _currentCall = callData;
            _state = PhoneState.Ringing;
            _interactable.isActive = true;
            // Per the Interactable field, a higher value wins when several interactables are near
            // the crosshair.
            _interactable.priority = 20; // Highest priority
            _interactable.promptText = "Выключить телефон [E]";

            _ringCoroutine = StartCoroutine(RingLoop());
        }

        /// <summary>Force-stop the phone (e.g. door clicked while ringing).</summary>
        public void ForceIgnore()
        {
            // Idle, Finished and Ignored phones are left untouched, so a second call, or a call
            // after the call has ended, raises no second OnCallCompleted.
            if (_state == PhoneState.Ringing || _state == PhoneState.Playing)
            {
                StopAllPhoneCoroutines();
                _audioSource.Stop();
                _interactable.isActive = false;
                _state = PhoneState.Ignored;

                if (subtitleUI != null)
                {
                    subtitleUI.Stop();
                }
                // Raised after State is set to Ignored, so handlers that read State see the final
                // value.
                OnCallCompleted?.Invoke();
            }
        }

        /// <summary>Reset for next call.</summary>
        public void ResetPhone()
        {
            // Unlike ForceIgnore, this works from any state and raises no OnCallCompleted.
            StopAllPhoneCoroutines();

            _audioSource.Stop();
            _interactable.isActive = false;
            _state = PhoneState.Idle;
            _currentCall = null;

            if (subtitleUI != null)
            {
                subtitleUI.Stop();
            }
        }

        // ────────────────────────────────────────────
        // Player pickup
        // ────────────────────────────────────────────

        private void OnPlayerPickUp()
        {
            // Drops interactions that arrive after ringing has ended; isActive already blocks most
            // of these at Interact.
            if (_state != PhoneState.Ringing)
                return;

            // Display the next door preview hint
            var roomManager = FindAnyObjectByType<ProceduralRoomManager>();
            if (roomManager != null)
            {
                // The hint is shown only if a ProceduralRoomManager is found; the search runs
                // again on each pickup.
                roomManager.ShowCurrentDoorHint();
            }

            // Stops the ring loop before it can count another ring, and destroys a generated beep,
            // because RingLoop's own cleanup never runs once the loop is stopped.
            StopAllPhoneCoroutines();
            _audioSource.Stop();
            _interactable.isActive = false;

            // A null call, or a call without a voice message, skips playback and completes at
            // once.
            if (_currentCall?.voiceMessage != null)
            {
                _state = PhoneState.Playing;
                _playCoroutine = StartCoroutine(PlayVoiceMessage());
            }
            else
            {
                // No voice message — just finish immediately
                _state = PhoneState.Finished;
                OnCallCompleted?.Invoke();
            }
        }

        // ────────────────────────────────────────────
        // Coroutines
        // ────────────────────────────────────────────

        private IEnumerator RingLoop()
        {
            // The call's own ring sound comes first, then the Inspector default; a beep is
            // generated only when both are missing.
            var ring = _currentCall?.ringSound != null ? _currentCall.ringSound : defaultRingSound;
            bool isDummyRing = false;
            if (ring == null)
            {
                Debug.LogWarning("[PhoneController] No ring sound assigned. Generating programmatic beep sound.");
                ring = CreateDummyBeep();
                isDummyRing = true;
                // Recorded so that StopAllPhoneCoroutines can destroy the beep when pickup,
                // ForceIgnore or a new LoadCall stops this loop early.
                _generatedClip = ring;
            }

            int ringCount = 0;
            // With maxRings 3 the call becomes Ignored once the third ring's wait ends; a value of
            // 0, or a null call, keeps ringing until something else changes the state.
            int maxRings = _currentCall?.maxRings ?? 0; // 0 = infinite

            // Checking the state here also ends the loop if another method moves the phone out of
            // Ringing during a wait.
            while (_state == PhoneState.Ringing)
            {
                _audioSource.clip = ring;
                _audioSource.Play();

                // Each iteration waits for the whole clip plus the interval, so the timeout count
                // grows by one per full ring cycle.
                yield return new WaitForSeconds(ring.length + ringInterval);

                ringCount++;

                // Check ring timeout
                if (maxRings > 0 && ringCount >= maxRings)
                {
                    // Doors or other listeners learn of the timeout only through OnCallCompleted;
                    // the audio is not stopped here, and the last ring plays out.
                    _state = PhoneState.Ignored;
                    _interactable.isActive = false;
                    OnCallCompleted?.Invoke();
                    break;
                }
            }

            // Reached only when the loop ends on its own, after a timeout.
            if (isDummyRing && ring != null)
            {
                Destroy(ring);
            }
        }

        private IEnumerator PlayVoiceMessage()
        {
            var msg = _currentCall.voiceMessage;
            var clip = msg.audioClip;
            bool isDummy = false;

            // No recorded voice: play silence long enough to cover the subtitles
            if (clip == null)
            {
                // Silence lasts 5 s or until the latest subtitle end time, whichever is larger:
                // subtitles that end at 7.5 s give 7.5 s, and 7.5 × 44100 = 330750 samples.
                float duration = 5f;
                if (msg.subtitles != null && msg.subtitles.Count > 0)
                {
                    foreach (var subtitle in msg.subtitles)
                    {
                        if (subtitle.endTime > duration)
                            duration = subtitle.endTime;
                    }
                }

                int sampleRate = 44100;
                int sampleCount = Mathf.CeilToInt(sampleRate * duration);
                // No sample data is written; the clip serves only for its length, so the playback
                // wait and the subtitles run for the computed duration.
                clip = AudioClip.Create("DummySilentVoice", sampleCount, 1, sampleRate, false);
                isDummy = true;
                _generatedClip = clip;
            }

            _audioSource.clip = clip;
            _audioSource.Play();

            // Start subtitles synced to AudioSource
            if (subtitleUI != null)
            {
                // The AudioSource is passed along so the subtitles can follow its playback.
                subtitleUI.Play(msg, _audioSource);
            }

            // Wait for audio to finish
            while (_audioSource.isPlaying)
            {
                // Polling each frame ends the wait on the first frame after the clip stops,
                // whether it ended naturally or was stopped.
                yield return null; // Every frame so subtitles update smoothly
            }

            if (subtitleUI != null)
            {
                subtitleUI.Stop();
            }

            if (isDummy && clip != null)
            {
                // Destroyed here only when playback completes normally; if the coroutine is
                // stopped, StopAllPhoneCoroutines destroys the clip through _generatedClip
                // instead.
                Destroy(clip);
            }

            // Finished is set before the event, so listeners see the completed state.
            _state = PhoneState.Finished;
            OnCallCompleted?.Invoke();
        }

        /// <summary>
        /// Builds a 1 s, 44100-sample mono sine wave at 440 Hz with amplitude 0.25: sample i is
        /// sin(2π·440·i/44100)·0.25, so sample 0 is 0 and the peaks are ±0.25.
        /// </summary>
        private AudioClip CreateDummyBeep()
        {
            int sampleRate = 44100;
            float duration = 1f;
            int sampleCount = Mathf.CeilToInt(sampleRate * duration);
            float[] samples = new float[sampleCount];
            float frequency = 440f;

            for (int i = 0; i < sampleCount; i++)
            {
                samples[i] = Mathf.Sin(2f * Mathf.PI * frequency * i / sampleRate) * 0.25f;
            }

            var clip = AudioClip.Create("DummyBeep", sampleCount, 1, sampleRate, false);
            clip.SetData(samples, 0);
            return clip;
        }

        /// <summary>
        /// Can be called repeatedly, because handles and the clip are nulled after use and later
        /// calls find nothing to stop.
        /// </summary>
        private void StopAllPhoneCoroutines()
        {
            if (_ringCoroutine != null)
            {
                StopCoroutine(_ringCoroutine);
                _ringCoroutine = null;
            }
            if (_playCoroutine != null)
            {
                StopCoroutine(_playCoroutine);
                _playCoroutine = null;
            }
            // A stopped coroutine never reaches its own cleanup, so its generated clip goes here.
            if (_generatedClip != null)
            {
                Destroy(_generatedClip);
                _generatedClip = null;
            }
        }

        private void HideConfiguredChildren()
        {
            if (childObjectsToHide == null) return;

            foreach (var childName in childObjectsToHide)
            {
                if (string.IsNullOrEmpty(childName)) continue;

                var child = FindChildRecursive(transform, childName);
                if (child != null)
                {
                    child.gameObject.SetActive(false);
                    Debug.Log($"[PhoneController] Disabled child object '{childName}' for animation setup.");
                }
            }
        }

        /// <summary>
        /// Depth-first, pre-order search of descendants only; the first match wins, so of two
        /// children with the same name, the one met earlier in sibling order (subtree included) is
        /// returned.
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

        private void OnDestroy()
        {
            if (_interactable != null)
            {
                // Removes the listener so an Interactable that outlives this controller no longer
                // calls into it.
                _interactable.onInteract.RemoveListener(OnPlayerPickUp);
            }
        }
    }
}
