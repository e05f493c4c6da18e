/*
 * Drives the file browser. Browse writes a red a.jpg into /S/Photo_demo_SH7262, starts the program
 * and taps View Files. The tests then tap and drag the screen, and read the list back through Rows
 * and private ListView fields. RowY scrolls a row into view, Open taps it twice, and Listing
 * builds the expected rows from the real file system.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Microsoft.SPOT;
using Microsoft.SPOT.Presentation.Controls;
using Microsoft.SPOT.Presentation.Media;
using PhotoFrameSampleAppli;
using Xunit;
using Drawing = System.Drawing;

public class BrowserTest
{
    /// <summary>
    /// Screen points: the top bar at y 20, the Back button at y 257, the vertical slider at x 475
    /// and the horizontal bar at y 167.
    /// </summary>
    private const int ViewFileX = 120, BackToAutoViewX = 360, BarY = 20, BackY = 257, ScrollBarX = 475, HorizontalBarY = 167;
    private static readonly FieldInfo Sx = Field("_sx"), Sy = Field("_sy"), TotalViewHeight = Field("_totalViewHeight");
    private string _folder;

    private static FieldInfo Field(string name)
    {
        return typeof(Program.ListView).GetField(name, BindingFlags.NonPublic | BindingFlags.Instance);
    }

    private Board Browse(Board board)
    {
        _folder = board.Folder("/S/Photo_demo_SH7262");
        Board.Jpeg(_folder + "/a.jpg", Drawing.Color.Red);
        board.Start();
        // This is the second bottom button of the photo screen, View Files.
        board.Tap(360, 257);
        return board;
    }

    private static string[] Rows(Board board)
    {
        // A row's first subitem is its name: a folder as a bracketed full path, a file as its full
        // path.
        return board.App.lv.Items.Cast<Program.ListViewItem>().Select(item => ((Program.ListViewSubItem)item.SubItems[0]).Text).ToArray();
    }

    private static int Scrolled(Board board, FieldInfo offset)
    {
        return (int)offset.GetValue(board.App.lv);
    }

    /// <summary>
    /// Drags the list's vertical slider until the row shows, then gives its y.
    /// </summary>
    private static int RowY(Board board, string row)
    {
        int index = Array.IndexOf(Rows(board), row);
        // Rows are 20 px high from y 70. The drag aims the scroll offset at 40 px before the row,
        // scaled by 102 over the content height. For index 5 of 10 rows: (100 − 40) × 102 / 200 =
        // 30, so the slider goes from 70 to 100 and the row lands at y 110.
        board.Drag(ScrollBarX, 70, ScrollBarX, 70 + Math.Max(0, 20 * index - 40) * 102 / (Rows(board).Length * 20));
        // Reading the offset back keeps the y right where the drag landed short or clamped.
        return 70 + 20 * index - Scrolled(board, Sy);
    }

    private static void Open(Board board, string row)
    {
        int y = RowY(board, row);
        board.Tap(100, y);
        board.Tap(100, y);
    }

    private static string[] Listing(string folder, bool root)
    {
        return (root ? new string[0] : new[] { "[..]" }).Concat(Directory.GetDirectories(folder).Select(d => "[" + d + "]")).Concat(Directory.GetFiles(folder)).ToArray();
    }

    [Fact]
    public void ViewFilesShowsTheButtonBarTheColumnsAndTheRootsFolders()
    {
        using (Board board = Browse(new Board()))
        {
            Assert.Contains(board.App.lv, board.Shown());
            Assert.Equal(Drawing.Color.FromArgb(192, 192, 255), board.Pixel(10, 10));
            Assert.Equal(new[] { "Name", "Size", "Created" }, board.App.lv.Columns.Cast<Program.ListViewColumn>().Select(c => c.Name));
            // The root listing also starts with [..].
            Assert.Equal(new[] { "[..]" }.Concat(Listing("/", true)), Rows(board));
        }
    }

    [Fact]
    public void ATapSelectsARowASecondOpensItsFolderAndDotDotGoesUp()
    {
        using (Board board = Browse(new Board()))
        {
            int y = RowY(board, "[/S]");
            board.Tap(100, y);
            // One tap only selects: the row turns grey and the listing stays.
            Assert.Equal(Drawing.Color.FromArgb(160, 160, 160), board.Pixel(300, y));
            board.Tap(100, y);
            Assert.Equal(Listing("/S", false), Rows(board));

            Open(board, "[" + _folder + "]");
            // Item 0 is [..] and a.jpg is the folder's only entry, so item 1 holds its path, byte
            // size and today's date.
            Program.ListViewItem file = (Program.ListViewItem)board.App.lv.Items[1];
            Assert.Equal(new[] { _folder + "/a.jpg", new FileInfo(_folder + "/a.jpg").Length.ToString(), DateTime.Now.ToString("d") },
                         file.SubItems.Cast<Program.ListViewSubItem>().Select(s => s.Text));

            Open(board, "[..]");
            Assert.Equal(Listing("/S", false), Rows(board));
        }
    }

    [Fact]
    public void AJpgOrATxtOpensInItsViewerAndBackReturnsToTheList()
    {
        using (Board board = Browse(new Board()))
        {
            // These are written before the folder is opened, so its listing includes them.
            File.WriteAllText(_folder + "/notes.txt", "first line\r\nsecond line");
            File.WriteAllText(_folder + "/bad.jpg", "not a photo");
            Open(board, "[/S]");
            Open(board, "[" + _folder + "]");

            Open(board, _folder + "/a.jpg");
            Assert.Equal(new[] { "Back to view files" }, board.Captions());
            Board.Near(Drawing.Color.Red, board.Pixel(100, 100));
            board.Tap(240, BackY);
            Assert.Contains(board.App.lv, board.Shown());
            // A .jpg that will not decode leaves the list on screen.
            Open(board, _folder + "/bad.jpg");
            Assert.Contains(board.App.lv, board.Shown());

            // A single tap selects the text file, then the bar's button at x 120 opens it.
            board.Tap(100, RowY(board, _folder + "/notes.txt"));
            board.Tap(ViewFileX, BarY);
            Assert.Equal("TextScrollViewer", board.Shown()[2].GetType().Name);
            Assert.Equal(Drawing.Color.FromArgb(224, 224, 224), board.Pixel(475, 100));
            Assert.Contains(Enumerable.Range(0, 60), x => board.Pixel(x, 5).R < 128);
            board.Tap(240, BackY);
            Assert.Contains(board.App.lv, board.Shown());
        }
    }

    [Fact]
    public void AFileOverTheLimitShowsItsNameAndWhy()
    {
        using (Board board = Browse(new Board()))
        {
            File.WriteAllBytes(_folder + "/big.jpg", new byte[150001]);
            File.WriteAllBytes(_folder + "/bigger.jpg", new byte[150001]);
            Open(board, "[/S]");
            Open(board, "[" + _folder + "]");

            // The second file's message stands alone, not on the first's.
            foreach (string big in new[] { _folder + "/big.jpg", _folder + "/bigger.jpg" })
            {
                Open(board, big);
                // The top 242 rows must match the name in green 10 px above the screen's middle of
                // 136 and the reason in red at the middle.
                Bitmap expected = new Bitmap(480, 242);
                expected.DrawText(big, new Font(), Colors.Green, 20, 272 / 2 - 10);
                expected.DrawText("File size is too big to display.", new Font(), Colors.Red, 20, 272 / 2);
                Board.Same(expected, board.Screen(), big);
                Assert.Equal(new[] { "Back to view files" }, board.Captions());
                board.Tap(240, BackY);
            }
        }
    }

    [Fact]
    public void BackToAutoViewShowsTheCurrentPhotoWithItsNameAndButtons()
    {
        using (Board board = Browse(new Board()))
        {
            board.Tap(BackToAutoViewX, BarY);
            Assert.Equal(_folder + "/a.jpg", board.Message());
            Assert.Equal(new[] { "Auto Update", "View Files" }, board.Captions());
            Board.Near(Drawing.Color.Red, board.Pixel(240, 136));
        }
    }

    [Fact]
    public void ScrollBarsScrollByTapAndDragWithinTheContent()
    {
        using (Board board = Browse(new Board()))
        {
            // A tap at y 161 scrolls one 20-px row, a tap at y 61 scrolls back up, and at 0 it
            // stays 0.
            board.Tap(ScrollBarX, 161);
            Assert.Equal(20, Scrolled(board, Sy));
            board.Tap(ScrollBarX, 61);
            Assert.Equal(0, Scrolled(board, Sy));
            board.Tap(ScrollBarX, 61);
            Assert.Equal(0, Scrolled(board, Sy));
            board.Drag(ScrollBarX, 70, ScrollBarX, 160, ScrollBarX, 250);
            // Dragging past the end stops the offset at the full content height.
            Assert.Equal(Scrolled(board, TotalViewHeight), Scrolled(board, Sy));

            // A small drag moves the horizontal bar off 0; a tap at its left edge brings it back.
            board.Drag(200, HorizontalBarY, 204, HorizontalBarY, 208, HorizontalBarY);
            Assert.True(Scrolled(board, Sx) > 0);
            board.Tap(1, HorizontalBarY);
            Assert.Equal(0, Scrolled(board, Sx));
        }
    }
}
