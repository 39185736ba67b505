using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace PickUpThePhone.UI
{
    /// <summary>
    /// Fades a full-screen Image: alpha 1 covers the screen, 0 clears it. Scaled time, so a paused
    /// game holds the fade.
    /// </summary>
    public class FadeTransition : MonoBehaviour
    {
        [SerializeField] private Image fadeImage;

        /// <summary>Alpha from 1 to 0 over the duration; the caller yields on it.</summary>
        public IEnumerator FadeIn(float duration)
        {
            return Fade(1f, 0f, duration);
        }

        /// <summary>Fades out, calls onFaded while the screen is dark, then fades back in.</summary>
        public void FadeOutIn(float duration, Action onFaded)
        {
            StartCoroutine(FadeOutInRoutine(duration, onFaded));
        }

        private IEnumerator FadeOutInRoutine(float duration, Action onFaded)
        {
            yield return Fade(0f, 1f, duration);
            onFaded?.Invoke();
            yield return Fade(1f, 0f, duration);
        }

        private IEnumerator Fade(float from, float to, float duration)
        {
            for (float elapsed = 0f; elapsed < duration; elapsed += Time.deltaTime)
            {
                SetAlpha(Mathf.Lerp(from, to, elapsed / duration));
                yield return null;
            }

            SetAlpha(to);
        }

        private void SetAlpha(float alpha)
        {
            var color = fadeImage.color;
            color.a = alpha;
            fadeImage.color = color;
        }
    }
}
