// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Media): songs and the media player. Not part of the game.
using System;

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Song
    {
        string name;

        // Made by the ContentManager stand-in with the asset name as loaded.
        public Song(string name)
        {
            this.name = name;
        }

        public string Name
        {
            get { return name; }
        }
    }

    public static class MediaPlayer
    {
        static float volume = 1.0f;

        public static bool IsRepeating { get; set; }

        public static float Volume
        {
            get { return volume; }
            set { volume = value; }
        }

        public static void Play(Song song)
        {
            Console.WriteLine("song: " + song.Name);
        }

        public static void Stop()
        {
            Console.WriteLine("song: stopped");
        }
    }
}
