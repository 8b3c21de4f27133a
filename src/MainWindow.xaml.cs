/*
 * Main window that will not close while the app is busy; instead it waits in the background and
 * closes itself once the busy flag clears.
 */
using System.ComponentModel;
using System.Threading.Tasks;
using System.Windows;

namespace Ms3dmm.MetroInstaller
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            if(App.IsCurrentBusy)
            {
                WaitToClose();
                e.Cancel = true;
            }
            base.OnClosing(e);
        }

        private async void WaitToClose()
        {
            // The wait loops on a thread-pool thread, and ConfigureAwait(true) resumes on the UI
            // thread so that Close can run.
            await Task.Run(() =>
            {
                while (App.IsCurrentBusy) { }
            }).ConfigureAwait(true);
            Close();
        }
    }
}
