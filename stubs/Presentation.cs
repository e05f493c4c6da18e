// A stand-in for the NETMF host: its presentation layer (Microsoft.SPOT.Presentation) and the
// board's 480x272 LCD, shown as one window, written from the program's calls.
using System;
using System.Collections.Generic;
using Microsoft.SPOT.Input;
using Microsoft.SPOT.Presentation.Media;
using Drawing = System.Drawing;
using Forms = System.Windows.Forms;

namespace Microsoft.SPOT.Presentation
{
    public enum HorizontalAlignment
    {
        Left,
        Center,
        Right,
        Stretch
    }

    public enum VerticalAlignment
    {
        Top,
        Center,
        Bottom,
        Stretch
    }

    public enum Visibility
    {
        /// <summary>
        /// NETMF's Visibility also has Collapsed, which this stub lacks.
        /// </summary>
        Visible,
        Hidden
    }

    public static class SystemMetrics
    {
        /// <summary>
        /// These are fixed at the board's 480x272 here, whereas NETMF's SystemMetrics reports the
        /// size of the display the runtime finds.
        /// </summary>
        public static int ScreenWidth
        {
            get { return 480; }
        }

        public static int ScreenHeight
        {
            get { return 272; }
        }
    }

    public abstract class UIElement
    {
        private static readonly UIElement[] NoChildren = new UIElement[0];

        private int _width = -1, _height = -1;
        private int _offsetX, _offsetY, _renderWidth, _renderHeight;
        internal int DesiredWidth, DesiredHeight;
        // Where the last repaint put this element on the screen, and the part of it that shows.
        internal int ScreenX, ScreenY;
        private Drawing.Rectangle _clip;

        public HorizontalAlignment HorizontalAlignment = HorizontalAlignment.Stretch;
        public VerticalAlignment VerticalAlignment = VerticalAlignment.Stretch;
        public Visibility Visibility = Visibility.Visible;

        public int Width
        {
            get { return _width >= 0 ? _width : _renderWidth; }
            set { _width = value; }
        }

        public int Height
        {
            get { return _height >= 0 ? _height : _renderHeight; }
            set { _height = value; }
        }

        internal virtual UIElement[] VisualChildren
        {
            get { return NoChildren; }
        }

        internal void Measure(int availableWidth, int availableHeight)
        {
            MeasureOverride(availableWidth, availableHeight, out DesiredWidth, out DesiredHeight);
            if (_width >= 0)
            {
                DesiredWidth = _width;
            }
            if (_height >= 0)
            {
                DesiredHeight = _height;
            }
        }

        public void Arrange(int finalRectX, int finalRectY, int finalRectWidth, int finalRectHeight)
        {
            _offsetX = finalRectX;
            _offsetY = finalRectY;
            _renderWidth = finalRectWidth;
            _renderHeight = finalRectHeight;
            ArrangeOverride(finalRectWidth, finalRectHeight);
        }

        /// <summary>
        /// Lays this element out again where it stands, at its desired size.
        /// </summary>
        public void UpdateLayout()
        {
            Measure(_renderWidth, _renderHeight);
            Arrange(_offsetX, _offsetY, DesiredWidth, DesiredHeight);
        }

        /// <summary>
        /// Lays this element out in its parent's whole area by its alignments: Stretch fills, the
        /// others use its desired size.
        /// </summary>
        internal void Place(int width, int height)
        {
            Measure(width, height);
            int w = HorizontalAlignment == HorizontalAlignment.Stretch && _width < 0 ? width : DesiredWidth;
            int h = VerticalAlignment == VerticalAlignment.Stretch && _height < 0 ? height : DesiredHeight;
            int x = HorizontalAlignment == HorizontalAlignment.Left ? 0 : HorizontalAlignment == HorizontalAlignment.Right ? width - w : (width - w) / 2;
            int y = VerticalAlignment == VerticalAlignment.Top ? 0 : VerticalAlignment == VerticalAlignment.Bottom ? height - h : (height - h) / 2;
            Arrange(x, y, w, h);
        }

        protected virtual void MeasureOverride(int availableWidth, int availableHeight, out int desiredWidth, out int desiredHeight)
        {
            desiredWidth = 0;
            desiredHeight = 0;
        }

        protected virtual void ArrangeOverride(int arrangeWidth, int arrangeHeight)
        {
        }

        public void GetLayoutOffset(out int x, out int y)
        {
            x = _offsetX;
            y = _offsetY;
        }

        public void Invalidate()
        {
            Application application = Application.Current;
            if (application != null && application.Lcd != null)
            {
                application.Lcd.AskRepaint();
            }
        }

        public virtual void OnRender(DrawingContext dc)
        {
        }

        protected virtual void OnTouchDown(TouchEventArgs e)
        {
        }

        protected virtual void OnTouchUp(TouchEventArgs e)
        {
        }

        protected virtual void OnTouchMove(TouchEventArgs e)
        {
        }

        internal void RaiseTouch(int action, TouchEventArgs e)
        {
            if (action == 0)
            {
                OnTouchDown(e);
            }
            else if (action == 1)
            {
                OnTouchMove(e);
            }
            else
            {
                OnTouchUp(e);
            }
        }

