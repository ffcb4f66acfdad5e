// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics): Effect with one technique of one pass.
// Not part of the game.
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.Graphics
{
    public class Effect : IDisposable
    {
        internal Effect()
        {
            CurrentTechnique = new EffectTechnique();
        }

        public EffectTechnique CurrentTechnique { get; private set; }

        /// <summary>
        /// Begin, End and Dispose do nothing here, unlike XNA, where Begin applies the effect's
        /// states to the device.
        /// </summary>
        public void Begin()
        {
        }

        public void End()
        {
        }

        public void Dispose()
        {
        }
    }

    public class EffectTechnique
    {
        internal EffectTechnique()
        {
            Passes = new ReadOnlyCollection<EffectPass>(new EffectPass[] { new EffectPass() });
        }

        public ReadOnlyCollection<EffectPass> Passes { get; private set; }
    }

    public class EffectPass
    {
        internal EffectPass()
        {
        }

        public void Begin()
        {
        }

        public void End()
        {
        }
    }
}
