// Stand-in for Unity's UnityEngine.Object (the Unity engine is not here): identity that reads as null once destroyed,
// Instantiate as a deep copy, deferred Destroy, DontDestroyOnLoad and FindObjectsOfType over the live objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        [NonSerialized] internal bool destroyed;
        [NonSerialized] internal bool destroyQueued;
        [NonSerialized] string objectName = "";

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || o.destroyed; }

        public static bool operator ==(Object x, Object y)
        {
            bool xn = IsNull(x), yn = IsNull(y);
            if (xn || yn) return xn && yn;
            return ReferenceEquals(x, y);
        }

        public static bool operator !=(Object x, Object y) { return !(x == y); }

        public static implicit operator bool(Object exists) { return !IsNull(exists); }

        public override bool Equals(object other) { return ReferenceEquals(this, other); }

        public override int GetHashCode() { return System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this); }

        public override string ToString() { return name + " (" + GetType().FullName + ")"; }

        public static Object Instantiate(Object original) { return Serializer.Instantiate(original); }

        public static T Instantiate<T>(T original) where T : Object { return (T)Serializer.Instantiate(original); }

        public static void Destroy(Object obj) { Engine.QueueDestroy(obj, 0f); }

        public static void Destroy(Object obj, float t) { Engine.QueueDestroy(obj, t); }

        public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null) return;
            if (go.transform.parent != null) { Debug.LogWarning("DontDestroyOnLoad only works for root GameObjects."); return; }
            go.dontDestroyOnLoad = true;
        }

        public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindObjects<T>(false).ToArray(); }
    }

    // Plain assets: art, sound and text the game only holds and hands on.
    public class Sprite : Object { }
    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class AudioClip : Object { }
    public class Mesh : Object { public Bounds bounds { get; set; } }
    public class TextAsset : Object { public string text = ""; }

    public class Material : Object
    {
        public Color color { get; set; } = Color.white;
        public Texture mainTexture { get; set; }
        public Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();
        public void SetTextureOffset(string name, Vector2 value) { textureOffsets[name] = value; }
    }
}
