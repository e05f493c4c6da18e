// A stand-in for the NETMF host: the controls of its presentation layer
// (Microsoft.SPOT.Presentation.Controls), written from the program's calls.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Microsoft.SPOT.Presentation.Media;

namespace Microsoft.SPOT.Presentation.Controls
{
    public class Panel : UIElement
    {
        private readonly UIElementCollection _children;

        public Panel()
        {
            _children = new UIElementCollection(this);
        }

        public UIElementCollection Children
        {
            get { return _children; }
        }

        internal override UIElement[] VisualChildren
        {
            get { return _children.Items.ToArray(); }
        }

        protected override void ArrangeOverride(int arrangeWidth, int arrangeHeight)
        {
            foreach (UIElement child in _children.Items)
            {
                child.Place(arrangeWidth, arrangeHeight);
            }
        }
    }

    /// <summary>
    /// NETMF's Text can also wrap, align and trim its text through its TextWrap, TextAlignment and
    /// Trimming properties, but this stub has none of them and draws one unwrapped line at its
    /// top-left.
    /// </summary>
    public class Text : UIElement
    {
        private string _textContent;

        public Font Font;
        public Color ForeColor;

        public string TextContent
        {
            get { return _textContent; }
            set
            {
                _textContent = value;
                Invalidate();
            }
        }

        protected override void MeasureOverride(int availableWidth, int availableHeight, out int desiredWidth, out int desiredHeight)
        {
            desiredWidth = desiredHeight = 0;
            if (_textContent != null)
            {
                Font.ComputeExtent(_textContent, out desiredWidth, out desiredHeight);
            }
        }

        public override void OnRender(DrawingContext dc)
        {
            if (_textContent != null)
            {
                dc.DrawText(_textContent, Font, ForeColor, 0, 0);
            }
        }
    }

    /// <summary>
    /// Shows its bitmap at the bitmap's size.
    /// </summary>
    public class Image : UIElement
    {
        private readonly Bitmap _bitmap;

        public Image(Bitmap bitmap)
        {
            _bitmap = bitmap;
        }

        protected override void MeasureOverride(int availableWidth, int availableHeight, out int desiredWidth, out int desiredHeight)
        {
            desiredWidth = _bitmap.Width;
            desiredHeight = _bitmap.Height;
        }

        public override void OnRender(DrawingContext dc)
        {
            dc.Graphics.DrawImage(_bitmap.Pixels, 0, 0, _bitmap.Width, _bitmap.Height);
        }
    }

    public class TextRun
    {
        public static readonly TextRun EndOfLine = new TextRun(null, null, Colors.Black);

        internal readonly string Text;
        internal readonly Font Font;
        internal readonly Color ForeColor;

        public TextRun(string text, Font font, Color foreColor)
        {
            Text = text;
            Font = font;
            ForeColor = foreColor;
        }
    }

    public class TextRunCollection
    {
        internal readonly List<TextRun> Items = new List<TextRun>();

        public void Add(TextRun run)
        {
            Items.Add(run);
        }
    }

    /// <summary>
    /// Draws its runs word by word, wrapping at its width; EndOfLine breaks the line.
    /// </summary>
    public class TextFlow : UIElement
    {
        private readonly TextRunCollection _textRuns = new TextRunCollection();

        public TextRunCollection TextRuns
        {
            get { return _textRuns; }
        }

        /// <summary>
        /// This TextFlow overrides no MeasureOverride, so its desired size is 0 unless Width or
        /// Height is set, whereas NETMF's TextFlow measures its wrapped runs.
        /// </summary>
        public override void OnRender(DrawingContext dc)
        {
            int x = 0, y = 0, lineHeight = 0;
            foreach (TextRun run in _textRuns.Items)
            {
                if (run == TextRun.EndOfLine)
                {
                    x = 0;
                    y += lineHeight;
                    lineHeight = 0;
                    continue;
                }
                lineHeight = Math.Max(lineHeight, run.Font.Height);
                foreach (string word in Regex.Split(run.Text, "(?<= )"))
                {
                    int width, height;
                    run.Font.ComputeExtent(word, out width, out height);
                    if (x > 0 && x + width > Width)
                    {
                        x = 0;
                        y += lineHeight;
                    }
                    dc.DrawText(word, run.Font, run.ForeColor, x, y);
                    x += width;
                }
            }
        }
    }

    /// <summary>
    /// Shows its child shifted by the offsets and clipped to its own box.
    /// </summary>
    public class ScrollViewer : UIElement
    {
        private UIElement _child;
        private int _horizontalOffset, _verticalOffset;

        public int LineWidth;
        public int LineHeight;

        public UIElement Child
        {
            get { return _child; }
            set
            {
                _child = value;
                Invalidate();
            }
        }

        public int HorizontalOffset
        {
            get { return _horizontalOffset; }
        }

        public int VerticalOffset
        {
            get { return _verticalOffset; }
        }

        internal override UIElement[] VisualChildren
        {
            get { return _child == null ? base.VisualChildren : new UIElement[] { _child }; }
        }

        protected override void ArrangeOverride(int arrangeWidth, int arrangeHeight)
        {
            _child.Measure(arrangeWidth, arrangeHeight);
            _child.Arrange(-_horizontalOffset, -_verticalOffset, _child.DesiredWidth, _child.DesiredHeight);
        }

        public void LineUp()
        {
            ScrollTo(_horizontalOffset, _verticalOffset - LineHeight);
        }

        public void LineDown()
        {
            ScrollTo(_horizontalOffset, _verticalOffset + LineHeight);
        }

        public void LineLeft()
        {
            ScrollTo(_horizontalOffset - LineWidth, _verticalOffset);
        }

        public void LineRight()
        {
            ScrollTo(_horizontalOffset + LineWidth, _verticalOffset);
        }

        // Neither offset goes below 0 nor past the child's extent.
        private void ScrollTo(int x, int y)
        {
            _horizontalOffset = Math.Max(0, Math.Min(x, _child.DesiredWidth - Width));
            _verticalOffset = Math.Max(0, Math.Min(y, _child.DesiredHeight - Height));
            Invalidate();
        }
    }
}
