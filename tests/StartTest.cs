/*
 * Starting with two photos in the SD card folder shows the first listed one, its name and the two
 * mode buttons.
 */
using System.IO;
using Xunit;
using Drawing = System.Drawing;

public class StartTest
{
    [Fact]
    public void ShowsTheFirstPhotoOfTheSdCardWithItsNameAndTheButtons()
    {
        using (Board board = new Board())
        {
            string folder = board.Folder("/S/Photo_demo_SH7262");
            Board.Jpeg(folder + "/a.jpg", Drawing.Color.Red);
            Board.Jpeg(folder + "/b.jpg", Drawing.Color.Blue);
            // The first entry of the directory listing is the file the program is expected to open
            // first.
            string first = Directory.GetFiles(folder)[0];

            board.Start();

            Assert.Equal(first, board.Message());
            Assert.Equal(new[] { "Auto Update", "View Files" }, board.Captions());
            Board.Near(first.EndsWith("a.jpg") ? Drawing.Color.Red : Drawing.Color.Blue, board.App.myBitmap.Pixels.GetPixel(240, 106));
        }
    }
}
