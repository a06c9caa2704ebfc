/*
 * Static helpers: bounds and component toggling on hierarchies, colour and hex conversion, vector
 * rotation, reflection-based component copying, object lookup, DOTween text fading, an Elo update,
 * time and string formatting, and logging. FadeText and EndFadeText share the static fadeText. The
 * Log methods read prefixes and flags from global and mirror messages to LogManager when one
 * exists. Because of the Conditional attribute, calls to them are compiled only where USE_LOGS is
 * defined, and this define covers only this file.
 */
#define USE_LOGS
using UnityEngine;
using TMPro;
using System.Diagnostics;
using DG.Tweening;

public class MyUtils : MonoBehaviour
{
    /// <summary>
    /// Holds the text from the latest FadeText call so the static completion callback knows which
    /// label to reset. Only one label is tracked at a time.
    /// </summary>
    static TextMeshProUGUI fadeText;

    /// <summary>
    /// The bounds are in world space. With no MeshFilter under go, this returns zero-size bounds at
    /// the origin.
    /// </summary>
    public static Bounds GetBounds(GameObject go)
    {
        MeshFilter[] meshFilters = go.GetComponentsInChildren<MeshFilter>();
        if (meshFilters.Length > 0)
        {
            // Starts from the first renderer's bounds rather than an empty Bounds, which would
            // pull the origin into the result.
            Bounds bounds = meshFilters[0].GetComponent<Renderer>().bounds;
            for (int i = 1; i < meshFilters.Length; i++)
            {
                bounds.Encapsulate(meshFilters[i].GetComponent<Renderer>().bounds);
            }
            return bounds;
        }
        else return new Bounds();
    }

    public static Color ToColor(int HexVal)
    {
        // Reads the low 24 bits as 0xRRGGBB. For example, 0x336699 gives R 51, G 102 and B 153.
        byte R = (byte)((HexVal >> 16) & 0xFF);
        byte G = (byte)((HexVal >> 8) & 0xFF);
        byte B = (byte)((HexVal) & 0xFF);
        return new Color((float)R, (float)G, (float)B, 255f);
    }

    public static string ColorToHex(Color32 color)
    {
        // Alpha is dropped, and each channel becomes two uppercase hex digits, so pure red gives
        // FF0000.
        string hex = color.r.ToString("X2") + color.g.ToString("X2") + color.b.ToString("X2");
        return hex;
    }

    public static Color HexToColor(string hex)
    {
        // Expects at least six hex digits with no leading '#'. Non-hex digits make byte.Parse
        // throw. Alpha is always 255.
        byte r = byte.Parse(hex.Substring(0, 2), System.Globalization.NumberStyles.HexNumber);
        byte g = byte.Parse(hex.Substring(2, 2), System.Globalization.NumberStyles.HexNumber);
        byte b = byte.Parse(hex.Substring(4, 2), System.Globalization.NumberStyles.HexNumber);
        return new Color32(r, g, b, 255);
    }

    public static void DisableColliders(GameObject go)
    {
        // GetComponentsInChildren includes go itself but skips inactive objects, and the same
        // holds for the enable and disable helpers below.
        Collider[] colliders = go.GetComponentsInChildren<Collider>();

        foreach (Collider c in colliders)
        {
            c.enabled = false;
        }
    }

    public static void EnableColliders(GameObject go)
    {
        Collider[] colliders = go.GetComponentsInChildren<Collider>();

        foreach (Collider c in colliders)
        {
            c.enabled = true;
        }
    }

    public static void DisableMeshes(GameObject go)
    {
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();

        foreach (Renderer m in renderers)
        {
            m.enabled = false;
        }
    }

    public static void EnableMeshes(GameObject go)
    {
        Renderer[] renderers = go.GetComponentsInChildren<Renderer>();

        foreach (Renderer m in renderers)
        {
            m.enabled = true;
        }
    }

    public static float GetShortAngle(float a1, float a2)
    {
        float a = a1 - a2;
        // Wraps the difference once toward the range -180 to 180. For example, a1 350 and a2 10
        // give 340, which becomes -20.
        a += (a > 180) ? -360 : (a < -180) ? 360 : 0;
        return a;
    }

    public static Vector3 RotateX(Vector3 v, float angle)
    {
        // The angle is in radians, as Mathf.Sin expects. The rotation is about X; for example,
        // (0,1,0) rotated by π/2 gives (0,0,1).
        float sin = Mathf.Sin(angle);
        float cos = Mathf.Cos(angle);

        float ty = v.y;
        float tz = v.z;
        v.y = (cos * ty) - (sin * tz);
        v.z = (cos * tz) + (sin * ty);
        return v;
    }

