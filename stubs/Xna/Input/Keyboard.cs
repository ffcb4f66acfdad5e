// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Input): Keyboard and KeyboardState, fed by the console.
// Each key typed is held for exactly one frame; keys queue, one a frame. Not part of the game.
using System;
using System.Collections.Concurrent;
using System.Threading;

namespace Microsoft.Xna.Framework.Input
{
    public static class Keyboard
    {
        static readonly ConcurrentQueue<Keys> queue = new ConcurrentQueue<Keys>();
        static volatile Keys frameKey;
        static int readerStarted;

        // Puts a key into the queue (the console reader and tests use it).
        public static void QueueKey(Keys key)
        {
            queue.Enqueue(key);
        }

        // Called by Game as every frame starts: the next queued key (or none) is held for this frame.
        public static void NextFrame()
        {
            Keys key;
            frameKey = queue.TryDequeue(out key) ? key : Keys.None;
        }

        internal static Keys FrameKey
        {
            get { return frameKey; }
        }

        public static KeyboardState GetState()
        {
            return new KeyboardState(frameKey);
        }

        // Only PlayerIndex.One has the console keyboard.
        public static KeyboardState GetState(PlayerIndex playerIndex)
        {
            return new KeyboardState(playerIndex == PlayerIndex.One ? frameKey : Keys.None);
        }

        // Started once by Game.Run: on a terminal, Console.ReadKey; when stdin is redirected, one ConsoleKey name a line.
        internal static void StartConsoleReader()
        {
            if (Interlocked.Exchange(ref readerStarted, 1) == 1)
            {
                return;
            }
            Thread reader = new Thread(ReadConsole);
            reader.IsBackground = true;
            reader.Name = "Console key reader";
            reader.Start();
        }

        static void ReadConsole()
        {
            if (Console.IsInputRedirected)
            {
                string line;
                while ((line = Console.In.ReadLine()) != null)
                {
                    ConsoleKey consoleKey;
                    if (Enum.TryParse(line.Trim(), true, out consoleKey) && !int.TryParse(line.Trim(), out _))
                    {
                        QueueConsoleKey(consoleKey);
                    }
                }
            }
            else
            {
                while (true)
                {
                    QueueConsoleKey(Console.ReadKey(true).Key);
                }
            }
        }

        // ConsoleKey and Keys share the Windows key codes (UpArrow = Up, Spacebar = Space, Backspace = Back, ...).
        static void QueueConsoleKey(ConsoleKey consoleKey)
        {
            Keys key = (Keys)(int)consoleKey;
            if (key != Keys.None && Enum.IsDefined(typeof(Keys), key))
            {
                QueueKey(key);
            }
        }
    }

    public struct KeyboardState
    {
        readonly Keys key;

        internal KeyboardState(Keys key)
        {
            this.key = key;
        }

        public bool IsKeyDown(Keys key)
        {
            return key != Keys.None && key == this.key;
        }

        public bool IsKeyUp(Keys key)
        {
            return !IsKeyDown(key);
        }

        public Keys[] GetPressedKeys()
        {
            return key == Keys.None ? new Keys[0] : new Keys[] { key };
        }
    }
}
