// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Audio and Media): there is no sound
// device, so nothing is heard; MediaPlayer keeps its volume and the song it is playing.
namespace Microsoft.Xna.Framework.Audio
{
    public class SoundEffect
    {
        internal SoundEffect()
        {
        }

        public bool Play()
        {
            return true;
        }

        public bool Play(float volume, float pitch, float pan)
        {
            return true;
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public class Song
    {
        internal Song()
        {
        }
    }

    public static class MediaPlayer
    {
        public static float Volume { get; set; } = 1f;

        /// <summary>
        /// Stand-in only: the song playing, or null once stopped (XNA keeps it in its queue).
        /// </summary>
        public static Song ActiveSong { get; private set; }

        public static void Play(Song song)
        {
            ActiveSong = song;
        }

        public static void Stop()
        {
            ActiveSong = null;
        }
    }
}
