// Written by hand in place of what the phone's build generates from App.xaml.
namespace DoubleTap
{
    public partial class App
    {
        public void InitializeComponent()
        {
            System.Windows.Application.LoadComponent(this, new System.Uri("/DoubleTap;component/App.xaml", System.UriKind.Relative));
        }
    }
}
