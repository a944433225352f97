/*
 * Plays a song from a URL through the XNA media player at a set volume. Instance creates a new
 * player on each access, so set Volume and SourceUrl on one instance before calling playSound.
 */
namespace EnChDictory.core
{
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Media;

    public class MusicPlayer
    {
        private float _volume;
        private string _soundUrl;
        public static MusicPlayer Instance
        {
            get { return new MusicPlayer(); }
        }

        private MusicPlayer()
        {
            // XNA requires a dispatcher update before MediaPlayer is used.
            FrameworkDispatcher.Update();
        }

        public void playSound()
        {
            // A bad URL or a playback failure is ignored without notice.
            try
            {
                MediaPlayer.Volume = Volume;
                MediaPlayer.Play(Song.FromUri("song", new Uri(SourceUrl, UriKind.RelativeOrAbsolute)));
            }
            catch
            { }
        }

        public float Volume
        {
            get { return _volume; }
            set { _volume = value; }
        }

        public string SourceUrl
        {
            get { return _soundUrl; }
            set { _soundUrl = value; }
        }
    }
}
