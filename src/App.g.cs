using System;
using System.Windows;

namespace LiveCoding0827
{
    public partial class App
    {
        public void InitializeComponent()
        {
            Application.LoadComponent(this, new Uri("/LiveCoding0827;component/App.xaml", UriKind.Relative));
        }
    }
}
