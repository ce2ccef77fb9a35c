// Stand-in for the Unity engine's renderer, physics, particles, animation and audio (not Unity itself): nothing
// is drawn or played. These keep the state the game sets; the overlay camera maps a screen point to the same
// world point, and a raycast hits the collider whose rect holds the point.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        public static Camera main { get; } = new Camera();

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray(new Vector3(position.x, position.y, -1000));
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            return position;
        }
    }

    public struct Ray
    {
        // Straight into the screen.
        public Ray(Vector3 origin)
        {
            this.origin = origin;
        }

        public Vector3 origin { get; private set; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Vector2 textureCoord { get; internal set; }
    }

    public class Collider : Component
    {
    }

    public class MeshCollider : Collider
    {
    }

    public static class Physics
    {
        // The last active MeshCollider (drawn on top) whose RectTransform's world rect holds the ray's point;
        // textureCoord runs from 0 to 1 across that rect, as the board's mesh UVs do.
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = new RaycastHit();
            var colliders = new List<MeshCollider>();
            foreach (GameObject root in Engine.roots) Collect(root, colliders);
            Vector2 point = ray.origin;
            for (int i = colliders.Count - 1; i >= 0; i--)
            {
                Rect rect = ((RectTransform)colliders[i].transform).WorldRect();
                if (!rect.Contains(point)) continue;
                hitInfo.collider = colliders[i];
                hitInfo.textureCoord = new Vector2((point.x - rect.xMin) / rect.width, (point.y - rect.yMin) / rect.height);
                return true;
            }
            return false;
        }

        private static void Collect(GameObject go, List<MeshCollider> colliders)
        {
            if (!go.activeInHierarchy) return;
            MeshCollider collider = go.GetComponent<MeshCollider>();
            if (collider != null) colliders.Add(collider);
            foreach (Transform child in go.transform.children) Collect(child.gameObject, colliders);
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];
        public Color[] colors = new Color[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
            colors = new Color[0];
        }
    }

    public class MeshFilter : Component
    {
        // Each filter, copies included, has a mesh of its own.
        private Mesh ownMesh;

        public Mesh mesh { get { return ownMesh ?? (ownMesh = new Mesh()); } }
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }
    }

    public class Animator : Behaviour
    {
        // Host-facing: the state last played.
        public string stateName { get; private set; }

        public void Play(string stateName)
        {
            this.stateName = stateName;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            isPlaying = true;
        }
    }
}
