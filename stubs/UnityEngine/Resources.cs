// Stand-in for Unity's assets and their loading (UnityEngine Resources, TextAsset, Texture, Texture2D, Sprite), written for this port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using SkiaSharp;
using StandIn;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] data;
        public TextAsset() : this("") { }
        public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
        internal TextAsset(byte[] bytes) { data = bytes; }
        public string text
        {
            get
            {
                var s = Encoding.UTF8.GetString(data);
                return s.Length > 0 && s[0] == '\uFEFF' ? s.Substring(1) : s;
            }
        }
        public byte[] bytes => (byte[])data.Clone();
        public override string ToString() => text;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    // Pixels are kept row by row from the bottom row up, as Unity does.
    public class Texture2D : Texture
    {
        Color[] pixels;
        int w, h;

        public Texture2D(int width, int height)
        {
            w = width; h = height;
            pixels = new Color[width * height];
        }

        public override int width { get => w; set { } }
        public override int height { get => h; set { } }

        public Color[] GetPixels() => (Color[])pixels.Clone();
        public void SetPixels(Color[] colors)
        {
            if (colors == null || colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            Array.Copy(colors, pixels, pixels.Length);
        }
        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            CheckBlock(x, y, blockWidth, blockHeight);
            if (colors == null || colors.Length < blockWidth * blockHeight) throw new ArgumentException("Array size must be at least width*height");
            for (int j = 0; j < blockHeight; j++)
                Array.Copy(colors, j * blockWidth, pixels, (y + j) * w + x, blockWidth);
        }
        void CheckBlock(int x, int y, int bw, int bh)
        {
            if (x < 0 || y < 0 || bw < 0 || bh < 0 || x + bw > w || y + bh > h)
                throw new ArgumentException("Texture rectangle is out of bounds (" + x + " + " + bw + " > " + w + " or " + y + " + " + bh + " > " + h + ")");
        }

        public byte[] EncodeToPNG()
        {
            using var bmp = new SKBitmap(new SKImageInfo(w, h, SKColorType.Rgba8888, SKAlphaType.Unpremul));
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    Color32 c = pixels[y * w + x];
                    bmp.SetPixel(x, h - 1 - y, new SKColor(c.r, c.g, c.b, c.a));
                }
            using var data = bmp.Encode(SKEncodedImageFormat.Png, 100);
            return data.ToArray();
        }

        public bool LoadImage(byte[] data)
        {
            using var bmp = SKBitmap.Decode(data);
            if (bmp == null) return false;
            w = bmp.Width; h = bmp.Height;
            pixels = new Color[w * h];
            for (int y = 0; y < h; y++)
                for (int x = 0; x < w; x++)
                {
                    var c = bmp.GetPixel(x, h - 1 - y);
                    pixels[y * w + x] = new Color32(c.Red, c.Green, c.Blue, c.Alpha);
                }
            return true;
        }
    }

    public sealed class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, rect = rect, pivot = pivot, pixelsPerUnit = pixelsPerUnit, name = texture?.name ?? "" };
    }

    // Reads the Resources folder next to the program; each asset is loaded once.
    public static class Resources
    {
        static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
        static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
        public static Object Load(string path, Type type)
        {
            if (path == null) return null;
            foreach (var ext in Extensions(type))
            {
                var file = FindFile(path + ext);
                if (file == null) continue;
                var asset = AsType(LoadFile(file, type), type);
                if (asset != null) return asset;
            }
            return null;
        }

        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            var dir = FindDirectory(path ?? "");
            var result = new List<Object>();
            if (dir == null) return result.ToArray();
            var exts = Extensions(type);
            foreach (var file in Directory.GetFiles(dir).OrderBy(f => Path.GetFileName(f), StringComparer.Ordinal))
            {
                if (!exts.Contains(Path.GetExtension(file).ToLowerInvariant())) continue;
                var asset = AsType(LoadFile(file, type), type);
                if (asset != null) result.Add(asset);
            }
            return result.ToArray();
        }

        static string[] Extensions(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type) || type.IsInterface) return new[] { ".json" };
            if (type == typeof(TextAsset)) return new[] { ".xml", ".txt", ".bytes" };
            if (typeof(Texture).IsAssignableFrom(type) || type == typeof(Sprite)) return new[] { ".png" };
            return new[] { ".json", ".png", ".xml", ".txt", ".bytes" };
        }

        static Object AsType(Object asset, Type type)
        {
            if (asset == null) return null;
            if (type.IsInstanceOfType(asset)) return asset;
            if (asset is GameObject go && (typeof(Component).IsAssignableFrom(type) || type.IsInterface)) return go.GetComponent(type);
            return null;
        }

        // A .png gives a Texture2D, or a Sprite when a Sprite is asked for.
        static Object LoadFile(string file, Type type)
        {
            var ext = Path.GetExtension(file).ToLowerInvariant();
            bool sprite = ext == ".png" && type == typeof(Sprite);
            var key = file + (sprite ? "#sprite" : "");
            if (cache.TryGetValue(key, out var cached)) return cached;
            var name = Path.GetFileNameWithoutExtension(file);
            Object asset;
            switch (ext)
            {
                case ".json":
                    asset = PrefabLoader.Load(file, name, cache);
                    break;
                case ".png":
                    if (sprite)
                    {
                        var tex = (Texture2D)LoadFile(file, typeof(Texture2D));
                        // Every sprite made here spans the whole image, with a centred pivot and
                        // 100 pixels per unit, whereas Unity takes these values from the texture's
                        // import settings.
                        asset = tex == null ? null : Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), new Vector2(0.5f, 0.5f));
                    }
                    else
                    {
                        var tex = new Texture2D(1, 1);
                        asset = tex.LoadImage(File.ReadAllBytes(file)) ? tex : null;
                    }
                    break;
                default:
                    asset = new TextAsset(File.ReadAllBytes(file));
                    break;
            }
            if (asset != null) asset.name = name;
            cache[key] = asset;
            return asset;
        }

        // Unity's resource paths do not mind letter case; the file system here does.
        static string FindFile(string relative)
        {
            var full = Path.Combine(Root, relative);
            if (File.Exists(full)) return full;
            var dir = FindDirectory(Path.GetDirectoryName(relative) ?? "");
            if (dir == null) return null;
            var fileName = Path.GetFileName(relative);
            return Directory.GetFiles(dir).FirstOrDefault(f => string.Equals(Path.GetFileName(f), fileName, StringComparison.OrdinalIgnoreCase));
        }

        static string FindDirectory(string relative)
        {
            var dir = Root;
            if (!Directory.Exists(dir)) return null;
            foreach (var part in relative.Split('/', '\\'))
            {
                if (part.Length == 0) continue;
                var exact = Path.Combine(dir, part);
                if (Directory.Exists(exact)) { dir = exact; continue; }
                dir = Directory.GetDirectories(dir).FirstOrDefault(d => string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase));
                if (dir == null) return null;
            }
            return dir;
        }
    }
}
