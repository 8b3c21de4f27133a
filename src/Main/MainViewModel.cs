/*
 * Top-level view model whose CurrentViewModel selects the page shown; it starts on a new
 * InstallViewModel.
 */
using Ms3dmm.MetroInstaller.Install;

namespace Ms3dmm.MetroInstaller.Main
{
    public class MainViewModel : BindableBase
    {
        private BindableBase currentViewModel;

        public MainViewModel()
        {
            CurrentViewModel = new InstallViewModel();
        }

        public BindableBase CurrentViewModel
        {
            get => currentViewModel;
            set => SetProperty(ref currentViewModel, value);
        }
    }
}