    public static Vector3 RotateY(Vector3 v, float angle)
    {
        float sin = Mathf.Sin(angle);
        float cos = Mathf.Cos(angle);

        float tx = v.x;
        float tz = v.z;
        // Same radians convention about Y; for example, (1,0,0) rotated by π/2 gives (0,0,-1).
        v.x = (cos * tx) + (sin * tz);
        v.z = (cos * tz) - (sin * tx);
        return v;
    }

    public static Vector3 RotateZ(Vector3 v, float angle)
    {
        float sin = Mathf.Sin(angle);
        float cos = Mathf.Cos(angle);

        float tx = v.x;
        float ty = v.y;
        // Same radians convention about Z; for example, (1,0,0) rotated by π/2 gives (0,1,0).
        v.x = (cos * tx) - (sin * ty);
        v.y = (cos * ty) + (sin * tx);
        return v;
    }

    public void Quit()
    {
        Application.Quit();
    }

    public static void LoadLevel(string levelName)
    {

        UnityEngine.SceneManagement.SceneManager.LoadScene(levelName);
    }

    // Copies any original component to a destination game object
    public static Component CopyComponent(Component original, GameObject destination)
    {
        // Copies only the public fields returned by Type.GetFields, static ones included.
        // Properties and non-public fields keep the new component's defaults, and reference-type
        // values are shared rather than cloned.
        System.Type type = original.GetType();
        Component copy = destination.AddComponent(type);

        // Copy each field from the source to the target
        System.Reflection.FieldInfo[] fields = type.GetFields();
        foreach (System.Reflection.FieldInfo field in fields)
        {
            field.SetValue(copy, field.GetValue(original));
        }

        return copy;
    }

    // copies all component data from one object to another
    public static void CopyComponentData(Component original, Component destination)
    {
        // Performs the same public-field copy onto an existing component. destination must be of
        // original's type or derive from it, or SetValue throws.
        System.Type type = original.GetType();

        // Copy each field from the source to the target
        System.Reflection.FieldInfo[] fields = type.GetFields();
        foreach (System.Reflection.FieldInfo field in fields)
        {
            field.SetValue(destination, field.GetValue(original));
        }
    }

    // find a component in parent tree (or null if not found)
    public static Component GetComponentInParentTree(string typeName, GameObject go)
    {
        Component comp = null;

        Transform t = go.transform;
        // Checks go itself first, then each ancestor up to the root, and returns the first match
        // or null.
        while (comp == null)
        {
            comp = t.GetComponent(typeName);
            t = t.parent;
            if (t == null) break;
        }
        return comp;
    }

    // copy the source tag to all destination transforms
    public static void CopyTags(GameObject source, GameObject destination)
    {
        // The array includes destination's own transform, so the root is retagged too; inactive
        // descendants are skipped.
        Transform[] trns = destination.GetComponentsInChildren<Transform>();

        foreach (Transform child in trns)
        {
            child.tag = source.tag;
        }
    }

    // This is used to set the specified layer of a gameObject including all it's children objects
    public static void SetLayer(GameObject go, int newLayer)
    {
        go.layer = newLayer;
        // This sets go again along with its active descendants; inactive descendants keep their
        // old layer.
        Transform[] trans = go.GetComponentsInChildren<Transform>();
        foreach (Transform child in trans)
        {
            child.gameObject.layer = newLayer;
        }
    }

    // this is used to swap ALL the children from one gameobject to another, 
    // the purpose is to set up the "new" parts to inherit the "old" parts locations and subparents
    public static void SwapChildren(GameObject g1, GameObject g2)
    {
        // Both child lists are captured before any reparenting, because moving children changes
        // childCount and GetChild indices. Setting parent keeps each child's world position, so
        // each part stays where it was under its new parent.
        Transform[] g1Trans = new Transform[g1.transform.childCount];
        for (int i = 0; i < g1Trans.Length; i++) g1Trans[i] = g1.transform.GetChild(i);
        Transform[] g2Trans = new Transform[g2.transform.childCount];
        for (int i = 0; i < g2Trans.Length; i++) g2Trans[i] = g2.transform.GetChild(i);

        foreach (Transform t in g1Trans)
        {
            t.parent = g2.transform;
        }

        foreach (Transform t in g2Trans)
        {
            t.parent = g1.transform;
        }
    }

    public static Vector3 WorldToGuiPoint(Vector3 position)
    {
        // The result is in screen pixels, with z as the distance from the camera. Camera.main must
        // exist.
        Vector3 pt = Camera.main.WorldToScreenPoint(position);
        return pt;
    }

