// Stand-in for Unity's UnityEngine rendering classes (Renderer, MeshRenderer, LineRenderer, Material, Shader,
// Texture, Sprite, TextMesh, ParticleSystem, ParticleEmitter): nothing is drawn; they hold the values set.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        Material shared;

        public bool enabled { get; set; } = true;

        // The transform's world box: centred on its position, as large as its world scale.
        public Bounds bounds => new Bounds(transform.position, transform.lossyScale);

        // The art is missing: a renderer starts with a material holding a blank texture.
        public Material sharedMaterial
        {
            get { return shared ?? (shared = new Material((Shader)null) { mainTexture = new Texture() }); }
            set { shared = value; }
        }

        public Material material
        {
            get { return sharedMaterial; }
            set { shared = value; }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        readonly List<Vector3> positions = new List<Vector3>();

        public float startWidth { get; set; }
        public float endWidth { get; set; }
        public bool useWorldSpace { get; set; } = true;

        public void SetColors(Color start, Color end)
        {
        }

        public void SetVertexCount(int count)
        {
            while (positions.Count < count)
            {
                positions.Add(Vector3.zero);
            }
            positions.RemoveRange(count, positions.Count - count);
        }

        public void SetPosition(int index, Vector3 position)
        {
            positions[index] = position;
        }
    }

    public class Shader : Object
    {
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Texture : Object
    {
        public int width { get; set; } = 1;
        public int height { get; set; } = 1;
    }

    public class Sprite : Object
    {
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader) { this.shader = shader; }

        public Shader shader { get; set; }
        public Texture mainTexture { get; set; }

        public void SetTextureOffset(string name, Vector2 offset)
        {
            offsets[name] = offset;
        }
    }

    [RequireComponent(typeof(MeshRenderer))]
    public class TextMesh : Component
    {
        public string text { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class ParticleSystem : Component
    {
        public void Play()
        {
        }
    }

    public class ParticleEmitter : Component
    {
        public bool emit { get; set; }
    }
}
