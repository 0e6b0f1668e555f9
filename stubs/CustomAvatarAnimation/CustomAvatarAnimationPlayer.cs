// Replacement for AvatarCustomAnimation.dll (namespace CustomAvatarAnimation), written from the
// game's calls: plays a CustomAvatarAnimationData clip into 71 bone transforms.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace CustomAvatarAnimation
{
    public class CustomAvatarAnimationPlayer : CustomAvatarAnimationData
    {
        /// <summary>
        /// The next keyframe to apply.
        /// </summary>
        public int currentKeyframe = 0;
        TimeSpan currentPosition = TimeSpan.Zero;
        readonly Matrix[] boneTransforms = new Matrix[AvatarRenderer.BoneCount];

        public CustomAvatarAnimationPlayer(string name, TimeSpan length, List<Keyframe> keyframes)
            : base(name, length, keyframes)
        {
            ResetTransforms();
        }

        public IList<Matrix> BoneTransforms { get { return boneTransforms; } }

        /// <summary>
        /// Setting an earlier time starts again from the first keyframe with identity transforms;
        /// every keyframe from currentKeyframe whose time has come is then applied in order.
        /// </summary>
        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set
            {
                if (value < currentPosition)
                {
                    currentKeyframe = 0;
                    ResetTransforms();
                }
                currentPosition = value;
                while (currentKeyframe < Keyframes.Count && Keyframes[currentKeyframe].Time <= currentPosition)
                {
                    boneTransforms[Keyframes[currentKeyframe].Bone] = Keyframes[currentKeyframe].Transform;
                    currentKeyframe++;
                }
            }
        }

        /// <summary>
        /// Moves the clip by the elapsed time, which may be negative: wrapping when it loops, else
        /// held within 0..Length so the end is reached exactly.
        /// </summary>
        public void Update(TimeSpan elapsedAnimationTime, bool loop)
        {
            TimeSpan time = currentPosition + elapsedAnimationTime;
            if (loop && Length > TimeSpan.Zero)
            {
                time = TimeSpan.FromTicks(((time.Ticks % Length.Ticks) + Length.Ticks) % Length.Ticks);
            }
            else if (time > Length)
            {
                time = Length;
            }
            else if (time < TimeSpan.Zero)
            {
                time = TimeSpan.Zero;
            }
            CurrentPosition = time;
        }

        void ResetTransforms()
        {
            for (int i = 0; i < boneTransforms.Length; ++i)
            {
                boneTransforms[i] = Matrix.Identity;
            }
        }
    }
}
