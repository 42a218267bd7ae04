// Stand-in for the Unity engine's WWW, written for this project's scripts; not the engine's code.
// Only file URLs ("file://<path>") are served: the file is read at once in the constructor, so the
// request is done when it is made; other URLs, missing files and files that are not PNG or JPEG
// images give an error.
using System;
using System.IO;

namespace UnityEngine
{
    public class WWW : IDisposable
    {
        private const string FileScheme = "file://";
        private readonly Texture2D image;

        /// <summary>Null on success, else what went wrong.</summary>
        public string error { get; private set; }

        public bool isDone { get { return true; } }

        public WWW(string url)
        {
            if (url == null || !url.StartsWith(FileScheme, StringComparison.OrdinalIgnoreCase))
            {
                error = "Unsupported URL (only file:// is served): " + url;
                return;
            }
            string path = url.Substring(FileScheme.Length);
            if (!File.Exists(path))
                path = Uri.UnescapeDataString(path);
            if (!File.Exists(path))
            {
                error = "Couldn't open file " + path;
                return;
            }
            image = Texture2D.Decode(File.ReadAllBytes(path));
            if (image == null)
                error = "Not a PNG or JPEG image: " + path;
        }

        /// <summary>A new texture with the downloaded image each time, as in the engine.</summary>
        public Texture2D texture
        {
            get
            {
                if (image == null) return null;
                var tex = new Texture2D(image.width, image.height, TextureFormat.RGBA32, false);
                tex.SetPixels(image.GetPixels());
                return tex;
            }
        }

        public void Dispose() { }
    }
}
