/*
 * Authoring data for one phone call. A PhoneCallData asset bundles the ring settings, a voice
 * message and the event used when the call is ignored, plus one DoorConfig per door. The voice
 * message is a clip with a speaker name and timed subtitle lines, and DoorEvent and DoorConfig
 * from the same namespace are reused here.
 */
using UnityEngine;

namespace PickUpThePhone.Data
{
    // Строка субтитров голосового сообщения с временем показа
    [System.Serializable]
    public class SubtitleEntry
    {
        [Tooltip("Start time in seconds from the beginning of the audio clip")]
        public float startTime;

        [Tooltip("End time in seconds")]
        public float endTime;

        [Tooltip("Subtitle text to display")]
        [TextArea(2, 4)]
        public string text;
    }

    // Голосовое сообщение в телефонном звонке (озвучка + субтитры)
    [System.Serializable]
    public class VoiceMessage
    {
        [Tooltip("Audio clip of the voice message")]
        public AudioClip audioClip;

        [Tooltip("Speaker name shown in subtitles UI")]
        public string speakerName;

        [Tooltip("Subtitle lines synced to the audio clip")]
        public System.Collections.Generic.List<SubtitleEntry> subtitles = new System.Collections.Generic.List<SubtitleEntry>();
    }

    // Звонок на телефон — озвучка + 3 двери с последствиями
    [CreateAssetMenu(menuName = "PickUpThePhone/Phone Call")]
    public class PhoneCallData : ScriptableObject
    {
        [Header("Ring")]
        [Tooltip("Override ring sound for this call (null = use default)")]
        public AudioClip ringSound;

        /// <summary>
        /// Per the tooltip, 0 stands for unlimited rings; the field itself has no range limit.
        /// </summary>
        [Tooltip("Max ring cycles before the phone goes silent (0 = infinite)")]
        public int maxRings = 0;

        [Header("Voice Message")]
        [Tooltip("The voice message played when the player picks up")]
        public VoiceMessage voiceMessage;

        [Header("Ignore Behavior")]
        [Tooltip("What happens if the player ignores the phone and picks a door")]
        public DoorEvent ignoreEvent;

        [Header("Doors (Left, Center, Right)")]
        [Tooltip("Configuration for each of the 3 doors")]
        public DoorConfig[] doors = new DoorConfig[3];
    }
}
