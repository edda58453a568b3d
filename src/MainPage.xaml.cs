/*
 * Plays a song through the page's media element and, while it plays, shows timed lyric lines with
 * a sweep animation and cross-fades random pictures between image1 and image2. Two thread-pool
 * timers drive this: the lyric timer polls the playback position every 50 ms and the slideshow
 * timer fires every 3000 ms. Both hand their work to the UI thread through the dispatcher, so the
 * shared fields are only read and changed there. The play button starts both timers; the reset
 * button stops them, rewinds the media and returns to the first lyric line.
 */
using Microsoft.Phone.Controls;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Threading;
using System.Collections.Generic;
using System.Windows.Media.Imaging;
using System.Windows.Media.Animation;
using System.Windows.Media;

namespace LiveCoding0827
{
    public partial class MainPage : PhoneApplicationPage
    {
        /// <summary>
        /// One lyric line: Begin and End are song positions in milliseconds, compared against the
        /// media position, and End minus Begin sets how long the sweep over Text lasts.
        /// </summary>
        public class Timetag
        {
            public ulong Begin
            {
                get;
                set;
            }

            public ulong End
            {
                get;
                set;
            }

            public string Text
            {
                get;
                set;
            }
        };

        private Timer timer = null;
        private Timer slideshow = null;
        private Timetag currentTag = null;
        /// <summary>
        /// Index into time of the line waiting to be shown; currentTag is always
        /// time[currentIndex], since both are set together wherever either changes.
        /// </summary>
        private int currentIndex;
        private string[] images;
        private Random rnd;

        // コンストラクター
        public MainPage()
        {
            InitializeComponent();

            rnd = new Random();

            // Lines must stay in ascending Begin order, because TimerProc only checks the single
            // pending line; in a gap such as 47400 to 50700 the previous text simply stays.
            time = new List<Timetag> {
                new Timetag {Begin = 5900, End = 12200, Text = "白い 吐息 凍える ほっぺた"},
                new Timetag {Begin = 12700, End = 19200, Text = "街路樹も はだかで 寒そうね"},
                new Timetag {Begin = 19800, End = 26000, Text = "冷たい 水に かじかむ お手手"},
                new Timetag {Begin = 26500, End = 33400, Text = "何だか 冬は 物悲しいわね"},
                new Timetag {Begin = 33700, End = 40000, Text = "でも もうすぐ 暖かい春が やってくる"},
                new Timetag {Begin = 40400, End = 47400, Text = "希望に満ちた 明るい春が やってくる"},
                new Timetag {Begin = 50700, End = 56900, Text = "春に なったら きれいな花が咲く"},
                new Timetag {Begin = 57400, End = 63600, Text = "春に なったら うきうきしちゃうわ"},
                new Timetag {Begin = 64200, End = 70500, Text = "ねえ つぼみさん もうちょっと待っててね"},
                new Timetag {Begin = 71100, End = 78200, Text = "春は すぐそこに 届いているから"}
            };

            // A random one of these eleven paths is picked for each change, so the same picture
            // can come up twice in a row.
            images = new string[] {
                "images/pic00.jpg",
                "images/pic01.jpg",
                "images/pic02.jpg",
                "images/pic03.jpg",
                "images/pic04.jpg",
                "images/pic05.jpg",
                "images/pic06.jpg",
                "images/pic07.jpg",
                "images/pic08.jpg",
                "images/pic09.jpg",
                "images/pic10.jpg",
            };

            // TimerProc dereferences currentTag, so it must point at the first line before any
            // timer can fire.
            currentTag = time[0];
            currentIndex = 0;

            // Built with only a callback, each timer is not yet scheduled; the play button
            // supplies the due time and period.
            timer = new Timer(new TimerCallback(TimerProc));
            slideshow = new Timer(new TimerCallback(SlideshowProc));

            image1.Source = new BitmapImage(new System.Uri(images[rnd.Next(images.Length)], UriKind.Relative));
        }

