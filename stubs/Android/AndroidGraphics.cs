// Stand-in for Android.Graphics / .Drawables (no Android workload here): colours, bitmaps kept as their encoded bytes, typefaces; only the members MelneTix calls.
using System;
using System.Globalization;
using System.IO;

namespace Android.Graphics
{
    public readonly struct Color(int argb)
    {
        public Color(int r, int g, int b, int a = 255) : this((a << 24) | (r << 16) | (g << 8) | b)
        {
        }

        public byte A => (byte)(argb >> 24);
        public byte R => (byte)(argb >> 16);
        public byte G => (byte)(argb >> 8);
        public byte B => (byte)argb;
        public static Color Black => new Color(0, 0, 0);
        public static Color White => new Color(255, 255, 255);
        public static Color Gray => new Color(0x88, 0x88, 0x88);
        public static Color Red => new Color(255, 0, 0);
        public static Color Transparent => new Color(0);

        public int ToArgb() => argb;

        public static Color ParseColor(string text)
        {
            var hex = text.TrimStart('#');
            // Short forms such as "#F0A" become "FF00AA" and the '#' may be missing; Android
            // accepts only #RRGGBB, #AARRGGBB or a colour name, and throws otherwise.
            hex = hex.Length <= 4 ? string.Concat(Array.ConvertAll(hex.ToCharArray(), c => new string(c, 2))) : hex;
            var value = uint.Parse(hex, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
            return new Color(unchecked((int)(hex.Length == 6 ? value | 0xFF000000 : value)));
        }

        public override string ToString() => "#" + argb.ToString("X8");
    }

    public class Bitmap(byte[] bytes, int sampleSize) : Java.Lang.Object
    {
        public byte[] Bytes { get; } = bytes;
        public int SampleSize { get; } = sampleSize;

        public bool Compress(CompressFormat format, int quality, Stream stream)
        {
            // The format and quality are ignored and the stored bytes are written back as they
            // are.
            stream.Write(Bytes, 0, Bytes.Length);
            return true;
        }

        public enum CompressFormat
        {
            Jpeg, Png, Webp
        }
    }

    public static class BitmapFactory
    {
        public static Bitmap DecodeByteArray(byte[] data, int offset, int length, Options opts = null) =>
            data == null || length <= 0 ? null : new Bitmap(data.AsSpan(offset, length).ToArray(), Math.Max(1, opts?.InSampleSize ?? 1));

        public class Options : Java.Lang.Object
        {
            public int InSampleSize { get; set; }
        }
    }

    public class Typeface : Java.Lang.Object
    {
        public static Typeface Default { get; } = new Typeface();
        public static Typeface DefaultBold { get; } = new Typeface();
    }
}

namespace Android.Graphics.Drawables
{
    public class Drawable : Java.Lang.Object
    {
        public int ResourceId { get; set; }
        public string Name { get; set; }
    }
}
