// Stand-in for Unity's rendering components (the Unity engine is not here): nothing is drawn; cameras, canvas groups,
// lights, renderers and the skybox keep their values. Camera.main is the first enabled camera on an active object
// tagged "MainCamera"; screen and world points are the same, and viewport points are screen points over the screen.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        float aspectSet;

        public static Camera main { get { return Engine.FindObjects<Camera>(false).FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); } }

        public float orthographicSize { get; set; } = 5f;

        // The screen's aspect until one is set.
        public float aspect
        {
            get { return aspectSet > 0f ? aspectSet : (float)Screen.width / Screen.height; }
            set { aspectSet = value; }
        }

        public Vector3 WorldToScreenPoint(Vector3 position) { return position; }
        public Vector3 ScreenToWorldPoint(Vector3 position) { return position; }
        public Vector3 ScreenToViewportPoint(Vector3 position) { return new Vector3(position.x / Screen.width, position.y / Screen.height, position.z); }
        public Ray ScreenPointToRay(Vector3 position) { return new Ray(position, new Vector3(0f, 0f, 1f)); }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha { get; set; } = 1f;
        public bool interactable { get; set; } = true;
        public bool blocksRaycasts { get; set; } = true;
    }

    public class Light : Behaviour
    {
        public float intensity { get; set; } = 1f;
    }

    public class Skybox : Behaviour
    {
        public Material material { get; set; }
    }

    public class Renderer : Component
    {
        Material materialValue;

        public bool enabled { get; set; } = true;

        // A renderer always has a material.
        public Material material
        {
            get { return materialValue ?? (materialValue = new Material()); }
            set { materialValue = value; }
        }

        // The world-space box around the mesh of the MeshFilter beside it: its eight corners through the transform.
        public Bounds bounds
        {
            get
            {
                MeshFilter filter = GetComponent<MeshFilter>();
                Bounds local = filter == null ? new Bounds() : filter.mesh.bounds;
                Bounds world = new Bounds(transform.TransformPoint(local.center), Vector3.zero);
                for (int i = 0; i < 8; i++)
                {
                    Vector3 corner = Vector3.Scale(local.size / 2f, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    world.Encapsulate(new Bounds(transform.TransformPoint(local.center + corner), Vector3.zero));
                }
                return world;
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class LineRenderer : Renderer
    {
        internal readonly List<Vector3> positions = new List<Vector3>();

        public void SetPosition(int index, Vector3 position)
        {
            while (positions.Count <= index) positions.Add(Vector3.zero);
            positions[index] = position;
        }
    }

    public class MeshFilter : Component
    {
        Mesh meshValue;

        public Mesh mesh
        {
            get { return meshValue ?? (meshValue = new Mesh()); }
            set { meshValue = value; }
        }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class RectTransformUtility
    {
        // No pointer is over anything.
        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam) { return false; }

        // The screen point taken as a world point, relative to the rect's position.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = screenPoint - (Vector2)rect.position;
            return true;
        }
    }
}
