/*
 * Base for view models: it holds busy and title state and raises PropertyChanged only when a
 * property's value really changes, through SetProperty.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace designIT7.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        bool mIsBusy;
        string mTitle = string.Empty;

        public bool IsBusy
        {
            get { return mIsBusy; }
            set { SetProperty(ref mIsBusy, value); }
        }

        public string Title
        {
            get { return mTitle; }
            set { SetProperty(ref mTitle, value); }
        }

        /// <summary>
        /// Compares with the type's default equality. On a change it stores the value, runs
        /// onChanged before notifying and returns true so callers can react. CallerMemberName
        /// supplies the calling property's name.
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value, [CallerMemberName] string propertyName = "", Action onChanged = null)
        {
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
            {
                return false;
            }
            backingStore = value;
            onChanged?.Invoke();
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
