// Stand-in for the Unity engine's camera, textures, renderers, particles, display and quality
// settings. The renderer itself is not rebuilt: nothing is drawn.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using StbImageSharp;
using StbImageWriteSharp;

namespace UnityEngine
{
    public class Camera : Component
    {
        public RenderTexture targetTexture;
        public static Camera main { get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(); } }

        /// <summary>The stand-in screen looks straight down: (x, y) is the ray from (x, 100, y) down.</summary>
        public Ray ScreenPointToRay(Vector2 position) { return new Ray(new Vector3(position.x, 100f, position.y), Vector3.down); }

        /// <summary>Draws nothing: the renderer is not rebuilt.</summary>
        public void Render() { }
    }

    public class RenderTexture : Object
    {
        public static RenderTexture active;
        public readonly int width, height, depth;
        internal readonly byte[] pixels;
        public RenderTexture(int width, int height, int depth)
        {
            this.width = width; this.height = height; this.depth = depth;
            pixels = new byte[width * height * 4];
        }
    }

    /// <summary>RGBA pixels, row 0 at the bottom as in Unity.</summary>
    public class Texture2D : Object
    {
        byte[] pixels;
        public int width { get; private set; }
        public int height { get; private set; }
        public Texture2D(int width, int height) { this.width = width; this.height = height; pixels = new byte[width * height * 4]; }

        /// <summary>Copies a rectangle of RenderTexture.active to (destX, destY).</summary>
        public void ReadPixels(Rect source, int destX, int destY)
        {
            RenderTexture from = RenderTexture.active;
            for (int y = 0; y < (int)source.height; y++)
                Array.Copy(from.pixels, (((int)source.y + y) * from.width + (int)source.x) * 4, pixels, ((destY + y) * width + destX) * 4, (int)source.width * 4);
        }

        public void Apply() { }

        public byte[] EncodeToPNG()
        {
            using (MemoryStream stream = new MemoryStream())
            {
                new ImageWriter().WritePng(pixels, width, height, StbImageWriteSharp.ColorComponents.RedGreenBlueAlpha, stream);
                return stream.ToArray();
            }
        }

        /// <summary>Replaces size and pixels with the decoded PNG or JPG; false when the data is not one.</summary>
        public bool LoadImage(byte[] data)
        {
            if (data == null) throw new ArgumentNullException(nameof(data));
            ImageResult image;
            try { image = ImageResult.FromMemory(data, StbImageSharp.ColorComponents.RedGreenBlueAlpha); }
            catch (Exception) { return false; }
            width = image.Width; height = image.Height; pixels = image.Data;
            return true;
        }
    }

    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        public Material(Material source = null)
        {
            if (source == null) return;
            name = source.name;
            colors = new Dictionary<string, Color>(source.colors);
        }
        public void SetColor(string name, Color value) { colors[name] = value; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        bool instanced;
        /// <summary>Reading it gives this renderer its own copy of the material, as in Unity.</summary>
        public Material material
        {
            get
            {
                if (!instanced) { sharedMaterial = new Material(sharedMaterial); instanced = true; }
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = false; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play(bool withChildren = true) { isPlaying = true; }
        public void Stop(bool withChildren = true) { isPlaying = false; }
    }

    public struct Resolution { public int width, height, refreshRate; }

    /// <summary>A settable stand-in display: by default one 1920×1080 mode at 60 Hz.</summary>
    public static class Screen
    {
        public static Resolution currentResolution = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static Resolution[] resolutions = { currentResolution };
    }

    public static class QualitySettings
    {
        internal const int DefaultLevel = 5;
        static int level = DefaultLevel;
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index, bool applyExpensiveChanges = true) { level = index; }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }
}
