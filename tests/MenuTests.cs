/*
 * Drives the game's intro, main menu, quit dialog and credits through GameDriver, which presses
 * pad buttons or keys, polls a condition with Until, and reads game members by name through its
 * indexer and Get. Each test builds a fresh driver, calls ToMenu where it needs the menu, and
 * relies on the order of its presses, since each press starts from the state the previous one
 * left.
 */
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace Tests
{
    public class MenuTests
    {
        [Fact]
        public void StartLoadsEverythingOnTheLoaderThreadAndPlaysTheMenuMusic()
        {
            GameDriver play = new GameDriver();

            // A new driver is already in the intro with the menu song active and three menu arrows
            // loaded, so no press comes before these checks.
            Assert.Equal("Intro", play.State);
            Assert.Same(play["MenuMusic"], MediaPlayer.ActiveSong);
            Assert.NotNull(play["velleVexScreen"]);
            Assert.Equal(3, ((System.Collections.IList)play["MenuArrows"]).Count);
        }

        [Fact]
        public void StartOnAnyPadOpensTheMenuWithThatPadsSignedInAvatar()
        {
            GameDriver play = new GameDriver();
            AvatarDescription avatar = AvatarDescription.CreateRandom();
            // The gamer signs in on pad three, not pad one, so the checks show the menu takes its
            // first player and avatar from whichever pad pressed Start.
            Gamer.SignedInGamers.Add(new SignedInGamer(PlayerIndex.Three, false, avatar));

            play.Press(PlayerIndex.Three, Buttons.Start);

            Assert.Equal("Menu", play.State);
            Assert.Equal(PlayerIndex.Three, play["firstPlayerIndex"]);
            Assert.Equal(avatar.Description, ((AvatarDescription)play["FirstPlayerAvatar"]).Description);
            // Opening the menu must also end the intro's loader thread; the five-second Join fails
            // the test if it is still running.
            Thread worker = (Thread)GameDriver.Get(play["IntroThread"], "thread");
            Assert.True(worker.Join(5000), "the loader thread was not stopped");
        }

        [Fact]
        public void StartWithoutASignedInGamerGivesPlayerOneARandomAvatar()
        {
            GameDriver play = new GameDriver();
            object before = play["FirstPlayerAvatar"];

            play.ToMenu();

            Assert.NotSame(before, play["FirstPlayerAvatar"]);
        }

        [Fact]
        public void EnterOnTheIntroGoesStraightIntoAMatch()
        {
            GameDriver play = new GameDriver();

            play.Press(Keys.Enter);

            Assert.Equal("Game", play.State);
        }

        [Fact]
        public void UpAndDownWrapOverTheThreeMenuArrows()
        {
            GameDriver play = new GameDriver();
            play.ToMenu();

            // Up lands on index 2 and Down then on 0, so the three-arrow selection wraps at both
            // ends, and keyboard Down moves it like the pad.
            play.Press(Buttons.DPadUp);
            Assert.Equal(2, play["MenuSelectedArrowIndex"]);
            play.Press(Buttons.DPadDown);
            Assert.Equal(0, play["MenuSelectedArrowIndex"]);
            play.Press(Keys.Down);
            Assert.Equal(1, play["MenuSelectedArrowIndex"]);
        }

        [Fact]
        public void PickingOnePlayerFliesTheArrowOffAndFadesInTheGameMusic()
        {
            GameDriver play = new GameDriver();
            play.ToMenu();

            play.Press(Buttons.A);

            Assert.True((bool)play["TransitioningToGame"]);
            // The switch is not immediate: TransitioningToGame is set first and Until waits for
            // the Game state.
            Assert.True(play.Until(() => play.State == "Game", 200));
            Assert.False((bool)play["TwoPlayer"]);
            // Just after the switch the menu song still plays; the game song then starts below 0.1
            // volume and is above 0.75 once MediaPlayerFading clears.
            Assert.Same(play["MenuMusic"], MediaPlayer.ActiveSong);
            Assert.True(play.Until(() => MediaPlayer.ActiveSong == play["BackgroundMusic"], 200));
            Assert.True(MediaPlayer.Volume < 0.1f);
            Assert.True(play.Until(() => !(bool)play["MediaPlayerFading"], 200));
            Assert.True(MediaPlayer.Volume > 0.75f);
        }

        [Fact]
        public void BackOpensTheQuitDialogWhereBReturnsAndAQuits()
        {
            GameDriver play = new GameDriver();
            bool exited = false;
            play.Game.Exiting += delegate { exited = true; };
            play.ToMenu();

            // B closes the quit dialog without raising Exiting; only Back then A exits, which must
            // also stop the loader thread.
            play.Press(Buttons.Back);
            Assert.True((bool)play["ExitMode"]);
            play.Press(Buttons.B);
            Assert.False((bool)play["ExitMode"]);
            Assert.False(exited);

            play.Press(Buttons.Back);
            play.Press(Buttons.A);
            Assert.True(exited);
            Assert.True(((Thread)GameDriver.Get(play["IntroThread"], "thread")).Join(5000));
        }

        [Fact]
        public void CreditsMoveAmongElevenBoxesFlipScreenshotsAndReturnToTheMenu()
        {
            GameDriver play = new GameDriver();
            play.ToMenu();
            // From the first arrow, Up selects index 2, which A opens as the credits.
            play.Press(Buttons.DPadUp);
            play.Press(Buttons.A);
            Assert.Equal("Credits", play.State);
            object boxes = GameDriver.Get(play["velleVexScreen"], "BoxManager");

            for (int i = 0; i < 8; ++i)
            {
                play.Press(Buttons.DPadUp);
            }
            // Eight Ups reach index 10, and twelve Downs end at 0 rather than wrapping round to 9,
            // so the bottom end holds.
            Assert.Equal(10, GameDriver.Get(boxes, "selectedIndex"));
            for (int i = 0; i < 12; ++i)
            {
                play.Press(Buttons.DPadDown);
            }
            Assert.Equal(0, GameDriver.Get(boxes, "selectedIndex"));

            object first = ((System.Collections.IList)GameDriver.Get(boxes, "Boxes"))[0];
            // Left from screenshot 0 gives 2 and two Rights go 2, 0, 1, so each box cycles three
            // screenshots.
            play.Press(Buttons.DPadLeft);
            Assert.Equal(2, GameDriver.Get(first, "screenShotIndex"));
            play.Press(Buttons.DPadRight);
            play.Press(Buttons.DPadRight);
            Assert.Equal(1, GameDriver.Get(first, "screenShotIndex"));

            play.Press(Buttons.B);
            Assert.Equal("Menu", play.State);
        }
    }
}
