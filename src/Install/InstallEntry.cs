/*
 * A bindable item for one installable component. Its name, category and checked, installed and
 * enabled states notify the UI, while the CheckInstall, Install and Uninstall delegates supply the
 * actual work.
 */
using System.Collections.Generic;

namespace Ms3dmm.MetroInstaller.Install
{
    public class InstallEntry : BindableBase
    {
        private string name;
        public string Name
        {
            get => name;
            set => SetProperty(ref name, value);
        }

        private string category;
        public string Category { get => category; set => SetProperty(ref category, value); }

        private bool isChecked;
        public bool IsChecked
        {
            get => isChecked;
            set
            {
                SetProperty(ref isChecked, value);
            }
        }

        private bool isInstalled;
        public bool IsInstalled { get => isInstalled; set => SetProperty(ref isInstalled, value); }

        private bool isEnabled = true;
        public bool IsEnabled { get => isEnabled; set => SetProperty(ref isEnabled, value); }

        /// <summary>
        /// Runs CheckInstall, treating a missing delegate as not installed, and stores the answer
        /// in IsInstalled so bound views update.
        /// </summary>
        public bool GetIsInstalled()
        {
            bool result = CheckInstall?.Invoke() ?? false;
            IsInstalled = result;
            return result;
        }

        public System.Func<bool> CheckInstall { get; set; }

        public System.Action Install { get; set; }

        public System.Action Uninstall { get; set; }

        /// <summary>
        /// Replacing the list raises PropertyChanged, but adding to or removing from it does not.
        /// </summary>
        List<int> dependencies = new List<int>();
        public List<int> Dependencies { get => dependencies; set => SetProperty(ref dependencies, value); }
    }
}
