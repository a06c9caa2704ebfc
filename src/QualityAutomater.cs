using UnityEngine;

/// <summary>
/// Lowers the graphics quality level while the frame rate stays under minFPS. It stands down for
/// good once the player has picked a level by hand (PlayerPrefs "qualityOverride"); OptionsMenu
/// also destroys it at that moment.
/// </summary>
public class QualityAutomater : MonoBehaviour
{
    public static QualityAutomater instance;
    public float sampleSeconds = 5f;
    public float minFPS = 20f;

    int frames;
    float sampleStart;

    void Awake()
    {
        instance = this;
        if (PlayerPrefs.HasKey("qualityOverride"))
        {
            enabled = false;
        }
    }

    void Start()
    {
        sampleStart = Time.realtimeSinceStartup;
    }

    void Update()
    {
        frames++;
        float elapsed = Time.realtimeSinceStartup - sampleStart;
        if (elapsed < sampleSeconds)
        {
            return;
        }
        // One step down per slow sample, never below level 0.
        float fps = frames / elapsed;
        frames = 0;
        sampleStart = Time.realtimeSinceStartup;
        int level = QualitySettings.GetQualityLevel();
        if (fps < minFPS && level > 0)
        {
            MyUtils.Log("Low frame rate (" + fps + " fps), lowering quality to level " + (level - 1));
            QualitySettings.SetQualityLevel(level - 1);
        }
    }
}
