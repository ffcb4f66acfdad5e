// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Graphics): the graphics enums the game uses. Not part of the game.
using System;

namespace Microsoft.Xna.Framework.Graphics
{
    public enum ShaderProfile
    {
        Unknown,
        PS_3_0,
        VS_3_0,
    }

    public enum DepthFormat
    {
        Unknown,
        Depth24Stencil8,
    }

    public enum SurfaceFormat
    {
        Unknown,
        Color,
    }

    public enum MultiSampleType
    {
        None,
        /// <summary>
        /// FourSamples is 1 here, not 4 as in XNA; the values match only by name.
        /// </summary>
        FourSamples,
    }

    public enum SpriteBlendMode
    {
        None,
        AlphaBlend,
        Additive,
    }

    public enum SpriteSortMode
    {
        Deferred,
        Immediate,
        Texture,
        BackToFront,
        FrontToBack,
    }

    public enum SaveStateMode
    {
        None,
        SaveState,
    }

    [Flags]
    public enum SpriteEffects
    {
        None = 0,
        FlipHorizontally = 1,
        FlipVertically = 2,
    }
}
