// Stand-in for the Unity engine (not Unity itself): Transform and RectTransform as a plain 2-D model of
// position and scale, no rotation. Canvases are Screen Space Overlay: world coordinates are screen pixels.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();
        private Transform parentTransform;
        [SerializeField]
        internal Vector3 storedLocalPosition;

        public Vector3 localScale = Vector3.one;

        public Transform parent { get { return parentTransform; } }

        public int childCount { get { return children.Count; } }

        public virtual Vector3 localPosition
        {
            get { return storedLocalPosition; }
            set { storedLocalPosition = value; }
        }

        public Vector3 position
        {
            get { return parentTransform != null ? parentTransform.TransformPoint(localPosition) : localPosition; }
            set { localPosition = parentTransform != null ? parentTransform.InverseTransformPoint(value) : value; }
        }

        internal Vector3 lossyScale
        {
            get
            {
                Vector3 scale = parentTransform != null ? parentTransform.lossyScale : Vector3.one;
                return new Vector3(scale.x * localScale.x, scale.y * localScale.y, scale.z * localScale.z);
            }
        }

        public Vector3 TransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale;
            Vector3 origin = position;
            return new Vector3(origin.x + scale.x * point.x, origin.y + scale.y * point.y, origin.z + scale.z * point.z);
        }

        internal Vector3 InverseTransformPoint(Vector3 point)
        {
            Vector3 scale = lossyScale;
            Vector3 origin = position;
            return new Vector3(Divide(point.x - origin.x, scale.x), Divide(point.y - origin.y, scale.y), Divide(point.z - origin.z, scale.z));
        }

        private static float Divide(float value, float scale)
        {
            return scale == 0 ? 0 : value / scale;
        }

        public void SetParent(Transform parent, bool worldPositionStays)
        {
            // Only the world position is kept, not the world scale, while Unity also changes
            // localScale so that the world scale stays the same.
            Vector3 world = position;
            bool wasActive = gameObject.activeInHierarchy;
            AttachTo(parent);
            if (parent == null) Engine.roots.Add(gameObject);
            else Engine.roots.Remove(gameObject);
            if (worldPositionStays) position = world;
            if (!wasActive && gameObject.activeInHierarchy) Engine.AwakeHierarchy(gameObject);
        }

        internal void AttachTo(Transform parent)
        {
            if (parentTransform != null) parentTransform.children.Remove(this);
            parentTransform = parent;
            if (parent != null) parent.children.Add(this);
        }

        public Transform Find(string path)
        {
            Transform current = this;
            foreach (string name in path.Split('/'))
            {
                current = current.children.Find(child => child.name == name);
                if (current == null) return null;
            }
            return current;
        }

        public Transform GetChild(int index)
        {
            // A bad index throws ArgumentOutOfRangeException from the list, while Unity throws a
            // UnityException.
            return children[index];
        }

        public void SetAsFirstSibling()
        {
            // On a root object this does nothing, while Unity moves root objects within the
            // scene's order.
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Insert(0, this);
        }

        public void SetAsLastSibling()
        {
            if (parentTransform == null) return;
            parentTransform.children.Remove(this);
            parentTransform.children.Add(this);
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax = new Vector2(0.5f, 0.5f);
        public Vector2 pivot = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;

        public Vector3 anchoredPosition3D
        {
            set { anchoredPosition = value; storedLocalPosition.z = value.z; }
        }

        // A root canvas covers the screen, centred on it.
        private bool IsCanvasRoot
        {
            get { return parent == null && gameObject != null && gameObject.GetComponent<Canvas>() != null; }
        }

        public Rect rect
        {
            get
            {
                if (IsCanvasRoot) return new Rect(-Screen.width / 2f, -Screen.height / 2f, Screen.width, Screen.height);
                Vector2 parentSize = ParentRect().size;
                float width = parentSize.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float height = parentSize.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * width, -pivot.y * height, width, height);
            }
        }

        private Rect ParentRect()
        {
            return parent is RectTransform rectParent ? rectParent.rect : new Rect();
        }

        // The pivot's place in the parent when anchoredPosition is zero.
        private Vector2 AnchorReference()
        {
            Rect parentRect = ParentRect();
            float x = anchorMin.x + (anchorMax.x - anchorMin.x) * pivot.x;
            float y = anchorMin.y + (anchorMax.y - anchorMin.y) * pivot.y;
            return new Vector2(parentRect.x + parentRect.width * x, parentRect.y + parentRect.height * y);
        }

        public override Vector3 localPosition
        {
            get
            {
                if (IsCanvasRoot) return new Vector3(Screen.width / 2f, Screen.height / 2f, 0);
                Vector2 reference = AnchorReference();
                return new Vector3(reference.x + anchoredPosition.x, reference.y + anchoredPosition.y, storedLocalPosition.z);
            }
            set
            {
                Vector2 reference = AnchorReference();
                anchoredPosition = new Vector2(value.x - reference.x, value.y - reference.y);
                storedLocalPosition.z = value.z;
            }
        }

        // Bottom-left, top-left, top-right, bottom-right, as Unity orders them.
        public void GetLocalCorners(Vector3[] corners)
        {
            Rect r = rect;
            corners[0] = new Vector3(r.xMin, r.yMin, 0);
            corners[1] = new Vector3(r.xMin, r.yMax, 0);
            corners[2] = new Vector3(r.xMax, r.yMax, 0);
            corners[3] = new Vector3(r.xMax, r.yMin, 0);
        }

        public void GetWorldCorners(Vector3[] corners)
        {
            GetLocalCorners(corners);
            for (int i = 0; i < 4; i++) corners[i] = TransformPoint(corners[i]);
        }

        internal Rect WorldRect()
        {
            var corners = new Vector3[4];
            GetWorldCorners(corners);
            return new Rect(corners[0].x, corners[0].y, corners[2].x - corners[0].x, corners[2].y - corners[0].y);
        }
    }

    public static class RectTransformUtility
    {
        // Overlay canvas: the screen point is a world point.
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = rect.InverseTransformPoint(screenPoint);
            return true;
        }
    }
}
