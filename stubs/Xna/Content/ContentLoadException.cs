// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Content): ContentLoadException. Not part of the game.
using System;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message)
            : base(message)
        {
        }

        public ContentLoadException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