        internal void Render(Drawing.Graphics g, int parentX, int parentY, Drawing.Rectangle parentClip)
        {
            if (Visibility != Visibility.Visible)
            {
                return;
            }
            ScreenX = parentX + _offsetX;
            ScreenY = parentY + _offsetY;
            _clip = Drawing.Rectangle.Intersect(parentClip, new Drawing.Rectangle(ScreenX, ScreenY, _renderWidth, _renderHeight));
            g.ResetTransform();
            g.TranslateTransform(ScreenX, ScreenY);
            g.SetClip(new Drawing.Rectangle(_clip.X - ScreenX, _clip.Y - ScreenY, _clip.Width, _clip.Height));
            OnRender(new DrawingContext(g));
            foreach (UIElement child in VisualChildren)
            {
                child.Render(g, ScreenX, ScreenY, _clip);
            }
        }

        /// <summary>
        /// The topmost visible element at the screen point: the deepest first, the last-added sibling
        /// first.
        /// </summary>
        internal UIElement HitTest(int x, int y)
        {
            if (Visibility != Visibility.Visible || !_clip.Contains(x, y))
            {
                return null;
            }
            UIElement[] children = VisualChildren;
            for (int i = children.Length - 1; i >= 0; i--)
            {
                UIElement hit = children[i].HitTest(x, y);
                if (hit != null)
                {
                    return hit;
                }
            }
            return this;
        }
    }

    public class UIElementCollection
    {
        internal readonly List<UIElement> Items = new List<UIElement>();
        private readonly UIElement _owner;

        internal UIElementCollection(UIElement owner)
        {
            _owner = owner;
        }

        public void Add(UIElement element)
        {
            Items.Add(element);
            _owner.Invalidate();
        }

        public void Remove(UIElement element)
        {
            Items.Remove(element);
            _owner.Invalidate();
        }

        public void Clear()
        {
            Items.Clear();
            _owner.Invalidate();
        }
    }

    public class Window : UIElement
    {
        private UIElement _child;

        public UIElement Child
        {
            get { return _child; }
            set
            {
                _child = value;
                Invalidate();
            }
        }

        internal override UIElement[] VisualChildren
        {
            get { return _child == null ? base.VisualChildren : new UIElement[] { _child }; }
        }

        protected override void ArrangeOverride(int arrangeWidth, int arrangeHeight)
        {
            if (_child != null)
            {
                _child.Place(arrangeWidth, arrangeHeight);
            }
        }
    }

    /// <summary>
    /// The LCD: a window whose client area is the screen, showing the last repaint. Its mouse is the
    /// touch panel; closing it is the board's power switch.
    /// </summary>
    internal sealed class LcdWindow : Forms.Form
    {
        private readonly Application _application;
        internal readonly Window Root;
        internal readonly Drawing.Bitmap Frame = new Drawing.Bitmap(SystemMetrics.ScreenWidth, SystemMetrics.ScreenHeight);
        private bool _repaintAsked;

        internal LcdWindow(Application application, Window root)
        {
            _application = application;
            Root = root;
            Text = "SH7262 LCD 480x272";
            ClientSize = new Drawing.Size(SystemMetrics.ScreenWidth, SystemMetrics.ScreenHeight);
            FormBorderStyle = Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            MouseDown += delegate(object sender, Forms.MouseEventArgs e) { Touch.Touch.Down(e.X, e.Y); };
            MouseMove += delegate(object sender, Forms.MouseEventArgs e)
            {
                if (e.Button == Forms.MouseButtons.Left)
                {
                    Touch.Touch.Move(e.X, e.Y);
                }
            };
            MouseUp += delegate(object sender, Forms.MouseEventArgs e) { Touch.Touch.Up(e.X, e.Y); };
            FormClosing += delegate { Environment.Exit(0); };
            Load += delegate
            {
                _application.Dispatcher.Start(this);
                AskRepaint();
            };
        }

        /// <summary>
        /// Asks for one repaint of the whole screen on the dispatcher; one asked for before it is done
        /// starts no other.
        /// </summary>
        internal void AskRepaint()
        {
            lock (Frame)
            {
                if (_repaintAsked)
                {
                    return;
                }
                _repaintAsked = true;
            }
            _application.Dispatcher.Post(Repaint);
        }

        private void Repaint()
        {
            int width = SystemMetrics.ScreenWidth, height = SystemMetrics.ScreenHeight;
            Root.Measure(width, height);
            Root.Arrange(0, 0, width, height);
            using (Drawing.Graphics g = Drawing.Graphics.FromImage(Frame))
            {
                // The program writes its messages in black on the screen's own white.
                g.Clear(Drawing.Color.White);
                Root.Render(g, 0, 0, new Drawing.Rectangle(0, 0, width, height));
            }
            lock (Frame)
            {
                _repaintAsked = false;
            }
            Invalidate();
        }

        protected override void OnPaint(Forms.PaintEventArgs e)
        {
            e.Graphics.DrawImage(Frame, 0, 0, Frame.Width, Frame.Height);
        }
    }
}
