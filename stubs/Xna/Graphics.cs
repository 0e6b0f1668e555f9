// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics). The renderer is not
// rebuilt: nothing here draws anything.
using System.Collections.Generic;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum SpriteBlendMode { AlphaBlend }
    public enum SpriteSortMode { Deferred }
    public enum SaveStateMode { SaveState }
    public enum SpriteEffects { None, FlipHorizontally }

    public struct Viewport
    {
        public int Width;
        public int Height;

        public float AspectRatio { get { return (float)Width / Height; } }
    }

    public class GraphicsDevice
    {
        internal GraphicsDevice(int width, int height)
        {
            Viewport = new Viewport { Width = width, Height = height };
        }

        public Viewport Viewport { get; private set; }

        public void Clear(Color color)
        {
        }
    }

    public class Texture2D
    {
        internal Texture2D(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; private set; }
        public int Height { get; private set; }
    }

    /// <summary>
    /// Blank: the font's art is missing and nothing draws text.
    /// </summary>
    public class SpriteFont
    {
    }

    public class BasicEffect
    {
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public void EnableDefaultLighting()
        {
        }
    }

    public class ModelMesh
    {
        public List<BasicEffect> Effects { get; private set; }

        public void Draw()
        {
        }
    }

    /// <summary>
    /// A placeholder model with no meshes.
    /// </summary>
    public class Model
    {
        public Model()
        {
            Meshes = new List<ModelMesh>();
        }

        public List<ModelMesh> Meshes { get; private set; }
    }

    public class SpriteBatch
    {
        public SpriteBatch(GraphicsDevice graphicsDevice)
        {
        }

        /// <summary>
        /// The stub keeps no begun state, so calling Begin twice, End without Begin, or Draw
        /// outside Begin/End passes silently; XNA throws InvalidOperationException for each.
        /// </summary>
        public void Begin(SpriteBlendMode blendMode)
        {
        }

        public void Begin(SpriteBlendMode blendMode, SpriteSortMode sortMode, SaveStateMode stateMode)
        {
        }

        public void End()
        {
        }

        /// <summary>
        /// A null texture is ignored here, where XNA throws ArgumentNullException.
        /// </summary>
        public void Draw(Texture2D texture, Vector2 position, Color color)
        {
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Color color)
        {
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color)
        {
        }

        public void Draw(Texture2D texture, Rectangle destinationRectangle, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, SpriteEffects effects, float layerDepth)
        {
        }

        public void Draw(Texture2D texture, Vector2 position, Rectangle? sourceRectangle, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color)
        {
        }

        public void DrawString(SpriteFont spriteFont, string text, Vector2 position, Color color, float rotation, Vector2 origin, float scale, SpriteEffects effects, float layerDepth)
        {
        }
    }
}
