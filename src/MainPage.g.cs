using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace LiveCoding0827
{
    public partial class MainPage
    {
        internal Grid LayoutRoot;
        internal StackPanel TitlePanel;
        internal TextBlock ApplicationTitle;
        internal TextBlock PageTitle;
        internal Grid ContentPanel;
        internal Image image1;
        internal Image image2;
        internal MediaElement element;
        internal TextBlock lyrics;
        internal GradientStop begin1;
        internal GradientStop begin2;

        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("/LiveCoding0827;component/MainPage.xaml", UriKind.Relative));
            LayoutRoot = (Grid)FindName("LayoutRoot");
            TitlePanel = (StackPanel)FindName("TitlePanel");
            ApplicationTitle = (TextBlock)FindName("ApplicationTitle");
            PageTitle = (TextBlock)FindName("PageTitle");
            ContentPanel = (Grid)FindName("ContentPanel");
            image1 = (Image)FindName("image1");
            image2 = (Image)FindName("image2");
            element = (MediaElement)FindName("element");
            lyrics = (TextBlock)FindName("lyrics");
            begin1 = (GradientStop)FindName("begin1");
            begin2 = (GradientStop)FindName("begin2");
        }
    }
}
