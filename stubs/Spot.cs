// A stand-in for the NETMF host: the runtime's application and dispatcher, bitmaps, fonts, the
// resource loader and debug output (Microsoft.SPOT), written from the program's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Resources;
using Microsoft.SPOT.Presentation;
using Microsoft.SPOT.Presentation.Media;
using Drawing = System.Drawing;
using Forms = System.Windows.Forms;

namespace Microsoft.SPOT
{
    public delegate void EventHandler(object sender, EventArgs e);

    public class EventArgs
    {
    }

    public delegate object DispatcherOperationCallback(object arg);

    public static class Debug
    {
        public static void Print(string message)
        {
            Console.WriteLine(message);
        }
    }

    /// <summary>
    /// The LCD window's message loop. A callback queued before the loop starts runs when it starts;
    /// one queued after the loop has ended is dropped.
    /// </summary>
    public sealed class Dispatcher
    {
        private readonly List<Action> _queued = new List<Action>();
        private Forms.Control _loop;
        private bool _ended;

        public void BeginInvoke(DispatcherOperationCallback method, object args)
        {
            Post(delegate { method(args); });
        }

        internal void Post(Action action)
        {
            lock (_queued)
            {
                if (_ended)
                {
                    return;
                }
                if (_loop == null)
                {
                    _queued.Add(action);
                }
                else
                {
                    _loop.BeginInvoke(action);
                }
            }
        }

        internal void Start(Forms.Control loop)
        {
            lock (_queued)
            {
                _loop = loop;
                foreach (Action action in _queued)
                {
                    loop.BeginInvoke(action);
                }
                _queued.Clear();
            }
        }

        internal void End()
        {
            lock (_queued)
            {
                _ended = true;
            }
        }
    }

    public class Application
    {
        internal static Application Current;
        internal LcdWindow Lcd;
        private readonly Dispatcher _dispatcher = new Dispatcher();

        public Application()
        {
            Current = this;
        }

        public Dispatcher Dispatcher
        {
            get { return _dispatcher; }
        }

        /// <summary>
        /// Shows the window on the LCD and runs the message loop on this thread until it ends.
        /// </summary>
        public void Run(Window window)
        {
            Lcd = new LcdWindow(this, window);
            Forms.Application.Run(Lcd);
            _dispatcher.End();
        }
    }

    /// <summary>
    /// The NETMF SDK's .tinyfnt fonts can't be had: every font is one System.Drawing face at a fixed
    /// pixel height.
    /// </summary>
    public class Font
    {
        internal static readonly Drawing.StringFormat Format = MeasuringFormat();
        private static readonly Drawing.Graphics Measurer = Drawing.Graphics.FromImage(new Drawing.Bitmap(1, 1));
        internal readonly Drawing.Font Face = new Drawing.Font(Drawing.FontFamily.GenericSansSerif, 9, Drawing.GraphicsUnit.Pixel);

        private static Drawing.StringFormat MeasuringFormat()
        {
            Drawing.StringFormat format = (Drawing.StringFormat)Drawing.StringFormat.GenericTypographic.Clone();
            format.FormatFlags |= Drawing.StringFormatFlags.MeasureTrailingSpaces;
            return format;
        }

        // Mono's System.Drawing draws a line's descenders up to two pixels below the face's height.
        public int Height
        {
            get { return Face.Height + 2; }
        }

        public int CharWidth(char c)
        {
            int width, height;
            ComputeExtent(c.ToString(), out width, out height);
            return width;
        }

        public void ComputeExtent(string text, out int width, out int height)
        {
            lock (Measurer)
            {
                width = (int)Math.Ceiling(Measurer.MeasureString(text, Face, int.MaxValue, Format).Width);
            }
            height = Height;
        }
    }

    public static class ResourceUtility
    {
        /// <summary>
        /// The host's resource loader. Fonts are the only resources the program loads, and each is
        /// the stand-in's Font.
        /// </summary>
        public static object GetObject(ResourceManager rm, Enum id)
        {
            if (id.GetType().Name == "FontResources")
            {
                return new Font();
            }
            throw new ArgumentException("No such resource: " + id);
        }
    }

    public class Bitmap
    {
        public enum BitmapImageType
        {
            Jpeg
        }

        internal readonly Drawing.Bitmap Pixels;

        public Bitmap(int width, int height)
        {
            Pixels = new Drawing.Bitmap(width, height);
            Clear();
        }

        /// <summary>
        /// Decodes the image at the start of the bytes; what follows its end is ignored, and bytes
        /// that don't decode throw.
        /// </summary>
        public Bitmap(byte[] imageData, BitmapImageType type)
        {
            using (MemoryStream stream = new MemoryStream(imageData))
            using (Drawing.Image decoded = Drawing.Image.FromStream(stream))
            {
                Pixels = new Drawing.Bitmap(decoded);
            }
        }

        public int Width
        {
            get { return Pixels.Width; }
        }

        public int Height
        {
            get { return Pixels.Height; }
        }

        public void Clear()
        {
            using (Drawing.Graphics g = Drawing.Graphics.FromImage(Pixels))
            {
                g.Clear(Drawing.Color.Black);
            }
        }

        public void DrawText(string text, Font font, Color color, int x, int y)
        {
            using (Drawing.Graphics g = Drawing.Graphics.FromImage(Pixels))
            {
                new DrawingContext(g).DrawText(text, font, color, x, y);
            }
        }

        public void DrawLine(Color color, int thickness, int x0, int y0, int x1, int y1)
        {
            using (Drawing.Graphics g = Drawing.Graphics.FromImage(Pixels))
            {
                new DrawingContext(g).DrawLine(new Pen(color, thickness), x0, y0, x1, y1);
            }
        }

        public void StretchImage(int xDst, int yDst, Bitmap bitmap, int widthDst, int heightDst, ushort opacity)
        {
            using (Drawing.Graphics g = Drawing.Graphics.FromImage(Pixels))
            using (Drawing.Imaging.ImageAttributes attributes = new Drawing.Imaging.ImageAttributes())
            {
                attributes.SetColorMatrix(new Drawing.Imaging.ColorMatrix { Matrix33 = opacity / 255f });
                g.DrawImage(bitmap.Pixels, new Drawing.Rectangle(xDst, yDst, widthDst, heightDst),
                            0, 0, bitmap.Width, bitmap.Height, Drawing.GraphicsUnit.Pixel, attributes);
            }
        }
    }
}
