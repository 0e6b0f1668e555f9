/*
 * Base screen whose LoadContent, Update and Draw do nothing until a subclass overrides them; Quit
 * is a public flag that code outside the screen can read or set.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Storage;

namespace Avatar_Jetpack
{
    public class GameScreen
    {
        public bool Quit = false;        

        public virtual void LoadContent(ContentManager Content)
        { 
            //Load content 
        }

        public virtual void Update(GameTime gameTime)
        {
            //Update
        }


        public virtual void Draw(GameTime gameTime, ref SpriteBatch Sprite)
        {
            //Draw
        }
    }
    
}
