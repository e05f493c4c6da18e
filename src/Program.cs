/*
 * Runs a touch-screen photo frame on the .NET Micro Framework. At startup it looks for a photo
 * folder on a storage root and shows one JPEG at a time, scaled to the screen. While auto mode is
 * on, a background thread moves to the next file every two seconds. A mode button swaps the screen
 * for a ListView file browser, which lists directories and files, scrolls, and opens JPEG or text
 * files with a back button. Every screen lives in one Panel owned by the single static Program
 * instance, and each view change clears and refills that panel's children.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using Microsoft.SPOT;
using Microsoft.SPOT.Input;
using Microsoft.SPOT.Presentation;
using Microsoft.SPOT.Presentation.Controls;
using Microsoft.SPOT.Presentation.Media;
using Microsoft.SPOT.Presentation.Shapes;
using Microsoft.SPOT.Touch;
using TouchCapture = Microsoft.SPOT.Input.TouchCapture;
using CaptureMode = Microsoft.SPOT.Input.CaptureMode;
using TouchEventArgs = Microsoft.SPOT.Input.TouchEventArgs;
using Panel = Microsoft.SPOT.Presentation.Controls.Panel;
using Text = Microsoft.SPOT.Presentation.Controls.Text;
using EventHandler = Microsoft.SPOT.EventHandler;
using EventArgs = Microsoft.SPOT.EventArgs;


namespace PhotoFrameSampleAppli
{
    /// <summary>
    /// The application's one instance. Main stores it in myApplication so that the nested ListView
    /// can reach its panel, caption text and list.
    /// </summary>
    public class Program : Application
    {
        //for photo area
        private const int FILESIZE = 150 * 1000;
        /// <summary>
        /// Root container placed in the window. The photo view, the file list and the file viewers
        /// each replace its children in turn, so whatever it holds is the visible screen.
        /// </summary>
        public Panel panel = new Panel();
        /// <summary>
        /// Caption shown above the photo. CreateWindow leaves it null when photos were found and
        /// sets a message otherwise. ShowElementsPanel branches on that null, and ChangeBitMap
        /// later sets it to the current file's path.
        /// </summary>
        private Text text = new Text();
        /// <summary>
        /// Drawing surface for the photo view, 60 pixels shorter than the screen. ChangeBitMap
        /// clears and redraws it, scaling every photo to exactly this height, and the Image built
        /// in ShowElementsPanel displays it.
        /// </summary>
        public Bitmap myBitmap = new Bitmap(SystemMetrics.ScreenWidth, SystemMetrics.ScreenHeight - 60);
        /// <summary>
        /// Raw bytes of the current JPEG. Files larger than FILESIZE (150 * 1000 = 150000 bytes)
        /// are refused before reading, so a read always fits. The array is reused, so bytes past a
        /// shorter file remain from an earlier one.
        /// </summary>
        private byte[] buffer = new byte[FILESIZE];
        /// <summary>
        /// Created by ShowElementsPanel around myBitmap. OnSlideUI invalidates it after each redraw
        /// so the new bitmap contents get painted.
        /// </summary>
        private Image image;

        //for list view
        public ListView lv = new ListView(SystemMetrics.ScreenWidth, SystemMetrics.ScreenHeight - 100);

        //file data
        private static string[] file_names;
        /// <summary>
        /// Index into file_names of the photo on screen. Next, Prev and the timer step it with
        /// wraparound, so it stays within 0 to Length - 1 while files exist.
        /// </summary>
        private static int File_number;

        //auto update or not
        private bool bAutoUpdateMode = true;
        /// <summary>
        /// Static copy of the mode, read by the timer thread. Update_button_Click flips it together
        /// with bAutoUpdateMode, so the two always agree.
        /// </summary>
        private static bool Auto_update;

        // Update / Mode button
        public static string Update_String = "Auto Update";
        /// <summary>
        /// Handshake with Button.OnTouchUp. The update handler sets it during the click; the button
        /// that raised the click then clears it and copies Update_String into its caption before
        /// repainting.
        /// </summary>
        public static bool bInvalidateButton = false;

        /// <summary>
        /// A text component that wraps the text to fit its width, like in a Word
        /// document. This lets you implement things like scrolling or vertical 
        /// text layout. Don't attempt to change the flow direction property to 
        /// something else; not all of the layout and render algorithms have been 
        /// implemented for it.
        /// </summary>
        internal sealed class ScrollerText : TextFlow
        {
            /// <summary>
            /// Turns the string into TextRuns for TextFlow. Each CRLF-terminated piece becomes a
            /// run followed by EndOfLine, and the rest after the last CRLF becomes a final run. For
            /// "ab\r\n\r\ncd" the runs are "ab", EndOfLine, " ", EndOfLine, "cd". A lone "\n" is
            /// not a break here and stays inside its run.
            /// </summary>
            public ScrollerText(string text, Font font, Color color)
            {
                // i is reused as the position of the next CRLF and then moved past its two
                // characters, so the consumed part can be cut off.
                int i = 0;

                // first chop apart by newlines
                while ((i = text.IndexOf("\r\n")) > -1)
                {
                    // An empty line gets a single-space run so that it still has a run before its
                    // EndOfLine.
                    if (text.Substring(0, i).Length > 0)
                    {
                        TextRuns.Add(new TextRun(text.Substring(0, i), font, color));
                    }
                    else
                    {
                        TextRuns.Add(new TextRun(" ", font, color));
                    }
                    TextRuns.Add(TextRun.EndOfLine);
                    i += 2;

                    // Drops the consumed line and its CRLF. The loop ends once no CRLF remains.
                    text = text.Substring(i, text.Length - i);
                }

                // Skips the final run when the text ended with CRLF or was empty, so no empty
                // trailing run is added.
                if (text.Length > 0)
                {
                    TextRuns.Add(new TextRun(text, font, color));
                }
            }
        }

        /// <summary>
        /// Text component placed inside a scrollable area with scroll bars.
        /// </summary>
        internal sealed class TextScrollViewer : Panel
        {
            /// <summary>
            /// Height of the bottom scroll bar. OnRender also uses it as the height of the vertical
            /// thumb.
            /// </summary>
            private int _hScrollHeight = 10;
            /// <summary>
            /// Length of the bottom track, computed by the HScrollHeight setter as Width minus the
            /// vertical bar width. It stays 0 until that setter runs.
            /// </summary>
            private int _hScrollWidth;
            /// <summary>
            /// Factor that maps the viewer's HorizontalOffset to the thumb's x position.
            /// </summary>
            private double _hScrollRatio = 1;

            /// <summary>
            /// Width of the right scroll bar. OnRender also uses it as the width of the horizontal
            /// thumb.
            /// </summary>
            private int _vScrollWidth = 10;
            /// <summary>
            /// Length of the right track, computed by the VScrollWidth setter. It stays 0 until
            /// that setter runs.
            /// </summary>
            private int _vScrollHeight;
            /// <summary>
            /// Factor that maps the viewer's VerticalOffset to the vertical thumb's y position.
            /// </summary>
            private double _vScrollRatio = 1;
            /// <summary>
            /// Framework ScrollViewer that clips and offsets ScrollText. The bars drawn in OnRender
            /// only reflect its offsets.
            /// </summary>
            private ScrollViewer _viewer;

            public ScrollerText ScrollText;

            /// <summary>
            /// Setting this recomputes the horizontal track length and ratio from the current Width
            /// and the vertical bar width. Width must therefore be set first, and a later
            /// VScrollWidth change is not reflected here. With Width 300 and a vertical bar of 10,
            /// the track is 290 long and the ratio is (290 - 20) / 300 = 0.9.
            /// </summary>
            public int HScrollHeight
            {
                get { return _hScrollHeight; }
                set
                {
                    _hScrollHeight = value;
                    _hScrollWidth = Width - _vScrollWidth;
                    // The int difference is assigned to the double first and divided afterwards,
                    // so the division happens in double. An int division would truncate the ratio
                    // to 0.
                    _hScrollRatio = _hScrollWidth - _vScrollWidth - _vScrollWidth;
                    _hScrollRatio /= Width;
                }
            }

            /// <summary>
            /// Mirror of HScrollHeight for the vertical bar: it needs Height set first and uses the
            /// current _hScrollHeight. With Height 240 and a 10-high bottom bar, the track is 230
            /// and the ratio is (230 - 20) / 240 = 0.875.
            /// </summary>
            public int VScrollWidth
            {
                get { return _vScrollWidth; }
                set
                {
                    _vScrollWidth = value;
                    _vScrollHeight = Height - _hScrollHeight;
                    _vScrollRatio = _vScrollHeight - _hScrollHeight - _hScrollHeight;
                    _vScrollRatio /= Height;
                }
            }

            /// <summary>
            /// Wraps a ScrollerText in a ScrollViewer. The line steps are set to one 'A' width
            /// horizontally and one font height vertically, so LineLeft, LineRight, LineUp and
            /// LineDown move by those amounts.
            /// </summary>
            public TextScrollViewer(string text, Font font, Color color)
            {
                _viewer = new ScrollViewer();
                ScrollText = new ScrollerText(text, font, color);
                ScrollText.HorizontalAlignment = HorizontalAlignment.Left;
                ScrollText.VerticalAlignment = VerticalAlignment.Top;
                _viewer.Child = ScrollText;
                _viewer.LineWidth = font.CharWidth('A');
                _viewer.LineHeight = font.Height;
                Children.Add(_viewer);
            }

            /// <summary>
            /// Sizes the viewer to the arranged area minus the two bars, leaving a strip along the
            /// right and bottom edges where OnRender draws them.
            /// </summary>
            protected override void ArrangeOverride(
                int arrangeWidth, 
                int arrangeHeight)
            {
                base.ArrangeOverride(arrangeWidth, arrangeHeight);

                _viewer.Width = arrangeWidth - _vScrollWidth;
                _viewer.Height = arrangeHeight - _hScrollHeight;
                _viewer.Arrange(0, 0, _viewer.Width, _viewer.Height);

                // Giving the text twice the arranged size lets it extend past the viewer's visible
                // area, which gives the viewer something to scroll.
                ScrollText.Width = arrangeWidth * 2;
                ScrollText.Height = arrangeHeight * 2;
                ScrollText.UpdateLayout();
            }

            /// <summary>
            /// Draws both bars after the base panel content. Each bar has a light track and a dark
            /// fixed-size thumb, placed by multiplying the viewer's current offset by the ratio
            /// from the matching setter.
            /// </summary>
            public override void OnRender(DrawingContext dc)
            {
                base.OnRender(dc);

                SolidColorBrush lightBrush = new SolidColorBrush(ColorUtility.ColorFromRGB(224, 224, 224));
                SolidColorBrush darkBrush = new SolidColorBrush(ColorUtility.ColorFromRGB(64, 64, 64));
                Pen borderPen = new Pen(ColorUtility.ColorFromRGB(64, 64, 64));

                dc.DrawRectangle(lightBrush, borderPen, 0, Height - _hScrollHeight,
                                 _hScrollWidth, _hScrollHeight);

                // The horizontal thumb is _vScrollWidth wide and _hScrollHeight high. With the
                // defaults it is a 10 by 10 square whatever the content size.
                dc.DrawRectangle(darkBrush, borderPen,
                                 (int)(_viewer.HorizontalOffset * _hScrollRatio), Height - _hScrollHeight,
                                 _vScrollWidth, _hScrollHeight);

                // Top of the vertical thumb. For example, an offset of 40 with ratio 0.875 gives y
                // = 35.
                int y = (int)(_viewer.VerticalOffset * _vScrollRatio);

                dc.DrawRectangle(lightBrush, borderPen, Width - _vScrollWidth, 0,
                                 _vScrollWidth, _vScrollHeight);

                dc.DrawRectangle(darkBrush, borderPen, Width - _vScrollWidth, y,
                                 _vScrollWidth, _hScrollHeight);
            }

            /// <summary>
            /// Each of these four forwards one line step to the ScrollViewer, which moves by the
            /// LineHeight or LineWidth set in the constructor.
            /// </summary>
            public void LineUp()
            {
                _viewer.LineUp();
            }

            public void LineDown()
            {
                _viewer.LineDown();
            }

            public void LineLeft()
            {
                _viewer.LineLeft();
            }

            public void LineRight()
            {
                _viewer.LineRight();
            }
        }



        /// <summary>
        /// One cell's text. A row's cells are matched to Columns by position.
        /// </summary>
        public class ListViewSubItem
        {
            public string Text;
        }

        /// <summary>
        /// A row whose SubItems hold ListViewSubItem objects in column order. RenderItems indexes
        /// Columns with the same position, so a row needs no more cells than there are columns.
        /// </summary>
        public class ListViewItem
        {
            public ArrayList SubItems = new ArrayList();

            public void AddSubItem(string itemText)
            {
                ListViewSubItem subItem = new ListViewSubItem();
                subItem.Text = itemText;
                this.SubItems.Add(subItem);
            }
        }

        public class ListViewColumn
        {
            public string Name;
            public int Width;
        }

        /// <summary>
        /// Touch list drawn entirely in OnRender: a two-button band, a column header, striped rows
        /// and two scroll bars. OnRender also stores the edges that OnTouchDown hit-tests, so touch
        /// handling follows the layout of the latest render. It browses the file system through
        /// RefreshList and shows files by replacing the app panel's content.
        /// </summary>
        public class ListView : UIElement
        {
            /// <summary>
            /// Layout in pixels: 60 for the button band plus header, 20 per row, and 10 for scroll
            /// bar thickness.
            /// </summary>
            protected int
            _width,
            _height,
            _columnHeaderHeight = 60,
            _itemHeight = 20,
            _scrollbarDimension = 10;

            protected Font
            _font;

            protected Brush
            _emptyBrush = new SolidColorBrush(Colors.White),
            _grayBrush = new SolidColorBrush(ColorUtility.ColorFromRGB(160, 160, 160)),
            _lightBrush = new SolidColorBrush(ColorUtility.ColorFromRGB(216, 216, 216)),
            _cyanBrush = new SolidColorBrush(ColorUtility.ColorFromRGB(192, 192, 255)),
            _lightCyanBrush = new SolidColorBrush(ColorUtility.ColorFromRGB(224, 224, 255));

            protected Pen
            _borderPen = new Pen(Colors.Black, 1),
            _cyanPen = new Pen(ColorUtility.ColorFromRGB(192, 192, 255), 1),
            _darkCyanPen = new Pen(ColorUtility.ColorFromRGB(128, 128, 192), 1),
            _emptyPen = new Pen(ColorUtility.ColorFromRGB(255, 255, 255), 1),
            _grayPen = new Pen(ColorUtility.ColorFromRGB(192, 192, 192), 1);

            /// <summary>
            /// ArrayLists of ListViewColumn and ListViewItem. The rendering and touch code cast
            /// their elements back to those types.
            /// </summary>
            public ArrayList
            Columns = new ArrayList(),
            Items = new ArrayList();

            /// <summary>
            /// Recomputed on every render and read by the touch handlers. _sx and _sy are the
            /// scroll offsets, in pixels of content.
            /// </summary>
            protected int
            totalColumnWidth,
           //Rendering positions
            cy1,		//Selection Y
            cy2,		//Column header Y
            cy3,		//Horizontal scroll Y
            cx1,		//Selection X mid
            cx2,
            cx3,		//Horizontal scroll X mid
            cx4,
            cx5,		//Vertical scroll X
            _verticalSliderY,
            _verticalSliderHeight,
            _horizontalSliderX,
            _horizontalSliderWidth,
            _verticalScrollViewHeight,
            _horizontalScrollViewWidth,
            _totalViewHeight,
            _totalViewWidth,
            _sx,				//Horizontal scroll offset
            _sy,				//Vertical scroll offset
            _verticalSliderMoveY,
            _horizontalSliderMoveX;

            /// <summary>
            /// Row highlighted in gray; a second tap on it opens it. It is compared by reference
            /// with the entries of Items.
            /// </summary>
            protected ListViewItem
            _selectedItem;

            /// <summary>
            /// Set when a touch lands on a slider and cleared on touch up. OnTouchMove drags only
            /// while one of them is set.
            /// </summary>
            protected bool
            _moveVerticalSlider,
            _moveHorizontalSlider;

            private Button Back_Button;

            /// <summary>
            /// The list's own read buffer for opened files, separate from the photo view's buffer
            /// but with the same FILESIZE limit.
            /// </summary>
            private byte[] buff = new byte[FILESIZE];
            private Bitmap bmp;
            Image view_image;
            TextScrollViewer textViewer;

            /// <summary>
            /// Bitmap for the too-big message, 30 pixels shorter than the screen to leave room for
            /// the back button.
            /// </summary>
            Bitmap myBmp = new Bitmap(SystemMetrics.ScreenWidth, SystemMetrics.ScreenHeight - 30);

            public ListView(int width, int height)
            {
                _width = width;
                _height = height;
                _font = Resources.GetFont(Resources.FontResources.small);
            }

            /// <summary>
            /// Draws each part from top to bottom at the layout offset, then records the hit-test
            /// edges. cy1 = 40 ends the button band, cy2 = 60 ends the header, cy3 starts the
            /// bottom scroll bar, cx1 splits the band in half, and cx5 starts the right scroll bar.
            /// </summary>
            public override void OnRender(DrawingContext dc)
            {
                int x, y;
                this.GetLayoutOffset(out x, out y);

                dc.DrawRectangle(_emptyBrush, _borderPen, x, y, _width, _height);

                RenderButtons(dc, x , y);
                cy1 = (_columnHeaderHeight - 20);
                cy2 = _columnHeaderHeight;
                // RenderColumns must run before RenderHorizontalScrollBar because it sets
                // totalColumnWidth, which sizes the horizontal slider.
                RenderColumns(dc, x , y + cy1, 20);
                RenderItems(dc, x , y, _columnHeaderHeight,_itemHeight);
                RenderVerticalScrollBar(dc, x , y + _columnHeaderHeight, _scrollbarDimension, _itemHeight);
                // These edges are assigned after the vertical bar is drawn. The bar drawing itself
                // uses _height and _scrollbarDimension directly rather than these fields.
                cy3 = _height - _scrollbarDimension;
                cx1 = _width / 2;
                // k is one fifth of the width left of the vertical bar, used for cx3 and cx4.
                int k = (_width - _scrollbarDimension) / 5;
                cx2 = _width;
                cx3 = k * 3;
                cx4 = k * 4;
                cx5 = _width - _scrollbarDimension;
                RenderHorizontalScrollBar(dc, x , y , _scrollbarDimension);
            }

            /// <summary>
            /// Column order defines cell order. RenderColumns sums the widths to size the
            /// horizontal scroll range.
            /// </summary>
            public void AddColumn(string name, int width)
            {
                ListViewColumn column = new ListViewColumn();
                column.Name = name;
                column.Width = width;
                this.Columns.Add(column);
            }
            public void AddItem(ListViewItem listViewItem)
            {
                this.Items.Add(listViewItem);
            }
            /// <summary>
            /// These overloads build one-, two- and three-cell rows. RefreshList uses one cell for
            /// directories and three for files.
            /// </summary>
            public void AddItem(string itemText)
            {
                ListViewItem listViewItem = new ListViewItem();
                listViewItem.AddSubItem(itemText);
                AddItem(listViewItem);
            }
            public void AddItem(string text1, string text2)
            {
                ListViewItem listViewItem = new ListViewItem();
                listViewItem.AddSubItem(text1);
                listViewItem.AddSubItem(text2);
                AddItem(listViewItem);
            }
            public void AddItem(string text1, string text2, string text3)
            {
                ListViewItem listViewItem = new ListViewItem();
                listViewItem.AddSubItem(text1);
                listViewItem.AddSubItem(text2);
                listViewItem.AddSubItem(text3);
                AddItem(listViewItem);
            }
            /// <summary>
            /// Paints the 40-high band with "View File" on the left half and "Back To Auto View" on
            /// the right. They are only pictures; OnTouchDown maps taps to them using cx1 and cy1.
            /// </summary>
            protected virtual void RenderButtons(DrawingContext dc, int x, int y)
            {
                int x1 = _width / 2;

                dc.DrawRectangle(_cyanBrush, _darkCyanPen, x, y, x1, 40);
                string view_file = "View File";
                dc.DrawText(ref view_file, _font, Colors.Black, x, y + 15, x1, 16, TextAlignment.Center, TextTrimming.CharacterEllipsis);

                dc.DrawRectangle(_cyanBrush, _darkCyanPen, x + x1, y, x1, 40);
                string back_to_auto_view = "Back To Auto View";
                dc.DrawText(ref back_to_auto_view, _font, Colors.Black, x + x1, y + 15, x1, 16, TextAlignment.Center, TextTrimming.CharacterEllipsis);
            }

            /// <summary>
            /// Draws column names left to right, shifted by the horizontal offset. totalColumnWidth
            /// keeps the final vx, which includes the 2 - _sx start. With widths 200, 80 and 80 it
            /// is 362 at _sx 0 and 312 at _sx 50.
            /// </summary>
            protected virtual void RenderColumns(DrawingContext dc, int x, int y, int headerHeight)
            {
                dc.DrawRectangle(_cyanBrush, _darkCyanPen, x, y + 2, _width, headerHeight);

                int vx = 2 - _sx;

                for (int i = 0; i < Columns.Count; i++)
                {
                    dc.DrawText(((ListViewColumn)Columns[i]).Name, _font, Colors.Black, vx, y + 2);
                    vx += ((ListViewColumn)Columns[i]).Width;
                }
                totalColumnWidth = vx;
            }

            /// <summary>
            /// Draws rows from the top of the list shifted up by _sy, one row per itemHeight. The
            /// selected row uses the gray brush; the others alternate white and light cyan by index
            /// parity. Cells are drawn at their column's position until a column would start past
            /// the right edge.
            /// </summary>
            protected virtual void RenderItems(DrawingContext dc, int x, int y, int headerHeight, int itemHeight)
            {
                Brush[] brushes = { _emptyBrush, _lightCyanBrush, _grayBrush };
                Pen[] pens = { _emptyPen, _cyanPen };

                // Rows scrolled above the header are skipped but still advance vy, and the stripe
                // colours are tied to the item index.
                int vx = x + 6 - _sx;
                // For example, with y 0 and _sy 40 the first row starts at 22. Rows 0 and 1 (at 22
                // and 42) are skipped, and row 2 is drawn at 62.
                int vy = y + headerHeight + 2 - _sy;

                for (int i = 0; i < Items.Count; i++)
                {
                    if (vy >= _columnHeaderHeight)
                    {
                        if (Items[i] == _selectedItem)
                        {
                            // pens[i & 1] still alternates for the selected row, so only its fill
                            // changes.
                            dc.DrawRectangle(brushes[2], pens[i & 1], x + 2, vy, _width - 4, _itemHeight);
                        }
                        else
                        {
                            dc.DrawRectangle(brushes[i & 1], pens[i & 1], x + 2, vy, _width - 4, _itemHeight);
                        }

                        // Each row's cells restart at the left, shifted by the horizontal offset.
                        vx = 4 - _sx;

                        var w = 0;
                        for (int k = 0; k < ((ListViewItem)Items[i]).SubItems.Count; k++)
                        {
                            // w is the right edge of column k. A cell is skipped when its whole
                            // column has scrolled off to the left.
                            w = vx + ((ListViewColumn)Columns[k]).Width;

                            if (w > 0)
                            {
                                dc.DrawText(((ListViewSubItem)((ListViewItem)Items[i]).SubItems[k]).Text, _font, Colors.Black, vx, vy + 2);
                            }

                            vx = w;

                            // Once a column starts past the list width, no later cell can be
                            // visible.
                            if (vx > _width)
                            {
                                break;
                            }

                        }

                    }

                    vy += itemHeight;
                    // Stops when the next row would start below the list.
                    if (vy > _height)
                    {
                        return;
                    }
                }
            }

            /// <summary>
            /// The slider length is the visible height squared over the content height, and its top
            /// is _sy scaled the same way. If the track is 100 high and 10 rows make 200, the
            /// slider is 100 * 100 / 200 = 50 long, and at _sy 40 it starts 40 * 100 / 200 = 20
            /// below the track top.
            /// </summary>
            protected void RenderVerticalScrollBar(DrawingContext dc, int x, int y, int scrollWidth, int itemHeight)
            {
                try
                {
                    _totalViewHeight = Items.Count * itemHeight;
                    // No rows means no track and no slider. The early return also keeps the
                    // divisions below from dividing by zero.
                    if (_totalViewHeight == 0)
                    {
                        return;
                    }

                    _verticalScrollViewHeight = _height - scrollWidth - y;
                    _verticalSliderHeight = _verticalScrollViewHeight * _verticalScrollViewHeight / _totalViewHeight;
                    _verticalSliderY = _sy * _verticalScrollViewHeight / _totalViewHeight;

                    int x1 = x + _width - scrollWidth;
                    dc.DrawRectangle(_lightBrush, _grayPen, x1, y, scrollWidth, _verticalScrollViewHeight);
                    // The slider is drawn only when it is shorter than the list, and it is trimmed
                    // so it ends no lower than _height.
                    if (_verticalSliderHeight < _height)
                    {
                        if (_verticalSliderHeight + y + 1 + _verticalSliderY > _height)
                        {
                            _verticalSliderHeight = _height - (y + 1 + _verticalSliderY);
                        }
                        dc.DrawRectangle(_grayBrush, _emptyPen, x1 + 1, y + 1 + _verticalSliderY, scrollWidth - 2, _verticalSliderHeight);
                    }

                    
                }
                catch (Exception e)
                {
                    // Any exception while drawing the bar is printed to the debug output instead
                    // of escaping OnRender.
                    Debug.Print(e.ToString());
                }
            }

            /// <summary>
            /// Uses the same scaling as the vertical bar, across the list width, with the slider
            /// capped at the full width. If _width were 300 and totalColumnWidth 362, the slider
            /// would be 300 * 300 / 362 = 248 long.
            /// </summary>
            protected void RenderHorizontalScrollBar(DrawingContext dc, int x, int y, int scrollHeight)
            {
                _horizontalScrollViewWidth = _width;
                _totalViewWidth = totalColumnWidth;

                // A zero total width returns before it can be used as a divisor.
                if (_totalViewWidth == 0)
                {
                    return;
                }

                _horizontalSliderWidth = _horizontalScrollViewWidth * _horizontalScrollViewWidth / _totalViewWidth;
                if (_horizontalSliderWidth > _width)
                {
                    _horizontalSliderWidth = _width;
                }

                _horizontalSliderX = _sx * _horizontalScrollViewWidth / _totalViewWidth;

                int y1 = y + _height - scrollHeight;
                dc.DrawRectangle(_lightBrush, _grayPen, x, y1, _horizontalScrollViewWidth, scrollHeight);
                dc.DrawRectangle(_grayBrush, _emptyPen, x + _horizontalSliderX, y1 + 1, _horizontalSliderWidth, scrollHeight - 2);

            }

            /// <summary>
            /// Takes at most _width. When more room than _height is offered it asks for _height +
            /// 100; the app creates the list 100 shorter than the screen, so this asks for the full
            /// screen height.
            /// </summary>
            protected override void MeasureOverride(
                int availableWidth,
                int availableHeight,
                out int desiredWidth,
                out int desiredHeight)
            {
                desiredWidth = availableWidth > _width ? _width : availableWidth;
                desiredHeight = availableHeight > _height ? (_height + 100) : availableHeight;
                
            }

            /// <summary>
            /// Routes a touch by the edges stored in the last OnRender. The top band (y up to cy1)
            /// holds the two pictured buttons, and the header between cy1 and cy2 does nothing.
            /// Below the header, the bottom bar, the right bar and the rows are checked in that
            /// order.
            /// </summary>
            protected override void OnTouchDown(TouchEventArgs e)
            {
                int x, y;
                e.GetPosition(this, 0, out x, out y);
                try
                {
                    if (y <= (cy1))			//Selection bar
                    {
                        if (x <= cx1)
                        {
                            // ViewSelectedFile may replace the panel's content with a viewer. The
                            // list is then reread from the current directory so it is up to date
                            // when the back button brings it back.
                            ViewSelectedFile();
                            RefreshList(Directory.GetCurrentDirectory());
                            base.Invalidate();
                        }
                        else if (x <= cx2)
                        {
                            // Nulling the text makes ShowElementsPanel take its photo branch,
                            // which redraws the current photo and rebuilds the Update and View
                            // Files buttons, and Prev and Next in manual mode. Update_String keeps
                            // the current mode caption.
                            myApplication.panel.Children.Clear();
                            myApplication.text.TextContent = null;
                            myApplication.ShowElementsPanel();
                        }
                    }
                    else if (y > cy2)
                    {
                        if (y >= cy3)		//Horizontal scroll bar
                        {
                            OnHorizontalScrollStylusDown(x);
                        }
                        else if (x >= cx5)	//Vertical scroll bar
                        {
                            OnVerticalScrollStylusDown(y);
                        }
                        else				//Selectable item
                        {
                            // Row under the touch. For y 85 and _sy 0, (85 - 60 + 0) / 20 = 1, the
                            // second row.
                            int item = (y - _columnHeaderHeight + _sy) / _itemHeight;

                            if (item >= 0 && item < Items.Count)
                            {
                                // A second tap on the selected row opens it; a first tap only
                                // selects it.
                                if (_selectedItem == Items[item])	//Load file
                                {
                                    if (_selectedItem.SubItems.Count > 0)
                                    {
                                        string dir = ((ListViewSubItem)_selectedItem.SubItems[0]).Text;
                                        // Strips the first and last characters, which for a
                                        // bracketed directory entry leaves its path. Every entry
                                        // is treated this way, but the result is only used once
                                        // Directory.Exists confirms it.
                                        dir = dir.Substring(1, dir.Length - 2);			//Chop off [ ]

                                        // "[..]" moves to the parent of the current directory.
                                        if (dir == "..")
                                        {
                                            dir = Directory.GetCurrentDirectory();
                                            dir = Path.GetDirectoryName(dir);
                                        }

                                        if (Directory.Exists(dir))
                                        {
                                            // The current directory is set before RefreshList,
                                            // which sets it again and rereads the entries.
                                            Directory.SetCurrentDirectory(dir);
                                            RefreshList(dir);
                                        }

                                    }

                                    // Runs for directories too. _selectedItem still holds the
                                    // bracketed entry, so ViewSelectedFile returns without showing
                                    // anything.
                                    ViewSelectedFile();
                                }
                                else
                                {
                                    _selectedItem = (ListViewItem)Items[item];
                                }
                            }
                            else
                            {
                                // Touching below the last row clears the selection.
                                _selectedItem = null;
                            }
                            base.Invalidate();
                        }
                    }
                }
                catch (Exception exc)
                {
                    // An exception from any of these steps is printed instead of escaping the
                    // touch handler.
                    Debug.Print(exc.ToString());
                }
            }

            /// <summary>
            /// Moves a slider grabbed in the touch-down handler, converting finger movement in
            /// track pixels into content pixels.
            /// </summary>
            protected override void OnTouchMove(TouchEventArgs e)
            {
                int x, y;
                e.GetPosition(this, 0, out x, out y);

                if (_moveVerticalSlider)
                {
                    int deltaScroll = y - _verticalSliderMoveY;
                    // Track-to-content scaling: a 10-pixel drag on a 100-high track over 200
                    // pixels of content scrolls 10 * 200 / 100 = 20.
                    deltaScroll = (deltaScroll * _totalViewHeight) / _verticalScrollViewHeight;
                    _verticalSliderMoveY = y;

                    // The reference point may not sit above the slider's top, which is its track
                    // position plus the header height.
                    if (_verticalSliderMoveY < _verticalSliderY + _columnHeaderHeight)
                    {
                        _verticalSliderMoveY = _verticalSliderY + _columnHeaderHeight;
                    }

                    ScrollVertical(deltaScroll);
                }
                else if (_moveHorizontalSlider)
                {
                    // A rightward move is applied only while the slider's right edge plus the move
                    // stays below _width + _scrollbarDimension. When it would reach that bound,
                    // the adjustment below raises deltaScroll further, so the following test fails
                    // and nothing moves. Leftward moves always pass.
                    int deltaScroll = x - _horizontalSliderMoveX;

                    if (x >= _horizontalSliderMoveX)
                    {
                        if (_horizontalSliderX + _horizontalSliderWidth + deltaScroll >= _width + _scrollbarDimension)
                        {
                            deltaScroll -= (_width + _scrollbarDimension) - (_horizontalSliderX + _horizontalSliderWidth + deltaScroll);
                        }
                    }
                    if (_horizontalSliderX + _horizontalSliderWidth + deltaScroll < (_width + _scrollbarDimension) || x < _horizontalSliderMoveX)
                    {

                        // Same track-to-content scaling as the vertical drag. The reference x is
                        // updated only when the move is applied.
                        deltaScroll = (deltaScroll * _totalViewWidth) / _horizontalScrollViewWidth;
                        _horizontalSliderMoveX = x;

                        ScrollHorizontal(deltaScroll);
                    }
                }
            }

            /// <summary>
            /// Ends any slider drag.
            /// </summary>
            protected override void OnTouchUp(TouchEventArgs e)
            {
                _moveVerticalSlider = false;
                _moveHorizontalSlider = false;
            }

            /// <summary>
            /// y is in list coordinates, so the slider's track position is offset by the 60-high
            /// band and header. A tap above the slider scrolls up one row, a tap below it scrolls
            /// down one row, and a tap on it starts a drag.
            /// </summary>
            protected virtual void OnVerticalScrollStylusDown(int y)
            {
                if (y < _verticalSliderY + _columnHeaderHeight)
                {
                    ScrollVertical(-_itemHeight);
                }
                else if (y > _verticalSliderY + _columnHeaderHeight + _verticalSliderHeight)
                {
                    ScrollVertical(_itemHeight);
                }
                else
                {
                    //Move slider (Style down on vertical scrollbar)
                    _verticalSliderMoveY = y;
                    _moveVerticalSlider = true;
                }
            }

            /// <summary>
            /// A tap left or right of the slider scrolls 20 pixels; a tap on the slider starts a
            /// drag.
            /// </summary>
            protected virtual void OnHorizontalScrollStylusDown(int x)
            {
                if (x < (_horizontalSliderX))
                {
                    ScrollHorizontal(-20);
                }
                else if (x > (_horizontalSliderX + _horizontalSliderWidth))
                {
                    ScrollHorizontal(20);
                }
                else
                {
                    //Move slider (Style down on horizontal scrollbar)
                    _horizontalSliderMoveX = x;
                    _moveHorizontalSlider = true;
                }
            }

            /// <summary>
            /// Clamps _sy to 0 through the _totalViewHeight of the last render, then repaints. At
            /// the upper limit every row has moved above the header, so the list area shows no
            /// rows.
            /// </summary>
            protected virtual void ScrollVertical(int delta)
            {
                _sy += delta;
                if (_sy < 0)
                {
                    _sy = 0;
                }
                if (_sy > _totalViewHeight)
                {
                    _sy = _totalViewHeight;
                }

                base.Invalidate();
            }

            /// <summary>
            /// Clamps _sx to 0 through _totalViewWidth, the totalColumnWidth of the last render,
            /// then repaints.
            /// </summary>
            protected virtual void ScrollHorizontal(int delta)
            {
                _sx += delta;
                if (_sx < 0)
                {
                    _sx = 0;
                }
                if (_sx > _totalViewWidth)
                {
                    _sx = _totalViewWidth;
                }

                base.Invalidate();
            }

            /// <summary>
            /// Rereads the entries of path. "[..]" comes first unless at the root, then each path
            /// from GetDirectories in brackets, then each file as name, byte length and short-form
            /// creation date. The brackets mark directories for OnTouchDown and ViewSelectedFile.
            /// SetCurrentDirectory runs outside the try, so an invalid path throws to the caller; a
            /// failure inside the try keeps the entries added so far.
            /// </summary>
            public void RefreshList(string path)
            {
                Directory.SetCurrentDirectory(path);
                Items.Clear();
                try
                {
                    string[] dirs = Directory.GetDirectories(Directory.GetCurrentDirectory());
                    // The root gets no parent entry.
                    if (Directory.GetCurrentDirectory() != "\\")
                    {
                        AddItem("[..]");
                    }
                    for (int i = 0; i < dirs.Length; i++)
                    {
                        AddItem("[" + dirs[i] + "]");
                    }

                    string[] files = Directory.GetFiles(Directory.GetCurrentDirectory());
                    for (int i = 0; i < files.Length; i++)
                    {
                        FileInfo info = new FileInfo(files[i]);
                        AddItem(files[i], info.Length.ToString(), info.CreationTime.ToString("d"));
                    }
                }
                catch (Exception e)
                {
                    Debug.Print(e.ToString());
                }
            }

            /// <summary>
            /// Opens the selected file entry. Bracketed entries are skipped, and files over
            /// FILESIZE get a message screen. Otherwise the whole file is read into buff and shown
            /// as a JPEG image or as scrolling text, chosen by its last three characters,
            /// case-insensitive. Other extensions are read but nothing is shown.
            /// </summary>
            public void ViewSelectedFile()
            {
                if (_selectedItem != null)
                {
                    ListViewSubItem item = (ListViewSubItem)_selectedItem.SubItems[0];
                    if (item != null)
                    {
                        if (item.Text[0] == '[' && item.Text[item.Text.Length - 1] == ']')
                        {
                            // this is a directory
                            return;
                        }

                        if (File.Exists(item.Text))
                        {
                            string File_path = item.Text;


                            // The last three characters: for "photo.JPG" this is "JPG", lowered to
                            // "jpg" below. The name must be at least three characters long.
                            string extension = File_path.Substring(File_path.Length - 3, 3);

                            // Opened by name only, relative to the current directory, which
                            // RefreshList set to the listed folder.
                            FileStream fs = File.Open(Path.GetFileName(File_path), FileMode.Open);

                            if (fs.Length > FILESIZE)
                            {
                                myBmp.Clear();
                                myBmp.DrawText(File_path, Resources.GetFont(Resources.FontResources.small), Colors.Green, 20, SystemMetrics.ScreenHeight / 2 - 10);
                                myBmp.DrawText("File size is too big to display.", Resources.GetFont(Resources.FontResources.small), Colors.Red, 20, SystemMetrics.ScreenHeight / 2);
                                fs.Close();
                                fs.Dispose();
                                ShowWithBackButton(new Image(myBmp));
                                return;
                            }

                            long text_length = fs.Length;
                            // text_length keeps the real size because the read fills buff from the
                            // start, and later bytes may remain from a previous file.
                            fs.Read(buff, 0, buff.Length);
                            fs.Close();
                            fs.Dispose();

                            extension = extension.ToLower();
                            if (extension.CompareTo("jpg") == 0)
                            {
                                myBmp.Clear();
                                bmp = new Bitmap(buff, Bitmap.BitmapImageType.Jpeg);
                                view_image = new Image(bmp);
                                ShowWithBackButton(view_image);
                            }
                            else if (extension.CompareTo("txt") == 0)
                            {
                                string text_string = string.Empty;
                                MemoryStream ms = new MemoryStream(buff);
                                ms.Position = 0;
                                // Trimming the stream to the file length keeps StreamReader from
                                // decoding the leftover bytes after it.
                                ms.SetLength(text_length);
                                using (StreamReader sr = new StreamReader(ms))
                                {
                                    text_string = sr.ReadToEnd();
                                }
                                textViewer = new TextScrollViewer(text_string, Resources.GetFont(Resources.FontResources.small), Colors.Black);
                                // The viewer takes the screen height minus the 30-high back
                                // button. Width and Height are set before HScrollHeight and
                                // VScrollWidth because those setters compute from them.
                                textViewer.Width = SystemMetrics.ScreenWidth;
                                textViewer.Height = SystemMetrics.ScreenHeight - 30;
                                textViewer.HScrollHeight = 10;
                                textViewer.VScrollWidth = 10;
                                textViewer.HorizontalAlignment = HorizontalAlignment.Left;
                                textViewer.VerticalAlignment = VerticalAlignment.Top;
                                ShowWithBackButton(textViewer);
                            }

                        }

                    }
                }
            }
            /// <summary>
            /// Makes view the only content of the app panel and adds a full-width, 30-high back
            /// button along the bottom. A new button is created on each call.
            /// </summary>
            private void ShowWithBackButton(UIElement view)
            {
                myApplication.panel.Children.Clear();
                myApplication.panel.Children.Add(view);
                Back_Button = new Button("Back to view files", Resources.GetFont(Resources.FontResources.small), SystemMetrics.ScreenWidth, 30);
                Back_Button.HorizontalAlignment = HorizontalAlignment.Left;
                Back_Button.VerticalAlignment = VerticalAlignment.Bottom;
                Back_Button.Click += Back_button_Click;
                myApplication.panel.Children.Add(Back_Button);
            }

            /// <summary>
            /// Returns to the list by putting lv back as the panel's only child. The list keeps its
            /// entries, selection and scroll offsets.
            /// </summary>
            private void Back_button_Click(object sender, EventArgs e)
            {
                myApplication.panel.Children.Clear();
                myApplication.panel.Children.Add(myApplication.lv);
            }
            protected class VerticalScrollBar
            {
                public int Width;
                public int Height;
            }

        }

        /// <summary>
        /// Touch button that draws its own bevel and raises Click on every touch-up it receives.
        /// When bInvalidateButton is set, it then takes a new caption from Update_String.
        /// </summary>
        public class Button : UIElement
        {
            event EventHandler _clickEvent;

            private int
            _width,
            _height;

            private Font
            _font;

            protected bool
            _pressed;

            private SolidColorBrush
            _normalBackgroundBrush = new SolidColorBrush(ColorUtility.ColorFromRGB(192, 192, 192)),
            _pressedBackgroundBrush = new SolidColorBrush(ColorUtility.ColorFromRGB(128, 128, 128));

            private Pen
            _borderPen = new Pen(ColorUtility.ColorFromRGB(128, 128, 128)),
            _pressedBorderPen = new Pen(ColorUtility.ColorFromRGB(128, 128, 128)),
            _lightShade = new Pen(ColorUtility.ColorFromRGB(216, 216, 216)),
            _darkShade = new Pen(ColorUtility.ColorFromRGB(64, 64, 64));

            private string
            _caption = "";

            private Color
            _foreColor = ColorUtility.ColorFromRGB(0, 0, 0),
            _pressedForeColor = ColorUtility.ColorFromRGB(255, 255, 255);

            private TextTrimming
            _trimming = TextTrimming.WordEllipsis;

            private TextAlignment
            _alignment = TextAlignment.Center;

            protected int
            _textMarginX = 16,
            _textMarginY = 8;

            /// <summary>
            /// Sizes itself to the caption's extent plus twice each margin. A caption 60 wide and
            /// 12 high gives 60 + 32 = 92 by 12 + 16 = 28.
            /// </summary>
            public Button(string caption, Font font)
            {
                _caption = caption;
                _font = font;

                HorizontalAlignment = HorizontalAlignment.Left;
                VerticalAlignment = VerticalAlignment.Bottom;

                int w, h;
                _font.ComputeExtent(_caption, out w, out h);
                _width = w + (_textMarginX << 1);
                _height = h + (_textMarginY << 1);
            }
            /// <summary>
            /// Fixed size; alignment is left for the caller to set, as the callers here do.
            /// </summary>
            public Button(string caption, Font font, int width, int height)
            {
                _width = width;
                _height = height;
                _caption = caption;
                _font = font;
                
            }

            /// <summary>
            /// The pressed state swaps the fill, the text colour and the two bevel pens. The light
            /// edge moves from top-left to bottom-right, so the button looks pushed in.
            /// </summary>
            public override void OnRender(DrawingContext dc)
            {
                SolidColorBrush back;
                Pen border;
                Color fore;
                Pen nw, se;

                if (_pressed)
                {
                    back = _pressedBackgroundBrush;
                    border = _pressedBorderPen;
                    fore = _pressedForeColor;
                    nw = _darkShade;
                    se = _lightShade;
                }
                else
                {
                    back = _normalBackgroundBrush;
                    border = _borderPen;
                    fore = _foreColor;
                    nw = _lightShade;
                    se = _darkShade;
                }

                dc.DrawRectangle(back, border, 1, 1, _width - 1, _height - 1);

                string caption = _caption;
                // Text starts _textMarginY from the top and is centred across the full width,
                // trimmed with an ellipsis if too wide.
                dc.DrawText(ref caption, _font, fore, 0, _textMarginY, _width, _height, _alignment, _trimming);

                dc.DrawLine(nw, 1, 1, _width - 1, 1);
                dc.DrawLine(nw, 1, 1, 1, _height - 1);
                dc.DrawLine(se, _width - 1, 1, _width - 1, _height - 1);
                dc.DrawLine(se, 1, _height - 1, _width - 1, _height - 1);
            }

            /// <summary>
            /// Handlers are added and removed under a lock on the button.
            /// </summary>
            public event EventHandler Click
            {
                add
                {
                    lock (this)
                    {
                        _clickEvent += value;
                    }
                }
                remove
                {
                    lock (this)
                    {
                        _clickEvent -= value;
                    }
                }
            }

            /// <summary>
            /// Capturing the touch makes the matching touch-up come back to this button even if the
            /// finger leaves it.
            /// </summary>
            protected override void OnTouchDown(TouchEventArgs e)
            {
                _pressed = true;
                TouchCapture.Capture(this);
                Invalidate();
            }

            /// <summary>
            /// Releases capture and raises Click without checking where the touch ended. The
            /// caption check comes after OnClick because the update handler sets bInvalidateButton
            /// during that call; this button then clears the flag and shows the new mode name.
            /// </summary>
            protected override void OnTouchUp(TouchEventArgs e)
            {
                _pressed = false;
                TouchCapture.Capture(this, CaptureMode.None);
                EventArgs args = new EventArgs();
                OnClick(args);
                if (Program.bInvalidateButton)
                {
                    Program.bInvalidateButton = false;
                    _caption = Program.Update_String;
                }
                Invalidate();
            }

            /// <summary>
            /// Moves are ignored, so the pressed look stays until touch up.
            /// </summary>
            protected override void OnTouchMove(TouchEventArgs e)
            {
            }
            protected virtual void OnClick(EventArgs e)
            {
                if (_clickEvent != null)
                {
                    _clickEvent(this, e);
                }
            }


            /// <summary>
            /// Does no arrangement of its own.
            /// </summary>
            protected override void ArrangeOverride(int arrangeWidth, int arrangeHeight)
            {
                
            }

            /// <summary>
            /// Asks for its own size, or less if less is available.
            /// </summary>
            protected override void MeasureOverride(
                int availableWidth,
                int availableHeight,
                out int desiredWidth,
                out int desiredHeight)
            {
                desiredWidth = availableWidth > _width ? _width : availableWidth;
                desiredHeight = availableHeight > _height ? _height : availableHeight;
            }
        }



        /// <summary>
        /// Creates the single Program, starts from the root directory, builds the window, and sets
        /// up touch input before running the message loop.
        /// </summary>
        public static void Main()
        {
            myApplication = new Program();

            Directory.SetCurrentDirectory("\\");

            Window window = myApplication.CreateWindow();

            // Button provider must be passed to Touch.Initialize  
            // ...even if it is not used by the application    
            GPIOButtonInputProvider buttonProvider = new GPIOButtonInputProvider(null);

            // Passes the application so that touch input reaches its elements.
            Microsoft.SPOT.Touch.Touch.Initialize(myApplication);
            myApplication.Run(window);

        }

        private Thread timerThread;
        /// <summary>
        /// The one Program instance. The nested ListView reaches the panel, caption text and list
        /// through it.
        /// </summary>
        private static Program myApplication;
        public Window mainWindow;

        /// <summary>
        /// Update_Button and Mode_Button are rebuilt on each ShowElementsPanel call. Prev_Button
        /// and Next_Button are created when manual mode starts and reused when the photo view
        /// returns.
        /// </summary>
        private Button Update_Button;
        private Button Mode_Button;
        private Button Prev_Button;
        private Button Next_Button;

        /// <summary>
        /// Redraws myBitmap with the photo at File_number. Files over FILESIZE get a message.
        /// Otherwise the JPEG is decoded and scaled to the bitmap height, keeping its aspect ratio
        /// and centred when narrower than the screen. A decode or drawing failure falls to the
        /// catch, which draws an error message; on success the caption becomes the file path.
        /// </summary>
        private void ChangeBitMap()
        {
            myBitmap.Clear();
            FileStream fs = File.Open(file_names[File_number], FileMode.Open);
            if (fs.Length > FILESIZE)
            {
                myBitmap.DrawText(file_names[File_number], Resources.GetFont(Resources.FontResources.small), Colors.Green, 20, SystemMetrics.ScreenHeight / 2);
                myBitmap.DrawText("File size is too big to display.(until 150KB)", Resources.GetFont(Resources.FontResources.small), Colors.Red, 20, SystemMetrics.ScreenHeight / 2 - 10);
                fs.Close();
                fs.Dispose();
                return;
            }
            else
            {
                try
                {
                    fs.Read(buffer, 0, buffer.Length);
                    Bitmap origBmp = new Bitmap(buffer, Bitmap.BitmapImageType.Jpeg);
                    // Aspect-preserving width for a height of ScreenHeight - 60. If that height
                    // were 212, a 640 by 480 photo would become 640 * 212 / 480 = 282 wide.
                    int modifiedWidth = origBmp.Width * (SystemMetrics.ScreenHeight - 60) / origBmp.Height;
                    int modifiedHeight = SystemMetrics.ScreenHeight - 60;

                    if (modifiedWidth < SystemMetrics.ScreenWidth)
                    {
                        // Centring: on a 480-wide screen, that 282-wide image starts at x = (480 -
                        // 282) / 2 = 99.
                        myBitmap.StretchImage((SystemMetrics.ScreenWidth - modifiedWidth) / 2, 0, origBmp,
                         modifiedWidth, modifiedHeight, 255);
                    }
                    else
                    {
                        // A scaled width of at least the screen width starts at x 0 and is cut off
                        // at the bitmap's right edge.
                        myBitmap.StretchImage(0,0, origBmp,
                         modifiedWidth, modifiedHeight, 255);
                    }

                    // Draws a one-pixel black line along the top row.
                    myBitmap.DrawLine(Colors.Black, 1, 0, 0, 640, 0);
                    
                    text.TextContent = file_names[File_number];
                    text.ForeColor = Colors.Blue;
                }
                catch
                {
                    myBitmap.DrawText(file_names[File_number], Resources.GetFont(Resources.FontResources.small), Colors.Green, 20, SystemMetrics.ScreenHeight / 2);
                    myBitmap.DrawText("Jpeg size is too big to display.(until 640x480), recommended size is 480x360", Resources.GetFont(Resources.FontResources.small), Colors.Red, 20, SystemMetrics.ScreenHeight / 2 - 20);
                    myBitmap.DrawText("or illegal file format.", Resources.GetFont(Resources.FontResources.small), Colors.Red, 20, SystemMetrics.ScreenHeight / 2 - 10);
                }
                fs.Close();
                fs.Dispose();
            }
            return;
        }

        /// <summary>
        /// Builds the full-screen window, picks the storage root, loads the photo list, fills the
        /// panel, starts the slideshow thread and prepares the file list. Each outcome that leaves
        /// no photos sets a message in text, which makes ShowElementsPanel show only that message.
        /// </summary>
        public Window CreateWindow()
        {
            int device_number = 0 ;
            // Create a window object and set its size to the
            // size of the display.
            mainWindow = new Window();
            mainWindow.Height = SystemMetrics.ScreenHeight;
            mainWindow.Width = SystemMetrics.ScreenWidth;


            text.Font = Resources.GetFont(Resources.FontResources.NinaB);
            text.ForeColor = Color.Black;


            string current_directory = Directory.GetCurrentDirectory();
            string[] directories;
            directories = Directory.GetDirectories(current_directory);
            // The loop runs only if the current directory has a subdirectory. Each pass checks \S
            // and then \U, setting i past the end to stop. Both checks run in the same pass, so
            // when both exist \U wins with device_number 2.
            for (int i = 0; i < directories.Length; i++)
            {
                if (Directory.Exists("\\S"))
                {
                    device_number = 1;
                    Directory.SetCurrentDirectory("\\S");
                    i = directories.Length;//break
                }
                if (Directory.Exists("\\U"))
                {
                    device_number = 2;
                    Directory.SetCurrentDirectory("\\U");
                    i = directories.Length;
                }
            }
            if (device_number == 1) //SDCard
            {
                if (Directory.Exists("\\S\\Photo_demo_SH7262"))
                {
                    // Relative path, resolved against the root chosen above.
                    Directory.SetCurrentDirectory("Photo_demo_SH7262");
                    // file_names holds every file in the folder, not only JPEGs. A file that does
                    // not decode makes ChangeBitMap show its error message.
                    file_names = Directory.GetFiles(Directory.GetCurrentDirectory());
                    if (file_names.Length == 0)
                    {
                        // Create Text for file count
                        text.TextContent = "No JPEG file in SD card";
                    }
                    else
                    {
                        // A null caption tells ShowElementsPanel to build the photo view.
                        text.TextContent = null;
                    }
                }
                else
                {
                    text.TextContent = "No Photo_demo_SH7262 folder in SD card";
                }
            }
            else if (device_number == 2) //USBDevice
            {

                if (Directory.Exists("\\U\\Photo_demo_SH7262"))
                {
                    Directory.SetCurrentDirectory("Photo_demo_SH7262");
                    file_names = Directory.GetFiles(Directory.GetCurrentDirectory());
                    if (file_names.Length == 0)
                    {
                        // Create Text for file count
                        text.TextContent = "No JPEG file in USB device";
                    }
                    else
                    {
                        text.TextContent = null;
                    }
                }
                else
                {
                    text.TextContent = "No Photo_demo_SH7262 folder in USB device";
                }
            }
            else    //None
            {
                text.TextContent = "No device";
            }

            // Starts in auto mode at the first file.
            Auto_update = true;
            File_number = 0;

            // Fills the panel according to text before the panel becomes the window's child.
            ShowElementsPanel();
            mainWindow.Child = panel;
            mainWindow.Visibility = Visibility.Visible;

            Microsoft.SPOT.Input.Buttons.Focus(mainWindow);

            // Auto Update image on 2sec.
            timerThread = new Thread(new ThreadStart(UpdateUI));
            // UpdateUI loops on this thread for the life of the program.
            timerThread.Start();


            // Add ListView

            lv.HorizontalAlignment = HorizontalAlignment.Left;
            lv.VerticalAlignment = VerticalAlignment.Top;
            lv.AddColumn("Name", 200);
            lv.AddColumn("Size", 80);
            lv.AddColumn("Created", 80);

            // The file list starts from the root.
            Directory.SetCurrentDirectory("\\");
            lv.RefreshList(@"\");

            return mainWindow;
        }

        

        /// <summary>
        /// Switches between auto and manual mode. Entering manual mode creates new Prev and Next
        /// buttons across the top halves; leaving it removes them. Setting bInvalidateButton last
        /// lets the clicked Update button take the new Update_String when its touch-up finishes.
        /// </summary>
        private void Update_button_Click(object sender, EventArgs e)
        {
            bAutoUpdateMode = !bAutoUpdateMode;
            Auto_update = !Auto_update;
            
            if (bAutoUpdateMode)
            {
                Update_String = "Auto Update";

                // Remove Prev, Next button from panel
                panel.Children.Remove(Prev_Button);
                panel.Children.Remove(Next_Button);
                
            }
            else
            {
                Update_String = "Manual Update";
                

                // Create Prev Button
                Prev_Button = new Button("Prev Image", Resources.GetFont(Resources.FontResources.small), SystemMetrics.ScreenWidth / 2, 30);
                Prev_Button.HorizontalAlignment = HorizontalAlignment.Left;
                Prev_Button.VerticalAlignment = VerticalAlignment.Top;
                Prev_Button.Click += Prev_button_Click;

                // Create Next Button

                Next_Button = new Button("Next Image", Resources.GetFont(Resources.FontResources.small), SystemMetrics.ScreenWidth / 2, 30);
                Next_Button.HorizontalAlignment = HorizontalAlignment.Right;
                Next_Button.VerticalAlignment = VerticalAlignment.Top;
                Next_Button.Click += Next_button_Click;

                // Add buttons to panel.

                panel.Children.Add(Prev_Button);
                panel.Children.Add(Next_Button);
            }
            
            bInvalidateButton = true;
        }

        /// <summary>
        /// Shows the file list in place of the photo view. Auto_update is left as it is, so the
        /// timer keeps advancing File_number and redrawing myBitmap while the list is shown.
        /// </summary>
        private void Mode_button_Click(object sender, EventArgs e)
        {
            panel.Children.Clear();
            panel.Children.Add(lv);
        }

        

        /// <summary>
        /// Acts only in manual mode. Steps back with wraparound: with 3 files, index 0 goes to 2.
        /// </summary>
        private void Prev_button_Click(object sender, EventArgs e)
        {
            if (bAutoUpdateMode)
            {
                // not use button in this mode. 
            }
            else
            {
                // manual mode
                if (File_number == 0)
                {
                    File_number = file_names.Length-1;
                }
                else
                {
                    File_number--;
                }
                ChangeBitMap();
            }
        }

        /// <summary>
        /// Acts only in manual mode. Steps forward with wraparound: with 3 files, index 2 goes to
        /// 0.
        /// </summary>
        private void Next_button_Click(object sender, EventArgs e)
        {
            if (bAutoUpdateMode)
            {
                // not use button in this mode. 
            }
            else
            {
                File_number++;
                if (File_number == file_names.Length)
                {
                    File_number = 0;
                }
                ChangeBitMap();

            }
        }

        /// <summary>
        /// Runs on the timer thread. Every 2000 ms, while Auto_update is set, it queues OnSlideUI
        /// to the dispatcher, so all bitmap and element changes happen on the UI thread. Manual
        /// mode only stops the queueing; the loop keeps running.
        /// </summary>
        public void UpdateUI()
        {
            while (true)
            {
                Thread.Sleep(2000);
                if (Auto_update)
                {
                    this.Dispatcher.BeginInvoke(new DispatcherOperationCallback(OnSlideUI), null);
                }
            }
        }

        /// <summary>
        /// Advances to the next photo with wraparound and repaints the image. It returns early when
        /// no file list was loaded, which covers every case in which ShowElementsPanel never
        /// created image.
        /// </summary>
        private object OnSlideUI(object args)
        {
            if (file_names == null || file_names.Length == 0)
            {
                return 0;
            }
            File_number++;
            if (File_number == file_names.Length)
            {
                File_number = 0;
            }
            ChangeBitMap();

            image.Invalidate();
            return 0;
        }

        /// <summary>
        /// Fills an emptied panel. It always adds the caption text. When text is null it also adds
        /// the current photo, a new Update button with the current mode caption on the bottom left,
        /// a View Files button on the bottom right, and, in manual mode, the existing Prev and Next
        /// buttons.
        /// </summary>
        public void ShowElementsPanel()
        {
            panel.Children.Add(text);
            if (text.TextContent != null)
            {
                // Set only text to window if no files in Directory.
                text.HorizontalAlignment = HorizontalAlignment.Center;
                text.VerticalAlignment = VerticalAlignment.Top;
            }
            else
            {
                // Create View File Button if there are some files in Directory
                text.HorizontalAlignment = HorizontalAlignment.Center;
                text.VerticalAlignment = VerticalAlignment.Top;
                // Runs before the Image is created so the bitmap already holds the current photo.
                // It also sets text to the file path.
                ChangeBitMap();
                image = new Image(myBitmap);
                image.VerticalAlignment = VerticalAlignment.Center;
                panel.Children.Add(image);

                // Create Update Button
                Update_Button = new Button(Update_String, Resources.GetFont(Resources.FontResources.small), SystemMetrics.ScreenWidth/2, 30);
                Update_Button.HorizontalAlignment = HorizontalAlignment.Left;
                Update_Button.VerticalAlignment = VerticalAlignment.Bottom;
                Update_Button.Click += Update_button_Click;
                panel.Children.Add(Update_Button);

                // Create Show View Button

                Mode_Button = new Button("View Files", Resources.GetFont(Resources.FontResources.small), SystemMetrics.ScreenWidth / 2, 30);
                Mode_Button.HorizontalAlignment = HorizontalAlignment.Right;
                Mode_Button.VerticalAlignment = VerticalAlignment.Bottom;
                Mode_Button.Click += Mode_button_Click;
                panel.Children.Add(Mode_Button);

                // In manual mode the Prev and Next buttons come back with the photo view.
                if (!bAutoUpdateMode)
                {
                    panel.Children.Add(Prev_Button);
                    panel.Children.Add(Next_Button);
                }
            }
        }
    }
}
