/*
 * Showcase menu screen that draws a full-screen background behind the box-art carousel.
 * LoadContent must run before Update or Draw, because it creates the manager. Each Update animates
 * the carousel and then maps stick or D-pad directions to manager calls: up and down move the
 * selection, and left and right change screenshots.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Input;
using CustomAvatarAnimationSample;

namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    public class VelleVexScreen : GameScreen
    {
        BoxArtManager BoxManager;
        Texture2D Background;
        public override void LoadContent(ContentManager Content)
        {
            Background = Content.Load<Texture2D>("Marketing/GoResidualSales");

            BoxManager = new BoxArtManager(Content);
        }

        public override void Update(GameTime gameTime)
        {
            // Runs before input is read, so a selection change is only eased toward on the next
            // frame.
            BoxManager.SetBoxes();

            if (CustomAvatarAnimationSampleGame.CheckInput(Buttons.LeftThumbstickUp) ||
                CustomAvatarAnimationSampleGame.CheckInput(Buttons.RightThumbstickUp) ||
                CustomAvatarAnimationSampleGame.CheckInput(Buttons.DPadUp))
                {
                    // Up selects the next higher index, which is the cover stacked just above the
                    // centre.
                    this.BoxManager.NextBox();
            }

            if (CustomAvatarAnimationSampleGame.CheckInput(Buttons.LeftThumbstickDown) ||
                CustomAvatarAnimationSampleGame.CheckInput(Buttons.RightThumbstickDown) ||
                CustomAvatarAnimationSampleGame.CheckInput(Buttons.DPadDown))
            {
                BoxManager.PreviousBox();
            }

            if (CustomAvatarAnimationSampleGame.CheckInput(Buttons.LeftThumbstickLeft) ||
                CustomAvatarAnimationSampleGame.CheckInput(Buttons.RightThumbstickLeft) ||
                CustomAvatarAnimationSampleGame.CheckInput(Buttons.DPadLeft))
            {
                // Left steps the selected cover's screenshots backward, and right steps them
                // forward.
                BoxManager.NextScreenShot();
            }

            if (CustomAvatarAnimationSampleGame.CheckInput(Buttons.LeftThumbstickRight) ||
                CustomAvatarAnimationSampleGame.CheckInput(Buttons.RightThumbstickRight) ||
                CustomAvatarAnimationSampleGame.CheckInput(Buttons.DPadRight))
            {
                BoxManager.PrevScreenShot();
            }
        }

        public override void Draw(GameTime gameTime, ref SpriteBatch Sprite)
        {
            // Opens and closes its own batch, so it assumes no batch is already open on Sprite.
            Sprite.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);

            // The background is drawn first, so the deferred batch puts the carousel over it.
            Sprite.Draw(this.Background, Vector2.Zero, Color.White);
            this.BoxManager.Draw(Sprite);
            

            Sprite.End();
        }
    }
}
