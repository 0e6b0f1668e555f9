// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.GamerServices). Sign-in, the
// marketplace and avatars are Xbox LIVE services and are not rebuilt: the licence is unpaid, the
// Guide only opens and closes, and avatars are random bytes with a plain 71-bone skeleton.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Microsoft.Xna.Framework.GamerServices
{
    public class GamerServicesComponent : GameComponent
    {
        public GamerServicesComponent(Game game)
            : base(game)
        {
        }
    }

    public static class Guide
    {
        static bool trialLicence = true;

        /// <summary>
        /// True: the stand-in's licence is unpaid. Only a test's own SetTrialLicence call changes it.
        /// </summary>
        public static bool IsTrialMode { get { return trialLicence || SimulateTrialMode; } }
        public static bool SimulateTrialMode { get; set; }
        public static bool IsVisible { get; private set; }

        /// <summary>
        /// Stand-in only, for tests: sets whether the licence is a trial.
        /// </summary>
        public static void SetTrialLicence(bool trial) { trialLicence = trial; }

        /// <summary>
        /// Stand-in only: the player closes the Guide.
        /// </summary>
        public static void Close() { IsVisible = false; }

        public static void ShowMarketplace(PlayerIndex player) { IsVisible = true; }
        public static void ShowSignIn(int paneCount, bool onlineOnly) { IsVisible = true; }
        public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients) { IsVisible = true; }
    }

    public class Gamer
    {
        /// <summary>
        /// Empty until a test signs a gamer in by adding one.
        /// </summary>
        public static List<SignedInGamer> SignedInGamers { get; } = new List<SignedInGamer>();
    }

    public class SignedInGamer : Gamer
    {
        public SignedInGamer(PlayerIndex playerIndex, bool isSignedInToLive, AvatarDescription avatar)
        {
            PlayerIndex = playerIndex;
            IsSignedInToLive = isSignedInToLive;
            Avatar = avatar;
        }

        public PlayerIndex PlayerIndex { get; private set; }
        public bool IsSignedInToLive { get; private set; }
        public AvatarDescription Avatar { get; private set; }
    }

    public class AvatarDescription
    {
        static readonly Random random = new Random();

        public AvatarDescription(byte[] data)
        {
            Description = data;
        }

        public byte[] Description { get; private set; }

        public static AvatarDescription CreateRandom()
        {
            byte[] data = new byte[1021];
            lock (random)
            {
                random.NextBytes(data);
            }
            return new AvatarDescription(data);
        }
    }

    public enum AvatarMouth { Happy }

    public enum AvatarBone { Root }

    public enum AvatarAnimationPreset { Celebrate, Clap, MaleConfused, MaleIdleShiftWeight }

    public struct AvatarExpression
    {
        public AvatarMouth Mouth { get; set; }
    }

    public class AvatarRenderer : IDisposable
    {
        public const int BoneCount = 71;

        static readonly ReadOnlyCollection<Matrix> bindPose = Enumerable.Repeat(Matrix.Identity, BoneCount).ToList().AsReadOnly();
        static readonly ReadOnlyCollection<int> parentBones = Enumerable.Repeat(-1, BoneCount).ToList().AsReadOnly();

        public AvatarRenderer(AvatarDescription avatarDescription)
        {
        }

        public AvatarRenderer(AvatarDescription avatarDescription, bool useLoadingEffect)
        {
        }

        /// <summary>
        /// The stand-in has nothing to download, so a renderer is loaded at once.
        /// </summary>
        public bool IsLoaded { get { return true; } }
        public ReadOnlyCollection<Matrix> BindPose { get { return bindPose; } }
        public ReadOnlyCollection<int> ParentBones { get { return parentBones; } }
        public Matrix World { get; set; }
        public Matrix View { get; set; }
        public Matrix Projection { get; set; }

        public void Draw(IList<Matrix> bones, AvatarExpression expression)
        {
        }

        /// <summary>
        /// The stand-in draws nothing, so it holds nothing to release.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class AvatarAnimation
    {
        static readonly ReadOnlyCollection<Matrix> boneTransforms = Enumerable.Repeat(Matrix.Identity, AvatarRenderer.BoneCount).ToList().AsReadOnly();

        public AvatarAnimation(AvatarAnimationPreset animationPreset)
        {
        }

        public ReadOnlyCollection<Matrix> BoneTransforms { get { return boneTransforms; } }
        public TimeSpan CurrentPosition { get; private set; }

        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            CurrentPosition += elapsedAnimationTime;
        }
    }
}
