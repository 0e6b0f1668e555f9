/*
 * Tests of whole matches, against the AI or a second pad, played through GameDriver with real
 * button presses and frame ticks. Each test starts a fresh game from the intro. The small helpers
 * read an archer's ground ring display and animation by reflection. WinAgainstTheAI, fed an aim
 * from GameDriver.AimToHit, drives the shared win path used by two tests.
 */
using System;
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Tests
{
    public class MatchTests
    {
        /// <summary>
        /// Screen Y grows downwards, so a negative angle aims up. Aim puts the cursor at the centre
        /// minus (cos, sin) times power: for power 300 that is (640 - 212.1, 400 + 212.1), down and
        /// left of the anchor, like a drawn bow.
        /// </summary>
        const float UpRight = -MathHelper.Pi / 4;

        static object Ground(object archer) { return GameDriver.Get(archer, "GroundDir"); }
        static int Rings(object archer) { return (int)GameDriver.Get(Ground(archer), "Rings"); }
        static string Animation(object archer) { return GameDriver.Get(archer, "ActiveAnimation").ToString(); }

        [Fact]
        public void PlayerOneAimsFiresAndLandsThenTheAIShootsAndRescalesItsPower()
        {
            GameDriver play = new GameDriver();
            play.ToMatch();

            play.Press(Buttons.A);
            Assert.True((bool)play["FirstPointSelected"]);
            play.Aim(PlayerIndex.One, UpRight, 300);
            Assert.Equal(UpRight, (float)play["ArrowAngle"], 2);
            Assert.Equal(300, (float)play["ArrowPower"], 0);
            // A pull of 420 is held to a power of 350, the same ceiling AimToHit searches up to.
            play.Aim(PlayerIndex.One, UpRight, 420);
            Assert.Equal(350f, play["ArrowPower"]);

            play.Press(Buttons.A);
            Assert.True(play.ArrowFlying);
            Vector2 launch = (Vector2)GameDriver.Get(play.Arrow, "Position");
            play.Frames(20);
            Vector2 position = (Vector2)GameDriver.Get(play.Arrow, "Position");
            // After 20 frames the arrow is over 500 to the right and higher than its launch point.
            Assert.True(position.X > launch.X + 500 && position.Y < launch.Y);
            // The camera follows the arrow, offset by half the screen (640, 400) so that the arrow
            // sits at its centre.
            Assert.Equal(position - new Vector2(640, 400), GameDriver.Get(play["Camera"], "DesiredPosition"));

            Assert.True(play.Until(() => !play.ArrowFlying, 1000));
            Vector2 landed = (Vector2)((IList)play["ArrowsInGroundv2"])[0];
            // A landed arrow lies below row 3850, the ground row that AimToHit also uses.
            Assert.True(landed.Y > 3850);
            Assert.False((bool)play["FirstPlayerTurn"]);
            Assert.Equal(4, GameDriver.Get(play.Archer1, "NumArrows"));

            // The AI takes its turn before player one's next turn comes, adding the second ground
            // arrow.
            Assert.True(play.Until(() => (bool)play["FirstPlayerTurn"], 2000));
            Assert.Equal(2, ((IList)play["ArrowsInGroundv2"]).Count);
            Assert.Equal(4, GameDriver.Get(play.Archer2, "NumArrows"));
            float toPlayer = (float)play["DistanceToPlayer"];
            float toShot = (float)play["DistanceToShot"];
            // The AI power is 125 scaled by how far the last shot fell short; for 2000 to the
            // player and 1500 to the shot, 125 × 1.25 = 156.25, cut to 156, so 151 to 160 passes.
            float rescaled = (int)(125 * (1 + (toPlayer - toShot) / toPlayer));
            Assert.InRange((float)play["AIFirePower"], rescaled - 5, rescaled + 4);
            Assert.Equal(new Point(-4, 4), play["AIRange"]);
        }

        [Fact]
        public void AHitFaintsTheTargetBlinksItAndTakesARingThenTheLastRingWinsAndAGoesToTheMenu()
        {
            GameDriver play = new GameDriver();
            play.ToMatch();
            Vector2 aim = play.AimToHit();

            play.Shoot(PlayerIndex.One, aim.X, aim.Y);
            Assert.Equal("die", Animation(play.Archer2));
            Assert.Equal("laugh", Animation(play.Archer1));
            // A hit clears the arrows in the ground and resets the AI's range to (0, 0).
            Assert.Empty((IList)play["ArrowsInGroundv2"]);
            Assert.Equal(new Point(0, 0), play["AIRange"]);
            // The rings show briefly and hide within 20 frames; the target drops from three rings
            // to two and then returns to its in-game animation.
            Assert.True(play.Until(() => !(bool)GameDriver.Get(Ground(play.Archer2), "ShowRings"), 20));
            Assert.True(play.Until(() => Rings(play.Archer2) == 2, 100));
            Assert.True(play.Until(() => Animation(play.Archer2) == "inGame", 200));

            // Two more hits take the last two rings.
            WinAgainstTheAI(play, aim, 2);

            play.Press(Buttons.A);
            Assert.Equal("Menu", play.State);
            // The menu music may only start a few frames after the state has changed.
            Assert.True(play.Until(() => MediaPlayer.ActiveSong == play["MenuMusic"], 200));
        }

        [Fact]
        public void XOnTheWinScreenStartsARematch()
        {
            GameDriver play = new GameDriver();
            play.ToMatch();
            // Three hits from full rings win the match.
            WinAgainstTheAI(play, play.AimToHit(), 3);

            play.Press(Buttons.X);

            Assert.Equal("Game", play.State);
            Assert.False(play.Paused);
            // A rematch restores three rings and five arrows.
            Assert.Equal(3, Rings(play.Archer2));
            Assert.Equal(5, GameDriver.Get(play.Archer1, "NumArrows"));
        }

        /// <summary>
        /// Each hit is asserted to land inside Shoot; after the last one the winner celebrates, the
        /// loser is sad, and the pause shows player one's win with no rings left.
        /// </summary>
        static void WinAgainstTheAI(GameDriver play, Vector2 aim, int hits)
        {
            for (int i = 0; i < hits; ++i)
            {
                play.Shoot(PlayerIndex.One, aim.X, aim.Y);
            }
            Assert.Equal("Celebrate", Animation(play.Archer1));
            Assert.Equal("sad", Animation(play.Archer2));
            Assert.True(play.Until(() => play.Paused, 1000));
            Assert.Equal(0, Rings(play.Archer2));
            Assert.Equal("Player1Win", play["currentPauseState"].ToString());
        }

        [Fact]
        public void TwoPlayersJoinWithStartOnASecondPadAndTakeTurns()
        {
            GameDriver play = new GameDriver();
            play.ToTwoPlayerMatch();
            Assert.True((bool)play["TwoPlayer"]);
            // Start on pad two made that pad player two.
            Assert.Equal(PlayerIndex.Two, play["secondPlayerIndex"]);

            play.Shoot(PlayerIndex.One, UpRight, 100);
            Assert.False((bool)play["FirstPlayerTurn"]);
            // No AI takes a turn in a two-player match, so after 300 frames only player one's
            // arrow lies in the ground.
            play.Frames(300);
            Assert.Single((IList)play["ArrowsInGroundv2"]);

            // An angle of -3π/4 aims up and to the left, towards player one.
            play.Shoot(PlayerIndex.Two, -3 * MathHelper.Pi / 4, 100);
            Assert.True((bool)play["FirstPlayerTurn"]);
            Assert.Equal(4, GameDriver.Get(play.Archer2, "NumArrows"));
        }
    
        [Fact]
        public void BBackOrStartPausesAndThePauseScreenResumesRestartsOrGoesToTheMenu()
        {
            GameDriver play = new GameDriver();
            play.ToMatch();

            play.Press(Buttons.B);
            Assert.True(play.Paused);
            Assert.Equal("Pause", play["currentPauseState"].ToString());
            play.Press(Buttons.B);
            Assert.False(play.Paused);

            // Back pauses as well, and Enter resumes from the pause screen.
            play.Press(Buttons.Back);
            Assert.True(play.Paused);
            play.Press(Keys.Enter);
            Assert.False(play.Paused);

            object archer = play.Archer1;
            // X on the pause screen restarts the match, which builds new archers, so the old
            // archer object is not the current one.
            play.Press(Buttons.Start);
            play.Press(Buttons.X);
            Assert.False(play.Paused);
            Assert.NotSame(archer, play.Archer1);

            play.Press(Buttons.Start);
            play.Press(Buttons.A);
            Assert.Equal("Menu", play.State);
        }

        [Fact]
        public void ADisconnectedPadOrAnOpenGuidePausesTheMatch()
        {
            GameDriver play = new GameDriver();
            play.ToMatch();

            // A default GamePadState is disconnected, unlike Release, which connects the pad with
            // nothing pressed.
            GamePad.SetState(PlayerIndex.One, default(GamePadState));
            play.Frames(1);
            Assert.True(play.Paused);

            GameDriver.Release(PlayerIndex.One);
            play.Press(Buttons.B);
            Assert.False(play.Paused);
            // Opening the Guide pauses the match by itself, with no button press.
            Guide.ShowSignIn(1, true);
            play.Frames(1);
            Assert.True(play.Paused);
        }

        [Fact]
        public void TheTutorialHintsRunForFourRoundsAndNotFromTheFifth()
        {
            GameDriver play = new GameDriver();
            play.ToTwoPlayerMatch();
            object tutorial = play["ActiveTutorial"];

            // Each round runs PressA, then Aim for exactly 150 frames, then Fire; firing counts
            // the round, and player two shoots to hand the turn back.
            for (int round = 1; round <= 4; ++round)
            {
                play.WaitForTurn();
                Assert.Equal("PressA", GameDriver.Get(tutorial, "State").ToString());
                play.Press(Buttons.A);
                Assert.Equal("Aim", GameDriver.Get(tutorial, "State").ToString());
                play.Frames(149);
                Assert.Equal("Aim", GameDriver.Get(tutorial, "State").ToString());
                play.Frames(1);
                Assert.Equal("Fire", GameDriver.Get(tutorial, "State").ToString());
                play.Press(Buttons.A);
                Assert.Equal(round, GameDriver.Get(tutorial, "TimesRun"));
                play.Shoot(PlayerIndex.Two, 0, 0);
            }

            // From the fifth round the hint goes straight to Done.
            play.WaitForTurn();
            play.Press(Buttons.A);
            Assert.Equal("Done", GameDriver.Get(tutorial, "State").ToString());
        }

        [Fact]
        public void TheCheatInTheFullVersionSparesPlayerOnesRingsFromTheAIsHits()
        {
            Buttons[] cheat = { Buttons.LeftShoulder, Buttons.RightShoulder, Buttons.LeftStick, Buttons.DPadLeft };
            GameDriver trial = new GameDriver();
            trial.ToMatch();
            GamePad.SetState(PlayerIndex.One, new GamePadState(cheat));
            // In trial, holding the cheat buttons for two frames does not set Cheating.
            trial.Frames(2);
            Assert.False((bool)trial["Cheating"]);

            // The finally block puts the trial licence back even when an assertion fails, since
            // the licence is shared by every test.
            try
            {
                GameDriver play = new GameDriver();
                // The licence is set to full after the constructor, which resets it to trial.
                Guide.SetTrialLicence(false);
                play.ToMatch();
                GamePad.SetState(PlayerIndex.One, new GamePadState(cheat));
                play.Frames(2);
                Assert.True((bool)play["Cheating"]);

                // With the turn set to player two's, NextTurn(true) runs the AI's hit on player
                // one without flying an arrow.
                play["FirstPlayerTurn"] = false;
                GameDriver.Call(play.Game, "NextTurn", true);
                Assert.Equal("die", Animation(play.Archer1));
                // While cheating, player one still faints but the ring display does not blink, so
                // no ring is taken.
                Assert.Equal(0, GameDriver.Get(Ground(play.Archer1), "BlinkCount"));

                play["Cheating"] = false;
                play["FirstPlayerTurn"] = false;
                GameDriver.Call(play.Game, "NextTurn", true);
                // Without the cheat the same hit blinks the ring display for 100.
                Assert.Equal(100, GameDriver.Get(Ground(play.Archer1), "BlinkCount"));
            }
            finally
            {
                Guide.SetTrialLicence(true);
            }
        }
    }
}
