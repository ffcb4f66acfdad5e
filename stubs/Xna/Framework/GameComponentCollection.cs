// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework): GameComponentCollection. Not part of the game.
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Xna.Framework
{
    public class GameComponentCollection : IEnumerable<GameComponent>
    {
        readonly Game game;
        readonly List<GameComponent> items = new List<GameComponent>();

        internal GameComponentCollection(Game game)
        {
            this.game = game;
        }

        // A component added once the game is initialized is initialized at once, as in XNA.
        public void Add(GameComponent component)
        {
            items.Add(component);
            if (game.IsInitialized)
            {
                component.Initialize();
            }
        }

        public bool Remove(GameComponent component)
        {
            return items.Remove(component);
        }

        internal GameComponent[] ToArray()
        {
            return items.ToArray();
        }

        public IEnumerator<GameComponent> GetEnumerator()
        {
            return items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return items.GetEnumerator();
        }
    }
}
