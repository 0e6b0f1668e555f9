// Replacement for AvatarCustomAnimation.dll (namespace CustomAvatarAnimation), written from the
// game's calls: a custom avatar clip, its keyframes, and a player that runs it.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace CustomAvatarAnimation
{
    /// <summary>
    /// One bone's transform from the given time on.
    /// </summary>
    public class Keyframe
    {
        public int Bone { get; set; }
        public TimeSpan Time { get; set; }
        public Matrix Transform { get; set; }
    }

    /// <summary>
    /// A clip as loaded from content: its name, length and keyframes in time order.
    /// </summary>
    public class CustomAvatarAnimationData
    {
        public CustomAvatarAnimationData()
        {
        }

        public CustomAvatarAnimationData(string name, TimeSpan length, List<Keyframe> keyframes)
        {
            Name = name;
            Length = length;
            Keyframes = keyframes;
        }

        public string Name { get; set; }
        public TimeSpan Length { get; set; }
        public List<Keyframe> Keyframes { get; set; }
    }
}
