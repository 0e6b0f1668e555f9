/*
 * Animates a vertical carousel of box-art covers, each with three rotating screenshots.
 * BoxArtManager loads the covers and keeps the selected index. Once per frame, SetBoxes gives each
 * cover a target position, colour and scale from its distance to the selection, then calls each
 * cover's Update. Update eases the cover toward those targets and cycles its screenshots. Draw
 * paints the unselected covers first and the selected cover last, together with its current
 * screenshot.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Avatar_Jetpack.GameScreens.MenuScreens
{
    /// <summary>
    /// One cover in the carousel: its texture, three screenshots, and the eased state that moves it
    /// toward the targets set by SetDesired.
    /// </summary>
    public class BoxArtObject
    {
        public Rectangle DestRec;
        public Vector2 Position;
        public Color color;
        /// <summary>
        /// Scale and Position start at zero, so a cover grows out of the origin on the first
        /// frames.
        /// </summary>
        public float Scale;
        public float DesiredScale;
        public Texture2D texture;
        public Vector2 ScreenShotPos = new Vector2(352, 200);
        public List<Texture2D> screenShots;
        public int screenShotIndex = 0;

        public Vector2 DesiredPosition;
        public Color DesiredColor;

        public int ChangeScreenCount = 0;
        /// <summary>
        /// Alpha of the current screenshot, faded in from 0 after each screenshot change.
        /// </summary>
        public byte ScreenAlpha = 0;
        float lerpSpeed = 0.1f;

        public BoxArtObject(Texture2D Texture, Texture2D Screen1, Texture2D Screen2, Texture2D Screen3)
        {
            this.texture = Texture;
            this.screenShots = new List<Texture2D>();
            this.screenShots.Add(Screen1);
            this.screenShots.Add(Screen2);
            this.screenShots.Add(Screen3);

            this.screenShotIndex = 0;

            this.color = Color.White;

            this.DestRec = new Rectangle(0, 0, 0, 0);
        }

       

        public void SetDesired(Vector2 Pos, Color color, float Scale)
        {
            this.DesiredPosition = Pos;
            DesiredColor = color;
            this.DesiredScale = Scale;
        }

        public void Update()
        {
            Position = Vector2.Lerp(Position, DesiredPosition, lerpSpeed);
            color = Color.Lerp(color, DesiredColor, lerpSpeed);
            Scale = MathHelper.Lerp(Scale, DesiredScale, lerpSpeed);

            // The cover size is 225x271 times Scale; at 0.66 this gives 148x178 after truncation.
            this.DestRec = new Rectangle((int)Position.X, (int)Position.Y, (int)(225 * Scale), (int)(271 * Scale));

            // The alpha is reset to 0 on each change and rises by 5, so it lands exactly on 255
            // after 51 updates and cannot wrap past the byte.
            if (ScreenAlpha < 255)
            {
                ScreenAlpha += 5;
            }
            ChangeScreenCount++;
            // The screenshot advances on the 161st update after the last change.
            if (ChangeScreenCount > 160)
            {
                ChangeScreenCount = 0;
                NextScreenShot();
            }
        }

        public void NextScreenShot()
        {
            // Wraps from the last screenshot back to index 0.
            if (screenShotIndex < screenShots.Count - 1)
            {
                screenShotIndex++;
            }
            else
            {
                screenShotIndex = 0;
            }
            ScreenAlpha = 0;
            ChangeScreenCount = 0;
        }

        public void PreviousScreenShot()
        {
            if (screenShotIndex > 0)
            {
                screenShotIndex--;
            }
            else
            {
                screenShotIndex = screenShots.Count - 1;
            }
            ScreenAlpha = 0;
            ChangeScreenCount = 0;
        }

        public void Draw(SpriteBatch sprite)
        {
            sprite.Draw(texture, DestRec, color);

        }

        public void DrawSelected(SpriteBatch sprite)
        {
            this.Draw(sprite);
            // Draws the current screenshot at a fixed spot, faded in by ScreenAlpha, on top of the
            // cover.
            sprite.Draw(screenShots[screenShotIndex], ScreenShotPos, new Color(Color.White, this.ScreenAlpha));
        }
    }

    public class BoxArtManager
    {
        List<BoxArtObject> Boxes;
        /// <summary>
        /// Starts on the sixth of the eleven covers loaded by the constructor.
        /// </summary>
        int selectedIndex = 5;
        Vector2 CenterPos = new Vector2(111,224);
        ContentManager content;
        string filePath = "Marketing/";

        int BoxOffset = 60;
        int BoxXOffset = 20;

        byte CenterAlpha = 255;
        int AlphaOffset = 30;

        float SelectedScale = 1.0f;

        public BoxArtManager(ContentManager Content)
        {
            content = Content;

            Boxes = new List<BoxArtObject>();

            LoadBox("GSABR");
            LoadBox("AH");
            LoadBox("TAHR");
            
            LoadBox("CITG");
            LoadBox("HSZM");
            LoadBox("JPW");
            
            LoadBox("AB");
            LoadBox("SA");
            LoadBox("AM1");
            
            LoadBox("AM2");
            LoadBox("AM4");
        }

        /// <summary>
        /// Loads the cover texture named Path from the Marketing folder, plus its three screenshots
        /// named with the suffixes SS1 to SS3.
        /// </summary>
        public void LoadBox(string Path)
        {
            Boxes.Add(new BoxArtObject(content.Load<Texture2D>(filePath + Path),
                content.Load<Texture2D>(filePath + Path + "SS1"),
                content.Load<Texture2D>(filePath + Path + "SS2"),
                content.Load<Texture2D>(filePath + Path + "SS3")));
        }

        /// <summary>
        /// Call once per frame, because this method also runs each cover's eased Update.
        /// </summary>
        public void SetBoxes()
        {

            Rectangle dest = new Rectangle((int)CenterPos.X, (int)CenterPos.Y, 225, 271);
            Color color = Color.White;

            Vector2 pos = Vector2.Zero;
            

            // Covers after the selection are stacked upward and to the left. For example, two
            // steps past the selection gives X = 111-40 = 71, Y = 224-120 = 104 and alpha 255-60 =
            // 195. Math.Max keeps the alpha at 0 once the distance passes 8 steps.
            for (int i = Boxes.Count - 1; i > selectedIndex; i--)
            {
                pos.Y = (CenterPos.Y - (i - selectedIndex) * BoxOffset);
                pos.X = (CenterPos.X - (i - selectedIndex) * BoxXOffset);
                color.A = (byte)Math.Max(0, CenterAlpha - ((i - selectedIndex) * AlphaOffset));
                Boxes[i].SetDesired(pos,color, 0.66f);
            }

            // Covers before the selection are stacked downward and to the left, with the same fade
            // per step.
            for (int i = 0; i < selectedIndex; i++) 
            {
                pos.Y = (CenterPos.Y + (selectedIndex - i) * BoxOffset);
                pos.X = (CenterPos.X - (selectedIndex - i) * BoxXOffset);
                color.A = (byte)Math.Max(0, CenterAlpha - ((selectedIndex - i) * AlphaOffset));
                Boxes[i].SetDesired(pos, color, 0.66f);
            }

            pos.Y = (int)(CenterPos.Y );
            // The selected cover is shifted right to X 131, at full scale and fully opaque.
            pos.X = (int)CenterPos.X + BoxXOffset;
            Boxes[selectedIndex].SetDesired(pos, Color.White, SelectedScale);

            for (int i = 0; i < Boxes.Count; i++)
            {
                Boxes[i].Update();
            }
        }

        public void Draw(SpriteBatch sprite)
        {
            // The farthest covers are drawn first, so covers nearer the selection overlap them and
            // the selected cover ends up on top.
            for (int i = Boxes.Count-1; i > selectedIndex; i--)
            {
                Boxes[i].Draw(sprite);
            }
            for (int i = 0; i < selectedIndex; i++)
            {
                Boxes[i].Draw(sprite);
            }
            Boxes[selectedIndex].DrawSelected(sprite);
        }

        public void NextScreenShot()
        {
            // Steps the selected cover's screenshots backward.
            this.Boxes[this.selectedIndex].PreviousScreenShot();
        }
        public void PrevScreenShot()
        {
            // Steps the selected cover's screenshots forward.
            this.Boxes[this.selectedIndex].NextScreenShot();
        }

        public void NextBox()
        {
            if (this.selectedIndex < Boxes.Count - 1)
            {
                this.selectedIndex++;
                // Setting the index to 2 before NextScreenShot wraps it to 0. This also resets the
                // fade and the timer, so a newly selected cover always starts on its first
                // screenshot.
                this.Boxes[selectedIndex].screenShotIndex = 2;
                this.Boxes[selectedIndex].NextScreenShot();
            }
        }

        public void PreviousBox()
        {
            if (selectedIndex > 0)
            {
                this.selectedIndex--;
                this.Boxes[selectedIndex].screenShotIndex = 2;
                this.Boxes[selectedIndex].NextScreenShot();
            }
        }
    }
}
