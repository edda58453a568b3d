using System;
using System.IO;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using Microsoft.Phone;
using Xunit;

namespace LiveCoding0827.Tests
{
    public class MainPageTests
    {
        [Fact]
        public void StartShowsMainPageWithAPicture()
        {
            var app = Emulator.Start();

            var page = Emulator.Run(() => app.RootVisual == app.RootFrame ? app.RootFrame.Content as MainPage : null);
            Assert.NotNull(page);
            var picture = Emulator.Run(() => ((BitmapImage)((Image)page.FindName("image1")).Source).UriSource.OriginalString);
            Assert.Contains(picture, Enumerable.Range(0, 11).Select(i => "images/pic" + i.ToString("00") + ".jpg"));
            Assert.True(File.Exists(Path.Combine(AppContext.BaseDirectory, picture)));
        }
    }
}
