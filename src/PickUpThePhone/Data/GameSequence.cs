/*
 * Serializable data for an ordered run of game steps: a GameSequence asset holds a list of
 * entries, each tagged as a phone call or a checkpoint. The tag decides which of the two payload
 * fields applies, while both fields are always serialized.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PickUpThePhone.Data
{
    [System.Serializable]
    public class SequenceEntry
    {
        public enum EntryType
        {
            PhoneCall,   // Телефонный звонок
            Checkpoint   // Чекпоинт
        }

        [Tooltip("Type of this sequence entry")]
        public EntryType type;

        [Tooltip("Phone call data (when type == PhoneCall)")]
        public PhoneCallData phoneCall;

        [Tooltip("Checkpoint identifier for future implementation (when type == Checkpoint)")]
        public string checkpointId;
    }

    [CreateAssetMenu(menuName = "PickUpThePhone/Game Sequence")]
    public class GameSequence : ScriptableObject
    {
        [Tooltip("Ordered list of sequence entries (phone calls and checkpoints)")]
        public List<SequenceEntry> entries = new List<SequenceEntry>();
    }
}
