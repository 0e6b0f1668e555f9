/*
 * Checks the numbers behind the arrow, camera, ground rings, AI aim and credits carousel by
 * building each object directly and stepping it, mostly through GameDriver.Call and GameDriver.Get
 * by member name. Nested finds a type declared inside CustomAvatarAnimationSampleGame, public or
 * not, and constructs it with the given arguments.
 */
using System;
using System.Collections;
using CustomAvatarAnimationSample;
using Microsoft.Xna.Framework;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The rules the jobs rest on, through the game's own classes.
    /// </summary>
    public class RulesTests
    {
        static object Nested(string name, params object[] args)
        {
            Type type = typeof(CustomAvatarAnimationSampleGame).GetNestedType(name, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public);
            return Activator.CreateInstance(type, args);
        }

        [Fact]
        public void AnArrowLeavesAtAFifthOfItsPowerThenTakesGravityAndThenDrag()
        {
            // Fired at rotation 0 with power 175, the first Update moves the arrow 175 / 5 = 35
            // along X only; the second adds 0.45 gravity to Y and scales the velocity by 0.999
            // before moving, giving X 135 + 35 × 0.999 and Y 200 + 0.45 × 0.999.
            object arrow = Nested("Arrow", new Vector2(100, 200), 0f, 175f);
            GameDriver.Call(arrow, "Fire");

            GameDriver.Call(arrow, "Update");
            Assert.Equal(new Vector2(135, 200), GameDriver.Get(arrow, "Position"));
            GameDriver.Call(arrow, "Update");
            Vector2 position = (Vector2)GameDriver.Get(arrow, "Position");
            Assert.Equal(135 + 35 * 0.999f, position.X, 3);
            Assert.Equal(200 + 0.45f * 0.999f, position.Y, 3);
            Assert.True((float)GameDriver.Get(arrow, "Rotation") > MathHelper.PiOver2);
        }

        [Fact]
        public void TheCameraCentresOnAPointStopsAt3200AndSettlesWithin15()
        {
            object camera = Nested("Camera2d", Vector2.Zero);
            // Asked to centre on (2000, 4000) at speed 0.5, the desired position is held to (1360,
            // 3200) and the first Update reaches (680, 1800); six more Updates leave it moving and
            // the seventh reports it stationary.
            GameDriver.Call(camera, "SetDesiredPosition", new Vector2(2000, 4000));
            GameDriver.Call(camera, "UpdateCameraSpeed", 0.5f);

            GameDriver.Call(camera, "Update");
            Assert.Equal(new Vector2(680, 1800), GameDriver.Get(camera, "Position"));
            Assert.Equal(new Vector2(1360, 3200), GameDriver.Get(camera, "DesiredPosition"));
            for (int i = 0; i < 6; ++i)
            {
                GameDriver.Call(camera, "Update");
            }
            Assert.False((bool)GameDriver.Call(camera, "Stationary"));
            GameDriver.Call(camera, "Update");
            Assert.True((bool)GameDriver.Call(camera, "Stationary"));
        }

        [Fact]
        public void AHitRingBlinksEveryElevenFramesAndGoesAfter99()
        {
            CustomAvatarAnimationSampleGame.Ground ground = new CustomAvatarAnimationSampleGame.Ground(Vector2.Zero);
            // With BlinkCount at 100 the rings stay hidden for eleven Updates and show on the
            // twelfth; after 99 Updates Rings is 2, and the hundredth leaves it at 2 with rings
            // showing.
            ground.BlinkCount = 100;

            ground.Update();
            Assert.False(ground.ShowRings);
            for (int i = 0; i < 10; ++i)
            {
                ground.Update();
            }
            Assert.False(ground.ShowRings);
            ground.Update();
            Assert.True(ground.ShowRings);

            for (int i = 12; i < 99; ++i)
            {
                ground.Update();
            }
            Assert.Equal(2, ground.Rings);
            ground.Update();
            Assert.Equal(2, ground.Rings);
            Assert.True(ground.ShowRings);
        }

        [Fact]
        public void TheAIsWobbleNarrowsByOneEachShotDownToNothing()
        {
            GameDriver play = new GameDriver();
            // From a range of -2 to 2, two calls narrow it by one at each end to (0, 0) and leave
            // power between 97 and 102; a third call at (0, 0) changes neither.
            play["AIRange"] = new Point(-2, 2);
            play["AIFirePower"] = 100f;

            GameDriver.Call(play.Game, "CalculateRandomness");
            GameDriver.Call(play.Game, "CalculateRandomness");
            Assert.Equal(new Point(0, 0), play["AIRange"]);
            float power = (float)play["AIFirePower"];
            Assert.InRange(power, 97, 102);

            GameDriver.Call(play.Game, "CalculateRandomness");
            Assert.Equal(new Point(0, 0), play["AIRange"]);
            Assert.Equal(power, play["AIFirePower"]);
        }

        [Fact]
        public void TheCarouselStacksBoxesAwayFromTheSelectionFadingToNothingAndTurnsScreenshotsEvery161Frames()
        {
            GameDriver play = new GameDriver();
            object manager = new Avatar_Jetpack.GameScreens.MenuScreens.BoxArtManager(play.Game.Content);
            IList boxes = (IList)GameDriver.Get(manager, "Boxes");
            for (int i = 0; i < 5; ++i)
            {
                GameDriver.Call(manager, "PreviousBox");
            }

            // After five PreviousBox calls the test takes boxes[0] as the selection, at (131, 224)
            // and full scale; its neighbour sits at (91, 164), and alpha drops 30 per box away:
            // 225, then 15 at eight, and 0 at ten rather than negative.
            GameDriver.Call(manager, "SetBoxes");
            Avatar_Jetpack.GameScreens.MenuScreens.BoxArtObject selected = (Avatar_Jetpack.GameScreens.MenuScreens.BoxArtObject)boxes[0];
            Avatar_Jetpack.GameScreens.MenuScreens.BoxArtObject next = (Avatar_Jetpack.GameScreens.MenuScreens.BoxArtObject)boxes[1];
            Assert.Equal(new Vector2(131, 224), selected.DesiredPosition);
            Assert.Equal(1f, selected.DesiredScale);
            Assert.Equal(new Vector2(91, 164), next.DesiredPosition);
            Assert.Equal(225, next.DesiredColor.A);
            Assert.Equal(15, ((Avatar_Jetpack.GameScreens.MenuScreens.BoxArtObject)boxes[8]).DesiredColor.A);
            Assert.Equal(0, ((Avatar_Jetpack.GameScreens.MenuScreens.BoxArtObject)boxes[10]).DesiredColor.A);

            // Counting the first call, 160 SetBoxes calls keep screenshot 0 and the 161st turns to
            // 1.
            for (int i = 1; i < 160; ++i)
            {
                GameDriver.Call(manager, "SetBoxes");
            }
            Assert.Equal(0, selected.screenShotIndex);
            GameDriver.Call(manager, "SetBoxes");
            Assert.Equal(1, selected.screenShotIndex);
        }
    }
}
