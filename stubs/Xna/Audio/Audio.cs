// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Audio): XACT engine, wave and sound banks. Not part of the game.
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Audio
{
    public class AudioEngine
    {
        public AudioEngine(string settingsFile)
        {
            AudioFile.Check(settingsFile);
        }

        public void Update()
        {
        }
    }

    public class WaveBank
    {
        public WaveBank(AudioEngine audioEngine, string nonStreamingWaveBankFilename)
        {
            AudioFile.Check(nonStreamingWaveBankFilename);
        }
    }

    public class SoundBank
    {
        public SoundBank(AudioEngine audioEngine, string filename)
        {
            AudioFile.Check(filename);
        }

        public void PlayCue(string name)
        {
            Console.WriteLine("cue: " + name);
        }
    }

    static class AudioFile
    {
        // Paths are relative to the program's folder and may use '\' or '/'.
        public static void Check(string path)
        {
            string full = Path.Combine(AppContext.BaseDirectory, path.Replace('\\', '/'));
            if (!File.Exists(full))
            {
                throw new FileNotFoundException("Audio file not found: " + path, full);
            }
        }
    }
}
