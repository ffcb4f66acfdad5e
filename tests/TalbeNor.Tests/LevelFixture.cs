/*
 * Test helpers that build game pieces without the menus. LevelFixture redirects Console output and
 * makes a Game, a World and, unless told not to, a Level on Fiji. It adds players at their home
 * dummies and steps world then level with a fixed 1/60 s; its Near methods compare vectors and
 * matrices within 0.001. TempFolder owns a unique folder under the temp path, optionally filled
 * with a copy of the built Content folder. It writes DirectX text models and uncompressed
 * greyscale PNGs into that folder for loading through a ContentManager. DriverKeys adds a Press
 * method to GameDriver for typing one key several times.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Xunit;

namespace TalbeNor.Tests
{
    /// <summary>
    /// A bare Game with its graphics, a World and a Level on a placeholder level, joined as
    /// GameMode.Init joins them. Step runs the frame as GameMode.Update does: world, then level.
    /// What the game prints (cues) is kept in Output.
    /// </summary>
    sealed class LevelFixture : IDisposable
    {
        /// <summary>
        /// One frame at 60 frames per second: 60 Step calls advance one second.
        /// </summary>
        public const float Dt = 1.0f / 60.0f;

        /// <summary>
        /// This captures the console before the constructor redirects it, so that Dispose can put
        /// it back.
        /// </summary>
        readonly TextWriter m_OldOut = Console.Out;
        readonly StringWriter m_Out = new StringWriter();
        public readonly Game Game = new Game();
        public readonly World World;
        public readonly Level Level = new Level();

        /// <summary>
        /// contentRoot only sets the World's ContentManager; the audio files always come from
        /// Content\Audio. With initLevel false, Level stays as constructed, and maxScore is unused.
        /// </summary>
        public LevelFixture(string contentRoot = "Content", bool stereo = true, bool initLevel = true, int maxScore = 3)
        {
            Console.SetOut(m_Out);
            GraphicsDeviceManager graphics = new GraphicsDeviceManager(Game);
            World = new World(Game, new ContentManager(Game.Services, contentRoot), graphics, stereo);
            if (initLevel)
            {
                AudioEngine engine = new AudioEngine(@"Content\Audio\LanvaVikAudio.xgs");
                SoundBank soundBank = new SoundBank(engine, @"Content\Audio\Gameplay.xsb");
                Assert.True(Level.Init(World, ELevelType.LEVEL_FIJI, maxScore, soundBank));
            }
        }

        public string Output
        {
            get { return m_Out.ToString(); }
        }

        public SceneObject Flag
        {
            // The flag is looked up by name among the World's dynamic scene objects on every read.
            get { return World.GetDynamicSceneObject("Flag"); }
        }

        /// <summary>
        /// A remote player at dummy_Home(gamerId - 1), as GameMode.Init places them.
        /// </summary>
        public Player AddPlayer(byte gamerId)
        {
            Player player = new Player();
            // Gamer ids start at 1 and dummy names at 0: gamer 1 spawns at dummy_Home0, and gamer
            // 2 at dummy_Home1.
            Vector3 v3fSpawn = World.GetScene().GetDummyPosition("dummy_Home" + (gamerId - 1));
            player.Init(gamerId, "Gamer" + gamerId, null, World, Level, v3fSpawn);
            Level.AddPlayer(player);
            return player;
        }

        public void Step(int iFrames = 1)
        {
            for (int i = 0; i < iFrames; i++)
            {
                // The World updates before the Level in each frame, so the Level sees positions
                // already moved in that frame.
                World.Update(Dt);
                Level.Update(Dt, true);
            }
        }

        /// <summary>
        /// Starts the player's projectile on the next frame.
        /// </summary>
        public void Throw(params Player[] aThrowers)
        {
            // The flag is set for exactly one Step and then cleared, so all the given players
            // launch in the same frame and none launches again later.
            foreach (Player player in aThrowers)
                player.m_bLaunchProjectile = true;
            Step();
            foreach (Player player in aThrowers)
                player.m_bLaunchProjectile = false;
        }

        /// <summary>
        /// Picks the flag up at its spawn point, then stands on the player's own spawn.
        /// </summary>
        public void CarryFlagHome(Player player)
        {
            // The constructor's level is Fiji, and its flag is expected to be picked up at (-5, 0,
            // 0). Each move is followed by one Step so that Level.Update sees the new position,
            // and the pickup is asserted before walking home.
            player.SetPosition(new Vector3(-5, 0, 0));
            Step();
            Assert.True(player.HasFlag());
            player.SetPosition(player.GetSpawnPos());
            Step();
        }

        public int Count(string sLine)
        {
            // Each whole line is compared after trimming trailing whitespace, including a '\r'. A
            // line only counts when it equals sLine exactly.
            return Output.Split('\n').Count(l => l.TrimEnd() == sLine);
        }

        public void Dispose()
        {
            Console.SetOut(m_OldOut);
            Game.Dispose();
        }

        public static void Near(Vector3 expected, Vector3 actual)
        {
            // The distance between the two points must be below 0.001.
            Assert.True(Vector3.Distance(expected, actual) < 1e-3f, "expected " + expected + ", got " + actual);
        }

        /// <summary>
        /// Twelve values are compared: the 3×3 rotation and scale part, and the translation row
        /// M41..M43. The fourth column (M14, M24, M34, M44) is not checked. In the failure message,
        /// index 9 is M41.
        /// </summary>
        public static void Near(Matrix expected, Matrix actual)
        {
            float[] e = { expected.M11, expected.M12, expected.M13, expected.M21, expected.M22, expected.M23, expected.M31, expected.M32, expected.M33, expected.M41, expected.M42, expected.M43 };
            float[] a = { actual.M11, actual.M12, actual.M13, actual.M21, actual.M22, actual.M23, actual.M31, actual.M32, actual.M33, actual.M41, actual.M42, actual.M43 };
            for (int i = 0; i < e.Length; i++)
                Assert.True(Math.Abs(e[i] - a[i]) < 1e-3f, "matrix value " + i + ": expected " + e[i] + ", got " + a[i]);
        }
    }

    /// <summary>
    /// A temporary content folder: scene .x files and grey PNG maps written by the tests.
    /// </summary>
    sealed class TempFolder : IDisposable
    {
        /// <summary>
        /// A new Guid in "N" form (32 hex digits, no dashes) gives each instance its own folder
        /// under TalbeNorTests in the temp path.
        /// </summary>
        public readonly string Path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "TalbeNorTests", Guid.NewGuid().ToString("N"));

        public TempFolder(bool bCopyGameContent = false)
        {
            Directory.CreateDirectory(Path);
            string sContent = System.IO.Path.Combine(AppContext.BaseDirectory, "Content");
            if (bCopyGameContent)
            {
                foreach (string sFile in Directory.GetFiles(sContent, "*", SearchOption.AllDirectories))
                {
                    // Files keep their paths relative to the build output's Content folder. Each
                    // target directory is created first, because File.Copy does not create missing
                    // folders.
                    string sTarget = System.IO.Path.Combine(Path, System.IO.Path.GetRelativePath(sContent, sFile));
                    Directory.CreateDirectory(System.IO.Path.GetDirectoryName(sTarget));
                    File.Copy(sFile, sTarget);
                }
            }
        }

        /// <summary>
        /// A DirectX text model whose frames are translations under a root.
        /// </summary>
        public void WriteX(string sName, params (string Name, Vector3 At)[] aFrames)
        {
            // The header names the text format of a DirectX .x file. The root frame has an
            // identity matrix, and each named child frame carries only a translation in the last
            // row (row vectors, as in Matrix).
            StringBuilder x = new StringBuilder("xof 0303txt 0032\nFrame Root {\n FrameTransformMatrix { 1,0,0,0,0,1,0,0,0,0,1,0,0,0,0,1;; }\n");
            foreach ((string Name, Vector3 At) frame in aFrames)
            {
                // The numbers are written with the invariant culture, so the decimal separator
                // stays '.' and cannot be confused with the commas between values.
                x.AppendFormat(System.Globalization.CultureInfo.InvariantCulture,
                    " Frame {0} {{\n  FrameTransformMatrix {{ 1,0,0,0,0,1,0,0,0,0,1,0,{1},{2},{3},1;; }}\n }}\n",
                    frame.Name, frame.At.X, frame.At.Y, frame.At.Z);
            }
            x.Append("}\n");
            File.WriteAllText(System.IO.Path.Combine(Path, sName + ".x"), x.ToString());
        }

        public Model LoadModel(Game game, string sName)
        {
            // The asset name is given without its ".x" extension, relative to this folder.
            return new ContentManager(game.Services, Path).Load<Model>(sName);
        }

        /// <summary>
        /// An 8-bit grey PNG (stored deflate blocks), grey(x, y) per texel.
        /// </summary>
        public void WriteGreyPng(string sRelativePath, int iSize, Func<int, int, byte> grey)
        {
            List<byte> raw = new List<byte>();
            for (int y = 0; y < iSize; y++)
            {
                // Each scanline starts with PNG filter type 0 (no filter) before its iSize grey
                // bytes. For example, iSize 4 gives 4 rows of 5 bytes, 20 bytes in all.
                raw.Add(0);
                for (int x = 0; x < iSize; x++)
                    raw.Add(grey(x, y));
            }
            // The zlib header: 0x78 selects deflate, and 0x7801 is a multiple of 31, as the header
            // check requires.
            List<byte> zlib = new List<byte> { 0x78, 0x01 };
            for (int i = 0; i < raw.Count; i += 65535)
            {
                int n = Math.Min(65535, raw.Count - i);
                // Stored deflate blocks carry at most 65535 bytes each, and the first byte is 1
                // only on the last block. For 20 bytes there is one block: 1, then LEN 20 0, then
                // NLEN (the complement) 235 255.
                zlib.Add((byte)(i + n == raw.Count ? 1 : 0));
                zlib.AddRange(new[] { (byte)n, (byte)(n >> 8), (byte)~n, (byte)(~n >> 8) });
                zlib.AddRange(raw.GetRange(i, n));
            }
            // The Adler-32 checksum of the uncompressed bytes, written big-endian as b then a. For
            // example, raw [0, 5] gives a = 6 and b = 7, so 0x00070006.
            uint a = 1, b = 0;
            foreach (byte v in raw)
            {
                a = (a + v) % 65521;
                b = (b + a) % 65521;
            }
            zlib.AddRange(BigEndian((b << 16) | a));

            // The fixed eight-byte PNG signature.
            List<byte> png = new List<byte> { 137, 80, 78, 71, 13, 10, 26, 10 };
            // IHDR holds width and height (both iSize), bit depth 8, colour type 0 (greyscale),
            // and compression, filter and interlace methods 0.
            Chunk(png, "IHDR", BigEndian((uint)iSize).Concat(BigEndian((uint)iSize)).Concat(new byte[] { 8, 0, 0, 0, 0 }));
            Chunk(png, "IDAT", zlib);
            Chunk(png, "IEND", new byte[0]);
            File.WriteAllBytes(System.IO.Path.Combine(Path, sRelativePath), png.ToArray());
        }

        static void Chunk(List<byte> png, string sType, IEnumerable<byte> data)
        {
            byte[] body = Encoding.ASCII.GetBytes(sType).Concat(data).ToArray();
            // The length counts only the data, not the four type bytes that body starts with; IEND
            // therefore gets length 0.
            png.AddRange(BigEndian((uint)body.Length - 4));
            png.AddRange(body);
            // This is the CRC-32 used by PNG, with the reflected polynomial 0xEDB88320, computed
            // bit by bit over the type and data bytes. It starts from all ones and is complemented
            // at the end.
            uint crc = 0xFFFFFFFF;
            foreach (byte v in body)
            {
                crc ^= v;
                for (int k = 0; k < 8; k++)
                    crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
            }
            png.AddRange(BigEndian(~crc));
        }

        static byte[] BigEndian(uint v)
        {
            // Most significant byte first: 0x0102 gives 00 00 01 02.
            return new[] { (byte)(v >> 24), (byte)(v >> 16), (byte)(v >> 8), (byte)v };
        }

        public void Dispose()
        {
            // The folder is deleted with everything written or copied into it.
            Directory.Delete(Path, true);
        }
    }

    static class DriverKeys
    {
        /// <summary>
        /// Types a key, times over, each press followed by a frame with no key (so every press
        /// is new), then lets the screens settle.
        /// </summary>
        public static void Press(this GameDriver d, Keys key, int iTimes = 1)
        {
            // Press(key, n) queues the same frames as GameDriver.Type given n copies of key: two
            // frames per press, then 60. For example, three presses run 3 × 2 + 60 = 66 frames.
            for (int i = 0; i < iTimes; i++)
            {
                Keyboard.QueueKey(key);
                d.Frames(2);
            }
            d.Frames(60);
        }
    }
}
