/*
 * Runs a two-archer artillery match with avatars, plus an intro, a menu of flying arrows and a
 * credits screen; Update and Draw pick which one runs from CurrentGameState every frame.
 * LoadContent loads the intro synchronously and queues the rest of the content on IntroThread, and
 * EverythingLoaded holds back the intro's Start handling until that work sets it. During a match,
 * UpdateActualGame runs UpdateAvatars (animation, bone matrices and hit tests) before
 * UpdateFiringSequence (aiming, flight, camera and turns), and NextTurn is where both paths meet
 * to score a hit or plant a missed arrow and pass the turn. Gameplay positions are 2D world pixels
 * viewed through Camera.Position, and PositionFromVec2 maps them onto the X/Z plane the fixed 3D
 * view looks at, so sprites, arrows and avatar models line up. Shared fields such as
 * FirstPointSelected, ArrowAngle, ArrowPower and CursorLocation carry the current aim between the
 * human and AI branches, the drawing code and the bow pose.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Lotus;
using Lotus.Threading;
using Avatar_Jetpack.GameScreens.MenuScreens;
using CustomAvatarAnimation;

namespace CustomAvatarAnimationSample
{
    /// <summary>
    /// Sample game that uses AvatarCustomAnimation.dll
    /// </summary> 
    public class CustomAvatarAnimationSampleGame : Microsoft.Xna.Framework.Game
    {
        GraphicsDeviceManager graphics;
        SpriteBatch spriteBatch;
        GamerServicesComponent GamerServices;
        Texture2D Rock3;
        Texture2D Rock2;
        Texture2D Rock1;
        Texture2D Border;
        SpriteFont spriteFont;
        Texture2D Ship;
        
        //Looping Background Colors
        float sign, R, G, B;
        /// <summary>
        /// Direction of the UpdateColor ramp: true while the channels climb toward 1, false while
        /// they fall toward 0.
        /// </summary>
        bool colorUp;
        Color VariableColor, InverseVariableColor;

        //Controls
        private KeyboardState KS, LKS;
        /// <summary>
        /// Current and previous first-pad states. They are static so the static CheckInput(Buttons)
        /// can compare them; Update copies GS into LGS before reading the pad, so a press registers
        /// only on the frame the button goes down.
        /// </summary>
        public static GamePadState GS, LGS;
        /// <summary>
        /// Second-pad states; Update reads them only while MultiPlayer is set, so until then
        /// CheckInput2 compares two default states and never reports a press.
        /// </summary>
        private GamePadState GS2, LGS2;
        PlayerIndex firstPlayerIndex;
        PlayerIndex secondPlayerIndex;
        private MouseState MS, LMS;
        double Score = 0;
        bool EverythingLoaded = false;
        Random RockRand = new Random();
        int Level = 1;
        int TimeMultiplier = 10000;
        Color ScoreColor = Color.Black;
        



        /// <summary>
        /// The game opens on the intro; Update and Draw switch on this every frame, and transitions
        /// and menu choices change it.
        /// </summary>
        GameState CurrentGameState = GameState.Intro;

        //GameMisc
        bool PlayGameFirstRun = false;
        /// <summary>
        /// Cursor in screen pixels, clamped to 0..1280 by 0..800; add Camera.Position to compare it
        /// with world points such as FirstPointPosition.
        /// </summary>
        Vector2 CursorLocation = new Vector2(400,400);
        /// <summary>
        /// While true, UpdateActualGame runs the pause-screen branch chosen by currentPauseState
        /// instead of the firing sequence; avatars, animations and hit tests keep updating either
        /// way.
        /// </summary>
        bool Paused = false;
        bool MultiPlayer = false;
        bool OkCheckInput = true;
        /// <summary>
        /// Chooses which overlay DrawActualGame shows and which buttons UpdateActualGame honours
        /// while Paused; HowToPlay shows the out-of-arrows screen in trial mode and the thanks
        /// screen otherwise.
        /// </summary>
        public enum PauseState
        {
            HowToPlay,
            Player1Win,
            Player2Win,
            Pause
        };

        /// <summary>
        /// Selects which animation's bone transforms UpdateArcher copies into an archer each frame;
        /// inGame is the aiming pose built on the standing clip.
        /// </summary>
        enum RunningAnimation
        {
            Celebrate,inGame,laugh,die, sad
        };

        /// <summary>
        /// Parallel lists for arrows that missed: the flight world matrix at landing and the
        /// world-pixel landing point. DrawArrowsInGround pairs them by index, so they are added
        /// together in NextTurn and cleared together in ResetNewGame.
        /// </summary>
        List<Matrix> ArrowsInGround = new List<Matrix>();
        List<Vector2> ArrowsInGroundv2 = new List<Vector2>();
        Texture2D PLayer1Win,PLayer2Win,PauseScreen,OutOfArrowsTexture,ThanksTexture;
        PauseState currentPauseState = PauseState.Pause;


        //Tutorial 
        List<Texture2D> TutorialImages = new List<Texture2D>();
        /// <summary>
        /// Three-step hint sequence (press A, aim, fire) advanced by UpdateTutorial and drawn from
        /// TutorialImages, one image per step.
        /// </summary>
        class Tutorial
        {
            public enum TutorialState
            { 
                PressA,
                Aim,
                Fire,
                Done
            };
            
            public Tutorial(SpriteFont font)
            {
                Font = font;
                TimesRun = 0;                
                State = TutorialState.PressA;
            }

            /// <summary>
            /// Number of completed Fire steps; ResetTutorial stops restarting the hints once it
            /// reaches 4. The game's ResetTutorial builds a new Tutorial for every match, so this
            /// count starts from 0 each match.
            /// </summary>
            public int TimesRun;
            SpriteFont Font;
            public TutorialState State;
            /// <summary>
            /// Frames spent in the Aim step; UpdateTutorial moves on to Fire once it passes 150 and
            /// zeroes it again.
            /// </summary>
            public int AimCount = 0;
            /// <summary>
            /// UpdateFiringSequence clears this at the start of every call and sets it again only
            /// on a human shooter's settled turn, so the hints hide during AI turns, flights and
            /// camera moves.
            /// </summary>
            public bool Draw = false;


            /// <summary>
            /// After four rounds it wont show.
            /// </summary>
            public void ResetTutorial()
            {
                //if we played less than 4 times lets show do de tutorial    
                if (TimesRun < 4)
                {
                    // ResetFiringSequence calls this after every shot, so the hints replay from
                    // the first step until four Fire steps have been completed.
                    State = TutorialState.PressA;
                    AimCount = 0;
                }
                else
                {
                    //Do nothing (tutorial is done)
                    State = TutorialState.Done;
                }
            }

            /// <summary>
            /// Draws the current step's image at the screen origin, indexing TutorialImages 0 to 2
            /// for PressA, Aim and Fire; Done has no case, so nothing appears once the sequence
            /// ends.
            /// </summary>
            public void DrawTutorial(Vector2 Position, ref SpriteBatch Sprite, ref List<Texture2D> TutorialImages)
            {
                if (Draw)
                { 
                    switch(State)
                    {
                        case TutorialState.PressA:
                            Sprite.Draw(TutorialImages[0], Vector2.Zero, Color.White);
                            break;
                        case TutorialState.Aim:
                            Sprite.Draw(TutorialImages[1], Vector2.Zero, Color.White);
                            break;
                        case TutorialState.Fire:
                            Sprite.Draw(TutorialImages[2], Vector2.Zero, Color.White);
                            break;
                    }
                }
            }

        }


        /// <summary>
        /// Rebuilt by the game's ResetTutorial at the start of each match; ResetFiringSequence and
        /// UpdateTutorial read it, so it must exist before the first shot.
        /// </summary>
        Tutorial ActiveTutorial;


        //Arrow
        bool FirstPointSelected = false;
        /// <summary>
        /// World-pixel anchor of the aim, set to the screen centre plus Camera.Position when the
        /// shooter presses A; the arrow's angle and power come from the offset between this point
        /// and the cursor.
        /// </summary>
        Vector2 FirstPointPosition = Vector2.Zero;
        /// <summary>
        /// Projectile simulated in 2D world pixels with one Euler step per frame. The game writes
        /// PositionV3 from Position before each Update, so World and Bounds follow the 3D mapping
        /// of the current camera.
        /// </summary>
        class Arrow
        {
            public Vector2 Position;
            public Vector3 PositionV3;
            public BoundingSphere Bounds;
            public Vector2 Direction;
            public Vector2 Offset;
            public float Speed;
            public float Rotation;
            public Matrix World;
            public bool InUse = false;
            private Vector2 Velocity;
            private float AirDrag = 0.999f;
            private Vector2 Gravity = new Vector2(0, 0.45f);

            public Arrow(Matrix matrix)
            {
                World = matrix;
            }
            /// <summary>
            /// Speed is a fifth of the power, so the 350 power cap gives at most 70 pixels per
            /// frame at launch; Bounds gets its radius here and its centre only in Update.
            /// </summary>
            public Arrow(Vector2 Pos, float rotation, float Power)
            {
                Position = Pos;
                Rotation = rotation;
                UpdateDirection(rotation);
                Speed = Power / 5;
                Bounds.Radius = 0.25f;
            }

            public void UpdateRotation(Vector2 direction)
            {
                Direction = direction;
                // Atan2(X, -Y) measures the angle clockwise from screen-up (negative Y): a
                // direction of (1,0) gives Pi/2 and (0,-1) gives 0. RenderArrow and ArrowTrail use
                // this as the sprite rotation.
                Rotation = (float)Math.Atan2(Direction.X, -Direction.Y);
            }
            public void UpdateDirection(float rotation)
            {
                // Unit vector for a standard angle in screen coordinates, where Y grows downward,
                // so positive angles turn clockwise on screen.
                Direction = new Vector2((float)Math.Cos(rotation), (float)Math.Sin(rotation));
            }

            public void Fire()
            {
                // The velocity is fixed from the launch direction and speed, and InUse makes
                // Update start moving the arrow; before this call Update only refreshes Bounds.
                Velocity = Direction * Speed;
                InUse = true;
            }

            public void Update()
            {
                if (InUse)
                {
                    // Position moves by the old velocity before gravity (0.45 pixels per frame
                    // squared, downward) and the 0.999 drag are applied. Example: a launch
                    // velocity of (50,-50) first moves the arrow by (50,-50), and the velocity
                    // then becomes about (49.95,-49.50).
                    Position += Velocity;
                    Velocity += Gravity;
                    Velocity *= AirDrag;
                    UpdateRotation(Vector2.Normalize(Velocity));
                    // Model matrix: scaled to 1%, turned about Y by the negated 2D rotation so the
                    // model noses over as the arrow falls, then placed at PositionV3;
                    // DrawArrowModel draws it and NextTurn stores it for missed arrows.
                    World = Matrix.CreateScale(.01f) * Matrix.CreateRotationY(-Rotation) * Matrix.CreateWorld(PositionV3, Vector3.Forward, Vector3.Up);
                }
                // The centre is refreshed even while the arrow is idle, so Bounds always follows
                // the last PositionV3 written.
                Bounds.Center = PositionV3;
                
            }

        }
        /// <summary>
        /// The only live arrow: both archers and the AI fire through it, FireArrow replaces it on
        /// every shot, and UpdateCollision tests it against both archers.
        /// </summary>
        Arrow Player1Arrow;
        

        Texture2D ExplosionText;
        GameTraining360.MovieInstance Explosion;

        Texture2D FirstPointTexture;

        Texture2D GroundDirt;        
        /// <summary>
        /// Tracks the top-left of the view in world pixels, eased toward DesiredPosition.
        /// CameraCount counts frames since an arrow last flew, and CameraCountValue is the count
        /// after which the camera returns and the next turn may start.
        /// </summary>
        class Camera2d
        {
            public Vector2 Position;
            public Vector2 DesiredPosition;
            public float Speed;
            /// <summary>
            /// Starts above CameraCountValue; ResetNewGame and each frame of flight zero it, and
            /// the idle branch of UpdateFiringSequence counts it back past 25 before the next turn
            /// opens.
            /// </summary>
            public int CameraCount = 101;
            public int CameraCountValue = 25;

            public Camera2d(Vector2 Pos)
            {
                Position = Pos;
                DesiredPosition = Pos;
            }
            public void UpdateCameraSpeed(float Speed)
            {
                this.Speed = Speed;
            }
            public void Update()
            {
                // Moves a fixed fraction (Speed) of the remaining gap each frame: with Speed .2
                // and a 1000-pixel gap the steps are 200, 160, 128 and so on.
                Position = Vector2.Lerp(Position, DesiredPosition, Speed);
                // Y is capped at 3200 so the 800-pixel view never reaches below world Y 4000, the
                // bottom of a ScreenTileSize tile.
                Position.Y = MathHelper.Min(Position.Y, 3200);
                DesiredPosition.Y = MathHelper.Min(DesiredPosition.Y, 3200);
            }
            public void SetDesiredPosition(Vector2 NewPosition)
            {
                // Stores the point minus half the 1280x800 view so that point ends up centred; for
                // example (2000, 3850) becomes (1360, 3450), which Update then caps to Y 3200.
                DesiredPosition = NewPosition - new Vector2(1280 / 2, 800 / 2);
            }

            internal bool Stationary()
            {
                // Within 15 pixels counts as arrived; the lerp in Update only approaches its
                // target, so an exact-equality test would not be reached.
                return Vector2.Distance(Position, DesiredPosition) < 15;
            }
        }
        Camera2d Camera;
        Texture2D MovingClouds;
        #region Avatar

        //Player2
        Model ArrowModel;

        Arrow Player2Arrow;

        Texture2D Cursor;
        /// <summary>
        /// Current aim shared by the human and AI branches, the power meter, the bow pose and the
        /// on-screen numbers. ArrowAngle is a standard angle pointing from the cursor back to the
        /// anchor; ArrowPower is that pixel distance capped at 350.
        /// </summary>
        float ArrowAngle;
        float ArrowPower;

        /// <summary>
        /// Scratch matrix reused by DrawArrowsInGround for each stored arrow.
        /// </summary>
        Matrix DrawMatrix = new Matrix();

        List<Matrix> bonesWorldSpace;

        // avatar animations
        AvatarAnimation Standing;
        AvatarAnimation Celebrate;
        AvatarAnimation Laugh;
        /// <summary>
        /// Custom faint clip loaded from content; UpdateAvatars plays it forward and then backward,
        /// and NextTurn rewinds it to the start on every hit.
        /// </summary>
        CustomAvatarAnimationPlayer Die;
        AvatarAnimation Sad;
        // avatar description and renderer
        AvatarDescription RandomDiscription;

        /// <summary>
        /// Identity lists built in LoadAvatar; the world and local names are assigned the same list
        /// object as the bone transforms, so a write through any of the three names changes all of
        /// them.
        /// </summary>
        List<Matrix> avatarBoneTransforms;
        List<Matrix> avatarWorldTransforms;
        List<Matrix> avatarLocalTransforms;

        Model BowModel;
        Model QuiverModel;

        Texture2D ArrowOnGroundTexture;
        /// <summary>
        /// Target rings under one archer. Rings counts the hits still needed, and a hit sets
        /// BlinkCount to 100 so Update flashes the rings and removes one at the end of the
        /// countdown.
        /// </summary>
        public class Ground
        {
            public Vector2 Position;
            public int Rings;
            public bool ShowRings;
            public int BlinkCount;
            public int BlinkBlinkCount = 0;
            
            public Ground(Vector2 Position)
            {
                ShowRings = true;
                BlinkCount = 0;
                this.Position = Position;
                Rings = 3;
            }

            public void Update()
            {
                // Worked through: BlinkCount 100 drops by one per call, and ShowRings flips on the
                // first call and every 11 calls after (BlinkBlinkCount runs from 10 down past 0).
                // When BlinkCount reaches 1, 99 calls after the hit, one ring goes; the next call
                // reaches 0 and the call after that shows the rings again.
                if (BlinkCount > 0)
                {
                    BlinkBlinkCount--;
                    if (BlinkBlinkCount < 0)
                    {
                        BlinkBlinkCount = 10;
                        ShowRings = !ShowRings;
                    }
                    BlinkCount--;
                    if (BlinkCount == 1)
                        Rings--;
                }
                else //Show Rings
                {
                    ShowRings = true;
                }
            }
        }

        /// <summary>
        /// Could be Avatar Class with references.
        /// </summary>
        class Archer
        {
            /// <summary>
            /// Renderer draws the archer on the field and BubbleRenderer the copy shown inside a
            /// bubble; both are built from the same description and are drawn with the same
            /// BoneTransforms pose.
            /// </summary>
            public AvatarRenderer Renderer;
            public RunningAnimation ActiveAnimation;
            public bool Player1;
            public AvatarRenderer BubbleRenderer;
            public BoundingSphere Bounds;
            public Vector3 RenderPosition;
            public Vector3 RenderRotation;
            /// <summary>
            /// Starts at 5 and drops once per shot this archer takes, hit or miss, in NextTurn;
            /// trial mode draws one icon per arrow and stops player one at 0, and TellAFriend adds
            /// two at a time.
            /// </summary>
            public int NumArrows;
            public Vector2 ArrowsPosition;
            /// <summary>
            /// Assigned by ResetNewGame right after construction; Update calls its Update, so it
            /// has to be set before this archer is first updated.
            /// </summary>
            public Ground GroundDir;
            #region Arrow Related
            public Vector2 CursorLocation;
            /// <summary>
            /// DesiredPos is the archer's world-pixel spot on the ground line (Y 3850), which
            /// positions the model and its target; StartPos is where FireArrow launches from and
            /// where the camera centres for this archer's turn.
            /// </summary>
            public Vector2 DesiredPos;
            public Vector2 StartPos;
            #endregion

            /// <summary>
            /// BoneTransforms holds the local pose written by UpdateArcher; BoneWorldSpace holds
            /// the world matrices BowBonesToWorldSpace derives from it, read by index for the bow,
            /// quiver, stuck arrows and hit tests.
            /// </summary>
            public List<Matrix> BoneTransforms,BoneWorldSpace,WorldTransforms,LocalTransforms;
            /// <summary>
            /// Set when this archer starts aiming; the next UpdateArcher clears it and calls
            /// ResetForShooting before writing the new pose.
            /// </summary>
            public bool ResetAnimationThing = false;

            /// <summary>
            /// Converts a screen fraction into 3D units across X and Z; they match the game's
            /// fields of the same name, so avatar positions and arrow positions use one mapping.
            /// </summary>
            float XAvatarOffsetFactor = 7.6f;
            float YAvatarOffsetFactor = 4.5f;

            /// <summary>
            /// Parallel lists, one entry per arrow drawn stuck in this archer: an offset matrix and
            /// the bone it rides on. DrawArrowModel(Archer, int) pairs them by index, so they must
            /// grow and be cleared together.
            /// </summary>
            public List<Matrix> StuckArrowOffsets = new List<Matrix>();
            public List<int> StuckBones = new List<int>();

            public Archer(bool FirstP, Vector2 DesiredPos, Vector2 StartPos,Vector3 AvatarRotation, AvatarDescription Description)
            {
                Player1 = FirstP;
                CursorLocation = new Vector2(640, 400);
                this.StartPos = StartPos;
                RenderRotation = AvatarRotation;
                this.DesiredPos = DesiredPos;
                Renderer = new AvatarRenderer(Description,true);
                BubbleRenderer = new AvatarRenderer(Description, true);
                
                //Initialize
                int BoneNum = AvatarRenderer.BoneCount;
                BoneWorldSpace = new List<Matrix>();
                BoneTransforms = new List<Matrix>();
                NumArrows = 5;
                // Arrow icons sit 100 pixels above the archer: player two's row starts 100 pixels
                // to its right, player one's 200 pixels to its left, and DrawArrowsOnGround steps
                // each row 30 pixels rightward per arrow.
                if (!Player1)
                    this.ArrowsPosition = DesiredPos + new Vector2(100, -100);
                else
                    this.ArrowsPosition = DesiredPos + new Vector2(-200, -100);

                for (int i = 0; i < BoneNum; ++i)
                {
                    BoneTransforms.Add(Matrix.Identity);
                    BoneWorldSpace.Add(Matrix.Identity);
                }

                // WorldTransforms and LocalTransforms are the same list object as BoneTransforms
                // at this point; ResetForShooting later replaces BoneTransforms and BoneWorldSpace
                // with new lists but leaves these two names on this one.
                WorldTransforms = BoneTransforms;
                LocalTransforms = BoneTransforms;

                ActiveAnimation = RunningAnimation.inGame;


            }

            //Was hve to reset bonetransforms or it wouldnt look the same. Not sure why.
            public void ResetForShooting()
            {
                // Fresh identity lists clear whatever pose the previous clip left in the bones
                // that the inGame copy skips, before aiming starts; BoneWorldSpace entries stay
                // identity until BowBonesToWorldSpace fills them.
                int BoneNum = AvatarRenderer.BoneCount;
                BoneWorldSpace = new List<Matrix>();
                BoneTransforms = new List<Matrix>();
                for (int i = 0; i < BoneNum; ++i)
                {
                    BoneTransforms.Add(Matrix.Identity);
                    BoneWorldSpace.Add(Matrix.Identity);
                }
            }

            public void Update(GameTime gameTime, Vector2 CameraPos)
            {
                // The render position is recomputed from the camera every frame, so the model
                // stays fixed in the world while the view scrolls; the ground target's blink also
                // advances here.
                RenderPosition = PositionFromVec2(DesiredPos, CameraPos);
                GroundDir.Update();
                // Scale .7, then the X, Y and Z rotations in that order, then the translation; the
                // rotation vectors passed in ResetNewGame are applied in this order.
                Renderer.World = Matrix.CreateScale(.7f) * Matrix.CreateRotationX(RenderRotation.X) * Matrix.CreateRotationY(RenderRotation.Y) * Matrix.CreateRotationZ(RenderRotation.Z) * Matrix.CreateTranslation(RenderPosition);

                Bounds = new BoundingSphere(RenderPosition, 10.0f);
            }

            public void UpdateBubble(Vector2 BubblePos, Vector2 CameraPos,float BubbleScale)
            {
                // Passes a zero camera, so BubblePos is used as a screen position and the bubble
                // avatar stays fixed on screen rather than in the world.
                Vector3 RenderPos = PositionFromVec2(BubblePos, Vector2.Zero);
                BubbleRenderer.World = Matrix.CreateScale(BubbleScale) * Matrix.CreateRotationX(RenderRotation.X) * Matrix.CreateRotationY(RenderRotation.Y) * Matrix.CreateRotationZ(RenderRotation.Z) * Matrix.CreateTranslation(RenderPos);
            }
            private Vector3 PositionFromVec2(Vector2 Position, Vector2 CameraPos)
            {
                // Maps a screen-relative pixel into 3D: X goes from 3.8 at the left edge through 0
                // at x 640 to -3.8 at the right, and Z from 2.25 at the top through 0 at y 400 to
                // -2.25 at the bottom; Y stays 0.
                Vector2 TempPos = Position - CameraPos;
                Vector3 ReturnVec3 = Vector3.Zero;
                //Initial Values
                ReturnVec3.X = -((TempPos.X / 1280f) - .5f) * (XAvatarOffsetFactor);
                ReturnVec3.Z = -((TempPos.Y / 800f) - .5f) * (YAvatarOffsetFactor);

                return ReturnVec3;
            }
        }
        List<int> BonesToCheck = new List<int>();

        Archer Archer1;
        Archer Archer2;

        List<int> avatarBoneChain = new List<int>();
        int avatarChainIndex = 1;

        /// <summary>
        /// Rebuilt each frame by UpdateGameCamera and read by every avatar and model draw.
        /// </summary>
        Matrix view, projection;

        AvatarExpression Expression;
        bool isAvatarInitialized = false;

        Vector3 AvatarRendererTranslation = Vector3.Zero;

        // World space position of the avatar on the screen
        Vector2 DesiredAvatarPosition = new Vector2(200, 2700);

        // Avatar's rotation
        Vector3 AvatarRotation = new Vector3(-1.5f, MathHelper.Pi, -1.7f);
       
        // right wing bone transformation animation
        Vector3 RightArmRotation = new Vector3(0, 0, 0);
        Texture2D ArrowTrailTexture;

        Vector2 ArrowsOnGroundOffset = new Vector2(30, 0);

        /// <summary>
        /// Same factors as Archer's copies; the game's PositionFromVec2 applies them with
        /// Camera.Position instead of a camera passed in.
        /// </summary>
        float XAvatarOffsetFactor = 7.6f;
        float YAvatarOffsetFactor = 4.5f;
        float factor = 0;
        #endregion


        /// <summary>
        /// Bones that UpdateArcher copies from the standing clip for the inGame pose; LoadAvatar
        /// fills it with every bone index and then removes twelve, which keep their last values,
        /// among them 20 and 22, which the bow pose writes, and 49, which carries the bow.
        /// </summary>
        List<int> AvatarBonesToAnimate = new List<int>();
        /// <summary>
        /// Bases for the aiming arm's X rotation: player one adds ArrowAngle to the first, player
        /// two subtracts ArrowAngle from the second because it faces the other way.
        /// </summary>
        float ArrowAngleStart = -5.93821f;
        float ArrowAngleStart2 = -3.0f;

        //Reversible Die animation
        bool DieReverse = false;

        /// <summary>
        /// Screen positions of the background tiles, rebuilt by RenderBackground each frame and
        /// reused by DrawForgroundStuff for the wall, so the background has to be rendered earlier
        /// in the same frame.
        /// </summary>
        List<Vector2> PosToDrawScreen = new List<Vector2>();

        //Field
        Vector2 ScreenTileSize = new Vector2(1300, 4000);
        /// <summary>
        /// GetStartDistance draws player two's distance from player one in this range; Random.Next
        /// excludes the upper bound, so the result lies between 4000 and 8999 pixels.
        /// </summary>
        int MaxStartDistance = 9000, MinStartDistance = 4000;
        /// <summary>
        /// A fixed cycle of five distances walked by IterateStartDistance; ResetNewGame takes its
        /// distance from GetStartDistance instead.
        /// </summary>
        int lastStartDistance = 6000;
        List<int> StartDistances = new List<int>();
        int startDistanceIndex = 2;
        Vector2 BackgroundTexturePosition = Vector2.Zero;

        //Clouds
        Vector2 ArrowAngleTextPos = new Vector2(607, 297.4f);
        /// <summary>
        /// The power label is drawn at the end of the power meter plus this offset; RenderGame adds
        /// the right stick to it every frame.
        /// </summary>
        Vector2 ArrowPowerTextOffset = new Vector2(0, -15);
        Vector2 ArrowPowerTextPos = new Vector2(0,0);
        Color StatTextColor = new Color(189, 64, 9);
        List<Texture2D> GroundTargets = new List<Texture2D>(); 
        float CloudSpeed = 1f;
        Vector2 MovingCloudPosition = Vector2.Zero;

        //Wall
        Texture2D WallTexture;
        /// <summary>
        /// Horizontal parallax offset of the wall layer; UpdateMovingClouds moves it with the
        /// camera and wraps it within one tile width.
        /// </summary>
        Vector2 MovingWallPosition = Vector2.Zero;

        //Quiver
        float cameraRadius = 5.0f;
        /// <summary>
        /// Quiver placement in bone 5's space: these rotations in radians, then a 1% scale, then
        /// this translation, all before the bone's world matrix.
        /// </summary>
        Vector3 QuiverOffset = new Vector3(-0.0555f, 0.1405f, -0.135f );
        Vector3 QuiverRotation = new Vector3(11.9891f, -10.83f, -3.4422f);

        //Bow
        Vector3 BowRotation = new Vector3(-4.92211f, 1.7044f, 1.70411f);

        /// <summary>
        /// Bow placement in bone 49's space, applied after the bow's 2% scale; ArrowInitialOffset
        /// is applied before the nocked arrow's 1% scale, so it is in model units.
        /// </summary>
        Vector3 BowOffset = new Vector3(0.236648f, 0.0478f, -0.02677f);
        Vector3 ArrowInitialOffset = new Vector3(5.969f, -0.7229f, 0.8629f);

        /// <summary>
        /// Set every frame in UpdateArcher from the power; it shifts bone 20 and, through
        /// DrawArrowOnBow, the nocked arrow.
        /// </summary>
        Vector3 PullStringOffset = new Vector3(0, 0, 0);
        Vector3 ArrowPositionOffset = new Vector3(0, 0, 0);

        #region ArrowTrail
        /// <summary>
        /// Short-lived streak sprite kept in the Trails pool; it shrinks by one pixel in each
        /// dimension per update and frees itself when its width reaches 0.
        /// </summary>
        class ArrowTrail
        {
            Vector2 Postion;
            Vector2 Origin;
            Texture2D texture;
            public bool InUse;
            float Rotation;
            Rectangle Destination;
            public ArrowTrail(Texture2D Text)
            {
                texture = Text;
                InUse = false;
            }

            public void Reset(ref float Rotation, ref Vector2 Position)
            {
                InUse = true;
                this.Rotation = Rotation + MathHelper.PiOver2;
                Postion = Position;

                // Starts at 15 by 20 pixels; Update shrinks both by 1 per frame, so a trail lives
                // 15 updates and ends at 0 by 5.
                Destination = new Rectangle((int)Position.X, (int)Position.Y, 15, 20);
            }

            public void Update(ref Vector2 CamPos)
            {
                // The position is kept in world pixels and converted each update, so the streak
                // stays where it was dropped while the camera moves.
                Destination.X = (int)(Postion.X - CamPos.X);
                Destination.Y = (int)(Postion.Y - CamPos.Y);
                Destination.Width -= 1;
                Destination.Height -= 1;
                // The origin is recomputed as the size shrinks so the sprite shrinks about its
                // centre; integer division gives (7, 9) for a 14 by 19 rectangle.
                Origin = new Vector2(Destination.Width / 2, Destination.Height / 2);
                if (Destination.Width == 0)
                {
                    InUse = false;
                }
            }

            public void Draw(ref SpriteBatch Sprite)
            {
                Sprite.Draw(texture, Destination, null, Color.White, Rotation, Origin, SpriteEffects.None, 0);
            }
        }

        List<ArrowTrail> Trails = new List<ArrowTrail>();
        #endregion

        #region Bubble
        /// <summary>
        /// Screen position, rotation and scale of the two bubbles: the first set belongs to
        /// UpdateBubble for archer two at the right, the second set to UpdateBubble2 for archer one
        /// at the left.
        /// </summary>
        Vector2 BubblePosition = new Vector2(1000, 350);
        float BubbleRotation = 0;
        float BubbleScale = 1;
        Texture2D BubbleTexture;
        Vector2 BubbleOffset;
        float BubbleScale2 = 1;
        Vector2 BubblePosition2 = new Vector2(200, 350);
        float BubbleRotation2 = 0;
        /// <summary>
        /// Offset from a bubble's centre to its avatar, multiplied by the bubble's scale so the
        /// avatar stays inside as the bubble shrinks.
        /// </summary>
        Vector2 AvatarInBubbleOffset = new Vector2(-47.6f, 25.075f);
        #endregion

        #region AI
        /// <summary>
        /// Bounds passed to Random.Next and added to AIFirePower; ResetAI sets (-5,5) and
        /// CalculateRandomness narrows it by one on each side per call down to (0,0).
        /// </summary>
        Point AIRange = new Point(0, 0);
        /// <summary>
        /// True until UpdateAI has set the anchor and target for the next AI shot; set again after
        /// each AI shot and by ResetAI and ResetNewGame.
        /// </summary>
        bool AIFirstRun = true;
        Vector2 DesiredAICursorPosition = Vector2.Zero;
        Vector2 AICursorLocation = Vector2.Zero;
        /// <summary>
        /// Set by UpdateFiringSequence when the camera starts back toward archer two after a shot
        /// and cleared when the AI fires, so UpdateAI runs only after the previous arrow has landed
        /// and been shown.
        /// </summary>
        bool AIClearToGO = false;
        float AIPower = 0f;
        /// <summary>
        /// Length of the AI's pull from the screen centre along AIDirection; ResetAI starts it at
        /// 125 and CalculateNextAIShot rescales it by how far the last miss fell short or long.
        /// </summary>
        float AIFirePower = 0f;
        /// <summary>
        /// Pull direction; (1,1) puts the target cursor below and right of the anchor, which
        /// launches up and to the left toward player one. Its length is about 1.41, so the
        /// resulting power is AIFirePower times that.
        /// </summary>
        Vector2 AIDirection = new Vector2(1,1);
        /// <summary>
        /// Set once a final hit is pending so the second side, human or AI, takes no further shot;
        /// ResetAI clears it.
        /// </summary>
        bool AIDead = false;
        float DistanceToPlayer = 0;
        float DistanceToShot = 0;
        float MinX = 150f;
        float MaxX = 200f;
        float MinY = 150f;
        float MaxY = 200f;


        #endregion

        #region Guide
        bool DisplaySignInNotification = false;
        int signInCount = 120;
        #endregion

        #region Threading
        /// <summary>
        /// Runs LoadEverythingElse queued by LoadContent; leaving the intro calls Kill and Quit
        /// calls KillImmediately.
        /// </summary>
        ManagedThread IntroThread = new ManagedThread(3);
        #endregion


        Texture2D Background,IntroScreen,WhiteMask;
        /// <summary>
        /// Fade value lowered by 5 per frame in DrawIntro once everything has loaded, reaching 0
        /// after 51 frames.
        /// </summary>
        float WhiteMaskAlpha = 255;

        /// <summary>
        /// Point the camera chases on the intro and menu; it moves 30 pixels right per frame, so
        /// the field scrolls sideways behind those screens.
        /// </summary>
        Vector2 MenuPosition = new Vector2(3000, 3500);
        Vector2 MenuVelocity = new Vector2(30, 0);
        List<Texture2D> MenuArrowT = new List<Texture2D>(), MenuArrowSelected = new List<Texture2D>();
        List<MenuArrow> MenuArrows = new List<MenuArrow>();
        int MenuSelectedArrowIndex = 0;
        bool TransitioningToGame = false;
        /// <summary>
        /// Set while the menu sees trial mode; once trial mode ends, UpdateAwesomeMenu swaps the
        /// second arrow's textures to the full versions and clears it.
        /// </summary>
        bool NeedToSwitchedFromTrial = false;
        bool wasTrial = true;
        /// <summary>
        /// TellAFriendCount counts frames the compose message has stayed open; friendsTold caps the
        /// reward at ten grants of two arrows.
        /// </summary>
        int TellAFriendCount = 0;
        int friendsTold = 0;

        /// <summary>
        /// Menu entry drawn as a wobbling arrow: its scale eases toward 1.5 when selected and .75
        /// otherwise, and its rotation swings back and forth between random targets on opposite
        /// sides of zero.
        /// </summary>
        class MenuArrow
        {
            public Vector2 Position;
            public Vector2 InitialPosition;
            public Vector2 Origin;
            public float Rotation;
            public float DesiredRotation;
            public int RotationCount;
            public float Scale,SelectedScale,NormalScale;
            public Texture2D Texture,TextureSelected;
            public bool Selected;
            public MenuArrow(Texture2D Text,Texture2D TextS, Vector2 Position)
            {
                Texture = Text;
                TextureSelected = TextS;
                this.Position = Position;
                InitialPosition = Position;
                Rotation = 0;
                RotationCount = 0;
                DesiredRotation = 0;
                Origin = new Vector2(Texture.Width / 2, Texture.Height / 2);
                SelectedScale = 1.5f;
                NormalScale = .75f;
                Scale = NormalScale;
            }

            float interval = 0f, desiredInterval = 0f;
            public void Update(ref Random Rand, bool Selected)
            {
                if (Selected)
                {
                    // Eases 4% of the remaining gap per frame; from .75 toward 1.5 the first step
                    // adds .03.
                    Scale = MathHelper.Lerp(Scale, SelectedScale, .04f);
                }
                else
                    Scale = MathHelper.Lerp(Scale, NormalScale, .04f);


                RotationCount--;
                // A new target is picked once the rotation is within .1 radian of the old one,
                // always on the other side of zero and between .05 and .224 radian in size.
                if (Math.Abs(Rotation - DesiredRotation) < .1f)
                {
                    RotationCount = Rand.Next(50);
                    if (DesiredRotation >= 0)
                        DesiredRotation = -(Rand.Next(175) + 50) / 1000f;
                    else
                        DesiredRotation = (Rand.Next(175) + 50) / 1000f;
                    // The step starts at one hundredth of the new swing, decays by 1.5% per frame,
                    // and the actual step eases toward it by 1%, so each swing starts slowly and
                    // tails off.
                    desiredInterval = Math.Abs(Rotation - DesiredRotation) / 100f;
                }
                desiredInterval *= .985f;
                interval = MathHelper.Lerp(interval, desiredInterval, .01f);
                if (Rotation < DesiredRotation)
                    Rotation += interval;
                else
                    Rotation -= interval;

                // The tilt pushes the arrow up or down by 15 pixels per radian each frame while
                // the 3% lerp pulls it back toward its start height, giving a bob in time with the
                // swing.
                Position.Y += Rotation * 15;
                Position.Y = MathHelper.Lerp(Position.Y, InitialPosition.Y, .03f);
            }

            public void Draw(ref SpriteBatch sprite, bool Selected)
            {
                if (!Selected)
                    sprite.Draw(Texture, Position, null, Color.White, Rotation, Origin, Scale, SpriteEffects.None, 0);
                else
                    sprite.Draw(TextureSelected, Position, null, Color.White, Rotation, Origin, Scale, SpriteEffects.None, 0);
            }
        }

        #region UI Integration

        //Avatar
        AvatarDescription FirstPlayerAvatar;
        AvatarDescription SecondPlayerAvatar;

        Texture2D PressStart;

        //Sounds
        SoundEffect FireBow;
        SoundEffect HitGround;
        SoundEffect HitPerson;
        Song BackgroundMusic;
        Song MenuMusic;
        
        //Main Menu
        Texture2D MenuFlyingArrow, AwesomeMenuBackground,PressStart2p;
        Texture2D MenuArrow2pSelected, MenuArrow2pUnselected, MenuArrow2pSelectedTrial, MenuArrow2pUnselectedTrial;
        Song NextSongToPlay;
        Texture2D MenuBackground;
        SoundEffect MenuClick, MenuSelect;
        Texture2D QuitScreenTrial, QuitScreen,SignInNotification,CreditsScreen;
        /// <summary>
        /// Text entry for the list-style menu that UpdateMenu steps through and DrawMenu draws.
        /// </summary>
        public class MenuOption
        {
            public Vector2 Position;
            public string Text;

            public MenuOption(string text, Vector2 pos)
            {
                Position = pos;
                Text = text;
            }
        }
        List<MenuOption> MainMenuOptions = new List<MenuOption>();
        int MainMenuSelectedIndex = 0;
        /// <summary>
        /// While true the menu shows the quit screen: A or Enter quits and B returns.
        /// </summary>
        bool ExitMode = false;
        /// <summary>
        /// Toggled by the second menu entry; while true, Start on a pad other than player one's, or
        /// Enter, joins a second player and starts a two-player match.
        /// </summary>
        bool find2Player = false;
        bool MainMenuFirstRun = false;
        Color MainMenuColor = Color.Red;
        Color MainMenuSelectedColor = Color.White;
        /// <summary>
        /// Last signed-in gamer count seen by DetermineIfSomeoneSignedOut; a change observed while
        /// the Guide is open triggers an avatar reload.
        /// </summary>
        int NumSignedInGamers = 0;

        //Trans Between Game State
        VelleVexScreen velleVexScreen;


        #endregion

        enum GameState
        {
            Intro,Menu,AngerMeter,Credits,Game
        }
        /// <summary>
        /// Fade of the intro image drawn over the menu; DrawAwesomeMenu lowers it by 5 only while
        /// it is above 5, so it settles at 5 after 50 frames and never wraps below zero as a byte.
        /// </summary>
        byte IntroAlpha = 255;

        /// <summary>
        /// Full-screen texture sweeping from X -1280 to past 1280; UpdateTransition swaps
        /// CurrentGameState to TransitionNextState when it covers the screen at X 0.
        /// </summary>
        GameState TransitionNextState;
        Texture2D TransitionTexture;
        bool TransitionActive = false;
        float TransitionX = -1280;

        /// <summary>
        /// The back buffer is 1280 by 800, the size every hard-coded screen coordinate here
        /// assumes, with its centre at (640, 400).
        /// </summary>
        public CustomAvatarAnimationSampleGame()
        {
            graphics = new GraphicsDeviceManager(this);
            graphics.PreferredBackBufferHeight = 800;
            graphics.PreferredBackBufferWidth = 1280;

            Content.RootDirectory = "Content";

            // create the GamerServices component
            GamerServices = new GamerServicesComponent(this);
            Components.Add(GamerServices);
            // With simulation off, the trial branches follow Guide.IsTrialMode as the platform
            // reports it.
            Guide.SimulateTrialMode = false;

            IsMouseVisible = false;

        }

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Loads only what the intro needs here, including Camera, then queues the rest on
        /// IntroThread; UpdateIntro ignores Start and Enter until LoadEverythingElse sets
        /// EverythingLoaded.
        /// </summary>
        protected override void LoadContent()
        {
            spriteBatch = new SpriteBatch(GraphicsDevice);
            LoadIntro();
            IntroThread.AddTask(new ThreadTask(LoadEverythingElse));
        }
        /// <summary>
        /// LoadActualGame runs first because LoadFiringSequence loads GroundTargets before
        /// LoadAvatar calls ResetNewGame, which sizes the targets from them; LoadMainMenu loads the
        /// sounds and starts the menu music; the flag is set last so the intro waits for all of it.
        /// </summary>
        private void LoadEverythingElse()
        {
            LoadActualGame();
            LoadMainMenu();
            LoadCredits();
            LoadTransition();
            EverythingLoaded = true;
        }
        protected override void UnloadContent()
        {
        }

        private void UpdateGame()
        {

        }

        /// <summary>
        /// Cycles the clear colour: while climbing it raises R, then G, then B by .001 per call
        /// until each reaches 1, then lowers them in the same order; each channel takes about 1000
        /// calls, so a full cycle is about 6000.
        /// </summary>
        public void UpdateColor()
        {
            if (colorUp)
            {
                if (R < 1f)
                {
                    R += .001f;
                }
                else if (G < 1f)
                {
                    G += .001f;
                }
                else if (B < 1f)
                {
                    B += .001f;
                }
                else
                {
                    colorUp = false;
                }
            }
            else
            {
                if (R > 0)
                {
                    R -= .001f;
                }
                else if (G > 0)
                {
                    G -= .001f;
                }
                else if (B > 0)
                {
                    B -= .001f;
                }
                else
                {
                    colorUp = true;
                }
            }

            VariableColor = new Color(R, G, B);

            // The inverse colour is 1 minus each channel, so mid-grey maps to itself and black to
            // white.
            float ir = 1f - R;
            float ig = 1f - G;
            float ib = 1f - B;

            //Oposite of Variable Color
            InverseVariableColor = new Color(ir, ig, ib);
        }
        /// <summary>
        /// True only on the frame the button goes down, because LGS holds the previous frame's
        /// state; holding a button does not repeat.
        /// </summary>
        public static bool CheckInput(Buttons Button)
        {
            return GS.IsButtonDown(Button) && LGS.IsButtonUp(Button);
        }

        private bool CheckInput2(Buttons Button)
        {
            return GS2.IsButtonDown(Button) && LGS2.IsButtonUp(Button);
        }
        /// <summary>
        /// Keyboard version of the same edge test, using the previous frame's LKS.
        /// </summary>
        private bool CheckInput(Keys Key)
        {
            return KS.IsKeyDown(Key) && LKS.IsKeyUp(Key);
        }
        private void ProcessInput()
        {
        }


        void updateCursorLocation(bool FirstPlayer)
        {
            float cursorStepSizeFactor = 7.5f;
            // When the pull is longer than 355 pixels the cursor is stepped 7.5 pixels along last
            // frame's ArrowAngle, which points from the cursor back to the anchor, pulling it
            // inside the range; the power itself is capped at 350 where it is computed.
            if (CalculatePower(CursorLocation + Camera.Position, FirstPointPosition) > 355f)
            {
                CursorLocation += new Vector2((float)Math.Cos(ArrowAngle), (float)Math.Sin(ArrowAngle)) * cursorStepSizeFactor;
            }
            if (FirstPlayer)
            {
                // Stick Y is positive upward while screen Y grows downward, hence the subtraction;
                // full deflection moves the cursor 7.5 pixels per frame.
                CursorLocation.X += GS.ThumbSticks.Left.X * cursorStepSizeFactor;
                CursorLocation.Y -= GS.ThumbSticks.Left.Y * cursorStepSizeFactor;
            }
            else
            {
                CursorLocation.X += GS2.ThumbSticks.Left.X * cursorStepSizeFactor;
                CursorLocation.Y -= GS2.ThumbSticks.Left.Y * cursorStepSizeFactor;
            }
            // Keeps the cursor on the 1280 by 800 screen, which also limits how far a pull can
            // reach near the edges.
            CursorLocation = Vector2.Clamp(CursorLocation, Vector2.Zero, new Vector2(1280, 800));
        }

        /// <summary>
        /// When true, both archers' bubble views are updated and drawn during a flight and for a
        /// short while after it.
        /// </summary>
        bool Bubble = false;
        bool TwoPlayer = false;
        /// <summary>
        /// Whose turn it is; NextTurn flips it after each shot while both archers still have rings.
        /// </summary>
        bool FirstPlayerTurn = true;

        Vector2 ArcherOffset = new Vector2(-348.8f, -422.475f);
        Vector2 ArcherOffset2 = new Vector2(-348.8f, -422.475f);

        /// <summary>
        /// Screen centre; the cursor returns here after every shot so the next pull starts at the
        /// anchor.
        /// </summary>
        Vector2 DefaultCursorLocation = new Vector2(640, 400);

        /// <summary>
        /// Set when an archer's rings reach 0; it stops new turns and the camera's return, and
        /// ResetNewGame clears it.
        /// </summary>
        bool GameEnded = false;

        protected override void Update(GameTime gameTime)
        {
            // Previous states are saved before the new reads so the CheckInput helpers can detect
            // presses.
            LKS = KS;
            KS = Keyboard.GetState();
            LGS = GS; 
            GS = GamePad.GetState(firstPlayerIndex);
            LMS = MS;
            MS = Mouse.GetState();
            if (MultiPlayer)
            {
                LGS2 = GS2;
                GS2 = GamePad.GetState(secondPlayerIndex);
            }
            // Menu and Game updates pause while a transition runs; Intro and Credits keep updating
            // under it.
            switch (CurrentGameState)
            {
                case GameState.Intro:
                    UpdateIntro();
                    break;
                case GameState.Menu:
                    if (!TransitionActive)
                        UpdateAwesomeMenu();
                    break;
                case GameState.Credits:
                    UpdateCredits(gameTime);
                    break;
                case GameState.Game:
                    if (!TransitionActive)
                        UpdateActualGame(gameTime);
                    break;
            }

            if (TransitionActive)
            {
                UpdateTransition(gameTime);
            }

            // Runs in every state so a music fade started on any screen completes.
            UpdateMediaPlayer();
            base.Update(gameTime);
        }

        private void LoadActualGame()
        {
            //Menus
            PLayer1Win = Content.Load<Texture2D>("Game/1stWin");
            PLayer2Win = Content.Load<Texture2D>("Game/2ndWin");
            ThanksTexture = Content.Load<Texture2D>("Game/Thanks");
            PauseScreen = Content.Load<Texture2D>("Game/PauseMenu");
            OutOfArrowsTexture = Content.Load<Texture2D>("Game/OutOfArrows");
            

            LoadFiringSequence();
            LoadAvatar();
            LoadBubble();
        }

        /// <summary>
        /// Pauses when the Guide is open, a playing pad disconnects, or B, Back or Start is
        /// pressed. The Guide and disconnect cases set Paused without choosing an overlay, so the
        /// last currentPauseState is shown; the button cases pick the pause screen only when not
        /// already paused.
        /// </summary>
        void CheckGameInput()
        {
            //Just incase it goes away right before being called.
            if (Guide.IsVisible)
            {
                Paused = true;
            }

            if (GamePad.GetState(firstPlayerIndex).IsConnected == false)
            {
                Paused = true;
            }

            if (TwoPlayer)
            {
                if (GamePad.GetState(secondPlayerIndex).IsConnected == false)
                {
                    Paused = true;
                }
            }

            if (CheckInput(Buttons.B) || CheckInput(Buttons.Back) || CheckInput(Buttons.Start))
            {
                if (!Paused)
                {
                    Paused = true;
                    currentPauseState = PauseState.Pause;
                }
            }


            if (TwoPlayer)
            {
                if (CheckInput2(Buttons.B) || CheckInput2(Buttons.Back) || CheckInput2(Buttons.Start))
                {
                    if (!Paused)
                    {
                        Paused = true;
                        currentPauseState = PauseState.Pause;
                    }
                }
            }
        }
        void UpdateActualGame(GameTime gameTime)
        {
            // PlayGameFirstRun is set by UpdateTransition when a transition enters the game; it
            // forces an unpaused start with the pause menu as the next overlay.
            if (PlayGameFirstRun)
            {
                currentPauseState = PauseState.Pause;
                Paused = false;
                PlayGameFirstRun = false;
                OkCheckInput = false;
            }
            // Animation, bone poses and hit tests run every frame, paused or not, so the avatars
            // keep moving behind the pause screens.
            UpdateMovieInstances(gameTime);

            UpdateAvatars(gameTime);

                // Checks sign-in changes every game frame, before input is handled, so a profile
                // switch in the Guide reloads the avatars.
                DetermineIfSomeoneSignedOut();
                //if game isnt paused
            if (!Paused)
            {
                    //Update Firign Scenario and controllers.
                    UpdateFiringSequence();
                    UpdateCheating();                        
            }
            else
            {
                //if game is paused update pausemenu screen.
                switch (currentPauseState)
                {
                    // Out-of-arrows or thanks screen: A restarts, X opens the marketplace for the
                    // pad that pressed it, and B opens the marketplace in trial mode or resumes
                    // otherwise; Y, through TellAFriend, can earn arrows.
                    case PauseState.HowToPlay:
                        TellAFriend();
                        if (!Guide.IsVisible && !DisplaySignInNotification)
                        {
                            
                            //Play again same mode.
                            if(CheckInput(Buttons.A))
                            {
                                ResetNewGame();
                                Paused = false;
                            }
                            //Buy Game
                            if (CheckInput(Buttons.X))
                            {
                                ActivateBuyScreen(firstPlayerIndex);
                            }
                            else //Check other players for Buy
                            { 
                                // Scans pads One to Four and stops at the first holding X; when
                                // that is player one's pad nothing more happens here, since its
                                // press was already tested above.
                                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; ++i)
                                {
                                    if (GamePad.GetState(i).Buttons.X == ButtonState.Pressed)
                                    {
                                        if (i != firstPlayerIndex)
                                        {
                                            ActivateBuyScreen(i);
                                        }
                                        break;
                                    }
                                }

                            }
                            // In trial mode B leads to the marketplace rather than back to the
                            // match, so play cannot continue past the out-of-arrows screen this
                            // way.
                            if(CheckInput(Buttons.B))
                            {
                                if (Guide.IsTrialMode)
                                {
                                    ActivateBuyScreen(firstPlayerIndex);
                                }
                                else
                                {
                                    Paused = false;
                                }
                            }

                            if (TwoPlayer)
                            {
                                if (CheckInput2(Buttons.A)|| CheckInput(Keys.Enter))
                                {
                                    ResetNewGame();
                                    Paused = false;
                                }                                
                                //Buy Game
                                if (CheckInput2(Buttons.X) || CheckInput(Keys.X))
                                {
                                    ActivateBuyScreen(secondPlayerIndex);
                                }
                                if (CheckInput2(Buttons.B))
                                {
                                    if (Guide.IsTrialMode)
                                    {
                                        Paused = false;
                                        ActivateBuyScreen(firstPlayerIndex);
                                    }
                                }
                            }
                        }
                        break;
                    // Win screens: A or Enter fades to the menu music and returns to the menu, X
                    // or the X key replays in the same mode.
                    case PauseState.Player1Win:
                    case PauseState.Player2Win:
                        if (!Guide.IsVisible&&!DisplaySignInNotification)
                        {
                            
                            //Main Menu
                            if (CheckInput(Buttons.A) || CheckInput(Keys.Enter))
                            {
                                FadeMediaPlayer(MenuMusic);
                                CurrentGameState = GameState.Menu;
                                Paused = false;
                            }
                            //Play again same mode.
                            if (CheckInput(Buttons.X) || CheckInput(Keys.X))
                            {
                                ResetNewGame();
                                Paused = false;
                            }
                            TellAFriend();
                            if (TwoPlayer)
                            {
                                if (CheckInput2(Buttons.A) || CheckInput(Keys.Enter))
                                {
                                    CurrentGameState = GameState.Menu;
                                    FadeMediaPlayer(MenuMusic);
                                    Paused = false;
                                }
                                //Play again same mode.
                                if (CheckInput2(Buttons.X) || CheckInput(Keys.X))
                                {
                                    ResetNewGame();
                                    Paused = false;
                                }
                            }
                        }
                        break;
                    // Pause screen: B or Enter resumes, X or the X key replays, and A or the B key
                    // fades to the menu music and returns to the menu.
                    case PauseState.Pause:

                        if (!Guide.IsVisible&&!DisplaySignInNotification)
                        {
                            
                            //Resume
                            if (CheckInput(Buttons.B) || CheckInput(Keys.Enter))
                            {
                                Paused = false;
                            }
                            //Play again same mode.
                            if (CheckInput(Buttons.X) || CheckInput(Keys.X))
                            {
                                ResetNewGame();
                                Paused = false;
                            }

                            //Main Menu
                            if (CheckInput(Buttons.A) || CheckInput(Keys.B))
                            {
                                FadeMediaPlayer(MenuMusic);
                                CurrentGameState = GameState.Menu;
                                Paused = false;
                            }

                            TellAFriend();
                            if (TwoPlayer)
                            {
                                //Resume
                                if (CheckInput2(Buttons.B))
                                {
                                    Paused = false;
                                }
                                //Main Menu
                                if (CheckInput2(Buttons.A))
                                {
                                    FadeMediaPlayer(MenuMusic);
                                    CurrentGameState = GameState.Menu;
                                    Paused = false;
                                }

                                //Play again same mode.
                                if (CheckInput2(Buttons.X) || CheckInput(Keys.X))
                                {
                                    ResetNewGame();
                                    Paused = false;
                                }
                            }
                            
                        }
                        break;
                }
            }


        }

        void DrawActualGame(GameTime gameTime)
        {

            // SaveState restores the device state at End, so the 3D avatars and models drawn next
            // do not inherit the sprite render states.
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            RenderGame();
            
            if(Paused)
            {
                switch(currentPauseState)
                {
                    case PauseState.HowToPlay:

                        //Render as trial here.
                        if (Guide.IsTrialMode)
                        {
                            spriteBatch.Draw(OutOfArrowsTexture, Vector2.Zero, Color.White);
                        }
                        else
                        {
                            spriteBatch.Draw(ThanksTexture, Vector2.Zero, Color.White);
                        }
                        break;
                    case PauseState.Player1Win:
                        spriteBatch.Draw(PLayer1Win, Vector2.Zero, Color.White);
                        break;
                    case PauseState.Player2Win:
                        spriteBatch.Draw(PLayer2Win, Vector2.Zero, Color.White);
                        break;
                    case PauseState.Pause:
                        spriteBatch.Draw(PauseScreen, Vector2.Zero, Color.White);
                        break;
                }

                DrawBuyScreen();
            }
            DrawArrowsOnGround();            
            spriteBatch.End();

            //Draw Avatar              
            if (Archer1.Renderer.IsLoaded)
            {
                DrawAvatar(ref Archer1);
                // Bone 49's world matrix stays identity until BowBonesToWorldSpace first fills it
                // after a reset, so this skips the bow, quiver and nocked arrow for that frame
                // rather than drawing them at the origin.
                if (Archer1.BoneWorldSpace[49] != Matrix.Identity)
                {
                    DrawBow(ref Archer1, MathHelper.Pi);
                }
            }

            if (Archer2.Renderer.IsLoaded)
            {
                DrawAvatar(ref Archer2);
                if (Archer2.BoneWorldSpace[49] != Matrix.Identity)
                {
                    DrawBow(ref Archer2, MathHelper.Pi);
                }
            }

            // The flying arrow model, and the bubble avatars while it flies; after landing the
            // bubbles stay only while CameraCount is between 1 and 24.
            if (Player1Arrow.InUse)
            {
                DrawArrowModel();
                if (Bubble)
                {
                    DrawAvatarInBubble(Archer2);
                    DrawAvatarInBubble(Archer1);
                }
            }
            else //Draw when paused or stationary
                if (Bubble && Camera.CameraCount > 0 && Camera.CameraCount < Camera.CameraCountValue)
                {
                    DrawAvatarInBubble(Archer2);
                    DrawAvatarInBubble(Archer1);
                }

                // Missed arrows are drawn after the avatars, in their own model pass.
                DrawArrowsInGround();

          
            // Drawn last so the wall layer and the aim readout sit over the 3D models.
            DrawForgroundStuff();
        }
        Texture2D Measure;
        Vector2 MeasureOffset;

        private void DrawForgroundStuff()
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend);
            // The aim readout shows only while aiming in an unpaused match: the Measure sprite at
            // the anchor, the angle in degrees and the power as a percentage of 350, so power 175
            // shows 50.
            if (FirstPointSelected && !Paused && CurrentGameState == GameState.Game)
            {
                if (FirstPlayerTurn)
                {
                    spriteBatch.Draw(Measure, FirstPointPosition - Camera.Position, null, Color.White, 0, MeasureOffset , 1, SpriteEffects.None, 0);
                    spriteBatch.DrawString(spriteFont, Math.Round(MathHelper.ToDegrees(MathHelper.WrapAngle(ArrowAngle)), 2).ToString(), ArrowAngleTextPos, StatTextColor);
                    spriteBatch.DrawString(spriteFont, Math.Round((100f * (ArrowPower / 350f)), 0).ToString(), ArrowPowerTextPos + ArrowPowerTextOffset, StatTextColor, ArrowAngle, Vector2.Zero, 1, SpriteEffects.None, 0);

                }
                else
                {
                    // Player two faces the other way, so the Measure is mirrored and shifted by
                    // its width, and Pi is taken off the angle before display so aiming left reads
                    // like player one aiming right.
                    spriteBatch.Draw(Measure, FirstPointPosition - Camera.Position + new Vector2(MeasureOffset.X, 0), null, Color.White, 0, MeasureOffset, 1, SpriteEffects.FlipHorizontally, 0);                    
                    spriteBatch.DrawString(spriteFont, Math.Round(MathHelper.ToDegrees(MathHelper.WrapAngle(ArrowAngle - MathHelper.Pi)), 2).ToString(), ArrowAngleTextPos, StatTextColor);
                    spriteBatch.DrawString(spriteFont, Math.Round((100f * (ArrowPower / 350f)), 0).ToString(), ArrowPowerTextPos + ArrowPowerTextOffset, StatTextColor, ArrowAngle + MathHelper.Pi, Vector2.Zero, 1, SpriteEffects.None, 0);
                }


            }

            // The wall reuses the tile positions RenderBackground stored this frame, shifted by
            // the parallax offset.
            foreach (Vector2 PosV2 in PosToDrawScreen)
            {
                spriteBatch.Draw(WallTexture, PosV2 + MovingWallPosition, Color.White);
            }       
                        
            spriteBatch.End();

        }

        /// <summary>
        /// Runs one game update immediately in the frame a transition switches to the game.
        /// </summary>
        void StartNewGame(GameTime gameTime)
        {
            UpdateActualGame(gameTime);

        }

        /// <summary>
        /// A fresh Tutorial starts at PressA with TimesRun 0.
        /// </summary>
        void ResetTutorial()
        {
            ActiveTutorial = new Tutorial(spriteFont);
        }

        /// <summary>
        /// Advances the hints from the shooter's own pad: PressA moves to Aim on A, Aim moves to
        /// Fire after 151 frames whatever the input, and Fire moves to Done on A. The same A press
        /// also acts in UpdateFiringSequence, setting the anchor or firing, and the shot's
        /// ResetFiringSequence restarts the hints until TimesRun reaches 4.
        /// </summary>
        void UpdateTutorial()
        {
            if (FirstPlayerTurn)
            {
                switch (ActiveTutorial.State)
                {
                    case Tutorial.TutorialState.PressA:
                        if (CheckInput(Buttons.A))
                        {
                            ActiveTutorial.State = Tutorial.TutorialState.Aim;
                        }
                        break;
                    case Tutorial.TutorialState.Aim:
                        ActiveTutorial.AimCount++;
                        if (ActiveTutorial.AimCount > 150)
                        {
                            ActiveTutorial.State = Tutorial.TutorialState.Fire;
                            ActiveTutorial.AimCount = 0;
                        }
                        break;
                    case Tutorial.TutorialState.Fire:
                        
                        
                        if (CheckInput(Buttons.A))
                        {
                            ActiveTutorial.State = Tutorial.TutorialState.Done;
                            ActiveTutorial.TimesRun++;
                        }
                        break;
                }
            }
            else
            {
                // On the AI's turn nothing advances the hints.
                if (TwoPlayer)
                {
                    switch (ActiveTutorial.State)
                    {
                        case Tutorial.TutorialState.PressA:
                            if (CheckInput2(Buttons.A))
                            {
                                ActiveTutorial.State = Tutorial.TutorialState.Aim;
                            }
                            break;
                        case Tutorial.TutorialState.Aim:
                            ActiveTutorial.AimCount++;
                            if (ActiveTutorial.AimCount > 150)
                            {
                                ActiveTutorial.State = Tutorial.TutorialState.Fire;
                                ActiveTutorial.AimCount = 0;
                            }
                            break;
                        case Tutorial.TutorialState.Fire:


                            if (CheckInput2(Buttons.A))
                            {
                                ActiveTutorial.State = Tutorial.TutorialState.Done;
                                ActiveTutorial.TimesRun++;
                            }
                            break;
                    }
                }
            }

        }


        /// <summary>
        /// Launches a new arrow from the shooter's StartPos, replacing Player1Arrow; the rotation
        /// is a standard angle and the callers cap the power at 350.
        /// </summary>
        void FireArrow(float Rotation, float Power, Archer Arch)
        {
            Player1Arrow = new Arrow(Arch.StartPos, Rotation, Power);
            Player1Arrow.Fire();
            FireBow.Play();
        }

        void RenderArrow(ref Arrow arrow)
        {
            if (arrow.InUse)
            {
                spriteBatch.Draw(ArrowText, arrow.Position - Camera.Position, null, Color.White, arrow.Rotation, arrow.Offset, 1.0f, SpriteEffects.None, 0);
            }
            
        }

        Texture2D ArrowText;

        void LoadMovieInstances()
        {
            ExplosionText = Content.Load<Texture2D>("Game/Fire1");
            Explosion = new GameTraining360.MovieInstance(8, 6, ref ExplosionText,true);
        }
        /// <summary>
        /// Steps the explosion until its done flag is set; afterwards it is left untouched.
        /// </summary>
        void UpdateMovieInstances(GameTime gameTime)
        {
            if (!Explosion.done)
            {
                Explosion.Update(gameTime);                
            }
        }

        void ActivateExplosion(Vector2 Pos)
        {          

        }
        void DrawMovieInstances()
        {
            
            if (!Explosion.done)
            {
                spriteBatch.Draw(Explosion.Sprite, Explosion.destinationRect, Explosion.sourceRect, Color.White);
            }
        }

        void LoadFiringSequence()
        {
            LoadArrowTrail();
            LoadStartDistances();

            Measure = Content.Load<Texture2D>("Game/Measure");
            // The origin sits at the right edge and vertical middle, so the Measure sprite ends
            // exactly at the anchor point.
            MeasureOffset = new Vector2(Measure.Width,Measure.Height/2);
            ArrowText = Content.Load<Texture2D>("Game/ArrowText");
            ArrowModel = Content.Load<Model>("Game/Arrow");
            Cursor = Content.Load<Texture2D>("Game/Cursor");
            // An idle arrow exists from the start so the update and draw code can read
            // Player1Arrow before the first shot.
            Player1Arrow = new Arrow(FirstPointPosition, 0.0f, ArrowPower);
            FirstPointTexture = Content.Load<Texture2D>("Game/powerbar");
            

            LoadGroundTargets();
            LoadMovieInstances();            

            // Order matters: DrawTutorial indexes these as PressA, Aim and Fire.
            TutorialImages.Add(Content.Load<Texture2D>("Game/Tutorial/Instructions1"));
            TutorialImages.Add(Content.Load<Texture2D>("Game/Tutorial/Instructions2"));
            TutorialImages.Add(Content.Load<Texture2D>("Game/Tutorial/Instructions3"));

        }

        /// <summary>
        /// Clears the aim after each shot so the next shooter must press A again to set a new
        /// anchor.
        /// </summary>
        void ResetFiringSequence()
        {
            FirstPointSelected = false;
            FirstPointPosition = Vector2.Zero;
            ActiveTutorial.ResetTutorial();
        }
        void UpdateFiringSequence()
        {
            // Runs every unpaused frame: pause checks, parallax and turn-end checks come first,
            // then aiming when the camera is settled, then arrow flight and the camera.
            CheckGameInput();
            UpdateMovingClouds();
            // Cleared every frame and set again only on a settled human turn below.
            ActiveTutorial.Draw = false;
            //Win Don't Draw Tutorial
            if(Archer1.GroundDir.Rings == 1 && Archer1.GroundDir.BlinkCount == 100)
            {
                // BlinkCount equals 100 only between a hit and the next Ground.Update; with one
                // ring left that hit is the last, so AIDead stops the second side from shooting
                // again while the final blink plays.
                AIDead = true;
            }
            if(Archer2.GroundDir.Rings == 1 && Archer2.GroundDir.BlinkCount == 100)
            {
                AIDead = true;
            }
            // Once a side has no rings the camera heads to the winner's start point, and the win
            // screen opens only when the camera has arrived.
            if (Archer1.GroundDir.Rings == 0)
            {
                GameEnded = true;
                Camera.SetDesiredPosition(Archer2.StartPos);
                if (Camera.Stationary())
                {
                    Paused = true;
                    currentPauseState = PauseState.Player2Win;
                }
            }
            else if(Archer2.GroundDir.Rings == 0)
            {
                GameEnded = true;
                Camera.SetDesiredPosition(Archer1.StartPos);
                if (Camera.Stationary())
                {
                    Paused = true;
                    currentPauseState = PauseState.Player1Win;
                }
            }

            // Turns open only when the camera has settled and CameraCount has passed
            // CameraCountValue, meaning the last shot has been shown and the camera has come back.
            if (!GameEnded && Camera.Stationary() && Camera.CameraCount > Camera.CameraCountValue)
            {

                UpdateTutorial();
                
                if(FirstPlayerTurn)
                {
                    ActiveTutorial.Draw = true;
                    if (!FirstPointSelected)
                    {
                        //How to play screen
                        if (Guide.IsTrialMode && Archer1.NumArrows == 0)
                        {
                            // In trial mode player one with no arrows left is sent to the
                            // out-of-arrows screen before a new anchor can be set.
                            Paused = true;
                            currentPauseState = PauseState.HowToPlay;
                        }
                        // A, or the left mouse button while held, sets the anchor at the screen
                        // centre in world pixels.
                        if (CheckInput(Buttons.A) || MS.LeftButton == ButtonState.Pressed)
                        {
                            Archer1.ActiveAnimation = RunningAnimation.inGame;
                            Archer1.ResetAnimationThing = true;
                            FirstPointSelected = true;
                            FirstPointPosition = new Vector2(640, 400) + Camera.Position;
                        }
                    }
                    else //Update Mouse Postion
                    {
                        
                        updateCursorLocation(true);
                        
                        // The angle points from the cursor to the anchor: a cursor 100 pixels left
                        // of and 100 below the anchor gives -45 degrees (up and to the right) and
                        // a power of about 141.
                        ArrowAngle = CalculateAngle(FirstPointPosition - (CursorLocation + Camera.Position));
                        ArrowPower = Math.Min(350, CalculatePower(FirstPointPosition, CursorLocation + Camera.Position));

                        // Fires on A, or on the frame the right mouse button goes down.
                        if (CheckInput(Buttons.A) || (MS.RightButton == ButtonState.Pressed && LMS.RightButton == ButtonState.Released))
                        {      
                            FireArrow(ArrowAngle, ArrowPower,Archer1);
                            Archer1.CursorLocation = CursorLocation;
                            ResetFiringSequence();
                            if (TwoPlayer)
                                CursorLocation = DefaultCursorLocation;
                            else
                                CursorLocation = DefaultCursorLocation;
                        }
                    }
                }
                else
                {
                    // A human player two aims with the second pad; in a one-player match the AI
                    // shoots once AIClearToGO is set.
                    if (TwoPlayer&&!AIDead)
                    {
                        ActiveTutorial.Draw = true;
                        if (!FirstPointSelected)
                        {
                            if (CheckInput2(Buttons.A))
                            {
                                Archer2.ActiveAnimation = RunningAnimation.inGame;
                                Archer2.ResetAnimationThing = true;
                                FirstPointSelected = true;
                                FirstPointPosition = new Vector2(640, 400) + Camera.Position;
                            }
                        }
                        else //Update Mouse Postion
                        {
                            
                            updateCursorLocation(false);

                            ArrowAngle = CalculateAngle(FirstPointPosition - (CursorLocation + Camera.Position));
                            ArrowPower = Math.Min(350, CalculatePower(FirstPointPosition, CursorLocation + Camera.Position));

                            if (CheckInput2(Buttons.A))
                            {
                                FireArrow(ArrowAngle, ArrowPower,Archer2);

                                Archer2.CursorLocation = CursorLocation;
                                ResetFiringSequence();
                                CursorLocation = DefaultCursorLocation;
                            }
                        }
                    }
                    else //AI TIME
                    {
                        if (AIClearToGO && !AIDead)
                        {
                            UpdateAI();
                        }
                    }
                }

            }

            // PositionV3 is refreshed before Update so World and Bounds use this frame's camera.
            Player1Arrow.PositionV3 = PositionFromVec2(Player1Arrow.Position);
            Player1Arrow.Update();
            UpdateArrowTrail();
            //'Stationary Shot' 
            if (Player1Arrow.InUse)
            {
                Camera.SetDesiredPosition(Player1Arrow.Position);
                Camera.UpdateCameraSpeed(.2f);
                Camera.CameraCount = 0;
                // Y greater than 3850 is below the archers' ground line, so the arrow has landed
                // and the turn passes as a miss.
                if (Player1Arrow.Position.Y > ScreenTileSize.Y - 150)
                {
                    NextTurn(false);
                }
                if (Bubble)
                {
                    UpdateBubble(Archer2);
                    UpdateBubble2(Archer1);
                }
                // Drops one streak per frame, 75 pixels behind the arrow along its current
                // direction.
                ActivateArrowTrail(ref Player1Arrow.Rotation, Player1Arrow.Position - Player1Arrow.Direction * 75);
            }
            else //Return Back to Origin.
            {
                // After a landing, the else branch below counts CameraCount up while the camera
                // holds on the landing spot; once it passes CameraCountValue the camera drifts
                // back at 5% per frame to the next shooter, and on archer two's side the AI is
                // cleared to shoot.
                if (!GameEnded && Camera.CameraCount > Camera.CameraCountValue)
                {
                    Camera.UpdateCameraSpeed(.05f);
                    if (FirstPlayerTurn)
                    {
                        Camera.SetDesiredPosition(Archer1.StartPos);
                    }
                    else
                    {
                        Camera.SetDesiredPosition(Archer2.StartPos);
                        AIClearToGO = true;
                    }
                }
                else //Show Whole Shot
                {
                    if (Bubble)
                    {
                        UpdateBubble(Archer2);
                        UpdateBubble2(Archer1);
                    }
                    Camera.CameraCount++;
                }
            }

            Camera.Update();
        }

        /// <summary>
        /// Outside trial mode, holding both shoulder buttons, the left stick click and D-pad left
        /// on the first pad sets Cheating for the rest of the session; NextTurn then stops hits on
        /// archer one from starting its ring countdown.
        /// </summary>
        void UpdateCheating()
        {
            if (!Guide.IsTrialMode)
            {
                if (GS.Buttons.LeftShoulder == ButtonState.Pressed && (GS.Buttons.RightShoulder == ButtonState.Pressed) && (GS.Buttons.LeftStick == ButtonState.Pressed) && GS.DPad.Left == ButtonState.Pressed)
                {
                    Cheating = true;              
                }
            }
        }

        void NextTurn(bool HitPlayer)
        {
            Player1Arrow.InUse = false;
            // When the AI has just shot in a one-player match, a miss rescales its power from
            // where the arrow fell and a hit only narrows the random spread.
            if (!TwoPlayer&&!FirstPlayerTurn)
            {
                if (!HitPlayer)
                {
                    CalculateNextAIShot();
                }
                else
                {
                    CalculateRandomness();
                }
            }
            if (!HitPlayer)
            {
                HitGround.Play();
                // A missed arrow's flight matrix and landing point are kept so it stays drawn in
                // the ground.
                ArrowsInGround.Add(Player1Arrow.World);
                ArrowsInGroundv2.Add(Player1Arrow.Position);
            }
            else
            {
                if (FirstPlayerTurn)
                {
                    

                    //Hit detection
                    HitGround.Play();

                    Archer1.ActiveAnimation = RunningAnimation.laugh;
                    Archer2.ActiveAnimation = RunningAnimation.die;
                    // Die restarts from its beginning; the keyframe shift here is undone when
                    // UpdateAvatars switches the clip to backward playback.
                    Die.CurrentPosition = new TimeSpan(0);
                    Die.currentKeyframe += 10;
                    DieReverse = false;
                    // On the first hit against archer two the AI restarts from power 125 with no
                    // random spread.
                    if (Archer2.GroundDir.Rings == 3)
                    {
                        ResetAI();
                        AIRange = new Point(0, 0);
                    }
                    // Starts the 100-frame blink, at the end of which Ground.Update removes a
                    // ring.
                    Archer2.GroundDir.BlinkCount = 100;
                    ActivateExplosion(Archer2.DesiredPos + ArcherOffset2);
                }
                else
                {
                    if (!FirstPlayerTurn)
                    {                         
                            HitGround.Play();
                            Archer2.ActiveAnimation = RunningAnimation.laugh;
                            Archer1.ActiveAnimation = RunningAnimation.die;
                            Die.CurrentPosition = new TimeSpan(0);
                            Die.currentKeyframe += 10;
                            if (!Cheating)
                            {
                                Archer1.GroundDir.BlinkCount = 100;
                            }
                            DieReverse = false;
                            ActivateExplosion(Archer1.DesiredPos + ArcherOffset);                        
                    }
                }
            }

            // Each shot costs the shooter one arrow, hit or miss.
            if (FirstPlayerTurn)
            {
                Archer1.NumArrows--;
            }
            if (!FirstPlayerTurn)
            {
                Archer2.NumArrows--;
            }

            // The ring removal happens later in Ground.Update, so at this point a final hit still
            // leaves one ring on each side and the turn still flips.
            if (Archer1.GroundDir.Rings > 0 && Archer2.GroundDir.Rings > 0)
                FirstPlayerTurn = !FirstPlayerTurn;

            // A hit that leaves one ring counting down is the winning hit: the other archer
            // celebrates and the hit archer plays the sad clip, replacing the laugh and die set
            // above.
            if (Archer1.GroundDir.Rings == 1 && Archer1.GroundDir.BlinkCount == 100)
            {
                Archer2.ActiveAnimation = RunningAnimation.Celebrate;
                Archer1.ActiveAnimation = RunningAnimation.sad;
            }
            else if (Archer2.GroundDir.Rings == 1 && Archer2.GroundDir.BlinkCount == 100)
            {
                Archer1.ActiveAnimation = RunningAnimation.Celebrate;
                Archer2.ActiveAnimation = RunningAnimation.sad;
            }
        }

        float CalculatePower(Vector2 Point1, Vector2 Point2)
        {
            return Vector2.Distance(Point1, Point2);
        }
        /// <summary>
        /// Atan2(x, -y) minus a quarter turn equals the standard angle of the vector, so cosine and
        /// sine of the result give its direction: (1,0) gives 0, (0,-1) gives -Pi/2 and (-1,0)
        /// gives -Pi. Results fall between -3Pi/2 and Pi/2, which is why the readout wraps the
        /// angle.
        /// </summary>
        float CalculateAngle(Vector2 Difference)
        {
            return (float)(Math.Atan2(Difference.X, -Difference.Y) - MathHelper.PiOver2);
        }


        void RenderBackground()
        {            
            PosToDrawScreen.Clear();
            spriteBatch.Draw(Background, Vector2.Zero, Color.White);

            // Picks three 1300-pixel tile columns around the camera: with Camera.Position.X 2000,
            // TexturesX is 2 and columns 0 to 2 are drawn at screen X -2000, -700 and 600.
            int TexturesX = (int)((Camera.Position.X / ScreenTileSize.X) + 1);
            int TexturesY = (int)(Camera.Position.Y / ScreenTileSize.Y);
            for (int x = TexturesX - 2; x < TexturesX + 1; ++x)
            {
                    // Tiles sit at world Y 0, so a 4000-pixel-tall tile spans the whole field
                    // height the camera can show.
                    PosToDrawScreen.Add(new Vector2(ScreenTileSize.X * x, 0) - Camera.Position);
            }

            for (int i = 0; i < PosToDrawScreen.Count; ++i)
            {
                spriteBatch.Draw(GroundTexture, PosToDrawScreen[i], Color.White);
                spriteBatch.Draw(MovingClouds, PosToDrawScreen[i] + MovingCloudPosition, Color.White);
            }
            DrawGroundDirt(Archer1);
            DrawGroundDirt(Archer2);
        }

        void LoadStartDistances()
        {
            StartDistances.Add(7000);
            StartDistances.Add(4000);
            StartDistances.Add(8000);
            StartDistances.Add(5000);
            StartDistances.Add(6000);
            
        }

        void IterateStartDistance()
        {
            if (startDistanceIndex < StartDistances.Count - 1)
            {
                startDistanceIndex++;
            }
            else
            {
                startDistanceIndex = 0;
            }
        }

        int GetStartDistance()
        {
            return RockRand.Next(MinStartDistance,MaxStartDistance);
        }

        void ResetNewGame()
        {
            ResetTutorial();
            GameEnded = false;
            Player1Arrow.InUse = false;
            // Player one stands at (300, 3850), 150 pixels above the bottom of the field, and its
            // start point is 150 pixels to the right at Y 3600.
            Vector2 PlayerPosition = new Vector2(300, ScreenTileSize.Y - 150);
            // The renderers of the last match hold graphics resources, so they are released first.
            if (Archer1 != null)
            {
                Archer1.Renderer.Dispose();
                Archer1.BubbleRenderer.Dispose();
                Archer2.Renderer.Dispose();
                Archer2.BubbleRenderer.Dispose();
            }
            Archer1 = new Archer(true, PlayerPosition, new Vector2(PlayerPosition.X + 150, 3600), new Vector3(-1.5f, MathHelper.Pi, -1.7f), FirstPlayerAvatar);
            // Targets are placed from the first ground-target texture's size, so GroundTargets has
            // to be loaded before this runs.
            Archer1.GroundDir = new Ground(new Vector2(Archer1.DesiredPos.X - GroundTargets[0].Width/1.5f, Archer1.DesiredPos.Y - GroundTargets[0].Height/4));
            // Player two stands 4000 to 8999 pixels to the right with its start point 150 pixels
            // to its left, facing the other way; in a one-player match it uses the random
            // description.
            PlayerPosition = new Vector2(300 + GetStartDistance(), ScreenTileSize.Y - 150);
            Archer2 = new Archer(false, PlayerPosition, new Vector2(PlayerPosition.X - 150, 3600), new Vector3(1.5f, 0f, -1.7f),TwoPlayer? SecondPlayerAvatar:RandomDiscription);
            Archer2.GroundDir = new Ground(new Vector2(Archer2.DesiredPos.X - GroundTargets[0].Width/2.5f, Archer2.DesiredPos.Y - GroundTargets[0].Height/4));
            Archer1.StuckArrowOffsets.Clear();
            Archer1.StuckBones.Clear();
            Archer2.StuckArrowOffsets.Clear();
            Archer2.StuckBones.Clear();
            ResetFiringSequence();            
            FirstPlayerTurn = true;
            Camera.CameraCount = 0;
            ArrowsInGround.Clear();
            ArrowsInGroundv2.Clear();
            // Clears AI state so a new match starts from power 125 with the full random spread.
            ResetAI();
            AIFirstRun = true;
        }

        void UpdateGamePlay()
        {

        }

        void RenderArrowPowerMeter()
        {

            //Determine Where to put Meter
            Vector2 PointA = FirstPointPosition - Camera.Position;

            // Draws ten streak sprites from the anchor toward the cursor (ArrowAngle plus Pi),
            // spaced a tenth of the power apart and shrinking from full size to 0.1; power 200
            // puts them every 20 pixels. The power label goes at the full power distance, which is
            // the cursor when power is under 350.
            float Portion = ArrowPower / 10.0f;
            float Angle = ArrowAngle + MathHelper.Pi;
            Vector2 DirectionVector = new Vector2((float)Math.Cos(Angle), (float)Math.Sin(Angle));
            
            ArrowPowerTextPos = PointA + DirectionVector * ArrowPower;

            for (int i = 0; i < 10; ++i)
            {
                spriteBatch.Draw(ArrowTrailTexture, PointA + DirectionVector * Portion * i, null, Color.White, Angle, new Vector2(7, 10), 1 - .1f * i, SpriteEffects.None, 0.0f);
            }
        }

        void RenderGame()
        {
            // The right stick nudges the power label every frame, and the offset accumulates
            // across frames.
            ArrowPowerTextOffset += GS.ThumbSticks.Right;
            

            RenderBackground();


            if (!Paused)
            {
                RenderArrowPowerMeter();                    
            }

            DrawArrowTrail();

            if (Bubble)
                DrawBubble();

            // The hints appear only while unpaused and with the camera settled.
            if (!Paused && Camera.Stationary())
            {
                ActiveTutorial.DrawTutorial(new Vector2(300,300), ref spriteBatch, ref TutorialImages);
            }
        }

        void LoadGroundTargets()
        {
            // Loaded in ring order so that index Rings - 1 picks the matching target: one ring,
            // two rings, three rings.
            GroundTargets.Add(Content.Load<Texture2D>("Game/groundtarget1ring"));
            GroundTargets.Add(Content.Load<Texture2D>("Game/groundtarget2rings"));
            GroundTargets.Add(Content.Load<Texture2D>("Game/groundtarget"));
        }

        /// <summary>
        /// Could also draw arrows.
        /// </summary>
        void DrawGroundDirt(Archer Arch)
        {
            if (Arch != null)
            {
                if (Arch.GroundDir.Rings > 0)
                {
                    if (Arch.GroundDir.ShowRings)
                    {
                        // Rings counts down from 3, so Rings - 1 selects the texture; nothing is
                        // drawn at 0 rings or while the blink has the rings hidden.
                        spriteBatch.Draw(GroundTargets[Arch.GroundDir.Rings - 1], Arch.GroundDir.Position - Camera.Position, Color.White);
                    }
                }
            }
        }
        bool Cheating = false;

        void UpdateMovingClouds()
        {

            // Clouds drift 1 pixel per frame and jump back one tile width on reaching 0, so the
            // loop is seamless across the repeating tiles.
            MovingCloudPosition.X += CloudSpeed;
            if (MovingCloudPosition.X > 0)
            {
                MovingCloudPosition.X = -1300;
            }

            // The wall moves by a fortieth of the camera's remaining horizontal gap, in the
            // camera's direction of travel: a 400-pixel gap moves it 10 pixels that frame.
            float medX = 0;
            if (Camera.Position.X < Camera.DesiredPosition.X)
            {
                medX = (Math.Abs(Camera.Position.X - Camera.DesiredPosition.X)) / 40f;
            }
            else
            {
                medX = -(Math.Abs(Camera.Position.X - Camera.DesiredPosition.X)) / 40f;
            }

            // Wrapping to -1300 outside -2600..0 keeps the wall offset within the repeating tile
            // pattern.
            MovingWallPosition.X += medX;
            if (MovingWallPosition.X > 0 || MovingWallPosition.X < -2600)
            { 
                MovingWallPosition.X = -1300;
            }               
        }

        #region DrawingArrows

        void DrawArrowModel()
        {
            
            foreach (ModelMesh mesh in ArrowModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = Player1Arrow.World;
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }

        }

        void DrawArrowsInGround()
        {
            for (int i = 0; i < ArrowsInGround.Count; ++i)
            {
                DrawMatrix = ArrowsInGround[i];
                // The translation is recomputed from the stored world point each frame, since the
                // saved matrix holds the position relative to the camera at the moment the arrow
                // landed.
                DrawMatrix.Translation = PositionFromVec2(ArrowsInGroundv2[i]);
                foreach (ModelMesh mesh in ArrowModel.Meshes)
                {
                    foreach (BasicEffect effect in mesh.Effects)
                    {
                        effect.World = DrawMatrix;
                        effect.View = view;
                        effect.Projection = projection;
                    }
                    mesh.Draw();
                }
            }
        }

        void DrawArrowModel(Archer Arch, int Index)
        {
            foreach (ModelMesh mesh in ArrowModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {                    
                    effect.EnableDefaultLighting();
                    // A stuck arrow is scaled, placed by its offset in its bone's space, then
                    // carried by that bone's current world matrix, so it follows the animation.
                    effect.World = (Matrix.CreateScale(.01f) * Arch.StuckArrowOffsets[Index] *  Arch.BoneWorldSpace[Arch.StuckBones[Index]]);
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }


        
        
        #endregion

        private Vector3 PositionFromVec2(Vector2 Position)
        {
            Vector2 TempPos = Position - Camera.Position;
            Vector3 ReturnVec3 = Vector3.Zero;
            //Initial Values
            ReturnVec3.X = -((TempPos.X / 1280f) - .5f) * (XAvatarOffsetFactor);
            ReturnVec3.Z = -((TempPos.Y / 800f) - .5f) * (YAvatarOffsetFactor);

            return ReturnVec3;
        }

        void LoadAvatar()
        {
            ArrowOnGroundTexture = Content.Load<Texture2D>("Game/arrowIcon");
            QuiverModel = Content.Load<Model>("Game/QuiverModel");
            BowModel = Content.Load<Model>("Game/BowModel");

            // initialize avatar rednderer
            RandomDiscription = AvatarDescription.CreateRandom();
            FirstPlayerAvatar = AvatarDescription.CreateRandom();
            SecondPlayerAvatar = AvatarDescription.CreateRandom();

            // Builds both archers from the descriptions just created; GroundTargets and the
            // Tutorial must already exist at this point.
            ResetNewGame();

            Expression = new AvatarExpression();
            Expression.Mouth = AvatarMouth.Happy;

            BonesToCheck.Add(2);
            BonesToCheck.Add(3);
            BonesToCheck.Add(6);
            BonesToCheck.Add(8);
            BonesToCheck.Add(14);
            BonesToCheck.Add(20);
            BonesToCheck.Add(22);
            BonesToCheck.Add(0);
            BonesToCheck.Add(1);
            BonesToCheck.Add(5);
            BonesToCheck.Add(11);

            // avatar animations
            Laugh = new AvatarAnimation(AvatarAnimationPreset.MaleConfused);
            // Laugh, set just above, plays the MaleConfused preset; Celebrate plays Celebrate,
            // Standing plays Clap and Sad plays MaleIdleShiftWeight, so the field names do not
            // match the presets.
            Celebrate = new AvatarAnimation(AvatarAnimationPreset.Celebrate);
            Standing = new AvatarAnimation(AvatarAnimationPreset.Clap);
            Sad = new AvatarAnimation(AvatarAnimationPreset.MaleIdleShiftWeight);
            // Die is built from keyframes loaded from content rather than from a preset.
            CustomAvatarAnimationData Dieclip = Content.Load<CustomAvatarAnimationData>("Game/Faint");
            Die = new CustomAvatarAnimationPlayer(Dieclip.Name, Dieclip.Length, Dieclip.Keyframes);
            
           
            // initialize matrices

            bonesWorldSpace = new List<Matrix>(AvatarRenderer.BoneCount);
            for (int i = 0; i < AvatarRenderer.BoneCount; ++i)
            {
                bonesWorldSpace.Add(Matrix.Identity);
            }
            int boneCount = AvatarRenderer.BoneCount;
            avatarBoneTransforms = new List<Matrix>();

            // Every bone starts in AvatarBonesToAnimate; the removals below keep those bones out
            // of the standing copy in UpdateArcher.
            for (int i = 0; i < boneCount; ++i)
            {
                avatarBoneTransforms.Add(Matrix.Identity);
                //Set which bones should be animated.
                AvatarBonesToAnimate.Add(i);
            }
            //Remove bones that werent animated in the original function/code.
            AvatarBonesToAnimate.Remove(22);
            AvatarBonesToAnimate.Remove(36);
            AvatarBonesToAnimate.Remove(48);
            AvatarBonesToAnimate.Remove(49);
            AvatarBonesToAnimate.Remove(28);
            AvatarBonesToAnimate.Remove(16);
            AvatarBonesToAnimate.Remove(20);
            AvatarBonesToAnimate.Remove(33);
            AvatarBonesToAnimate.Remove(41);
            AvatarBonesToAnimate.Remove(42);
            AvatarBonesToAnimate.Remove(25);
            AvatarBonesToAnimate.Remove(12);

            // The world and local names share the bone transforms list, so all three always hold
            // the same values.
            avatarWorldTransforms = avatarBoneTransforms;
            avatarLocalTransforms = avatarBoneTransforms;

            avatarBoneChain.Clear();

            avatarBoneChain.Add(62);
            avatarBoneChain.Add(33);
            avatarBoneChain.Add(25);
            avatarBoneChain.Add(20);

        }

        /// <summary>
        /// Trial mode only: one icon per remaining arrow, 30 pixels apart from each archer's
        /// ArrowsPosition.
        /// </summary>
        void DrawArrowsOnGround()
        {
            if (Guide.IsTrialMode)
            {
                for (int i = 0; i < Archer1.NumArrows; ++i)
                {
                    spriteBatch.Draw(ArrowOnGroundTexture, Archer1.ArrowsPosition - Camera.Position + ArrowsOnGroundOffset * i, Color.White);
                }
                for (int i = 0; i < Archer2.NumArrows; ++i)
                {
                    spriteBatch.Draw(ArrowOnGroundTexture, Archer2.ArrowsPosition - Camera.Position + ArrowsOnGroundOffset * i, Color.White);
                }
            }
        }

        void UpdateCollision(Archer Arch,Arrow Air)
        {
            // Test points: bone 19 raised 0.25 on Y, bone 1 raised 0.25, and bone 1 itself,
            // checked in that order with radii 0.4, 0.5 and 0.5 in 3D units; the first match ends
            // the arrow and calls NextTurn(true).
            Vector3 ModelZOffset = new Vector3(0, .25f, 0);

            //If the arrow hit the player
            Vector3 TempPos = Arch.BoneWorldSpace[19].Translation + ModelZOffset;
            Vector3 HeadPos = Arch.BoneWorldSpace[1].Translation + ModelZOffset;
            Vector3 Neck = Arch.BoneWorldSpace[1].Translation;
            
            Vector3 StuckModelModVector = new Vector3(1, 1, 1);
            Vector3 StuckModelOrigPoint = Vector3.Zero;
            // Only a flying arrow can hit. NextTurn is not told which archer was touched; it
            // treats the archer opposite the current shooter as hit.
            if (Air.InUse)
            {
                //Check Head First
                if(Vector3.Distance(TempPos,Air.PositionV3) < 0.4f)
                {
                    float AmountOfDamage = 100;
                    float DamageFactor = 10;

                    DamageFactor = Vector3.Distance(Air.PositionV3,TempPos);

                    //Check If We Hit the Bullseye
                    if ((Vector3.Distance(Air.PositionV3, TempPos) < 0.4f))
                    {
                        Air.InUse = false;
                        NextTurn(true);
                    }
                }                
                //"body" position 
                else if (Vector3.Distance(HeadPos, Air.PositionV3) < 0.5f)
                {
                    StuckModelModVector = StuckModelModVector + (HeadPos - StuckModelOrigPoint);

                    Matrix StuckMatrix = Matrix.CreateRotationX(((-Air.Rotation + (MathHelper.PiOver2 + MathHelper.Pi)))) * Matrix.CreateTranslation(StuckModelModVector);

                    Air.InUse = false;
                    NextTurn(true);
                }
                //"body" position 
                else if (Vector3.Distance(Neck, Air.PositionV3) < 0.5f)
                {                    
                    StuckModelModVector = StuckModelModVector + (Neck - StuckModelOrigPoint);

                    Matrix StuckMatrix = Matrix.CreateRotationX( ((-Air.Rotation + (MathHelper.PiOver2 + MathHelper.Pi)))) * Matrix.CreateTranslation(StuckModelModVector);

                    Air.InUse = false;
                    NextTurn(true);
                }


            }

        }

        /// <summary>
        /// Poses one archer: picks the clip's bones, overwrites the arm and string bones from the
        /// aim, then computes world matrices for drawing and hit tests.
        /// </summary>
        void UpdateArcher(ref Archer Arch, GameTime gameTime)
        {

            if (Arch.Renderer.IsLoaded)
            {

                // Runs at most once per aim start, before the new pose is written.
                if (Arch.ResetAnimationThing)
                {
                    Arch.ResetAnimationThing = false;
                    Arch.ResetForShooting();
                }

                Arch.Update(gameTime, Camera.Position);
                // inGame copies only the bones in AvatarBonesToAnimate from the standing clip; the
                // other clips overwrite every bone.
                switch (Arch.ActiveAnimation)
                {
                    case RunningAnimation.inGame:
                        foreach (int i in AvatarBonesToAnimate)
                        {
                            Arch.BoneTransforms[i] = Standing.BoneTransforms[i];
                        }
                        break;
                    case RunningAnimation.Celebrate:
                        for (int i = 0; i < Arch.BoneTransforms.Count; ++i)
                        {
                            Arch.BoneTransforms[i] = Celebrate.BoneTransforms[i];
                        }
                        break;
                    case RunningAnimation.die:
                        for (int i = 0; i < Arch.BoneTransforms.Count; ++i)
                        {
                            Arch.BoneTransforms[i] = Die.BoneTransforms[i];
                        }
                        break;
                    case RunningAnimation.sad:
                        for (int i = 0; i < Arch.BoneTransforms.Count; ++i)
                        {
                            Arch.BoneTransforms[i] = Sad.BoneTransforms[i];
                        }
                        break;
                    case RunningAnimation.laugh:
                        for (int i = 0; i < Arch.BoneTransforms.Count; ++i)
                        {
                            Arch.BoneTransforms[i] = Laugh.BoneTransforms[i];
                        }
                        break;



                }
            }

            if (Arch.Renderer.IsLoaded == false)
            {
                isAvatarInitialized = true;
            }
            else
            {
                // update arm and wing bone transformation animation 
                
                RightArmRotation.Y = 1.822f;
                // The arm's Y and Z rotations are fixed; only its X rotation follows the aim.
                RightArmRotation.Z = -5.105f;

                // Only the shooting archer's bone 22 follows ArrowAngle while aiming; player two
                // subtracts the angle because it faces the other way.
                if (FirstPointSelected)
                {
                    if (FirstPlayerTurn)
                    {
                        if (FirstPlayerTurn == Arch.Player1)
                        {
                            RightArmRotation.X = ArrowAngleStart + ArrowAngle;
                            Arch.BoneTransforms[22] = Matrix.CreateRotationY(RightArmRotation.Y) * Matrix.CreateRotationZ(RightArmRotation.Z) * Matrix.CreateRotationX(RightArmRotation.X);
                        }
                    }
                    else
                    {
                        if (FirstPlayerTurn == Arch.Player1)
                        {
                            RightArmRotation.X = ArrowAngleStart2 - ArrowAngle;
                            Arch.BoneTransforms[22] = Matrix.CreateRotationY(RightArmRotation.Y) * Matrix.CreateRotationZ(RightArmRotation.Z) * Matrix.CreateRotationX(RightArmRotation.X);
                            
                        }
                    }
                }
                
                //Update String
                    PullStringOffset.X =  -.2404f *(ArrowPower/350f);
                // The string offset set just above grows with power, -.2404 at 350 and -.1202 at
                // 175; bone 20 receives it every frame, whether or not this archer is aiming.
                Arch.BoneTransforms[20] = Matrix.CreateTranslation(PullStringOffset) * Matrix.CreateRotationY(RightArmRotation.Y) * Matrix.CreateRotationZ(RightArmRotation.Z + MathHelper.Pi) * Matrix.CreateRotationX(RightArmRotation.X + MathHelper.Pi - .25f);
                
                // World matrices come from this archer's own pose, so the arm and string changes
                // reach BoneWorldSpace.
                BowBonesToWorldSpace(Arch.Renderer, Arch.BoneTransforms, Arch.BoneWorldSpace);
            }
        }
        bool ReloadAvatar = false;
        void UpdateAvatars(GameTime gameTime)
        {
            // The view and projection are rebuilt before anything reads them this frame.
            UpdateGameCamera();

            Standing.Update(gameTime.ElapsedGameTime, true);
            Celebrate.Update(gameTime.ElapsedGameTime, true);
            Laugh.Update(gameTime.ElapsedGameTime, true);
            Sad.Update(gameTime.ElapsedGameTime,true);
            // Die plays forward once; on reaching its length it switches to backward playback, and
            // on the first backward frame any archer still in the die clip returns to the in-game
            // pose.
            if (!DieReverse)
            {
                Die.Update(gameTime.ElapsedGameTime,false);
                if (Die.CurrentPosition == Die.Length)
                {
                    DieReverse = true;
                    Die.currentKeyframe -= 10;
                }
            }
            else
            {
                Die.Update(-gameTime.ElapsedGameTime,false);
                if (Archer1.ActiveAnimation == RunningAnimation.die)
                    Archer1.ActiveAnimation = RunningAnimation.inGame;
                if (Archer2.ActiveAnimation == RunningAnimation.die)
                    Archer2.ActiveAnimation = RunningAnimation.inGame;
            }

            // Archers are posed before the hit tests so the tests use this frame's bone positions.
            UpdateArcher(ref Archer1, gameTime);
            UpdateArcher(ref Archer2, gameTime);

            // Archer two is tested first; a hit there clears the arrow, so archer one's test does
            // nothing that frame.
            UpdateCollision(Archer2, Player1Arrow);
            UpdateCollision(Archer1, Player1Arrow);
        }

        void DrawAvatar(ref Archer Arch)
        {


            // The avatar is drawn with a fresh neutral expression, then every arrow stuck to it.
            Arch.Renderer.View = view;
            Arch.Renderer.Projection = projection;
            Arch.Renderer.Draw(Arch.BoneTransforms, new AvatarExpression());

            for(int i = 0; i < Arch.StuckArrowOffsets.Count;++i)
            {
                DrawArrowModel(Arch,i);
            }
        }

        void DrawBubbleAvatar(Archer Arch)
        {
            Arch.BubbleRenderer.View = view;
            Arch.BubbleRenderer.Projection = projection;
            Arch.BubbleRenderer.Draw(Arch.BoneTransforms, new AvatarExpression());
        }

        void UpdateGameCamera()
        {            
            // The camera sits 5 units back on -Z looking at the origin, and the view is tipped
            // about 97 degrees about X so the X/Z plane used by PositionFromVec2 spreads across
            // the screen; 45-degree field of view with clip planes 1 to 1000.
            view = Matrix.CreateRotationY(MathHelper.ToRadians(0)) * Matrix.CreateRotationX(MathHelper.ToRadians(-96.73212f)) * Matrix.CreateLookAt(new Vector3(0, 0, -cameraRadius), new Vector3(0, 0, 0), Vector3.Up);

            float aspectRatio = GraphicsDevice.Viewport.AspectRatio;
            projection = Matrix.CreatePerspectiveFieldOfView(MathHelper.ToRadians(45.0f), aspectRatio, 1.0f, 1000.0f);
        }

        static void UpdateBone(IList<Matrix> transforms, int curBone, int endEffector, Vector3 goal,
    IList<Matrix> worldTransforms, IList<Matrix> localTransforms)
        {
            // One step of cyclic coordinate descent: rotates curBone so the direction toward the
            // end effector, seen in curBone's space, swings onto the direction toward goal.
            Matrix currentTransform = worldTransforms[curBone];

            Vector3 transformedGoal = Vector3.Transform(goal, Matrix.Invert(currentTransform));

            Matrix endTransform = worldTransforms[endEffector];
            Vector3 desiredDir = Matrix.Multiply(endTransform, Matrix.Invert(currentTransform)).Translation;
            desiredDir.Normalize();
            transformedGoal.Normalize();

            Vector3 axis;
            axis = Vector3.Cross(desiredDir, transformedGoal);

            axis = Vector3.TransformNormal(axis, localTransforms[curBone]);
            axis.Normalize();
            // The dot product is clamped because rounding can push it just past plus or minus 1,
            // where Acos returns NaN.
            float cosine = Vector3.Dot(transformedGoal, desiredDir);
            cosine = MathHelper.Clamp(cosine, -1.0f, 1.0f);
            float angle = (float)Math.Acos(cosine);
            angle = MathHelper.WrapAngle(angle);

            Matrix rot = Matrix.CreateFromAxisAngle(axis, angle);
            // The rotation is post-multiplied onto the bone's local transform; world transforms
            // are not updated here.
            transforms[curBone] = transforms[curBone] * rot;
        }

        static void BonesToWorldSpace(AvatarRenderer renderer, AvatarAnimation animation,
    List<Matrix> boneToUpdate)
        {
            IList<Matrix> bindPose = renderer.BindPose;
            IList<Matrix> transforms = animation.BoneTransforms;
            IList<int> parentBones = renderer.ParentBones;

            // Walks bones in index order and combines each animation transform with the bind pose
            // and its parent's world matrix, using renderer.World for the root; this needs every
            // parent index to be lower than its child's, so the parent is done first.
            for (int i = 0; i < AvatarRenderer.BoneCount; ++i)
            {
                Matrix parentTransform = parentBones[i] != -1 ? boneToUpdate[parentBones[i]] : renderer.World;
                boneToUpdate[i] = transforms[i] * bindPose[i] * parentTransform;
            }
        }


        static void BowBonesToWorldSpace(AvatarRenderer renderer, List<Matrix> TransformsToUpdate,
       List<Matrix> boneToUpdate)
        {
            IList<Matrix> bindPose = renderer.BindPose;
            IList<Matrix> transforms = TransformsToUpdate;
            IList<int> parentBones = renderer.ParentBones;



            // Same walk as BonesToWorldSpace but reading an archer's own transforms, so poses
            // written by UpdateArcher reach the world matrices.
            for (int i = 0; i < AvatarRenderer.BoneCount; ++i)
            {
                Matrix parentTransform = parentBones[i] != -1 ? boneToUpdate[parentBones[i]] : renderer.World;
                boneToUpdate[i] = transforms[i] * bindPose[i] * parentTransform;
            }
        }


        List<int> FindInfluencedBones(AvatarBone avatarBone, ReadOnlyCollection<int> parentBones)
        {
            List<int> ret = new List<int>();
            ret.Add((int)avatarBone);

            // Collects a bone and all its descendants in one forward pass, relying on parents
            // preceding children: with bone 5, bone 10 whose parent is 5 and bone 15 whose parent
            // is 10, the result is 5, 10, 15.
            for (int i = ret[0] + 1; i < parentBones.Count; ++i)
            {
                if (ret.Contains(parentBones[i]))
                {
                    ret.Add(i);
                }
            }
            return ret;
        }

        /// <summary>
        /// No root bone
        /// </summary>
        public static void UpdateTransforms(
       List<Matrix> worldTransforms, List<Matrix> localTransforms, Matrix rootWorldTransform, IList<Matrix> bindPose,
       List<Matrix> animationTransforms, IList<int> parentBones)
        {
            // Index 0 takes rootWorldTransform as its parent; every later bone takes its parent's
            // world matrix, computed earlier in the loop.
            localTransforms[0] = animationTransforms[0] * bindPose[0];
            worldTransforms[0] = localTransforms[0] * rootWorldTransform;
            for (int i = 1; i < worldTransforms.Count; ++i)
            {
                Matrix localMatrix = animationTransforms[i] * bindPose[i];
                Matrix parentWorldMatrix = worldTransforms[parentBones[i]];
                localTransforms[i] = localMatrix;
                worldTransforms[i] = localMatrix * parentWorldMatrix;
            }

        }

        #region Bow and Arrows

        void DrawBow(ref Archer Arch, float BaseRotation)
        {
            DrawBow(ref Arch, BowModel, BaseRotation);
            
            // The bow and quiver are drawn whenever the bone matrices are valid; the nocked arrow
            // appears only while aiming.
            if (FirstPointSelected)
            {
                DrawArrowOnBow(ref Arch, BaseRotation);
            }
            DrawQuiver(Arch, QuiverModel, BaseRotation);
        }
        void DrawQuiver(Archer Arch, Model model, float BaseRotation)
        {

            // Rotates, scales to 1% and offsets the quiver in bone 5's space before that bone's
            // world matrix, so it follows the bone.
            Matrix BowMatrix = Matrix.CreateRotationZ(BaseRotation) * Matrix.CreateRotationX(QuiverRotation.X) * Matrix.CreateRotationY(QuiverRotation.Y) * Matrix.CreateRotationZ(QuiverRotation.Z) * Matrix.CreateScale(.01f) * Matrix.CreateTranslation(QuiverOffset);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = BowMatrix * Arch.BoneWorldSpace[5];
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }

        void DrawBow(ref Archer Arch,Model model, float BaseRotation)
        {

            // Same pattern for the bow at 2% scale on bone 49.
            Matrix BowMatrix = Matrix.CreateRotationZ(BaseRotation) * Matrix.CreateRotationX(BowRotation.X) * Matrix.CreateRotationY(BowRotation.Y) * Matrix.CreateRotationZ(BowRotation.Z) * Matrix.CreateScale(.02f) * Matrix.CreateTranslation(BowOffset);

            foreach (ModelMesh mesh in model.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = BowMatrix * Arch.BoneWorldSpace[49];
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }

        void DrawArrowOnBow(ref Archer Arch, float BaseRotation)
        {
            // The nocked arrow moves with the string: X is .2404 - .2368 = .0036 at full power and
            // -.2368 at zero power.
            ArrowPositionOffset.X = -PullStringOffset.X - .2368f;

            Matrix BowMatrix = Matrix.CreateRotationZ(BaseRotation) * Matrix.CreateRotationX(BowRotation.X + MathHelper.Pi) * Matrix.CreateRotationY(BowRotation.Y) * Matrix.CreateRotationZ(BowRotation.Z) * Matrix.CreateTranslation(ArrowInitialOffset) * Matrix.CreateScale(.01f) * Matrix.CreateTranslation(ArrowPositionOffset);
            foreach (ModelMesh mesh in ArrowModel.Meshes)
            {
                foreach (BasicEffect effect in mesh.Effects)
                {
                    effect.EnableDefaultLighting();
                    effect.World = BowMatrix * Arch.BoneWorldSpace[49];
                    effect.View = view;
                    effect.Projection = projection;
                }
                mesh.Draw();
            }
        }

        #endregion


        void LoadArrowTrail()
        {
            ArrowTrailTexture = Content.Load<Texture2D>("Game/ArrowTrail");
            // Fifteen pooled trails: one is dropped per flight frame, each lives 15 updates, and
            // the pool is updated before a new trail is taken in the same frame, so fifteen covers
            // a steady stream.
            for (int i = 0; i < 15; ++i)
            {
                Trails.Add(new ArrowTrail(ArrowTrailTexture));
            }
        }

        void UpdateArrowTrail()
        {
            foreach (ArrowTrail Trail in Trails)
            {
                if (Trail.InUse)
                {
                    Trail.Update(ref Camera.Position);
                }
            }
        }

        void DrawArrowTrail()
        {
            foreach (ArrowTrail Trail in Trails)
            {
                if (Trail.InUse)
                {
                    Trail.Draw(ref spriteBatch);
                }
            }
        }

        void ActivateArrowTrail(ref float Rotation, Vector2 Position)
        {
            // Takes the first free trail; setting i to Count ends the loop after one. When all are
            // busy no streak is dropped that frame.
            for (int i = 0; i < Trails.Count; ++i )
            {
                if (!Trails[i].InUse)
                {
                    Trails[i].Reset(ref Rotation, ref Position);
                    i = Trails.Count;
                }
            }
        }

        void LoadBubble()
        {
            BubbleTexture = Content.Load<Texture2D>("Game/Bubble");
            BubbleOffset = new Vector2(BubbleTexture.Width / 2, BubbleTexture.Height / 2);
        }
        void UpdateBubble(Archer Arch)
        {
            // The rotation comes from the archer-to-arrow direction (clockwise from screen-up,
            // plus a half turn).
            Vector2 NormPos = Vector2.Normalize(Player1Arrow.Position - Arch.DesiredPos);
            BubbleRotation = (float)Math.Atan2(NormPos.X, -NormPos.Y) + MathHelper.Pi;
            // Scale grows with the arrow's distance from the archer: 2000 pixels gives .5, clamped
            // to .1..1; the avatar inside is drawn at half that scale.
            BubbleScale = MathHelper.Clamp(Math.Abs(Vector2.Distance(Player1Arrow.Position, Arch.DesiredPos)) / 4000f,.1f,1f); 

            Arch.UpdateBubble(BubblePosition + AvatarInBubbleOffset * BubbleScale , Camera.Position, BubbleScale/2);
        }
        void UpdateBubble2(Archer Arch)
        {
            Vector2 NormPos = Vector2.Normalize(Player1Arrow.Position - Arch.DesiredPos);
            BubbleRotation2 = (float)Math.Atan2(NormPos.X, -NormPos.Y) + MathHelper.Pi;
            BubbleScale2 = MathHelper.Clamp(Math.Abs(Vector2.Distance(Player1Arrow.Position, Arch.DesiredPos)) / 4000f, .1f, 1f);

            Arch.UpdateBubble(BubblePosition2 + AvatarInBubbleOffset * BubbleScale2, Camera.Position, BubbleScale2/2);
        }
        void DrawBubble()
        {   
            // Bubbles show while the arrow flies and while CameraCount is between 1 and 99 after
            // it lands.
            if(Player1Arrow.InUse || (Camera.CameraCount > 0 && Camera.CameraCount < 100))
            {
                spriteBatch.Draw(BubbleTexture, BubblePosition2, null, Color.White, BubbleRotation2, BubbleOffset, BubbleScale2, SpriteEffects.None, 0);
                spriteBatch.Draw(BubbleTexture, BubblePosition, null, Color.White, BubbleRotation,BubbleOffset,BubbleScale, SpriteEffects.None,0);
            }
        }

        void DrawAvatarInBubble(Archer Arch)
        {   
            DrawBubbleAvatar(Arch);           
        }


        void ResetAI()
        {
            // Starting point for AI aiming: power 125, full random spread, and the next shot set
            // up from scratch.
            AIPower = 125;
            AIFirePower = 125;
            AIDead = false;
            MinX = 100;
            MaxX = 200;
            MinY = 100;
            MaxY = 200;
            DistanceToPlayer = 0;
            DistanceToShot = 0;
            AIFirstRun = true;
            AIRange = new Point(-5, 5);
        }
        void UpdateAI()
        {
            // First frame of an AI turn: resets the archer's pose if it still has rings, sets the
            // anchor at the screen centre and picks the cursor target.
            if (AIFirstRun)
            {
                if (Archer2.GroundDir.Rings > 0)
                {
                    Archer2.ActiveAnimation = RunningAnimation.inGame;
                    Archer2.ResetAnimationThing = true;
                }
                AIFirstRun = false;
                FirstPointSelected = true;
                FirstPointPosition = new Vector2(640, 400) + Camera.Position;

                //Grouped Up way
                DesiredAICursorPosition = new Vector2(640,400) + AIDirection * AIFirePower;

                // The target set just above is the screen centre plus AIDirection times
                // AIFirePower: power 125 gives (765, 525), a pull of about 176.8 pixels that
                // launches up and to the left.
                DesiredAICursorPosition = Vector2.Clamp(DesiredAICursorPosition, Vector2.Zero, new Vector2(1280, 800));
            }
            if (FirstPointSelected)
            {
                // Angle and power are read before the cursor moves this frame, so the shot uses
                // the position reached on the previous frame.
                ArrowAngle = CalculateAngle(FirstPointPosition - (CursorLocation + Camera.Position));
                ArrowPower = Math.Min(350, CalculatePower(FirstPointPosition, CursorLocation + Camera.Position));


                // The cursor closes 10% of the gap per frame; from the centre to a target 176.8
                // pixels away it takes about 49 frames to get within 1 pixel, and then the AI
                // fires.
                if (Vector2.Distance(DesiredAICursorPosition, CursorLocation) > 1.0f)
                {
                    CursorLocation = Vector2.Lerp(CursorLocation, DesiredAICursorPosition,.1f);
                }
                else
                {
                    FireArrow(ArrowAngle, ArrowPower, Archer2);
                    ResetFiringSequence();
                    CursorLocation = DefaultCursorLocation;
                    AIFirstRun = true;
                    AIClearToGO = false;
                }
            }



        }
        void DrawAIStats()
        {
            spriteBatch.DrawString(spriteFont, MinX.ToString() + " MaxX: " + MaxX.ToString(), new Vector2(300,400), Color.Black);
            spriteBatch.DrawString(spriteFont, MinY.ToString() + " MaxY: " + MaxY.ToString(), new Vector2(300,460), Color.Black);
        }
        void CalculateNextAIShot()
        {
            // Rescales the power by how far the miss landed from the AI compared with the player's
            // distance.
            DistanceToPlayer = Math.Abs(Vector2.Distance(Archer2.DesiredPos, Archer1.DesiredPos));
            DistanceToShot = Math.Abs(Vector2.Distance(Archer2.DesiredPos, Player1Arrow.Position));

            float Division = Vector2.Distance(Archer1.DesiredPos, Player1Arrow.Position);

            // Ratio is 1 plus (player distance - shot distance) / player distance: with the player
            // 6000 away, a shot landing 4500 away gives 1.25 (power 125 becomes 156), one landing
            // 7000 away gives about 0.83 (125 becomes 104).
            float DifferenceRatio = 1 + (DistanceToPlayer - DistanceToShot) / DistanceToPlayer;
            AIFirePower *= DifferenceRatio;
            AIFirePower = (int)(AIFirePower);

            //Add Some randomness to the ranges.
            CalculateRandomness();
        }
        /// <summary>
        /// Adds a random amount from AIRange, upper bound excluded, then narrows it: (-5,5) adds -5
        /// to 4, then (-4,4), and so on; from (0,0) Random.Next returns 0, so later shots repeat
        /// exactly.
        /// </summary>
        void CalculateRandomness()
        {
            //Shoot A little farther or less every time
            AIFirePower += RockRand.Next(AIRange.X, AIRange.Y);
            if (AIRange.Y > 0)
            { 
                AIRange.Y--;
                AIRange.X++;
            }
        }

        #region FirstLoadGame

        /// <summary>
        /// Creates Camera and loads the field textures and font used by RenderBackground, so the
        /// intro can draw the scrolling field before the rest has loaded.
        /// </summary>
        void LoadIntro()
        {
            PressStart = Content.Load<Texture2D>("Game/PressStart");
            IntroScreen = Content.Load<Texture2D>("Game/IntroScreen");
            WhiteMask = Content.Load<Texture2D>("Game/WhiteBackground");
            
            SkyTexture = Content.Load<Texture2D>("Game/SkyTexture");
            WallTexture = Content.Load<Texture2D>("Game/BigWall");
            GroundTexture = Content.Load<Texture2D>("Game/screen2");
            Background = Content.Load<Texture2D>("Game/Background");
            MovingClouds = Content.Load<Texture2D>("Game/MovingClouds");
            spriteFont = Content.Load<SpriteFont>("Game/IceAge");
            Camera = new Camera2d(new Vector2(0, 2200) );
        }
        void UpdateIntro()
        {
            MenuPosition += MenuVelocity;
            Camera.Speed = .1f;
            Camera.SetDesiredPosition(MenuPosition);
            Camera.Update();

            if (EverythingLoaded)
            {
                // Enter goes straight to the game, without a transition, with firstPlayerIndex
                // still at its default, One.
                if (CheckInput(Keys.Enter))
                {
                    CurrentGameState = GameState.Game;
                    IntroThread.Kill();
                }

                // The first pad holding Start becomes player one; its signed-in avatar is used
                // when that pad has a signed-in gamer, otherwise a random one.
                for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; ++i)
                {
                    if (GamePad.GetState(i).Buttons.Start == ButtonState.Pressed)
                    {
                        firstPlayerIndex = i;
                        bool playerFound = false;
                        

                        // find signed in player
                        foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
                        {
                            if (signedInGamer.PlayerIndex == firstPlayerIndex)
                            {
                                FirstPlayerAvatar = new AvatarDescription(signedInGamer.Avatar.Description);
                                playerFound = true;
                            }
                        }

                        if (!playerFound)
                        {
                            FirstPlayerAvatar = AvatarDescription.CreateRandom();
                        }
                        CurrentGameState = GameState.Menu;
                        IntroThread.Kill();
                        break;
                    }
                }
            }


        }
        void DrawIntro()
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            {
                if (EverythingLoaded)
                {
                    if (WhiteMaskAlpha > 0)
                    {
                        // The mask fades only once loading is done, reaching 0 after 51 frames.
                        WhiteMaskAlpha -= 5f;
                    }
                    RenderBackground();
                }
                spriteBatch.Draw(IntroScreen, Vector2.Zero, Color.White);
                if (EverythingLoaded)
                {
                    spriteBatch.Draw(PressStart, Vector2.Zero, Color.White);
                }
            }
            spriteBatch.End();

            if (EverythingLoaded)
            {
                DrawForgroundStuff();
            }
        }
        #endregion


        #region Sounds
        /// <summary>
        /// Starts the menu music at volume .7; later changes go through FadeMediaPlayer.
        /// </summary>
        void LoadSounds()
        {
            FireBow = Content.Load<SoundEffect>("Game/FireBow");
            HitGround = Content.Load<SoundEffect>("Game/Ground");
            HitPerson = Content.Load<SoundEffect>("Game/HitPerson");
            BackgroundMusic = Content.Load<Song>("Game/BackgroundMusic");
            MenuMusic = Content.Load<Song>("Game/Menu/Rain");
            MediaPlayer.Play(MenuMusic);
            MediaPlayer.Volume = .7f;
        }

        #endregion
        //Main Menu
        void LoadMainMenu()
        {
            LoadBuyScreen();
            PressStart2p = Content.Load<Texture2D>("Game/Menu/PressStart2p");
            AwesomeMenuBackground = Content.Load<Texture2D>("Game/Menu/MainBackground");
            QuitScreen = Content.Load<Texture2D>("Game/QuitScreen");
            QuitScreenTrial = Content.Load<Texture2D>("Game/QuitScreenTrial");
            MenuArrow2pUnselected = Content.Load<Texture2D>("Game/Menu/MenuArrow2pUnselected");
            MenuArrow2pSelected = Content.Load<Texture2D>("Game/Menu/MenuArrow2pSelected");
            MenuArrow2pUnselectedTrial = Content.Load<Texture2D>("Game/Menu/MenuArrow2pUnselectedTrial");
            MenuArrow2pSelectedTrial = Content.Load<Texture2D>("Game/Menu/MenuArrow2pSelectedTrial");


            // Entry order is fixed: 0 single player, 1 two players (trial art in trial mode), 2
            // credits; the selection switch in UpdateAwesomeMenu uses these indices.
            MenuArrowT.Add(Content.Load<Texture2D>("Game/Menu/MenuArrow1pUnselected"));
            if (Guide.IsTrialMode)
            {
                MenuArrowT.Add(MenuArrow2pUnselectedTrial);
            }
            else
            {
                MenuArrowT.Add(MenuArrow2pUnselected);
            }
            
            MenuArrowT.Add(Content.Load<Texture2D>("Game/Menu/MenuArrowCreditsUnselected"));
            MenuArrowSelected.Add(Content.Load<Texture2D>("Game/Menu/MenuArrow1pSelected"));
            if (Guide.IsTrialMode)
            {
                MenuArrowSelected.Add(MenuArrow2pSelectedTrial); 
            }
            else
            {
                MenuArrowSelected.Add(MenuArrow2pSelected);
            }
            MenuArrowSelected.Add(Content.Load<Texture2D>("Game/Menu/MenuArrowCreditsSelected"));
            for (int i = 0; i < 3; ++i)
            { 
                // Entries are centred horizontally, 125 pixels apart starting at Y 350.
                MenuArrows.Add(new MenuArrow(MenuArrowT[i], MenuArrowSelected[i], new Vector2(1280 / 2, 350 + 125 * (i))));
            }
            NeedToSwitchedFromTrial = false;
            LoadSounds();
        }

        void ResetMenuArrows()
        {
            for (int i = 0; i < 3; ++i)
            { 
                // Returns the entries to the screen centre after the slide-out, 200 pixels apart
                // from Y 200; only X matters right away, since each entry's update eases its Y
                // back to its initial height.
                MenuArrows[i].Position = new Vector2(1280 / 2, 200 + 200 * (i));
            }
        }

        void UpdateAwesomeMenu()
        {
            // Trial state is checked every frame so the second entry's art can switch once trial
            // mode ends.
            if (Guide.IsTrialMode)
            {
                NeedToSwitchedFromTrial = true;
            }
            else
            {
                if (NeedToSwitchedFromTrial)
                {
                    MenuArrows[1].TextureSelected = MenuArrow2pSelected;
                    MenuArrows[1].Texture = MenuArrow2pUnselected;
                    NeedToSwitchedFromTrial = false;
                }
            }


            // Keeps the field scrolling behind the menu, as on the intro.
            MenuPosition += MenuVelocity;
            Camera.Speed = .1f;
            Camera.SetDesiredPosition(MenuPosition);
            Camera.Update();

            if (CurrentGameState == GameState.Menu)
            {
                if (CreditScreenAlpha > 0)
                {
                    CreditScreenAlpha -= 5;
                }
            }
            
            for (int i = 0; i < MenuArrows.Count; ++i)
            {
                MenuArrows[i].Update(ref RockRand, MenuSelectedArrowIndex == i);
            }
            if (!TransitioningToGame)
            {
                //Buy Game


                if (Guide.IsTrialMode)
                {
                    // In trial mode X on player one's pad, or the first other pad found holding X,
                    // opens the marketplace.
                    if (CheckInput(Buttons.X))
                    {
                        ActivateBuyScreen(firstPlayerIndex);
                    }
                    else //Check other players for Buy
                    {
                        for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; ++i)
                        {
                            if (GamePad.GetState(i).Buttons.X == ButtonState.Pressed)
                            {
                                if (i != firstPlayerIndex)
                                {
                                    ActivateBuyScreen(i);
                                }
                                break;
                            }
                        }

                    }
                }
                if (!ExitMode)
                {
                    if (CheckInput(Buttons.DPadUp) || CheckInput(Buttons.LeftThumbstickUp) || CheckInput(Buttons.RightThumbstickUp) || CheckInput(Keys.Up))
                    {
                        // Up and down wrap around the three entries: up from 0 goes to 2, down
                        // from 2 goes to 0.
                        if (MenuSelectedArrowIndex > 0)
                            MenuSelectedArrowIndex--;
                        else
                            MenuSelectedArrowIndex = 2;
                    }
                    if (CheckInput(Buttons.DPadDown) || CheckInput(Buttons.LeftThumbstickDown) || CheckInput(Buttons.RightThumbstickDown) || CheckInput(Keys.Down))
                    {
                        if (MenuSelectedArrowIndex < 2)
                            MenuSelectedArrowIndex++;
                        else
                            MenuSelectedArrowIndex = 0;
                    }

                    // Back opens the quit confirmation.
                    if (CheckInput(Buttons.Back))
                    {
                        ExitMode = true;
                    }
                    // A or Enter activates the entry: 0 starts a one-player match, 1 toggles
                    // waiting for a second pad, 2 opens the credits.
                    if (CheckInput(Buttons.A) || CheckInput(Keys.Enter))
                    {
                        HitPerson.Play(.5f, 0, 0);
                        switch (MenuSelectedArrowIndex)
                        {
                            case 0:
                                TwoPlayer = false;
                                ChangeToGameMode();
                                break;
                            case 1:
                                    find2Player = !find2Player;
                                break;
                            case 2:
                                CurrentGameState = GameState.Credits;
                                break;
                        }
                    }
                    if (find2Player)
                    {
                        // Pads One to Four are scanned and the first pressing Start, or pad One
                        // whenever Enter is held, ends the scan; only a pad other than player
                        // one's joins as player two and starts the match.
                        foreach (PlayerIndex i in (PlayerIndex[])Enum.GetValues(typeof(PlayerIndex)))
                        {
                            if (GamePad.GetState(i).Buttons.Start == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Enter))
                            {
                                if (i != firstPlayerIndex)
                                {
                                    MultiPlayer = true;
                                    secondPlayerIndex = i;
                                    bool playerFound = false;


                                    // find signed in player
                                    foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
                                    {
                                        if (signedInGamer.PlayerIndex == secondPlayerIndex)
                                        {
                                            SecondPlayerAvatar = new AvatarDescription(signedInGamer.Avatar.Description);
                                            playerFound = true;
                                        }
                                    }

                                    if (!playerFound)
                                    {
                                        SecondPlayerAvatar = AvatarDescription.CreateRandom();
                                    }
                                    TwoPlayer = true;
                                    ChangeToGameMode();
                                    find2Player = false;
                                }
                                break;
                            }
                        }
                    }

                }
                else
                {
                    //Quit Game
                    if (CheckInput(Buttons.A) || CheckInput(Keys.Enter) )
                    {
                        // A or Enter on the quit confirmation exits the game; B or the B key backs
                        // out.
                        Quit();
                    }
                    //No
                    if (CheckInput(Buttons.B) || CheckInput(Keys.B))
                    {
                        ExitMode = false;
                    }

                }
            }
            else
            { 
                // While the entries slide away, menu input is ignored.
                UpdateMenuToGameTransition();
            }
        }

        /// <summary>
        /// Builds the match, then shifts the menu camera back by whole tile widths toward archer
        /// two's target; the tiles repeat every 1300 pixels, so the view looks the same. A distance
        /// of 10000 gives 7 tiles, a shift of -9100.
        /// </summary>
        void ChangeToGameMode()
        {
            ResetNewGame();
            float distThing = Vector2.Distance(Archer2.GroundDir.Position, MenuPosition);
            float Xchange = -((int)(distThing / ScreenTileSize.X) * ScreenTileSize.X);
            MenuPosition.X += Xchange;
            Camera.Position.X += Xchange;            
            TransitioningToGame = true;
        }
        private void UpdateMenuToGameTransition()
        {
            // Unselected entries slide left and the chosen one right, 20 pixels per frame; from X
            // 640 it passes 2560 on the 97th frame, and the game state starts with the background
            // music fading in.
            for (int i = 0; i < MenuArrows.Count; ++i)
            { 
                if (MenuSelectedArrowIndex != i)
                {
                    MenuArrows[i].Position.X -= 20;
                }
                else
                {
                    MenuArrows[i].Position.X += 20;
                    if(MenuArrows[i].Position.X > 1280 * 2)
                    {
                        CurrentGameState = GameState.Game;
                        FadeMediaPlayer(BackgroundMusic);
                        TransitioningToGame = false;
                        ResetMenuArrows();                        
                    }
                }
            }
        }

        void DrawAwesomeMenu()
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            {
                RenderBackground();
                spriteBatch.Draw(AwesomeMenuBackground,Vector2.Zero, Color.White);
                for (int i = 0; i < MenuArrows.Count; ++i)
                {
                    MenuArrows[i].Draw(ref spriteBatch, MenuSelectedArrowIndex == i);
                }
                if (ExitMode)
                {
                    if (Guide.IsTrialMode)
                    {
                        spriteBatch.Draw(QuitScreenTrial, Vector2.Zero, Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(QuitScreen, Vector2.Zero, Color.White);
                    }
                }
                DrawBuyScreen();

                // The intro image fades over the menu; the check stops at 5 so the byte cannot
                // wrap.
                if (IntroAlpha > 5)
                {
                    IntroAlpha -= 5;
                }
                // Drawn every frame at the current fade level, together with the credits image at
                // CreditScreenAlpha.
                spriteBatch.Draw(IntroScreen, Vector2.Zero, new Color(Color.White, IntroAlpha));

                spriteBatch.Draw(CreditsScreen, Vector2.Zero, new Color(Color.White, CreditScreenAlpha));

                if (find2Player)
                {
                    spriteBatch.Draw(PressStart2p, Vector2.Zero, Color.White);
                }
            }
            spriteBatch.End();
            DrawForgroundStuff();

        }

        bool MediaPlayerFading = false;
        bool SongChanged = false;

        /// <summary>
        /// Starts a crossfade: UpdateMediaPlayer lowers the volume, switches songs and raises it
        /// again.
        /// </summary>
        private void FadeMediaPlayer(Song nextSong)
        {
            NextSongToPlay = nextSong;
            MediaPlayerFading = true;
            SongChanged = false;
        }
        private void UpdateMediaPlayer()
        {
            if (MediaPlayerFading)
            {
                if (!SongChanged)
                {
                    // The volume drops .005 per frame until it is under .01, then the next song
                    // starts and the volume climbs .005 per frame until above .75; from .7 that is
                    // about 138 frames down and 150 up.
                    MediaPlayer.Volume -= .005f;
                    if (MediaPlayer.Volume < 0.01f)
                    {
                        MediaPlayer.Stop();
                        MediaPlayer.Play(NextSongToPlay);
                        SongChanged = true;
                    }
                }
                else
                {
                    MediaPlayer.Volume += .005f;
                    if (MediaPlayer.Volume > .75f)
                    {
                        MediaPlayerFading = false;
                    }
                }
            }
        }
        //Main Menu
        void LoadMenu()
        {
            
        }

        /// <summary>
        /// List-style menu: MainMenuFirstRun clears ExitMode once when entered. Entries 0 and 2
        /// start transitions, 1 waits for a second pad and 3 opens the quit confirmation.
        /// </summary>
        void UpdateMenu(GameTime gameTime)
        {
            if (MainMenuFirstRun)
            {
                ExitMode = false;
                MainMenuFirstRun = false;
            }
            if (!ExitMode)
            {
                
                //Menu Up and Down
                if (CheckInput(Buttons.DPadUp) || CheckInput(Buttons.LeftThumbstickUp) || CheckInput(Buttons.RightThumbstickUp) || CheckInput(Keys.Up))
                {
                    // Up wraps from the first entry to the last and down from the last to the
                    // first, whatever the number of options.
                    MainMenuSelectedIndex = MainMenuSelectedIndex == 0 ? MainMenuOptions.Count - 1 : MainMenuSelectedIndex - 1;
                    MenuClick.Play();
                }
                if (CheckInput(Buttons.DPadDown) || CheckInput(Buttons.LeftThumbstickDown) || CheckInput(Buttons.RightThumbstickDown) || CheckInput(Keys.Down))
                {
                    MenuClick.Play();
                    MainMenuSelectedIndex = MainMenuSelectedIndex == MainMenuOptions.Count - 1 ? 0 : MainMenuSelectedIndex + 1;
                }

                //EnterGameState
                if (CheckInput(Buttons.A) || CheckInput(Keys.Enter))
                {
                    MenuSelect.Play();
                    switch (MainMenuSelectedIndex)
                    {
                        case 0:
                            MultiPlayer = false;
                            ActivateTransition(GameState.AngerMeter);
                            break;
                        case 1:
                            find2Player = !find2Player;
                            break;
                        case 2:
                            ActivateTransition(GameState.Credits);
                            break;
                        case 3:
                            ExitMode = true;
                            break;
                    }
                }
                if (find2Player)
                {
                    // Same second-pad scan as the arrow menu, but it starts a transition instead
                    // of a match directly.
                    foreach(PlayerIndex i in (PlayerIndex[])Enum.GetValues(typeof(PlayerIndex)))
                    {
                        if (GamePad.GetState(i).Buttons.Start == ButtonState.Pressed || Keyboard.GetState().IsKeyDown(Keys.Enter))
                        {
                            if (i != firstPlayerIndex)
                            {
                                MultiPlayer = true;
                                secondPlayerIndex = i;

                                ActivateTransition(GameState.AngerMeter);
                                find2Player = false;

                            }
                            break;
                        }
                    }
                }

            }
            else
            {
                //Buy Game


                if (Guide.IsTrialMode)
                {
                    // While the quit confirmation shows in trial mode, X opens the marketplace.
                    if (CheckInput(Buttons.X))
                    {
                        ActivateBuyScreen(firstPlayerIndex);
                    }
                }
                //Quit Game
                if (CheckInput(Buttons.A) || CheckInput(Keys.Enter))
                {
                    Quit();
                }
                
                //No
                if (CheckInput(Buttons.B) || CheckInput(Keys.B))
                {
                    ExitMode = false;
                }

            }

        }

        private void DrawMenu()
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);
            
            {
                //Draw Background
                spriteBatch.Draw(MenuBackground, Vector2.Zero, Color.White);
                for (int i = 0; i < MainMenuOptions.Count; ++i)
                {
                    float scale = 0.8f;
                    Color ColorColor;
                    if (i == MainMenuSelectedIndex)
                    {
                        ColorColor = MainMenuSelectedColor;
                        scale = 1.25f;
                    }
                    else
                        ColorColor = MainMenuColor;
                    // Each option is drawn twice, a black copy one pixel down and right and then
                    // the coloured text, for a drop shadow; the selection is drawn larger.
                    spriteBatch.DrawString(spriteFont, MainMenuOptions[i].Text, MainMenuOptions[i].Position + Vector2.One, Color.Black, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                    spriteBatch.DrawString(spriteFont, MainMenuOptions[i].Text, MainMenuOptions[i].Position, ColorColor, 0, Vector2.Zero, scale, SpriteEffects.None, 0);
                }

                if (ExitMode)
                {
                    if (Guide.IsTrialMode)
                    {
                        spriteBatch.Draw(QuitScreenTrial, Vector2.Zero, Color.White);
                    }
                    else
                    {
                        spriteBatch.Draw(QuitScreen, Vector2.Zero, Color.White);
                    }
                }

                DrawBuyScreen();
            }
            spriteBatch.End();          
        }

        /// <summary>
        /// Stops the loading thread before exiting so no queued loading is still running.
        /// </summary>
        void Quit()
        {
            IntroThread.KillImmediately();
            Exit();
        }

        #region BUYGAME

            void LoadBuyScreen()
            {
                SignInNotification = Content.Load<Texture2D>("Game/Menu/Signin");
            }
            void DrawBuyScreen()
            {
                if (DisplaySignInNotification)
                {
                    // Each notification stays up while the count is positive and then resets it to
                    // 120, so every one shows for about two seconds at 60 frames per second.
                    signInCount--;
                    if (signInCount > 0)
                    {

                        spriteBatch.Draw(SignInNotification, new Vector2(640 - SignInNotification.Width / 2, 400 - SignInNotification.Height / 2), Color.White);
                    }
                    else
                    {
                        DisplaySignInNotification = false;
                        signInCount = 120;
                    }
                }
            }

            /// <summary>
            /// Opens the marketplace only when the given pad has a gamer signed in to Live and the
            /// Guide is closed; otherwise it shows the sign-in notification and a sign-in prompt.
            /// </summary>
            public void ActivateBuyScreen(PlayerIndex player)
            {
                bool playerFound = false;
                for (int i = 0; i < Gamer.SignedInGamers.Count; i++)
                {
                    if (Gamer.SignedInGamers[i].PlayerIndex == player)
                    {
                        if (Gamer.SignedInGamers[i].IsSignedInToLive)
                        {
                            playerFound = true;
                        }
                    }
                }
                if (playerFound)
                {
                    if (!Guide.IsVisible)
                    {
                        Guide.ShowMarketplace(player);
                    }
                }
                else
                {
                    //Activate Icon (well draw an icon)
                    DisplaySignInNotification = true;
                    //Make SwitchProfile Screen
                    MakeSwitchProfile();
                }
            }

            public void MakeSwitchProfile()
            {
                try  
                {  
                    if (!Guide.IsVisible)  
                    {
                        // One sign-in pane restricted to online profiles; any exception from the
                        // Guide is swallowed so the frame continues.
                        Guide.ShowSignIn(1, true);
                    }
                } 
                catch 
                {
                }
            }
        

        #endregion

        void LoadCredits()
        { 
            velleVexScreen = new VelleVexScreen();
            velleVexScreen.LoadContent(Content);
            CreditsScreen = Content.Load<Texture2D>("Game/CreditsScreen");
        }
        /// <summary>
        /// B, Back or Enter returns to the menu straight away, without a transition.
        /// </summary>
        void UpdateCredits(GameTime gameTime)
        {
            velleVexScreen.Update(gameTime);
            if ((CheckInput(Buttons.B) || CheckInput(Buttons.Back)) || CheckInput(Keys.Enter))
            {
                CurrentGameState = GameState.Menu;
            }
        }
        void DrawCredits(GameTime gameTime)
        {
            velleVexScreen.Draw(gameTime, ref spriteBatch);
        }


        Texture2D SkyTexture,GroundTexture;

        void LoadTransition()
        {
            TransitionTexture = Content.Load<Texture2D>("Game/TransitionTexture");
        }
        /// <summary>
        /// Restarts the sweep from off-screen left; UpdateTransition performs the state change
        /// midway.
        /// </summary>
        void ActivateTransition(GameState NextState)
        {
            TransitionActive = true;
            TransitionNextState = NextState;
            TransitionX = -1280;
        }

        byte CreditScreenAlpha = 0;


        void UpdateTransition(GameTime gameTime)
        {
            TransitionX += 10;
            // X reaches exactly 0 after 128 steps of 10, because 1280 is a multiple of 10; a step
            // that does not divide 1280 would skip the swap. The transition ends after 257 steps,
            // when X passes 1280.
            if (TransitionX == 0)
            {
                switch (CurrentGameState)
                {
                    case GameState.Menu:
                        MainMenuFirstRun = true;
                        break;
                }
                CurrentGameState = TransitionNextState;
                switch (CurrentGameState)
                {
                    case GameState.Game:
                        PlayGameFirstRun = true;
                        StartNewGame(gameTime);
                        break;
                }
            }
            if (TransitionX > 1280)
            {
                TransitionActive = false;
            }
        }

        /// <summary>
        /// The sweep is drawn over whatever state was drawn this frame.
        /// </summary>
        void DrawTransition()
        {
            spriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.SaveState);            
            {
                spriteBatch.Draw(TransitionTexture, new Vector2(TransitionX, 0), Color.White);
            }
            spriteBatch.End();
        }


        #region TellAFriend
        bool TellingAFriend = false;
        void TellAFriend()
        {
            // While the compose message stays open for more than 400 frames, player one gains two
            // arrows, up to ten times per session, and an out-of-arrows screen closes; closing the
            // message earlier ends the attempt with no reward.
            if (TellingAFriend)
            {
                if (Guide.IsVisible)
                {
                    TellAFriendCount++;
                    if (TellAFriendCount > 400)
                    {
                        TellingAFriend = false;
                        if (friendsTold < 10)
                        {
                            friendsTold++;
                            Archer1.NumArrows++;
                            Archer1.NumArrows++;
                            if (currentPauseState == PauseState.HowToPlay)
                            {
                                Paused = false;
                            
                            }
                        }
                    }
                }
                else
                {
                    TellingAFriend = false;
                }
            }
            // Y on any pad opens the compose message for that pad if it has a gamer signed in to
            // Live; otherwise the sign-in notification shows. Exceptions from the Guide are
            // swallowed.
            foreach (PlayerIndex item in (PlayerIndex[])Enum.GetValues(typeof(PlayerIndex)))
            {
                if (GamePad.GetState(item).Buttons.Y == ButtonState.Pressed)
                {
                    try
                    {
                        
                        bool playerFound = false;
                        
                        for (int i =0; i < Gamer.SignedInGamers.Count; i++)
                        {
                            if (Gamer.SignedInGamers[i].PlayerIndex == item)
                            {
                                if (Gamer.SignedInGamers[i].IsSignedInToLive)
                                {
                                    playerFound = true;
                                }
                            }
                        }
                        if (playerFound)
                        {   if (!Guide.IsVisible)
                            {
                                String text = "Check Out Avatar Bowman On XBLIG";
                                Guide.ShowComposeMessage(item, text, null);
                                TellingAFriend = true;
                                TellAFriendCount = 0;
                                
                            }
                        }
                        else
                        {
                            DisplaySignInNotification = true;
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }
        #endregion

        /// <summary>
        /// Counts are compared only while the Guide is open; otherwise the stored count just
        /// follows the current one, so sign-in changes made outside the Guide do not reload
        /// avatars.
        /// </summary>
        private void DetermineIfSomeoneSignedOut()
        {
            if (Guide.IsVisible)
            {
                if (NumSignedInGamers != Gamer.SignedInGamers.Count)
                {
                    ReloadAvatar = true;
                    NumSignedInGamers = Gamer.SignedInGamers.Count;
                }
            }
            else
            {
                NumSignedInGamers = Gamer.SignedInGamers.Count;
            }
            if (ReloadAvatar)
            {
                ReloadAvatarFunction();
                ReloadAvatar = false;
            }
        }

        bool Change1pAvatar = false;
        bool Change2pAvatar = false;
        /// <summary>
        /// Recreates each player's renderer from the signed-in gamer now on that pad, or from a new
        /// random description when nobody is signed in there; player two is reloaded only in
        /// two-player matches.
        /// </summary>
        private void ReloadAvatarFunction()
        {
            Change1pAvatar = true;
            Change2pAvatar = true;

            // find signed in player
            foreach (SignedInGamer signedInGamer in Gamer.SignedInGamers)
            {
                if (signedInGamer.PlayerIndex == firstPlayerIndex)
                {
                    FirstPlayerAvatar = new AvatarDescription(signedInGamer.Avatar.Description);
                    Archer1.Renderer.Dispose();
                    Archer1.Renderer = new AvatarRenderer(FirstPlayerAvatar);
                    Change1pAvatar = false;
                }
                if (TwoPlayer)
                {
                    if (signedInGamer.PlayerIndex == secondPlayerIndex)
                    {
                        SecondPlayerAvatar = new AvatarDescription(signedInGamer.Avatar.Description);
                        Archer2.Renderer.Dispose();
                        Archer2.Renderer = new AvatarRenderer(SecondPlayerAvatar);
                        Change2pAvatar = false;
                    }
                }
            }

            if (Change1pAvatar)
            {
                FirstPlayerAvatar = AvatarDescription.CreateRandom();
                Archer1.Renderer.Dispose();
                Archer1.Renderer = new AvatarRenderer(FirstPlayerAvatar,true);
            }
            if (TwoPlayer && Change2pAvatar)
            {
                SecondPlayerAvatar = AvatarDescription.CreateRandom();
                Archer2.Renderer.Dispose();
                Archer2.Renderer = new AvatarRenderer(SecondPlayerAvatar,true);
            }
        }

        protected override void Draw(GameTime gameTime)
        {
            // Clears with the colour UpdateColor maintains before the current state draws.
            GraphicsDevice.Clear(VariableColor);
            switch (CurrentGameState)
            {
                case GameState.Intro:
                    DrawIntro();
                    break;
                case GameState.Menu:
                    DrawAwesomeMenu();
                    break;
                case GameState.Credits:
                    DrawCredits(gameTime);
                    break;
                case GameState.Game:
                    DrawActualGame(gameTime);
                    break;
            }
            if (TransitionActive)
            {
                DrawTransition();
            }
            base.Draw(gameTime);
        }
        #region Main

        /// <summary>
        /// Entry point: runs the game loop and disposes the game when it exits.
        /// </summary>
        static void Main(string[] args)
        {
            using (CustomAvatarAnimationSampleGame game = new CustomAvatarAnimationSampleGame())
            {
                game.Run();
            }
        }
        #endregion
    }
}