        /// <summary>
        /// Whichever image is hidden gets a new random picture and fades in over 1000 ms while the
        /// other fades out. The fade ends well inside the 3000 ms period, so the next tick's
        /// opacity check sees the finished end value.
        /// </summary>
        private void SlideshowProc(object o)
        {
            base.Dispatcher.BeginInvoke(() =>
            {
                if (image1.Opacity == 0)
                {
                    image1.Source = new BitmapImage(new System.Uri(images[rnd.Next(images.Length)], UriKind.Relative));

                    var animation1 = new SimpleAnimation<DoubleAnimation, double>
                    {
                        Duration = TimeSpan.FromMilliseconds(1000),
                        From = 0,
                        To = 1,
                    };

                    animation1.Begin(image1, Image.OpacityProperty);

                    var animation2 = new SimpleAnimation<DoubleAnimation, double>
                    {
                        Duration = TimeSpan.FromMilliseconds(1000),
                        From = 1,
                        To = 0
                    };

                    animation2.Begin(image2, Image.OpacityProperty);
                }
                else
                {
                    image2.Source = new BitmapImage(new System.Uri(images[rnd.Next(images.Length)], UriKind.Relative));

                    var animation1 = new SimpleAnimation<DoubleAnimation, double>
                    {
                        Duration = TimeSpan.FromMilliseconds(1000),
                        From = 1,
                        To = 0,
                    };

                    animation1.Begin(image1, Image.OpacityProperty);

                    var animation2 = new SimpleAnimation<DoubleAnimation, double>
                    {
                        Duration = TimeSpan.FromMilliseconds(1000),
                        From = 0,
                        To = 1
                    };

                    animation2.Begin(image2, Image.OpacityProperty);
                }

            });
        }

        /// <summary>
        /// Runs every 50 ms while playing; once the position passes the pending line's Begin, it
        /// shows that line, starts the sweep and advances. For the first line, just past 5900 ms
        /// the text is set and both offsets run from 0 to 1 over 12200 - 5900 = 6300 ms.
        /// </summary>
        private void TimerProc(object o)
        {
            base.Dispatcher.BeginInvoke(() =>
            {
                if (element.Position.TotalMilliseconds > currentTag.Begin) // 再生中
                {
                    lyrics.Text = currentTag.Text;

                    var animation1 = new SimpleAnimation<DoubleAnimation, double>
                    {
                        Duration = TimeSpan.FromMilliseconds(currentTag.End - currentTag.Begin),
                        From = 0,
                        To = 1,
                    };

                    animation1.Begin(begin1, GradientStop.OffsetProperty);

                    var animation2 = new SimpleAnimation<DoubleAnimation, double>
                    {
                        Duration = TimeSpan.FromMilliseconds(currentTag.End - currentTag.Begin),
                        From = 0,
                        To = 1,
                    };

                    animation2.Begin(begin2, GradientStop.OffsetProperty);

                    // Once the last line has started the lyric timer stops, so that line is swept
                    // once; the play handler starts the timer again.
                    if (currentIndex < time.Count - 1)
                    {
                        currentIndex++;
                        currentTag = time[currentIndex];
                    }
                    else
                    {
                        timer.Change(Timeout.Infinite, Timeout.Infinite);
                    }
                }

            });
        }

        void _CurrentStateChanged(object sender, RoutedEventArgs e)
        {
        }        

        private void ApplicationBarIconButton_Click(object sender, EventArgs e)
        {
            // 再生
            element.Play();
            // A due time of 0 fires both timers at once; currentIndex is not reset here, so
            // pressing play again continues from the pending line.
            timer.Change(0, 50);
            slideshow.Change(0, 3000);
            lyrics.Text = " ";
        }

        private void ApplicationBarIconButton_Click_1(object sender, EventArgs e)
        {
            // リセット
            element.Stop();
            // Rewinding to 0 pairs with the index reset below, so the next play starts from the
            // first line.
            element.Position = TimeSpan.FromMilliseconds(0);
            // An infinite due time and period stops both timers.
            timer.Change(Timeout.Infinite, Timeout.Infinite);
            slideshow.Change(Timeout.Infinite, Timeout.Infinite);
            currentIndex = 0;
            currentTag = time[0];
        }

        public List<Timetag> time { get; set; }
    }
}
