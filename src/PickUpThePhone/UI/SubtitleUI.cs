using PickUpThePhone.Data;
using TMPro;
using UnityEngine;

namespace PickUpThePhone.UI
{
    /// <summary>
    /// Shows the subtitle line of a playing voice message, following the time of the AudioSource
    /// that plays it, so the lines wait while the audio is paused.
    /// </summary>
    public class SubtitleUI : MonoBehaviour
    {
        [SerializeField] private TextMeshProUGUI subtitleText;

        private VoiceMessage _message;
        private AudioSource _source;

        public void Play(VoiceMessage message, AudioSource source)
        {
            _message = message;
            _source = source;
            subtitleText.gameObject.SetActive(true);
            ShowLineAt(_source.time);
        }

        public void Stop()
        {
            _message = null;
            _source = null;
            subtitleText.text = string.Empty;
            subtitleText.gameObject.SetActive(false);
        }

        private void Update()
        {
            if (_message != null)
            {
                ShowLineAt(_source.time);
            }
        }

        private void ShowLineAt(float time)
        {
            // Between lines nothing is shown.
            var line = _message.subtitles?.Find(s => s.startTime <= time && time < s.endTime);
            subtitleText.text = line == null ? string.Empty : $"{_message.speakerName}: {line.text}";
        }
    }
}
