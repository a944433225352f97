// Stand-in for the phone's Silverlight runtime: only the types and members that EnChDictory's code
// and views use. Nothing is drawn; the emulator prints the named elements instead.
using System.Collections;
using System.Collections.Generic;
using System.Windows.Interop;
using PhoneEmulator;

namespace System.Windows
{
    public class RoutedEventArgs : EventArgs
    {
    }

    public enum TextWrapping
    {
        NoWrap,
        Wrap
    }

    public class UIElement
    {
        public event EventHandler<RoutedEventArgs> GotFocus, LostFocus;
        public event EventHandler<Input.KeyEventArgs> KeyDown;
        public event EventHandler<Input.MouseEventArgs> MouseEnter;
        public event EventHandler<Input.MouseButtonEventArgs> MouseLeftButtonUp;
        public event EventHandler<Input.GestureEventArgs> Hold;
    }

    public class FrameworkElement : UIElement
    {
        // The named elements that LoadComponent created for this component, in XAML order.
        internal readonly List<FrameworkElement> Named = new List<FrameworkElement>();

        public string Name { get; set; }

        public double Height { get; set; } = double.NaN;

        public event EventHandler<RoutedEventArgs> Loaded;

        public object FindName(string name)
        {
            return Named.Find(e => e.Name == name);
        }
    }

    public class Application
    {
        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public UIElement RootVisual { get; set; }

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public static void LoadComponent(object component, Uri resourceLocator)
        {
            Xaml.Load(component, resourceLocator);
        }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public static class MessageBox
    {
        public static void Show(string messageBoxText)
        {
            // Records the text for the screen and returns at once, while Silverlight's
            // MessageBox.Show blocks on a modal box and returns a MessageBoxResult.
            Emulator.Shown.Add("message box: " + messageBoxText);
        }
    }
}

namespace System.Windows.Interop
{
    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }
}

namespace System.Windows.Controls
{
    public class Control : FrameworkElement
    {
        internal static Control Focused;

        public Media.Brush Background { get; set; }

        // The element that had focus loses it first, then this one gets it.
        public bool Focus()
        {
            if (Focused != this)
            {
                Control old = Focused;
                Focused = this;
                if (old != null)
                    Events.Raise(old, "LostFocus", new RoutedEventArgs());
                Events.Raise(this, "GotFocus", new RoutedEventArgs());
            }
            // Always true here; Silverlight's Focus returns false when the control cannot take
            // focus.
            return true;
        }
    }

    public class TextBox : Control
    {
        public string Text { get; set; } = "";
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; } = "";

        public TextWrapping TextWrapping { get; set; }
    }

    public class Button : Control
    {
        public object Content { get; set; }

        public event EventHandler<RoutedEventArgs> Click;
    }

    public class Slider : Control
    {
        public double Minimum { get; set; }

        public double Maximum { get; set; } = 1;

        /// <summary>
        /// Unlike Silverlight's RangeBase, the setter neither keeps the value between Minimum and
        /// Maximum nor raises ValueChanged.
        /// </summary>
        public double Value { get; set; }
    }

    public class ListBox : Control
    {
        private object selected;

        public List<object> Items { get; } = new List<object>();

        // A row that has left the list is no longer selected.
        public object SelectedItem
        {
            get { return Items.Contains(selected) ? selected : null; }
            set { selected = value; }
        }

        public object SelectedValue
        {
            get { return SelectedItem; }
        }
    }

    public class StackPanel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }
}

namespace System.Windows.Input
{
    public enum Key
    {
        None,
        Enter
    }

    public class KeyEventArgs : RoutedEventArgs
    {
        public Key Key { get; internal set; }
    }

    public class MouseEventArgs : RoutedEventArgs
    {
    }

    public class MouseButtonEventArgs : MouseEventArgs
    {
    }

    public class GestureEventArgs : RoutedEventArgs
    {
    }
}

namespace System.Windows.Media
{
    public class Brush
    {
    }

    public class ImageSource
    {
    }

    public class ImageBrush : Brush
    {
        public ImageSource ImageSource { get; set; }
    }
}

namespace System.Windows.Media.Imaging
{
    public class BitmapImage : ImageSource
    {
        public BitmapImage(Uri uriSource)
        {
            UriSource = uriSource;
        }

        public Uri UriSource { get; }
    }
}

namespace System.Net
{
    public static class HttpUtility
    {
        public static string HtmlDecode(string html)
        {
            return WebUtility.HtmlDecode(html);
        }
    }
}

// Imported by the app's files but not used by them.
namespace System.Windows.Ink { internal class Imported { } }
namespace System.Windows.Media.Animation { internal class Imported { } }
namespace System.Windows.Resources { internal class Imported { } }
namespace System.Windows.Threading { internal class Imported { } }
