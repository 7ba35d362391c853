// Written by hand in place of what the phone's build generates from MainPage.xaml.
namespace DoubleTap
{
    public partial class MainPage
    {
        internal System.Windows.Controls.Grid LayoutRoot;
        internal DoubleTap.Controls.TimeLabel TimeText;

        public void InitializeComponent()
        {
            System.Windows.Application.LoadComponent(this, new System.Uri("/DoubleTap;component/MainPage.xaml", System.UriKind.Relative));
            this.LayoutRoot = (System.Windows.Controls.Grid)this.FindName("LayoutRoot");
            this.TimeText = (DoubleTap.Controls.TimeLabel)this.FindName("TimeText");
        }
    }
}
