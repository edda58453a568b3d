// Stands in for the phone's runtime: the parts of Microsoft.Phone.dll that the app uses. It draws
// nothing; the frame builds a page from its embedded XAML.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Navigation;
using System.Xml.Linq;

namespace Microsoft.Phone.Controls
{
    public class PhoneApplicationFrame : FrameworkElement
    {
        public event EventHandler<NavigationEventArgs> Navigated;

        public event EventHandler<NavigationFailedEventArgs> NavigationFailed;

        public object Content { get; private set; }

        /// <summary>
        /// Creates the page whose XAML the source names, from that XAML's x:Class.
        /// </summary>
        public void Navigate(Uri source)
        {
            // Unlike the real frame, which navigates asynchronously and returns a bool, this
            // builds the page at once from its x:Class and returns nothing; a missing resource
            // only raises NavigationFailed, with empty arguments.
            var assembly = Application.Current.GetType().Assembly;
            var stream = assembly.GetManifestResourceStream(source.OriginalString.TrimStart('/'));
            if (stream == null)
            {
                NavigationFailed?.Invoke(this, new NavigationFailedEventArgs());
                return;
            }
            var page = XElement.Load(stream).Attribute(Application.X + "Class").Value;
            Content = Activator.CreateInstance(assembly.GetType(page));
            Navigated?.Invoke(this, new NavigationEventArgs());
        }
    }

    [ContentProperty("Content")]
    public class PhoneApplicationPage : FrameworkElement
    {
        public UIElement Content { get; set; }

        public Shell.ApplicationBar ApplicationBar { get; set; }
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

        internal void Launch()
        {
            Launching?.Invoke(this, new LaunchingEventArgs());
        }

        internal void Close()
        {
            Closing?.Invoke(this, new ClosingEventArgs());
        }
    }

    [ContentProperty("Buttons")]
    public class ApplicationBar
    {
        public IList Buttons { get; } = new List<object>();
    }

    public class ApplicationBarIconButton
    {
        public event EventHandler Click;

        public string Text { get; set; }

        public Uri IconUri { get; set; }

        internal void Tap()
        {
            Click?.Invoke(this, EventArgs.Empty);
        }
    }
}
