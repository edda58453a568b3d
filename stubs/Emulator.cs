// Stands in for the phone itself: starts the app on the UI thread at the manifest's page, taps the
// app bar's buttons by number from the input, and prints what the screen shows whenever it changes.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Threading;
using System.Xml.Linq;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;

namespace Microsoft.Phone
{
    public static class Emulator
    {
        public static void Main()
        {
            var clock = Stopwatch.StartNew();
            Start();
            var buttons = Run(() => Page().ApplicationBar.Buttons);
            for (int i = 0; i < buttons.Count; i++)
                Console.WriteLine((i + 1) + " " + ((ApplicationBarIconButton)buttons[i]).Text);
            new Thread(() =>
            {
                string shown = null;
                while (true)
                {
                    var screen = Run(Screen);
                    if (screen != shown)
                        Console.WriteLine(clock.Elapsed.TotalSeconds.ToString("0.0") + "s " + (shown = screen));
                    Thread.Sleep(200);
                }
            }) { IsBackground = true }.Start();
            string line;
            while ((line = Console.ReadLine()) != null)
            {
                if (int.TryParse(line, out var number) && number >= 1 && number <= buttons.Count)
                    Tap(number);
            }
            Run(() => PhoneApplicationService.Current).Close();
        }

        /// <summary>
        /// Creates App on the UI thread and navigates its frame to the manifest's first page.
        /// </summary>
        public static LiveCoding0827.App Start()
        {
            var manifest = XDocument.Load(Path.Combine(AppContext.BaseDirectory, "Properties", "WMAppManifest.xml"));
            var page = manifest.Descendants("DefaultTask").First().Attribute("NavigationPage").Value;
            return Run(() =>
            {
                var app = new LiveCoding0827.App();
                PhoneApplicationService.Current.Launch();
                app.RootFrame.Navigate(new Uri("/" + page, UriKind.Relative));
                return app;
            });
        }

        /// <summary>
        /// Taps the app bar button of that number, counted from 1, on the UI thread.
        /// </summary>
        public static void Tap(int number)
        {
            Run(() =>
            {
                ((ApplicationBarIconButton)Page().ApplicationBar.Buttons[number - 1]).Tap();
                return number;
            });
        }

        private static PhoneApplicationPage Page()
        {
            return (PhoneApplicationPage)((PhoneApplicationFrame)Application.Current.RootVisual).Content;
        }

        /// <summary>
        /// Runs the function on the UI thread and waits for its result.
        /// </summary>
        public static T Run<T>(Func<T> function)
        {
            var result = new TaskCompletionSource<T>();
            Dispatcher.UI.BeginInvoke(() => result.SetResult(function()));
            return result.Task.Result;
        }

        /// <summary>
        /// What shows: each TextBlock's text, with how far its gradient's stops have swept it, and
        /// each Image that can be seen, with its picture and opacity.
        /// </summary>
        public static string Screen()
        {
            var shown = new List<string>();
            Describe(Application.Current.RootVisual, shown);
            return string.Join(" | ", shown);
        }

        private static void Describe(object element, List<string> shown)
        {
            if (element is PhoneApplicationFrame frame)
                Describe(frame.Content, shown);
            else if (element is PhoneApplicationPage page)
                Describe(page.Content, shown);
            else if (element is Panel panel)
                panel.Children.ForEach(child => Describe(child, shown));
            else if (element is TextBlock text)
                shown.Add(text.Name + " \"" + text.Text + "\"" + (text.Foreground is LinearGradientBrush brush
                    ? " swept " + string.Join("/", brush.GradientStops.Select(stop => (stop.Offset * 100).ToString("0") + "%"))
                    : ""));
            else if (element is Image image && image.Opacity > 0)
                shown.Add(image.Name + " " + (image.Source as BitmapImage)?.UriSource + " " + image.Opacity.ToString("0.00"));
        }
    }
}
