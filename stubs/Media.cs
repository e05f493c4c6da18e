// A stand-in for the NETMF host: colours, brushes, pens and the drawing context of its
// presentation layer (Microsoft.SPOT.Presentation.Media), drawn with System.Drawing.
using Drawing = System.Drawing;

namespace Microsoft.SPOT.Presentation.Media
{
    /// <summary>
    /// A colour as 0xBBGGRR.
    /// </summary>
    public enum Color : uint
    {
        Black = 0x000000,
        White = 0xFFFFFF
    }

    public static class Colors
    {
        public const Color Black = Color.Black;
        public const Color White = Color.White;
        public const Color Red = (Color)0x0000FF;
        public const Color Green = (Color)0x008000;
        public const Color Blue = (Color)0xFF0000;
    }

    public static class ColorUtility
    {
        public static Color ColorFromRGB(byte r, byte g, byte b)
        {
            return (Color)(r | (uint)g << 8 | (uint)b << 16);
        }

        internal static Drawing.Color ToDrawing(Color color)
        {
            uint bgr = (uint)color;
            return Drawing.Color.FromArgb((int)(bgr & 0xFF), (int)(bgr >> 8 & 0xFF), (int)(bgr >> 16 & 0xFF));
        }
    }

    public abstract class Brush
    {
        internal Color Color;
    }

    public class SolidColorBrush : Brush
    {
        public SolidColorBrush(Color color)
        {
            Color = color;
        }
    }

    public class Pen
    {
        internal readonly Color Color;
        internal readonly int Thickness;

        public Pen(Color color) : this(color, 1)
        {
        }

        public Pen(Color color, int thickness)
        {
            Color = color;
            Thickness = thickness;
        }

        internal Drawing.Pen ToDrawing()
        {
            return new Drawing.Pen(ColorUtility.ToDrawing(Color), Thickness);
        }
    }

    public enum TextAlignment
    {
        Left,
        Center,
        Right
    }

    public enum TextTrimming
    {
        /// <summary>
        /// NETMF's TextTrimming also has None, which this stub lacks.
        /// </summary>
        CharacterEllipsis,
        WordEllipsis
    }

    /// <summary>
    /// Draws into the screen's bitmap, offset to the element's top-left and clipped to its box.
    /// </summary>
    public class DrawingContext
    {
        internal readonly Drawing.Graphics Graphics;

        internal DrawingContext(Drawing.Graphics graphics)
        {
            Graphics = graphics;
        }

        public void DrawRectangle(Brush brush, Pen pen, int x, int y, int width, int height)
        {
            using (Drawing.SolidBrush fill = new Drawing.SolidBrush(ColorUtility.ToDrawing(brush.Color)))
            {
                Graphics.FillRectangle(fill, x, y, width, height);
            }
            using (Drawing.Pen border = pen.ToDrawing())
            {
                Graphics.DrawRectangle(border, x, y, width - 1, height - 1);
            }
        }

        public void DrawText(string text, Font font, Color color, int x, int y)
        {
            using (Drawing.SolidBrush brush = new Drawing.SolidBrush(ColorUtility.ToDrawing(color)))
            {
                Graphics.DrawString(text, font.Face, brush, x, y, Font.Format);
            }
        }

        /// <summary>
        /// Draws the text in the box, aligned and trimmed to fit; nothing is left over.
        /// </summary>
        public bool DrawText(ref string text, Font font, Color color, int x, int y, int width, int height,
                             TextAlignment alignment, TextTrimming trimming)
        {
            using (Drawing.StringFormat format = (Drawing.StringFormat)Font.Format.Clone())
            using (Drawing.SolidBrush brush = new Drawing.SolidBrush(ColorUtility.ToDrawing(color)))
            {
                format.Alignment = alignment == TextAlignment.Left ? Drawing.StringAlignment.Near
                    : alignment == TextAlignment.Center ? Drawing.StringAlignment.Center : Drawing.StringAlignment.Far;
                format.Trimming = trimming == TextTrimming.WordEllipsis ? Drawing.StringTrimming.EllipsisWord : Drawing.StringTrimming.EllipsisCharacter;
                Graphics.DrawString(text, font.Face, brush, new Drawing.RectangleF(x, y, width, height), format);
            }
            // Unlike NETMF, where the part that does not fit stays in text and the call returns
            // false, this stub always empties text and returns true.
            text = string.Empty;
            return true;
        }

        public void DrawLine(Pen pen, int x0, int y0, int x1, int y1)
        {
            using (Drawing.Pen line = pen.ToDrawing())
            {
                Graphics.DrawLine(line, x0, y0, x1, y1);
            }
        }
    }
}

namespace Microsoft.SPOT.Presentation.Shapes
{
    /// <summary>
    /// The program imports this namespace and draws no shape.
    /// </summary>
    public abstract class Shape : UIElement
    {
    }
}
