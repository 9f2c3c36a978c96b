// Stands in for Unity's Texture, Texture2D, RenderTexture, Sprite and Graphics: textures keep their size, sprites their texture, rect and pivot and give their bounds; no pixel is kept or rendered. A blank placeholder (as Resources.Load gives) is 100x100 pixels, one unit.
namespace UnityEngine
{
    public enum TextureFormat { RGBA32 = 4, ARGB32 = 5 }
    public enum RenderTextureFormat { ARGB32 = 0 }

    public class Texture : Object
    {
        internal Texture() { width = height = 100; }

        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public sealed class Texture2D : Texture
    {
        internal Texture2D() { }
        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
        /// <summary>
        /// format and mipChain are ignored; only the size is kept.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipChain)
        {
            this.width = width;
            this.height = height;
        }

        public void SetPixel(int x, int y, Color color) { }
        public void Apply() { }
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class RenderTexture : Texture
    {
        internal RenderTexture() { }
        /// <summary>
        /// depth and format are ignored; only the size is kept.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            this.width = width;
            this.height = height;
        }

        public static RenderTexture active { get; set; }
    }

    public static class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
    }

    public sealed class Sprite : Object
    {
        Vector2 pivot;

        internal Sprite()
        {
            texture = new Texture2D();
            rect = new Rect(0f, 0f, texture.width, texture.height);
            pivot = new Vector2(rect.width / 2f, rect.height / 2f);
        }

        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Rect textureRect { get { return rect; } }
        /// <summary>
        /// Fixed at 100, the value Unity's Sprite.Create uses when no pixelsPerUnit is given.
        /// </summary>
        public float pixelsPerUnit { get { return 100f; } }
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f);
                Vector3 center = new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f);
                return new Bounds(center, size);
            }
        }

        // pivot is given relative to the rect (0..1), as Unity's.
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height) };
        }
    }
}
