using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace PickUpThePhone.Platform
{
    /// <summary>
    /// Minimal Yandex Games API bootstrap. In the browser it calls the YaGames JS lifecycle methods;
    /// in the Unity editor/standalone builds the JS calls are no-ops.
    /// </summary>
    public sealed class YandexGamesBootstrap : MonoBehaviour
    {
        const string BootstrapObjectName = "YandexGamesBootstrap";

        static YandexGamesBootstrap instance;
        static bool readyReported;
        static bool pausedByPlatform;
        static float previousTimeScale = 1f;

#if UNITY_WEBGL && !UNITY_EDITOR
        [System.Runtime.InteropServices.DllImport("__Internal")]
        static extern void YandexGamesReady();
#else
        static void YandexGamesReady()
        {
        }
#endif

        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        static void Create()
        {
            if (instance != null)
            {
                return;
            }

            var go = new GameObject(BootstrapObjectName);
            instance = go.AddComponent<YandexGamesBootstrap>();
            DontDestroyOnLoad(go);

            SceneManager.sceneLoaded += OnSceneLoaded;
        }

        static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
        {
            if (instance != null && !readyReported)
            {
                instance.StartCoroutine(ReportReadyAfterFirstFrame());
            }
        }

        static IEnumerator ReportReadyAfterFirstFrame()
        {
            yield return null;

            if (readyReported)
            {
                yield break;
            }

            readyReported = true;
            YandexGamesReady();
        }

        // Called through SendMessage from the Yandex Games pause/resume lifecycle hooks.
        public void OnYandexGamePause()
        {
            if (pausedByPlatform)
            {
                return;
            }

            pausedByPlatform = true;
            previousTimeScale = Time.timeScale;
            Time.timeScale = 0f;
            AudioListener.pause = true;
        }

        public void OnYandexGameResume()
        {
            if (!pausedByPlatform)
            {
                return;
            }

            pausedByPlatform = false;
            Time.timeScale = previousTimeScale;
            AudioListener.pause = false;
        }
    }
}
