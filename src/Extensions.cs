/*
 * Extension methods that search a transform hierarchy by name and push a layer or tag down through
 * every descendant.
 */
using UnityEngine;

public static class Extensions
{
    /// <summary>
    /// finds a decendant of a Gameobject by name
    /// </summary>
    public static Transform Search(this Transform target, string name)
    {
        // The search is depth-first: the target itself is checked first, then each child subtree
        // in order. It returns the first match or null, and inactive children are searched too.
        if (target.name == name) return target;
        for (int i = 0; i < target.childCount; ++i)
        {
            Transform result = Search(target.GetChild(i), name);
            if (result != null) return result;
        }
        return null;
    }

    public static GameObject SetLayerRecursively(this GameObject obj, int newLayer)
    {
        if (null == obj)
        {
            return null;
        }

        obj.layer = newLayer;

        // Enumerating a Transform yields only its direct children; the recursion reaches every
        // deeper level, inactive objects included.
        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }

            child.gameObject.SetLayerRecursively(newLayer);
        }
        return null;
    }

    public static GameObject SetTagsRecursively(this GameObject obj, string newTag)
    {
        if (null == obj)
        {
            return null;
        }

        obj.tag = newTag;

        foreach (Transform child in obj.transform)
        {
            if (null == child)
            {
                continue;
            }

            child.gameObject.SetTagsRecursively(newTag);
        }
        return null;
    }

}
