// Stand-in for the phone's own libraries (Microsoft.Phone, its navigation and XNA's media player):
// only the types and members that EnChDictory's code and views use. What the phone would show goes
// to the emulator's screen.
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Navigation;
using PhoneEmulator;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationPage : FrameworkElement
    {
        public UIElement Content { get; set; }

        public NavigationService NavigationService { get; internal set; }

        public NavigationContext NavigationContext { get; internal set; }
    }

    public class PhoneApplicationFrame : FrameworkElement
    {
        // The phone navigates the frame that the app created to the manifest's first page.
        internal static PhoneApplicationFrame Root;

        internal readonly Stack<PhoneApplicationPage> Pages = new Stack<PhoneApplicationPage>();

        public PhoneApplicationFrame()
        {
            Root = this;
        }

        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        // "/Detail.xaml?Content=..." makes the page whose XAML is Detail.xaml.
        internal void Navigate(Uri source)
        {
            string[] parts = source.OriginalString.Split('?', 2);
            Type type = Xaml.PageType(parts[0]);
            if (type == null)
            {
                Events.Raise(this, "NavigationFailed", new NavigationFailedEventArgs());
                return;
            }
            PhoneApplicationPage page = (PhoneApplicationPage)Activator.CreateInstance(type);
            page.NavigationService = new NavigationService(this);
            page.NavigationContext = new NavigationContext(parts.Length > 1 ? parts[1] : "");
            Pages.Push(page);
            Show(page);
        }

        internal void GoBack()
        {
            Pages.Pop();
            Show(Pages.Peek());
        }

        private void Show(PhoneApplicationPage page)
        {
            Events.Raise(this, "Navigated", new NavigationEventArgs());
            Events.Raise(page, "Loaded", new RoutedEventArgs());
        }
    }
}

namespace System.Windows.Navigation
{
    using Microsoft.Phone.Controls;

    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }

    public class NavigationService
    {
        private readonly PhoneApplicationFrame frame;

        internal NavigationService(PhoneApplicationFrame frame)
        {
            this.frame = frame;
        }

        /// <summary>
        /// Navigates at once and always returns true, raising Navigated before it returns, while
        /// the phone's NavigationService navigates asynchronously.
        /// </summary>
        public bool Navigate(Uri source)
        {
            frame.Navigate(source);
            return true;
        }

        public void GoBack()
        {
            frame.GoBack();
        }
    }

    public class NavigationContext
    {
        internal NavigationContext(string query)
        {
            foreach (string pair in query.Split('&', StringSplitOptions.RemoveEmptyEntries))
            {
                string[] kv = pair.Split('=', 2);
                QueryString[Uri.UnescapeDataString(kv[0])] = kv.Length > 1 ? Uri.UnescapeDataString(kv[1]) : "";
            }
        }

        public IDictionary<string, string> QueryString { get; } = new Dictionary<string, string>();
    }
}

namespace Microsoft.Phone.Shell
{
    public enum IdleDetectionMode
    {
        Enabled,
        Disabled
    }

    public class LaunchingEventArgs : EventArgs
    {
    }

    public class ClosingEventArgs : EventArgs
    {
    }

    public class ActivatedEventArgs : EventArgs
    {
    }

    public class DeactivatedEventArgs : EventArgs
    {
    }

    public class PhoneApplicationService
    {
        public PhoneApplicationService()
        {
            Current = this;
        }

        public static PhoneApplicationService Current { get; private set; }

        public IdleDetectionMode UserIdleDetectionMode { get; set; }

        public event EventHandler<LaunchingEventArgs> Launching;

        public event EventHandler<ClosingEventArgs> Closing;

        public event EventHandler<ActivatedEventArgs> Activated;

        public event EventHandler<DeactivatedEventArgs> Deactivated;
    }
}

namespace Microsoft.Phone.Tasks
{
    public class WebBrowserTask
    {
        public Uri Uri { get; set; }

        /// <summary>
        /// Records the address for the emulator's screen instead of opening the phone's browser.
        /// </summary>
        public void Show()
        {
            Emulator.Shown.Add("browser: " + Uri);
        }
    }
}

namespace Microsoft.Xna.Framework
{
    public static class FrameworkDispatcher
    {
        /// <summary>
        /// Empty here; XNA's Update dispatches the framework's pending messages.
        /// </summary>
        public static void Update()
        {
        }
    }
}

namespace Microsoft.Xna.Framework.Media
{
    public sealed class Song
    {
        private Uri uri;

        // The phone streams a song only from an absolute address.
        public static Song FromUri(string name, Uri uri)
        {
            if (!uri.IsAbsoluteUri)
                throw new ArgumentException("The song needs an absolute address.", nameof(uri));
            return new Song { uri = uri };
        }

        public override string ToString()
        {
            return uri.ToString();
        }
    }

    public static class MediaPlayer
    {
        public static float Volume { get; set; }

        /// <summary>
        /// Records the song and the current volume for the screen instead of playing any audio.
        /// </summary>
        public static void Play(Song song)
        {
            Emulator.Shown.Add(FormattableString.Invariant($"song: {song} at volume {Volume}"));
        }
    }
}
