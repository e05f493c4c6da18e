/*
 * Checks the slideshow. Photos fills /S/Photo_demo_SH7262 with one plain-coloured JPEG per colour
 * and returns the folder's files in listing order, which the tests expect the program to follow.
 * Shows checks the displayed name and the colour at the screen centre. The bottom-left button
 * toggles auto and manual update, and Prev and Next sit at the top.
 */
using System.IO;
using System.Threading;
using Microsoft.SPOT;
using Microsoft.SPOT.Presentation.Media;
using Xunit;
using Drawing = System.Drawing;

public class PhotoViewTest
{
    private const int UpdateX = 120, ModeX = 360, BottomY = 257, PrevX = 120, NextX = 360, TopY = 15;

    private static string[] Photos(Board board, params Drawing.Color[] colors)
    {
        string folder = board.Folder("/S/Photo_demo_SH7262");
        for (int i = 0; i < colors.Length; i++)
        {
            Board.Jpeg(folder + "/" + i + ".jpg", colors[i]);
        }
        return Directory.GetFiles(folder);
    }

    private static Drawing.Color ColorOf(string file)
    {
        // Only 0.jpg is red, which matches callers that pass red, then blue.
        return file.EndsWith("0.jpg") ? Drawing.Color.Red : Drawing.Color.Blue;
    }

    private static void Shows(Board board, string file)
    {
        Assert.Equal(file, board.Message());
        Board.Near(ColorOf(file), board.Pixel(240, 136));
    }

    [Fact]
    public void AutoUpdateShowsTheNextFileEveryTwoSecondsAndWraps()
    {
        using (Board board = new Board())
        {
            string[] files = Photos(board, Drawing.Color.Red, Drawing.Color.Blue);
            board.Start();

            // Each four-second wait covers one two-second step with margin; reaching files[0]
            // again shows the wrap.
            Board.Until(() => board.Message() == files[1], 4);
            Shows(board, files[1]);
            Board.Until(() => board.Message() == files[0], 4);
            Shows(board, files[0]);
        }
    }

    [Fact]
    public void UpdateButtonSwitchesToManualWithPrevAndNextAndBack()
    {
        using (Board board = new Board())
        {
            Photos(board, Drawing.Color.Red, Drawing.Color.Blue);
            board.Start();

            board.Tap(UpdateX, BottomY);
            Assert.Equal(new[] { "Manual Update", "View Files", "Prev Image", "Next Image" }, board.Captions());
            string shown = board.Message();
            // Two and a half seconds outlast one auto step, so an unchanged name shows manual mode
            // holds the photo.
            Thread.Sleep(2500);
            Assert.Equal(shown, board.Message());

            board.Tap(UpdateX, BottomY);
            Assert.Equal(new[] { "Auto Update", "View Files" }, board.Captions());
            Board.Until(() => board.Message() != shown, 4);
        }
    }

    [Fact]
    public void NextAndPrevStepOneFileAndWrapAtBothEnds()
    {
        using (Board board = new Board())
        {
            string[] files = Photos(board, Drawing.Color.Red, Drawing.Color.Blue);
            board.Start();
            board.Tap(UpdateX, BottomY);
            string first = board.Message();
            int at = System.Array.IndexOf(files, first);

            board.Tap(NextX, TopY);
            // With two files, 1 − at is the other index: at 0 it gives 1, at 1 it gives 0, so a
            // second Next or Prev wraps back to the first.
            Shows(board, files[1 - at]);
            board.Tap(NextX, TopY);
            Shows(board, first);
            board.Tap(PrevX, TopY);
            Shows(board, files[1 - at]);
            board.Tap(PrevX, TopY);
            Shows(board, first);
        }
    }

    [Fact]
    public void OversizeAndUndecodableFilesShowTheirNameAndWhyAndTheSlideshowGoesOn()
    {
        using (Board board = new Board())
        {
            string folder = Photos(board, Drawing.Color.Red)[0];
            folder = Path.GetDirectoryName(folder);
            File.WriteAllBytes(folder + "/big.jpg", new byte[150001]);
            File.WriteAllText(folder + "/notes.txt", "not a photo");
            // The listing holds the photo, big.jpg and notes.txt, and its order is the order the
            // loop expects Next to visit.
            string[] files = Directory.GetFiles(folder);
            board.Start();
            board.Tap(UpdateX, BottomY);
            string shown = board.Message();

            for (int i = 0; i < files.Length; i++)
            {
                // The slideshow starts on files[0], so only the first pass skips the tap, and each
                // later pass steps once onto files[i].
                if (shown != files[i])
                {
                    board.Tap(NextX, TopY);
                }
                shown = files[i];
                Bitmap expected = new Bitmap(480, 212);
                Font font = new Font();
                int middle = 272 / 2;
                if (files[i].EndsWith("big.jpg"))
                {
                    expected.DrawText(files[i], font, Colors.Green, 20, middle);
                    // Here the reason names the 150 KB limit and sits above the name.
                    expected.DrawText("File size is too big to display.(until 150KB)", font, Colors.Red, 20, middle - 10);
                }
                else if (files[i].EndsWith("notes.txt"))
                {
                    expected.DrawText(files[i], font, Colors.Green, 20, middle);
                    // The text file gets the two-line size-or-format reason.
                    expected.DrawText("Jpeg size is too big to display.(until 640x480), recommended size is 480x360", font, Colors.Red, 20, middle - 20);
                    expected.DrawText("or illegal file format.", font, Colors.Red, 20, middle - 10);
                }
                else
                {
                    // The photo still shows after an error file, so the slideshow goes on.
                    Shows(board, files[i]);
                    continue;
                }
                Board.Same(expected, board.App.myBitmap.Pixels, files[i]);
            }
        }
    }
}

public class StartUpMessageTest
{
    /// <summary>
    /// Each call has its own Board, whose Dispose removes the folders it made, so every start sees
    /// only the folders passed in.
    /// </summary>
    private static string Started(string photo, params string[] folders)
    {
        using (Board board = new Board())
        {
            foreach (string folder in folders)
            {
                board.Folder(folder);
            }
            if (photo != null)
            {
                Board.Jpeg(photo, Drawing.Color.Red);
            }
            board.Start();
            // Without a photo only the message shows, with no buttons; with one, the two mode
            // buttons appear.
            Assert.Equal(photo == null ? 0 : 2, board.Captions().Length);
            return board.Message();
        }
    }

    [Fact]
    public void WithoutPhotosAMessageStandsAloneAndTheUsbDeviceWinsOverTheSdCard()
    {
        Assert.Equal("No device", Started(null));
        Assert.Equal("No Photo_demo_SH7262 folder in SD card", Started(null, "/S"));
        Assert.Equal("No JPEG file in SD card", Started(null, "/S/Photo_demo_SH7262"));
        Assert.Equal("No Photo_demo_SH7262 folder in USB device", Started(null, "/U"));
        Assert.Equal("No JPEG file in USB device", Started(null, "/U/Photo_demo_SH7262"));
        string photo = "/U/Photo_demo_SH7262/u.jpg";
        // With the folder on both drives but the photo only on /U, the /U photo is shown.
        Assert.Equal(photo, Started(photo, "/S/Photo_demo_SH7262", "/U/Photo_demo_SH7262"));
    }
}
