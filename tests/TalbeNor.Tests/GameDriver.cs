using System;
using System.IO;
using System.Linq;
using Microsoft.Xna.Framework.Input;
using TalbeNor;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalbeNor.Tests
{
    /// <summary>
    /// Runs the real game frame by frame, types keys into the console key queue and keeps what the
    /// game prints.
    /// </summary>
    sealed class GameDriver : IDisposable
    {
        readonly TextWriter m_OldOut;
        readonly StringWriter m_Output = new StringWriter();

        public readonly LanvaVik Game;

        public GameDriver()
        {
            // Keys left in the queue by an earlier game are dropped.
            for (int i = 0; i < 1000; i++)
                Keyboard.NextFrame();

            m_OldOut = Console.Out;
            Console.SetOut(m_Output);
            Game = new LanvaVik();
        }

        public ScreenManager ScreenManager
        {
            get { return Game.Components.OfType<ScreenManager>().Single(); }
        }

        public string Output
        {
            get { return m_Output.ToString(); }
        }

        /// <summary>
        /// The last frame line printed.
        /// </summary>
        public string Frame
        {
            get { return Output.Split('\n').Last(l => l.StartsWith("frame ")); }
        }

        public void Frames(int iCount)
        {
            for (int i = 0; i < iCount; i++)
                Game.RunOneFrame();
        }

        /// <summary>
        /// Types each key, with a frame between keys so that a key typed twice is pressed twice,
        /// then lets the screens settle.
        /// </summary>
        public void Type(params Keys[] aKeys)
        {
            foreach (Keys key in aKeys)
            {
                Keyboard.QueueKey(key);
                Frames(2);
            }
            Frames(60);
        }

        /// <summary>
        /// Runs frames until the last frame printed shows the text.
        /// </summary>
        public void WaitFor(string sText)
        {
            for (int i = 0; i < 1000 && !(Output.Contains("frame ") && Frame.Contains(sText)); i++)
                Frames(1);
            Assert.Contains(sText, Frame);
        }

        /// <summary>
        /// Runs through the splashes until the main menu is up.
        /// </summary>
        public GameDriver ToMainMenu()
        {
            WaitFor("Local Match");
            Frames(60);
            return this;
        }

        /// <summary>
        /// From the main menu: a second pad joins, a Local match on Fiji to 3 points is created and
        /// both gamers get ready, up to the first gameplay frame.
        /// </summary>
        public void StartLocalMatch()
        {
            Type(Keys.Space);
            Type(Keys.T);
            Type(Keys.Space);
            Type(Keys.Space, Keys.F);
            WaitFor("Player1 #00B4B4");
        }

        /// <summary>
        /// Player1 walks from its home to the flag, which it picks up, and carries it home.
        /// </summary>
        public void ScoreWithPlayerOne()
        {
            Type(Enumerable.Repeat(Keys.Right, 19).ToArray());
            Type(Enumerable.Repeat(Keys.Left, 13).ToArray());
        }

        public void Dispose()
        {
            Console.SetOut(m_OldOut);
            Game.Dispose();
        }
    }
}
