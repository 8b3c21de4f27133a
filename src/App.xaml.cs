/*
 * Keeps an application-wide busy flag and notifies bindings through PropertyChanged, which is
 * raised only when the value actually changes.
 */
using System.Windows;

namespace Ms3dmm.MetroInstaller
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application, System.ComponentModel.INotifyPropertyChanged
    {
        bool isBusy = false;
        public bool IsBusy { 
            get => isBusy;
            set
            {
                if (isBusy != value)
                {
                    isBusy = value;
                    PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(nameof(IsBusy)));
                }
            }
        }

        /// <summary>
        /// Static shortcut to the running App's IsBusy, so classes without an App reference, such
        /// as the main window, can read or set it.
        /// </summary>
        public static bool IsCurrentBusy { 
            get => (Current as App).IsBusy;
            set => (Current as App).IsBusy = value;
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }
}
