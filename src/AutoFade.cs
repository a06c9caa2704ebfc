using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

/// <summary>
/// Fades the screen to a colour, then loads a scene. The fade runs on a small host object that
/// survives the load and removes itself afterwards.
/// </summary>
public static class AutoFade
{
    public static void LoadLevelFadeOut(string levelName, float fadeOutTime, Color color)
    {
        GameObject hostObject = new GameObject("AutoFade");
        Object.DontDestroyOnLoad(hostObject);
        FadeHost host = hostObject.AddComponent<FadeHost>();
        host.StartCoroutine(host.FadeOut(levelName, fadeOutTime, color));
    }

    public class FadeHost : MonoBehaviour
    {
        public Color fadeColor;     // the overlay colour; its alpha climbs from 0 to 1 over the fade

        public IEnumerator FadeOut(string levelName, float fadeOutTime, Color color)
        {
            fadeColor = color;
            fadeColor.a = 0f;
            // Real time, so a paused game (timeScale 0) still fades.
            float start = Time.realtimeSinceStartup;
            while (Time.realtimeSinceStartup - start < fadeOutTime)
            {
                fadeColor.a = Mathf.Clamp01((Time.realtimeSinceStartup - start) / fadeOutTime);
                yield return null;
            }
            fadeColor.a = 1f;
            SceneManager.LoadScene(levelName);
            Object.Destroy(gameObject);
        }
    }
}
