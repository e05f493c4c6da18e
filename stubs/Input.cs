// A stand-in for the NETMF host: touch input (Microsoft.SPOT.Input, Microsoft.SPOT.Touch), where the
// LCD window's mouse is the board's touch panel.
using Microsoft.SPOT.Presentation;

namespace Microsoft.SPOT.Input
{
    public enum CaptureMode
    {
        None,
        Element
    }

    public static class TouchCapture
    {
        internal static UIElement Captured;

        public static bool Capture(UIElement element)
        {
            return Capture(element, CaptureMode.Element);
        }

        public static bool Capture(UIElement element, CaptureMode mode)
        {
            Captured = mode == CaptureMode.None ? null : element;
            return true;
        }
    }

    public class TouchEventArgs : EventArgs
    {
        private readonly int _x, _y;

        internal TouchEventArgs(int x, int y)
        {
            _x = x;
            _y = y;
        }

        public void GetPosition(UIElement relativeTo, int touchIndex, out int x, out int y)
        {
            x = _x - relativeTo.ScreenX;
            y = _y - relativeTo.ScreenY;
        }
    }

    public static class Buttons
    {
        internal static UIElement FocusedElement;

        public static void Focus(UIElement element)
        {
            FocusedElement = element;
        }
    }
}

namespace Microsoft.SPOT.Touch
{
    public static class Touch
    {
        private static Application _application;

        public static void Initialize(Application application)
        {
            _application = application;
        }

        // The touch panel's entry, on the dispatcher thread: the LCD window's mouse handlers call
        // these with the pixel pressed, dragged over and released.
        internal static void Down(int x, int y)
        {
            Send(0, x, y);
        }

        internal static void Move(int x, int y)
        {
            Send(1, x, y);
        }

        internal static void Up(int x, int y)
        {
            Send(2, x, y);
        }

        // The element that holds the capture gets the touch, else the topmost one under it.
        private static void Send(int action, int x, int y)
        {
            if (_application == null || _application.Lcd == null)
            {
                return;
            }
            UIElement target = Input.TouchCapture.Captured ?? _application.Lcd.Root.HitTest(x, y);
            if (target != null)
            {
                target.RaiseTouch(action, new Input.TouchEventArgs(x, y));
            }
        }
    }
}