    public static GameObject FindDisabledObject(string objectName, string ParentObjectName)
    {
        Log("finding disabled object name = " + objectName + " parent name = " + ParentObjectName);
        // GameObject.Find only returns active objects, so the parent must be active. The search
        // below includes inactive descendants and returns the first name match, or null.
        GameObject parent = GameObject.Find(ParentObjectName);
        if (parent)
        {
            Transform[] transforms = parent.GetComponentsInChildren<Transform>(true);
            foreach (Transform t in transforms)
            {
                if (t.gameObject.name == objectName)
                {
                    return t.gameObject;
                }
            }
        }

        return null;
    }

    public static void DisableObject(string objectPath)
    {
        Log("disabling " + objectPath);
        // If nothing active matches objectPath, go is null and SetActive throws.
        GameObject go = GameObject.Find(objectPath);
        go.SetActive(false);
    }

    // Clean up a GameObject name
    public static string StripClone(string goName)
    {
        // Removes every "(Clone)", the suffix Instantiate appends, wherever it occurs in the name.
        goName = goName.Replace("(Clone)", string.Empty);
        return goName;
    }

    public static void ScaleParticles(GameObject particleObject, float scaleFactor)
    {
        ParticleSystem[] ps = particleObject.GetComponentsInChildren<ParticleSystem>();

        foreach (ParticleSystem p in ps)
        {
            // For example, scaleFactor 2 doubles both start size and start speed of every active
            // particle system under particleObject.
            p.startSize *= scaleFactor;
            p.startSpeed *= scaleFactor;
        }
    }

    public static float Distance(Vector3 pos1, Vector3 pos2)
    {
        return Vector3.Distance(pos1, pos2);
    }

    public static int GetSeed()
    {
        // Range with int bounds excludes int.MaxValue itself.
        int seed = UnityEngine.Random.Range(int.MinValue, int.MaxValue);
        return seed;
    }

    public static int ClearSeed()
    {
        // Seeds Unity's generator from a new System.Random and returns that seed so the sequence
        // can be reproduced.
        System.Random random = new System.Random();
        int seed = random.Next();
        UnityEngine.Random.seed = seed;
        return seed;
    }

    public static void FadeText(TextMeshProUGUI text, float fadeTime, float fadeDelay)
    {
        fadeText = text;
        // Completes any tween already running on text before starting the new one. After
        // fadeDelay, alpha fades to 0 over fadeTime; EndFadeText then empties the text and
        // restores full alpha.
        text.DOComplete();
        text.DOFade(0f, fadeTime).SetDelay(fadeDelay).OnComplete(EndFadeText);
    }

    static void EndFadeText()
    {
        fadeText.text = string.Empty;
        fadeText.alpha = 1f;
    }

    public static int EloCalc(bool playerWinner, int playerElo, int opponentElo, int kFactor, bool isArena = true)
    {
        // Computes the Elo expected score, ea = qa / (qa + qb). For example, 1500 against 1500
        // with kFactor 32 gives ea 0.5, so a win scores 16 and a loss -16.
        float qa = Mathf.Pow(10, (playerElo / 400f));
        float qb = Mathf.Pow(10, (opponentElo / 400f));
        float ea = qa / (qa + qb);
        float eb = qb / (qa + qb);
        float sa;
        float sb;
        if (playerWinner)
        {
            sa = 1f;
            sb = 0f;
        }
        else
        {
            sa = 0f;
            sb = 1f;
        }
        float playerEloScore = (kFactor * (sa - ea));
        float opponentEloScore = (kFactor * (sb - eb));
        // for arena mode, we'll divide the elo gain by the current elo to balance
        int baseLevel;
        float multiplier;
        // In arena mode, gains only are divided by max(playerElo, 2000) and scaled by 2000. At
        // 3000 a 16-point gain becomes 10.67, and any gain is raised to at least 1.
        if (isArena && playerEloScore > 0)
        {
            baseLevel = playerElo;
            if (baseLevel < 2000) baseLevel = 2000;
            multiplier = 2000f / baseLevel;
            playerEloScore *= multiplier;
            if (playerEloScore < 1) playerEloScore = 1;
        }
        float playerNewElo = playerElo + playerEloScore;
        float opponentNewElo = opponentElo + opponentEloScore;
        // Ratings have a floor of 400. Only the player's new rating is returned, truncated toward
        // zero, so 3010.67 becomes 3010.
        if (playerNewElo < 400f) playerNewElo = 400f;
        if (opponentNewElo < 400f) opponentNewElo = 400f;
        return (int)playerNewElo;
    }

