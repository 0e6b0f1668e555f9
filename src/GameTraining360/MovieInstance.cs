using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace GameTraining360
{
    /// <summary>
    /// Plays a sprite sheet cut into columns x rows frames, left to right and then top to bottom,
    /// one frame every 1/30 s of game time.
    /// </summary>
    public class MovieInstance
    {
        static readonly TimeSpan FrameTime = TimeSpan.FromTicks(TimeSpan.TicksPerSecond / 30);

        public Texture2D Sprite;
        public Rectangle sourceRect;
        public Rectangle destinationRect;
        /// <summary>
        /// Turns true after the last frame when the movie does not loop.
        /// </summary>
        public bool done = false;

        int columns, rows;
        int frame = 0;
        bool loop;
        TimeSpan frameElapsed = TimeSpan.Zero;

        public MovieInstance(int columns, int rows, ref Texture2D sprite, bool loop)
        {
            this.columns = columns;
            this.rows = rows;
            this.loop = loop;
            Sprite = sprite;
            sourceRect = new Rectangle(0, 0, sprite.Width / columns, sprite.Height / rows);
            destinationRect = new Rectangle(0, 0, sourceRect.Width, sourceRect.Height);
        }

        public void Update(GameTime gameTime)
        {
            frameElapsed += gameTime.ElapsedGameTime;
            while (!done && frameElapsed >= FrameTime)
            {
                frameElapsed -= FrameTime;
                frame++;
                if (frame == columns * rows)
                {
                    frame = 0;
                    done = !loop;
                }
            }
            sourceRect.X = (frame % columns) * sourceRect.Width;
            sourceRect.Y = (frame / columns) * sourceRect.Height;
        }
    }
}
