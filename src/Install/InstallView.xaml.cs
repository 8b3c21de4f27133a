/*
 * Keeps the install view's list box scrolled to new entries by following the string collection
 * bound as its ItemsSource.
 */
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Windows.Controls;

namespace Ms3dmm.MetroInstaller.Install
{
    /// <summary>
    /// Interaction logic for InstallView.xaml
    /// </summary>
    public partial class InstallView : UserControl
    {
        public InstallView()
        {
            // Must run before the subscription below, which needs listBox and its ItemsSource to
            // exist already.
            InitializeComponent();
            (listBox.ItemsSource as ObservableCollection<string>).CollectionChanged += ItemsSource_CollectionChanged;
        }

        private void ItemsSource_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            if (e.NewItems != null && e.NewItems.Count > 0)
            {
                listBox.ScrollIntoView(e.NewItems[0]);
            }
        }
    }
}
