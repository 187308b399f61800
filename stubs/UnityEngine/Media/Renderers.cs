// Part of the stand-in for the Unity engine: renderers hold what would be drawn; their bounds follow the transform.
namespace UnityEngine
{
    public class Renderer : Component
    {
        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get; set; } = new Material[0];
        public string sortingLayerName { get; set; } = "Default";

        // The local box (a unit box, or the sprite's) at the transform, scaled by its world scale.
        public Bounds bounds
        {
            get
            {
                Bounds local = LocalBounds;
                Vector3 scale = transform.lossyScale;
                Vector3 size = Vector3.Scale(local.size, scale);
                size = new Vector3(Mathf.Abs(size.x), Mathf.Abs(size.y), Mathf.Abs(size.z));
                // Rotation is ignored here, so a rotated renderer keeps its unrotated box, unlike
                // Unity, which widens world bounds to hold the rotated box.
                return new Bounds(transform.position + Vector3.Scale(local.center, scale), size);
            }
        }

        /// <summary>
        /// Every renderer other than SpriteRenderer gets this unit box, unlike Unity, where a
        /// MeshRenderer's bounds come from its mesh.
        /// </summary>
        protected virtual Bounds LocalBounds { get { return new Bounds(Vector3.zero, Vector3.one); } }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        protected override Bounds LocalBounds { get { return sprite != null ? sprite.bounds : new Bounds(Vector3.zero, Vector3.zero); } }

        public override string DumpInfo() { return sprite != null && enabled && sprite.name != "" ? sprite.name : null; }
    }

    public class MeshFilter : Component
    {
        public Mesh mesh { get; set; }
    }

    public class TextMesh : Component
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;

        public override string DumpInfo() { return text; }
    }

    public class GUILayer : Behaviour
    {
    }

    public class GUIText : Behaviour
    {
        public string text { get; set; } = "";
        public Color color { get; set; } = Color.white;

        public override string DumpInfo() { return text; }
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawWireCube(Vector3 center, Vector3 size) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
        public static void DrawSphere(Vector3 center, float radius) { }
    }
}
