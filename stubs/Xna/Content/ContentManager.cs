// Stand-in for XNA Framework 3.1 (Microsoft.Xna.Framework.Content): ContentManager. Assets are read from plain
// files under the program's folder: .png, .spritefont, .x, .fx, .mp3, or XML for any other type. Not part of the game.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using StbImageSharp;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentManager : IDisposable
    {
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        public ContentManager(IServiceProvider serviceProvider)
            : this(serviceProvider, "")
        {
        }

        public ContentManager(IServiceProvider serviceProvider, string rootDirectory)
        {
            if (serviceProvider == null)
            {
                throw new ArgumentNullException("serviceProvider");
            }
            ServiceProvider = serviceProvider;
            RootDirectory = rootDirectory;
        }

        public IServiceProvider ServiceProvider { get; private set; }

        public string RootDirectory { get; set; }

        public T Load<T>(string assetName)
        {
            object asset;
            if (loaded.TryGetValue(assetName, out asset))
            {
                // Asking for a cached asset as another type fails in this cast with
                // InvalidCastException, where XNA's ContentManager throws ContentLoadException.
                return (T)asset;
            }
            string extension;
            if (typeof(T) == typeof(Texture2D))
            {
                extension = ".png";
            }
            else if (typeof(T) == typeof(SpriteFont))
            {
                extension = ".spritefont";
            }
            else if (typeof(T) == typeof(Model))
            {
                extension = ".x";
            }
            else if (typeof(T) == typeof(Effect))
            {
                extension = ".fx";
            }
            else if (typeof(T) == typeof(Song))
            {
                extension = ".mp3";
            }
            else
            {
                extension = ".xml";
            }
            string path = Path.Combine(AppContext.BaseDirectory, ToLocalPath(RootDirectory), ToLocalPath(assetName) + extension);
            if (!File.Exists(path))
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". File not found.");
            }
            try
            {
                if (extension == ".png")
                {
                    asset = LoadTexture(path, assetName);
                }
                else if (extension == ".spritefont")
                {
                    asset = LoadFont(path);
                }
                else if (extension == ".x")
                {
                    asset = new Model(XFileReader.ReadBones(File.ReadAllText(path)));
                }
                else if (extension == ".fx")
                {
                    // Only the file's existence is checked and its text is never read or compiled,
                    // so every effect here is an empty Effect, unlike XNA, which builds the effect
                    // from the compiled asset.
                    asset = new Effect();
                }
                else if (extension == ".mp3")
                {
                    asset = new Song(assetName);
                }
                else
                {
                    using (FileStream stream = File.OpenRead(path))
                    {
                        asset = new XmlSerializer(typeof(T)).Deserialize(stream);
                    }
                }
            }
            catch (Exception e)
            {
                throw new ContentLoadException("Error loading \"" + assetName + "\". " + e.Message, e);
            }
            loaded[assetName] = asset;
            return (T)asset;
        }

        public void Unload()
        {
            foreach (object asset in loaded.Values)
            {
                IDisposable disposable = asset as IDisposable;
                if (disposable != null)
                {
                    disposable.Dispose();
                }
            }
            loaded.Clear();
        }

        /// <summary>
        /// Dispose only unloads, so the manager can still load afterwards; XNA's ContentManager
        /// throws ObjectDisposedException on Load after Dispose.
        /// </summary>
        public void Dispose()
        {
            Unload();
        }

        static string ToLocalPath(string name)
        {
            return (name ?? "").Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
        }

        static Texture2D LoadTexture(string path, string assetName)
        {
            ImageResult image = ImageResult.FromMemory(File.ReadAllBytes(path), ColorComponents.RedGreenBlueAlpha);
            Color[] pixels = new Color[image.Width * image.Height];
            for (int i = 0; i < pixels.Length; i++)
            {
                pixels[i] = new Color(image.Data[i * 4], image.Data[i * 4 + 1], image.Data[i * 4 + 2], image.Data[i * 4 + 3]);
            }
            Texture2D texture = new Texture2D(image.Width, image.Height, pixels);
            texture.Name = assetName;
            return texture;
        }

        // XNA's font description XML: Size and Spacing are read, the rest is ignored.
        static SpriteFont LoadFont(string path)
        {
            XDocument document = XDocument.Load(path);
            XElement size = document.Descendants("Size").FirstOrDefault();
            XElement spacing = document.Descendants("Spacing").FirstOrDefault();
            if (size == null)
            {
                throw new InvalidDataException("The font description has no Size.");
            }
            return new SpriteFont(float.Parse(size.Value.Trim(), CultureInfo.InvariantCulture),
                spacing == null ? 0 : float.Parse(spacing.Value.Trim(), CultureInfo.InvariantCulture));
        }
    }
}
