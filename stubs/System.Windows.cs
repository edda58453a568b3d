// Stands in for the phone's runtime: the parts of Silverlight's System.Windows.dll that the app
// uses. It draws nothing; Application.LoadComponent builds the embedded XAML onto its component.
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Markup;
using System.Windows.Threading;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        internal static readonly XNamespace X = "http://schemas.microsoft.com/winfx/2006/xaml";

        public Application()
        {
            Current = this;
        }

        public static Application Current { get; private set; }

        public event EventHandler<ApplicationUnhandledExceptionEventArgs> UnhandledException;

        public UIElement RootVisual { get; set; }

        public SilverlightHost Host { get; } = new SilverlightHost();

        public IList ApplicationLifetimeObjects { get; } = new List<object>();

        internal void RaiseUnhandledException(ApplicationUnhandledExceptionEventArgs e)
        {
            UnhandledException?.Invoke(this, e);
        }

        /// <summary>
        /// Unlike Silverlight's XAML loader, this builds the embedded resource by reflection.
        /// Attribute values starting with "{", such as bindings and resources, are skipped, and
        /// x:Name entries go into the component's own name table, which FindName reads.
        /// </summary>
        public static void LoadComponent(object component, Uri resourceLocator)
        {
            var path = resourceLocator.OriginalString.Split(";component/")[1];
            using (var stream = component.GetType().Assembly.GetManifestResourceStream(path))
            {
                Build(component, XElement.Load(stream), component);
            }
        }

        private static void Build(object root, XElement xml, object target)
        {
            var type = target.GetType();
            foreach (var attribute in xml.Attributes())
            {
                if (attribute.Name == X + "Name")
                    ((FrameworkElement)root).names[attribute.Value] = target;
                else if (attribute.Name.Namespace != XNamespace.None)
                    continue;
                var name = attribute.Name.LocalName;
                var property = type.GetProperty(name);
                if (type.GetEvent(name) is EventInfo handler)
                    handler.AddEventHandler(target, Delegate.CreateDelegate(handler.EventHandlerType, root, attribute.Value));
                else if (property != null && !attribute.Value.StartsWith("{"))
                    property.SetValue(target, Convert(attribute.Value, property.PropertyType));
            }
            foreach (var child in xml.Elements())
            {
                var dot = child.Name.LocalName.IndexOf('.');
                if (dot < 0)
                    Add(target, type.GetProperty(type.GetCustomAttribute<ContentPropertyAttribute>().Name), Create(root, child));
                else if (type.GetProperty(child.Name.LocalName.Substring(dot + 1)) is PropertyInfo property)
                    foreach (var item in child.Elements())
                        Add(target, property, Create(root, item));
            }
        }

        private static object Create(object root, XElement xml)
        {
            var name = xml.Name.NamespaceName;
            var types = typeof(Application).Assembly.GetTypes();
            // Element types are looked up only in this assembly, so a XAML type not defined here
            // makes First throw.
            var type = name.StartsWith("clr-namespace:")
                ? types.First(t => t.FullName == name.Substring(14).Split(';')[0] + "." + xml.Name.LocalName)
                : types.First(t => t.Name == xml.Name.LocalName && t.FullName.StartsWith("System.Windows."));
            var item = Activator.CreateInstance(type);
            Build(root, xml, item);
            return item;
        }

        private static void Add(object target, PropertyInfo property, object value)
        {
            if (property.GetValue(target) is IList list)
                list.Add(value);
            else
                property.SetValue(target, value);
        }

        private static object Convert(string text, Type type)
        {
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsEnum)
                return Enum.Parse(type, text);
            if (type == typeof(Uri))
                return new Uri(text, UriKind.RelativeOrAbsolute);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }
    }

    public class SilverlightHost
    {
        public Settings Settings { get; } = new Settings();
    }

    public class Settings
    {
        public bool EnableFrameRateCounter { get; set; }
    }

    public class ApplicationUnhandledExceptionEventArgs : EventArgs
    {
        public ApplicationUnhandledExceptionEventArgs(Exception exception)
        {
            ExceptionObject = exception;
        }

        public Exception ExceptionObject { get; private set; }

        public bool Handled { get; set; }
    }

    public class DependencyProperty
    {
        internal readonly object defaultValue;

        internal DependencyProperty(object defaultValue)
        {
            this.defaultValue = defaultValue;
        }
    }

    public class DependencyObject
    {
        private readonly Dictionary<DependencyProperty, object> values = new Dictionary<DependencyProperty, object>();
        internal readonly Dictionary<DependencyProperty, Stopwatch> animations = new Dictionary<DependencyProperty, Stopwatch>();

        /// <summary>
        /// Unlike Silverlight, where a dispatcher belongs to the thread that made the object, every
        /// object here returns one shared dispatcher that runs queued actions in order on a single
        /// background thread.
        /// </summary>
        public Dispatcher Dispatcher
        {
            get { return Dispatcher.UI; }
        }

        public object GetValue(DependencyProperty property)
        {
            return values.TryGetValue(property, out var value) ? value : property.defaultValue;
        }

        /// <summary>
        /// Stores a plain value with no change notification, binding or validation, unlike
        /// Silverlight.
        /// </summary>
        public void SetValue(DependencyProperty property, object value)
        {
            values[property] = value;
        }
    }

    public class UIElement : DependencyObject
    {
        public static readonly DependencyProperty OpacityProperty = new DependencyProperty(1.0);

        public double Opacity
        {
            get { return (double)GetValue(OpacityProperty); }
            set { SetValue(OpacityProperty, value); }
        }
    }

    public class FrameworkElement : UIElement
    {
        internal readonly Dictionary<string, object> names = new Dictionary<string, object>();

        public string Name { get; set; }

        public object FindName(string name)
        {
            return names.GetValueOrDefault(name);
        }
    }

    public class PropertyPath
    {
        public PropertyPath(object parameter)
        {
            Parameter = parameter;
        }

        internal object Parameter { get; private set; }
    }

    public class RoutedEventArgs : EventArgs
    {
    }

    public delegate void RoutedEventHandler(object sender, RoutedEventArgs e);

    public struct Duration
    {
        public Duration(TimeSpan timeSpan)
        {
            TimeSpan = timeSpan;
        }

        public TimeSpan TimeSpan { get; private set; }

        public static implicit operator Duration(TimeSpan timeSpan)
        {
            return new Duration(timeSpan);
        }
    }
}

