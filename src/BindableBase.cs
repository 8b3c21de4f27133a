/*
 * Base class for bindable objects: setters call SetProperty, which stores a new value and raises
 * PropertyChanged under the calling property's name.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Ms3dmm.MetroInstaller {
    public class BindableBase : INotifyPropertyChanged {
        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void SetProperty<T>(ref T member, T val, [CallerMemberName]string propertyName = null) {
            // Equal values are dropped, so assigning the same value raises no event.
            if (object.Equals(member, val)) return;
            member = val;
            OnPropertyChanged(propertyName);
        }

        protected virtual void OnPropertyChanged(string propertyName) {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
