using System;
using System.Collections.Generic;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using Microsoft.SPOT.Presentation;
using Microsoft.SPOT.Presentation.Controls;
using PhotoFrameSampleAppli;
using Xunit;
using Drawing = System.Drawing;
using SpotApplication = Microsoft.SPOT.Application;

// One program runs at a time, as on the board.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The board a test runs the program on: the drives \S and \U are the folders /S and /U, the program
/// starts through Program.Main on a thread of its own, and taps go through the touch panel's entry.
/// </summary>
internal sealed class Board : IDisposable
{
    private static readonly FieldInfo Caption = typeof(Program.Button).GetField("_caption", BindingFlags.NonPublic | BindingFlags.Instance);
    private readonly List<string> _created = new List<string>();
    private Thread _main;
    private LcdWindow _lcd;
    public Program App;

    /// <summary>
    /// Makes the folder; what did not exist before is removed again on Dispose.
    /// </summary>
    public string Folder(string path)
    {
        string top = path;
        while (!Directory.Exists(Path.GetDirectoryName(top)))
        {
            top = Path.GetDirectoryName(top);
        }
        if (!Directory.Exists(top))
        {
            _created.Add(top);
        }
        Directory.CreateDirectory(path);
        return path;
    }

    public static void Jpeg(string path, Drawing.Color color)
    {
        using (Drawing.Bitmap photo = new Drawing.Bitmap(320, 240))
        {
            using (Drawing.Graphics g = Drawing.Graphics.FromImage(photo))
            {
                g.Clear(color);
            }
            photo.Save(path, ImageFormat.Jpeg);
        }
    }

    /// <summary>
    /// A JPEG's colour comes back a little off.
    /// </summary>
    public static void Near(Drawing.Color expected, Drawing.Color actual)
    {
        Assert.True(Math.Abs(expected.R - actual.R) + Math.Abs(expected.G - actual.G) + Math.Abs(expected.B - actual.B) < 60, actual + " is not " + expected);
    }

    public void Start()
    {
        // A new process has these fresh; here they outlive the program before.
        Program.Update_String = "Auto Update";
        Program.bInvalidateButton = false;
        typeof(Program).GetField("file_names", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        SpotApplication.Current = null;

        _main = new Thread(Program.Main);
        _main.Start();
        while (SpotApplication.Current == null || SpotApplication.Current.Lcd == null || !SpotApplication.Current.Lcd.IsHandleCreated)
        {
            Thread.Sleep(10);
        }
        App = (Program)SpotApplication.Current;
        _lcd = App.Lcd;
        // Touches find their element once the screen is laid out.
        while (OnScreen(() => App.mainWindow.HitTest(0, 0) == null))
        {
            Thread.Sleep(10);
        }
    }

    /// <summary>
    /// Runs on the dispatcher thread, after all that was queued there before, repaints included.
    /// </summary>
    public void OnScreen(Action action)
    {
        _lcd.Invoke(action);
    }

    public T OnScreen<T>(Func<T> query)
    {
        return (T)_lcd.Invoke(query);
    }

    public void Tap(int x, int y)
    {
        OnScreen(delegate
        {
            Microsoft.SPOT.Touch.Touch.Down(x, y);
            Microsoft.SPOT.Touch.Touch.Up(x, y);
        });
        OnScreen(delegate { });
    }

    public void Drag(int x, int y, params int[] to)
    {
        OnScreen(delegate { Microsoft.SPOT.Touch.Touch.Down(x, y); });
        for (int i = 0; i < to.Length; i += 2)
        {
            OnScreen(delegate { Microsoft.SPOT.Touch.Touch.Move(to[i], to[i + 1]); });
        }
        OnScreen(delegate { Microsoft.SPOT.Touch.Touch.Up(to[to.Length - 2], to[to.Length - 1]); });
        OnScreen(delegate { });
    }

    public static void Until(Func<bool> shown, int seconds)
    {
        DateTime end = DateTime.Now.AddSeconds(seconds);
        while (!shown() && DateTime.Now < end)
        {
            Thread.Sleep(50);
        }
        Assert.True(shown());
    }

    public List<UIElement> Shown()
    {
        return OnScreen(() => Tree(App.mainWindow).ToList());
    }

    private static IEnumerable<UIElement> Tree(UIElement element)
    {
        return new[] { element }.Concat(element.VisualChildren.SelectMany(Tree));
    }

    public string[] Captions()
    {
        return Shown().OfType<Program.Button>().Select(b => (string)Caption.GetValue(b)).ToArray();
    }

    public string Message()
    {
        return Shown().OfType<Text>().Single().TextContent;
    }

    public Drawing.Bitmap Screen()
    {
        return OnScreen(() => (Drawing.Bitmap)_lcd.Frame.Clone());
    }

    /// <summary>
    /// The top of the picture is the expected bitmap, pixel for pixel.
    /// </summary>
    public static void Same(Microsoft.SPOT.Bitmap expected, Drawing.Bitmap picture, string what)
    {
        Assert.True(Enumerable.Range(0, expected.Width * expected.Height).All(p => expected.Pixels.GetPixel(p % expected.Width, p / expected.Width) == picture.GetPixel(p % expected.Width, p / expected.Width)), what);
    }

    public Drawing.Color Pixel(int x, int y)
    {
        return OnScreen(() => _lcd.Frame.GetPixel(x, y));
    }

    public void Dispose()
    {
        if (_lcd != null)
        {
            OnScreen(System.Windows.Forms.Application.ExitThread);
            _main.Join();
        }
        foreach (string folder in _created)
        {
            Directory.Delete(folder, true);
        }
    }
}