    // return a string of lapsed time
    public static string ParseTimeLong(System.TimeSpan time)
    {
        string timeString = string.Empty;

        // Shows the two largest units, highlighted with rich-text colour tags. For example, 1 day
        // 3 hours shows days and hours, while 45 seconds shows 0 minutes and 45 seconds.
        if (time.Days > 0)
        {
            timeString = "<color=white>" + time.Days + "</color> days <color=white>" + time.Hours + "</color> hours";
        }
        else if (time.Hours > 0)
        {
            timeString = "<color=white>" + time.Hours + "</color> hours <color=white>" + time.Minutes + "</color> minutes";
        }
        else
        {
            timeString = "<color=white>" + time.Minutes + "</color> minutes<color=white> " + time.Seconds + "</color> seconds";
        }

        return timeString;
    }

    // return a string of lapsed time
    public static string ParseTimeShort(System.TimeSpan time)
    {
        string timeString = string.Empty;

        // Shows days alone once at least a day has passed; otherwise it shows hours and minutes,
        // or minutes and seconds.
        if (time.Days > 0)
        {
            timeString = "<color=white>" + time.Days + " days";
        }
        else if (time.Hours > 0)
        {
            timeString = "<color=white>" + time.Hours + " hrs " + time.Minutes + " mins";
        }
        else
        {
            timeString = "<color=white>" + time.Minutes + " mins " + time.Seconds + " secs";
        }

        return timeString;
    }

    // shared online funtions

    public static bool TimeWithinRange(System.DateTime time1, System.DateTime time2, int seconds)
    {
        // The order of the two times does not matter because the absolute difference is used. A
        // difference exactly equal to seconds counts as out of range.
        System.TimeSpan ts = time1.Subtract(time2);
        double totalSeconds = ts.TotalSeconds;
        if (Mathf.Abs((float)totalSeconds) < seconds) 
        {
            return true;
        }
        return false;
    }

    public static string GetCurrentSceneName()
    {
        string sceneName = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name;
        return sceneName;
    }


    // string helpers
    // Removes any diacritics in a string by converting "\u00E9" to e
    public static string RemoveDiacritics(string s)
    {
        // Form D splits accented letters into a base letter plus combining marks, which the loop
        // drops. The result is not recomposed.
        string normalized = s.Normalize(System.Text.NormalizationForm.FormD);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();

        for (int i = 0; i < normalized.Length; i++)
        {
            char c = normalized[i];
            if (System.Globalization.CharUnicodeInfo.GetUnicodeCategory(c) != System.Globalization.UnicodeCategory.NonSpacingMark)
            {
                sb.Append(c);
            }
        }
        return sb.ToString();
    }

    // Return whether the first letter of the string has a vowel sound and should get an "an",
    public static bool UseAn(string noun)
    {
        // Checks only the first character against the ten vowel letters. An empty string throws
        // IndexOutOfRangeException.
        switch (noun[0])
        {
            case 'A':
            case 'E':
            case 'I':
            case 'O':
            case 'U':
            case 'a':
            case 'e':
            case 'i':
            case 'o':
            case 'u':
                return true;
            default:
                return false;
        }
    }

    // logging functions
    [Conditional("USE_LOGS")]
    public static void Log(string text, bool serverResponse = false)
    {
        // Server responses are dropped unless global.showServerResponses is set, and they get the
        // extra server prefix. Other messages also go to LogManager when an instance exists.
        if (serverResponse && !global.showServerResponses) return;

        if (serverResponse)
        {
            UnityEngine.Debug.Log(global.debugPrefix + global.serverDebugPrefix + text);
        }
        else
        {
            UnityEngine.Debug.Log(global.debugPrefix + text);
            if (LogManager.instance)
            {
                LogManager.instance.AddLog(text);
            }
        }
    }

    /// <summary>
    /// Uses the same routing as Log at warning level.
    /// </summary>
    [Conditional("USE_LOGS")]
    public static void LogWarning(string text, bool serverResponse = false)
    {
        if (serverResponse && !global.showServerResponses) return;

        if (serverResponse)
        {
            UnityEngine.Debug.LogWarning(global.debugPrefix + global.serverDebugPrefix + text);
        }
        else
        {
            UnityEngine.Debug.LogWarning(global.debugPrefix + text);
            if (LogManager.instance)
            {
                LogManager.instance.AddLog(text);
            }
        }
    }

    [Conditional("USE_LOGS")]
    public static void LogError(string text, bool serverResponse = false)
    {
        // Uses the same routing as Log at error level.
        if (serverResponse && !global.showServerResponses) return;

        if (serverResponse)
        {
            UnityEngine.Debug.LogError(global.debugPrefix + global.serverDebugPrefix + text);
        }
        else
        {
            UnityEngine.Debug.LogError(global.debugPrefix + text);
            if (LogManager.instance)
            {
                LogManager.instance.AddLog(text);
            }
        }
    }

    public static void OpenURL(string url)
    {
        Application.OpenURL(url);
    }
}
