// Stands in for Unity's Renderer, SpriteRenderer, MeshRenderer, MeshFilter and Mesh: they keep what they are given (materials, sprite, colour, sorting, mesh data) and draw nothing.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public class Renderer : Component
    {
        MaterialPropertyBlock block = new MaterialPropertyBlock();
        bool ownsMaterial;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public ShadowCastingMode shadowCastingMode { get; set; } = ShadowCastingMode.On;
        public bool receiveShadows { get; set; } = true;
        public ReflectionProbeUsage reflectionProbeUsage { get; set; } = ReflectionProbeUsage.BlendProbes;
        public bool useLightProbes { get; set; } = true;

        public Material sharedMaterial { get; set; }

        // As Unity: the first read of material gives this renderer its own copy of the shared one.
        public Material material
        {
            get
            {
                if (!ownsMaterial && sharedMaterial != null) sharedMaterial = new Material(sharedMaterial);
                ownsMaterial = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; ownsMaterial = true; }
        }

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        // The kept block is replaced, never changed in place, so a copy made by Instantiate stays apart.
        public void SetPropertyBlock(MaterialPropertyBlock properties) { block = new MaterialPropertyBlock(); properties.CopyTo(block); }
        public void GetPropertyBlock(MaterialPropertyBlock dest) { block.CopyTo(dest); }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;

        public override Bounds bounds
        {
            get
            {
                if (sprite == null) return base.bounds;
                Vector3 scale = transform.lossyScale;
                Bounds local = sprite.bounds;
                return new Bounds(transform.position + Vector3.Scale(local.center, scale), Vector3.Scale(local.size, scale));
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
    }

    public sealed class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];
        public Color32[] colors32 { get; set; } = new Color32[0];

        public void RecalculateNormals() { }
    }
}
