/*
 * Tests of the Guide, sign-in and trial-licence paths, played through GameDriver. Each test builds
 * a fresh driver, whose constructor resets the Guide, the licence, the signed-in gamers and every
 * input. The test then reaches the menu or a match, changes Gamer.SignedInGamers or the Guide
 * directly, and checks the game's private fields through reflection. RunOutOfArrows is shared by
 * two tests to reach the paused out-of-arrows screen.
 */
using System.Collections;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace Tests
{
    public class GuideTests
    {
        /// <summary>
        /// In a two-player match, so that no AI can end it first, both players shoot all five
        /// arrows; on player one's next turn the out-of-arrows screen shows.
        /// </summary>
        static void RunOutOfArrows(GameDriver play)
        {
            // Both archers must start with five arrows, or the ten shots below would not empty
            // both quivers.
            Assert.Equal(5, GameDriver.Get(play.Archer1, "NumArrows"));
            Assert.Equal(5, GameDriver.Get(play.Archer2, "NumArrows"));
            for (int i = 0; i < 5; ++i)
            {
                // Shoot waits for the matching player's turn before firing, so the two calls
                // alternate turns; angle and power zero only need a shot to happen.
                play.Shoot(PlayerIndex.One, 0, 0);
                play.Shoot(PlayerIndex.Two, 0, 0);
            }
            // Only player one's next turn after the tenth shot pauses, so this waits up to 3000
            // frames.
            Assert.True(play.Until(() => play.Paused, 3000));
            Assert.Equal("HowToPlay", play["currentPauseState"].ToString());
        }

        [Fact]
        public void OutOfArrowsInTrialXWithoutALiveProfileShowsTheSignInNoticeAndPane()
        {
            GameDriver play = new GameDriver();
            play.ToTwoPlayerMatch();
            RunOutOfArrows(play);

            // The driver left the licence in trial and signed no gamer in, which is the case this
            // test names.
            play.Press(Buttons.X);

            Assert.True((bool)play["DisplaySignInNotification"]);
            Assert.True(Guide.IsVisible);
            // The Guide is closed before the frame so that the game sees it shut; the licence is
            // still trial afterwards.
            Guide.Close();
            play.Frames(1);
            Assert.True(Guide.IsTrialMode);
        }

        [Fact]
        public void XInTheMenuOpensTheMarketplaceForALiveProfileElseTheSignInNoticeShowsItsFullTime()
        {
            GameDriver play = new GameDriver();
            // The test name's Live-profile case is a gamer on pad one created with true, unlike
            // the later false gamers.
            SignedInGamer gamer = new SignedInGamer(PlayerIndex.One, true, AvatarDescription.CreateRandom());
            Gamer.SignedInGamers.Add(gamer);
            play.ToMenu();

            play.Press(Buttons.X);
            Assert.True(Guide.IsVisible);
            Assert.False((bool)play["DisplaySignInNotification"]);

            Guide.Close();
            // Without a gamer, the same X now gives the sign-in notice as well as the pane.
            Gamer.SignedInGamers.Remove(gamer);
            play.Press(Buttons.Back);
            play.Press(Buttons.X);
            Assert.True(Guide.IsVisible);
            play.Frames(5);
            Assert.True((bool)play["DisplaySignInNotification"]);
            // The notice stays up for its full time and then clears on its own within 130 frames.
            Assert.True(play.Until(() => !(bool)play["DisplaySignInNotification"], 130));

            Guide.Close();
            play.Frames(1);
            Assert.True(Guide.IsTrialMode);
            // After the Guide closes the licence is still trial, so the second menu arrow keeps
            // its trial texture.
            Assert.Same(play["MenuArrow2pUnselectedTrial"], GameDriver.Get(((IList)play["MenuArrows"])[1], "Texture"));
        }

        [Fact]
        public void YSendsAMessageWithALiveProfileAndEachSentMessageGivesTwoArrowsAtMostTenTimes()
        {
            GameDriver play = new GameDriver();
            play.ToTwoPlayerMatch();
            // B pauses first, so Y is pressed on the pause screen with no gamer signed in: the
            // notice shows but the Guide does not open.
            play.Press(Buttons.B);
            play.Press(Buttons.Y);
            Assert.True((bool)play["DisplaySignInNotification"]);
            Assert.False(Guide.IsVisible);

            // Signing in while the notice is up does not cut it short; it still clears within 130
            // frames.
            Gamer.SignedInGamers.Add(new SignedInGamer(PlayerIndex.One, true, AvatarDescription.CreateRandom()));
            Assert.True(play.Until(() => !(bool)play["DisplaySignInNotification"], 130));
            play.Press(Buttons.Y);
            Assert.True(Guide.IsVisible);
            Guide.Close();
            play.Press(Buttons.B);
            Assert.False(play.Paused);

            RunOutOfArrows(play);
            // Eleven messages: after 399 frames the arrows from this one have not come yet, so the
            // count is two per earlier message; told 1 expects 0, told 11 expects 20.
            for (int told = 1; told <= 11; ++told)
            {
                play.Press(Buttons.Y);
                Assert.True(Guide.IsVisible);
                play.Frames(399);
                Assert.Equal(2 * (told - 1), GameDriver.Get(play.Archer1, "NumArrows"));
                play.Frames(1);
                if (told == 1)
                {
                    Assert.False(play.Paused);
                }
                // The Guide is still open, so the next frame pauses on the same screen again.
                play.Frames(1);
                Guide.Close();
                play.Frames(1);
            }
            // Ten gifts of two make 20, so the eleventh message added nothing.
            Assert.Equal(20, GameDriver.Get(play.Archer1, "NumArrows"));
        }

        [Fact]
        public void ASignInChangeWhileTheGuideIsOpenGivesEachPlayerTheirOwnAvatarWhateverTheOrder()
        {
            GameDriver play = new GameDriver();
            play.ToTwoPlayerMatch();
            // An open Guide holds the sign-in change; the frame after it lets the game see the
            // Guide.
            Guide.ShowSignIn(1, false);
            play.Frames(1);

            AvatarDescription one = AvatarDescription.CreateRandom();
            AvatarDescription two = AvatarDescription.CreateRandom();
            SignedInGamer first = new SignedInGamer(PlayerIndex.One, false, one);
            // Pad two is added before pad one, so list order and pad order disagree; each avatar
            // must still follow its pad.
            Gamer.SignedInGamers.Add(new SignedInGamer(PlayerIndex.Two, false, two));
            Gamer.SignedInGamers.Add(first);
            play.Frames(1);
            Assert.Equal(one.Description, ((AvatarDescription)play["FirstPlayerAvatar"]).Description);
            Assert.Equal(two.Description, ((AvatarDescription)play["SecondPlayerAvatar"]).Description);

            // Signing player one out leaves player one with a different avatar and player two with
            // theirs.
            Gamer.SignedInGamers.Remove(first);
            play.Frames(1);
            Assert.NotEqual(one.Description, ((AvatarDescription)play["FirstPlayerAvatar"]).Description);
            Assert.Equal(two.Description, ((AvatarDescription)play["SecondPlayerAvatar"]).Description);
        }
    }
}