namespace System.Windows.Markup
{
    [AttributeUsage(AttributeTargets.Class)]
    public class ContentPropertyAttribute : Attribute
    {
        public ContentPropertyAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; private set; }
    }
}

namespace System.Windows.Threading
{
    public class Dispatcher
    {
        internal static readonly Dispatcher UI = new Dispatcher();

        private readonly BlockingCollection<Action> queue = new BlockingCollection<Action>();

        private Dispatcher()
        {
            new Thread(Run) { IsBackground = true, Name = "UI" }.Start();
        }

        public void BeginInvoke(Action action)
        {
            queue.Add(action);
        }

        private void Run()
        {
            foreach (var action in queue.GetConsumingEnumerable())
            {
                try
                {
                    action();
                }
                catch (Exception exception)
                {
                    var e = new ApplicationUnhandledExceptionEventArgs(exception);
                    Application.Current?.RaiseUnhandledException(e);
                    if (!e.Handled)
                        throw;
                }
            }
        }
    }
}

namespace System.Windows.Navigation
{
    public class NavigationEventArgs : EventArgs
    {
    }

    public class NavigationFailedEventArgs : EventArgs
    {
    }
}

namespace System.Windows.Controls
{
    public class Image : FrameworkElement
    {
        public Media.ImageSource Source { get; set; }
    }

    public class MediaElement : FrameworkElement
    {
        private readonly Stopwatch clock = new Stopwatch();
        private TimeSpan position;

        public event RoutedEventHandler CurrentStateChanged;

        public Uri Source { get; set; }

        /// <summary>
        /// Decodes nothing: Position is the last value set plus the time a stopwatch has run since
        /// Play, so it keeps growing past the media's end. Unlike Silverlight, there is no
        /// MediaEnded or CurrentState.
        /// </summary>
        public TimeSpan Position
        {
            get
            {
                return position + clock.Elapsed;
            }
            set
            {
                position = value;
                if (clock.IsRunning)
                    clock.Restart();
                else
                    clock.Reset();
            }
        }

        public void Play()
        {
            if (Source == null)
                return;
            clock.Start();
            CurrentStateChanged?.Invoke(this, new RoutedEventArgs());
        }

        public void Stop()
        {
            clock.Reset();
            position = TimeSpan.Zero;
            CurrentStateChanged?.Invoke(this, new RoutedEventArgs());
        }
    }

    public class TextBlock : FrameworkElement
    {
        public string Text { get; set; }

        public Media.Brush Foreground { get; set; }
    }

    [ContentProperty("Children")]
    public class Panel : FrameworkElement
    {
        public List<UIElement> Children { get; } = new List<UIElement>();
    }

    public class Grid : Panel
    {
    }

    public class StackPanel : Panel
    {
    }
}

namespace System.Windows.Media
{
    public class ImageSource : DependencyObject
    {
    }

    public class Brush : DependencyObject
    {
    }

    [ContentProperty("GradientStops")]
    public class LinearGradientBrush : Brush
    {
        public List<GradientStop> GradientStops { get; } = new List<GradientStop>();
    }

    public class GradientStop : DependencyObject
    {
        public static readonly DependencyProperty OffsetProperty = new DependencyProperty(0.0);

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }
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

        public Uri UriSource { get; private set; }
    }
}

namespace System.Windows.Media.Animation
{
    public class Timeline : DependencyObject
    {
        internal DependencyObject target;
        internal PropertyPath path;

        public Duration Duration { get; set; }
    }

    public class DoubleAnimation : Timeline
    {
        public double? From { get; set; }

        public double? To { get; set; }
    }

    public class Storyboard : Timeline
    {
        public List<Timeline> Children { get; } = new List<Timeline>();

        public static void SetTarget(Timeline element, DependencyObject value)
        {
            element.target = value;
        }

        public static void SetTargetProperty(Timeline element, PropertyPath path)
        {
            element.path = path;
        }

        /// <summary>
        /// Each animation takes its property over from any earlier one, moves it from From to To
        /// in steps on the UI thread, and holds To once its Duration is over.
        /// </summary>
        public void Begin()
        {
            // Unlike Silverlight, only DoubleAnimation children work, values are written with
            // SetValue in steps about 30 ms apart, and the last value stays as the local value,
            // with no Stop or Completed.
            foreach (DoubleAnimation animation in Children)
            {
                var target = animation.target;
                var property = (DependencyProperty)animation.path.Parameter;
                var from = animation.From ?? (double)target.GetValue(property);
                var to = animation.To ?? from;
                var clock = Stopwatch.StartNew();
                target.animations[property] = clock;
                Action step = null;
                step = () =>
                {
                    if (target.animations[property] != clock)
                        return;
                    var progress = Math.Min(1, clock.Elapsed / animation.Duration.TimeSpan);
                    target.SetValue(property, from + (to - from) * progress);
                    if (progress < 1)
                        Task.Delay(30).ContinueWith(t => target.Dispatcher.BeginInvoke(step));
                };
                step();
            }
        }
    }
}
