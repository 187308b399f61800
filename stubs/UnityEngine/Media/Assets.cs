// Part of the stand-in for the Unity engine: media assets (sprites, textures, materials, meshes, audio clips); nothing is drawn or played.
namespace UnityEngine
{
    public enum SpriteMeshType
    {
        FullRect = 0,
        Tight = 1
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100;

        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit;
                return new Bounds(new Vector2(0.5f * size.x - pivot.x / pixelsPerUnit, 0.5f * size.y - pivot.y / pixelsPerUnit), size);
            }
        }

        // pivot is given relative to the rect (0..1) as in Unity and kept in pixels.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100, uint extrude = 0, SpriteMeshType meshType = SpriteMeshType.Tight)
        {
            // extrude and meshType are ignored here, unlike Unity, which uses them to build the
            // sprite's mesh.
            return new Sprite { texture = texture, rect = rect, pivot = Vector2.Scale(pivot, rect.size), pixelsPerUnit = pixelsPerUnit };
        }
    }

    public class Material : Object
    {
        public Texture mainTexture { get; set; }
        public Color color { get; set; } = Color.white;

        public Material(Material source)
        {
            if (source == null)
                return;
            name = source.name;
            mainTexture = source.mainTexture;
            color = source.color;
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];

        public void MarkDynamic() { }
        /// <summary>
        /// RecalculateNormals does nothing and the mesh keeps no normals, unlike Unity, which
        /// computes them from the triangles.
        /// </summary>
        public void RecalculateNormals() { }

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }
    }

    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, frequency = frequency };
        }
    }
}
