// Stand-in for the XNA Framework 3.1 (Microsoft.Xna.Framework.Content): loads an asset by name,
// with any extension, from RootDirectory beside the executable.
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;

namespace Microsoft.Xna.Framework.Content
{
    public class ContentLoadException : Exception
    {
        public ContentLoadException(string message)
            : base(message)
        {
        }
    }

    public class ContentManager
    {
        readonly Dictionary<string, object> loaded = new Dictionary<string, object>();

        internal ContentManager()
        {
        }

        public string RootDirectory { get; set; }

        public T Load<T>(string assetName)
        {
            lock (loaded)
            {
                object asset;
                if (!loaded.TryGetValue(assetName, out asset))
                {
                    // XNA reads a compiled .xnb file here; this stub gives a texture only its PNG
                    // width and height, makes sounds, songs, fonts and models as empty objects,
                    // and XML-deserializes any other type.
                    asset = Read(typeof(T), FindFile(assetName));
                    loaded[assetName] = asset;
                }
                return (T)asset;
            }
        }

        string FindFile(string assetName)
        {
            string path = Path.Combine(AppContext.BaseDirectory, RootDirectory ?? "", assetName);
            string directory = Path.GetDirectoryName(path);
            if (Directory.Exists(directory))
            {
                // Any extension matches, and the stub takes whichever file Directory.GetFiles
                // lists first.
                foreach (string file in Directory.GetFiles(directory, Path.GetFileName(path) + ".*"))
                {
                    return file;
                }
            }
            throw new ContentLoadException("File not found: " + assetName);
        }

        static object Read(Type type, string file)
        {
            if (type == typeof(Texture2D))
            {
                // A PNG keeps its width and height as big-endian ints at bytes 16 and 20.
                byte[] header = new byte[24];
                using (FileStream stream = File.OpenRead(file))
                {
                    stream.ReadExactly(header, 0, header.Length);
                }
                return new Texture2D(BigEndian(header, 16), BigEndian(header, 20));
            }
            if (type == typeof(SoundEffect) || type == typeof(Song) || type == typeof(SpriteFont) || type == typeof(Model))
            {
                return Activator.CreateInstance(type, true);
            }
            using (FileStream stream = File.OpenRead(file))
            {
                return new XmlSerializer(type).Deserialize(stream);
            }
        }

        static int BigEndian(byte[] bytes, int offset)
        {
            return (bytes[offset] << 24) | (bytes[offset + 1] << 16) | (bytes[offset + 2] << 8) | bytes[offset + 3];
        }
    }
}
