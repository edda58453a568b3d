/*
 * Exercises the app through the emulator. Each test starts it, then either seeks the MediaElement
 * by setting Position and taps app bar button 1 to play, or taps button 2 to reset. It then polls
 * the page's named elements until the lyrics line, the gradient sweep or the pictures reach the
 * expected state. Readers such as Lyrics and Sweep touch UI objects, so they run only inside
 * conditions that Until or Emulator.Run executes on the UI thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Microsoft.Phone;
using Xunit;

namespace LiveCoding0827.Tests
{
    public class MainPageTests
    {
        private static MainPage Start()
        {
            var app = Emulator.Start();
            // Yields null unless the app has made its frame the root visual and that frame holds a
            // MainPage, so the first test's NotNull checks both.
            return Emulator.Run(() => app.RootVisual == app.RootFrame ? app.RootFrame.Content as MainPage : null);
        }

        private static void Until(Func<bool> condition)
        {
            // Polls the condition on the UI thread every 20 ms and fails the test once 20 seconds
            // pass without it holding.
            var deadline = DateTime.Now.AddSeconds(20);
            while (!Emulator.Run(condition))
            {
                Assert.True(DateTime.Now < deadline);
                Thread.Sleep(20);
            }
        }

        private static void PlayFrom(MainPage page, int milliseconds)
        {
            // The stub's setter keeps this offset and Play adds running time to it, so playback
            // starts at, say, 5.8 s rather than zero.
            Emulator.Run(() => ((MediaElement)page.FindName("element")).Position = TimeSpan.FromMilliseconds(milliseconds));
            Emulator.Tap(1);
        }

        private static string Lyrics(MainPage page)
        {
            return ((TextBlock)page.FindName("lyrics")).Text;
        }

        private static Image Image(MainPage page, string name)
        {
            return (Image)page.FindName(name);
        }

        private static double Sweep(MainPage page)
        {
            return ((GradientStop)page.FindName("begin1")).Offset;
        }

        [Fact]
        public void StartShowsMainPageWithAPicture()
        {
            var page = Start();

            Assert.NotNull(page);
            var picture = Emulator.Run(() => ((BitmapImage)Image(page, "image1").Source).UriSource.OriginalString);
            // Range(0, 11) with format "00" accepts images/pic00.jpg through images/pic10.jpg.
            Assert.Contains(picture, Enumerable.Range(0, 11).Select(i => "images/pic" + i.ToString("00") + ".jpg"));
            Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, picture)));
        }

        [Fact]
        public void PlayShowsALineAtItsBeginAndSweepsIt()
        {
            var page = Start();

            PlayFrom(page, 5800);

            Until(() => Lyrics(page) == page.time[0].Text);
            Until(() => Sweep(page) > 0 && ((GradientStop)page.FindName("begin2")).Offset > 0);
            // Just after the sweep starts, begin1 must still lie in the first half of the line.
            Assert.InRange(Emulator.Run(() => Sweep(page)), 0, 0.5);
        }

        [Fact]
        public void LastLineIsSweptOnce()
        {
            var page = Start();

            PlayFrom(page, 71000);

            Until(() => Lyrics(page) == page.time[9].Text);
            Until(() => Sweep(page) > 0.2);
        }

        [Fact]
        public void PlayCrossFadesToANewPictureEveryFewSeconds()
        {
            var page = Start();

            Emulator.Tap(1);

            Until(() => Image(page, "image2").Source != null && Image(page, "image1").Opacity == 0 && Image(page, "image2").Opacity == 1);
        }

        [Fact]
        public void ResetStopsAllAndTheNextPlayStartsOver()
        {
            var page = Start();
            PlayFrom(page, 60000);
            Until(() => Lyrics(page) == page.time[7].Text);

            Emulator.Tap(2);

            Func<Tuple<string, ImageSource, ImageSource, TimeSpan>> shown = () => Tuple.Create(Lyrics(page), Image(page, "image1").Source, Image(page, "image2").Source, ((MediaElement)page.FindName("element")).Position);
            var before = Emulator.Run(shown);
            // The lyrics, both picture sources and the position must stay unchanged for 3.5
            // seconds, with the position at zero.
            Thread.Sleep(3500);
            Assert.Equal(before, Emulator.Run(shown));
            Assert.Equal(TimeSpan.Zero, before.Item4);
            PlayFrom(page, 5800);
            Until(() => Lyrics(page) == page.time[0].Text);
            Until(() => Lyrics(page) == page.time[1].Text);
        }
    }
}
