// Stand-in for the XNA 3.1 members ResolveTexture2D, GraphicsDevice.ResolveBackBuffer and
// Texture2D.Save(string, ImageFileFormat), which MonoGame lacks; it hands on to MonoGame's
// GetBackBufferData and SaveAsPng. MonoGame reads texture data only on the game thread, so the
// back buffer is read and encoded in ResolveBackBuffer and Save only writes the bytes.
using System.IO;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum ImageFileFormat { Png }

    public class ResolveTexture2D : Texture2D
    {
        byte[] png;

        public ResolveTexture2D(GraphicsDevice graphicsDevice, int width, int height, int numberLevels, SurfaceFormat format)
            : base(graphicsDevice, width, height, numberLevels > 1, format) { }

        internal void Resolve()
        {
            Color[] data = new Color[Width * Height];
            GraphicsDevice.GetBackBufferData(data);
            SetData(data);
            using (MemoryStream stream = new MemoryStream())
            {
                SaveAsPng(stream, Width, Height);
                png = stream.ToArray();
            }
        }

        public void Save(string filename, ImageFileFormat format)
        {
            File.WriteAllBytes(filename, png);
        }
    }

    public static class ResolveBackBufferExtension
    {
        public static void ResolveBackBuffer(this GraphicsDevice graphicsDevice, ResolveTexture2D destination)
        {
            destination.Resolve();
        }
    }
}
