// Small replacement of Eto.Drawing handing on to System.Drawing: the colours, geometry, fonts, images and graphics the plug-in's dialogs use.
using System;
using System.IO;
using SD = System.Drawing;

namespace Eto.Drawing
{
    public struct Color
    {
        internal SD.Color C;

        internal Color(SD.Color c)
        {
            C = c;
        }

        // Channels from 0 to 1, as in Eto
        public float R => C.R / 255f;
        public float G => C.G / 255f;
        public float B => C.B / 255f;

        public static Color FromArgb(int red, int green, int blue, int alpha) => new Color(SD.Color.FromArgb(alpha, red, green, blue));

        public static Color FromRgb(int rgb) => FromArgb((rgb >> 16) & 255, (rgb >> 8) & 255, rgb & 255, 255);
    }

    public static class Colors
    {
        public static Color Black => Color.FromArgb(0, 0, 0, 255);
        public static Color Blue => Color.FromArgb(0, 0, 255, 255);
        public static Color White => Color.FromArgb(255, 255, 255, 255);
    }

    public struct Size
    {
        public Size(int width, int height)
        {
            Width = width;
            Height = height;
        }

        public int Width { get; }
        public int Height { get; }
    }

    public struct SizeF
    {
        internal SizeF(float width, float height)
        {
            Width = width;
            Height = height;
        }

        public float Width { get; }
        public float Height { get; }
    }

    public struct Point
    {
        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X { get; }
        public int Y { get; }

        public static Point Round(PointF point) => new Point((int)Math.Round(point.X), (int)Math.Round(point.Y));
    }

    public struct PointF
    {
        internal PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X { get; }
        public float Y { get; }
    }

    public struct RectangleF
    {
        public RectangleF(float x, float y, float width, float height)
        {
            X = x;
            Y = y;
            Width = width;
            Height = height;
        }

        public float X { get; }
        public float Y { get; }
        public float Width { get; }
        public float Height { get; }
    }

    public struct Padding
    {
        internal System.Windows.Forms.Padding P;

        public Padding(int all) : this(all, all, all, all)
        {
        }

        public Padding(int horizontal, int vertical) : this(horizontal, vertical, horizontal, vertical)
        {
        }

        public Padding(int left, int top, int right, int bottom)
        {
            P = new System.Windows.Forms.Padding(left, top, right, bottom);
        }

        public static implicit operator Padding(int all) => new Padding(all);
    }

    public enum FontStyle
    {
        None
    }

    public enum FontDecoration
    {
        None
    }

    public class Font
    {
        internal readonly SD.Font Native;

        internal Font(SD.Font native)
        {
            Native = native;
        }
    }

    public static class Fonts
    {
        public static Font Sans(float size) => new Font(new SD.Font(SD.FontFamily.GenericSansSerif, size));

        // Only FontStyle.None and FontDecoration.None exist here
        public static Font Sans(float size, FontStyle style, FontDecoration decoration) => Sans(size);
    }

    public abstract class Image
    {
        internal SD.Image Native;
    }

    public class Bitmap : Image
    {
        public Bitmap(Stream stream)
        {
            // Copied so that the stream may be closed at once
            using (var image = new SD.Bitmap(stream))
            {
                Native = new SD.Bitmap(image);
            }
        }
    }

    public interface IGraphicsPath : IDisposable
    {
    }

    public class GraphicsPath : IGraphicsPath
    {
        internal readonly SD.Drawing2D.GraphicsPath Native = new SD.Drawing2D.GraphicsPath();

        public static IGraphicsPath GetRoundRect(RectangleF rectangle, float radius)
        {
            var path = new GraphicsPath();
            var p = path.Native;
            float d = radius * 2, right = rectangle.X + rectangle.Width - d, bottom = rectangle.Y + rectangle.Height - d;
            p.AddArc(rectangle.X, rectangle.Y, d, d, 180, 90);
            p.AddArc(right, rectangle.Y, d, d, 270, 90);
            p.AddArc(right, bottom, d, d, 0, 90);
            p.AddArc(rectangle.X, bottom, d, d, 90, 90);
            p.CloseFigure();
            return path;
        }

        public void Dispose() => Native.Dispose();
    }

    public class Graphics
    {
        private readonly SD.Graphics _g;

        internal Graphics(SD.Graphics g)
        {
            _g = g;
            _g.SmoothingMode = SD.Drawing2D.SmoothingMode.AntiAlias;
        }

        public void FillPath(Color color, IGraphicsPath path)
        {
            using (var brush = new SD.SolidBrush(color.C))
            {
                _g.FillPath(brush, ((GraphicsPath)path).Native);
            }
        }

        public void DrawPath(Color color, IGraphicsPath path)
        {
            using (var pen = new SD.Pen(color.C))
            {
                _g.DrawPath(pen, ((GraphicsPath)path).Native);
            }
        }

        public SizeF MeasureString(Font font, string text)
        {
            var size = _g.MeasureString(text, font.Native);
            return new SizeF(size.Width, size.Height);
        }

        public void DrawText(Font font, Color color, float x, float y, string text)
        {
            using (var brush = new SD.SolidBrush(color.C))
            {
                _g.DrawString(text, font.Native, brush, x, y);
            }
        }
    }
}
