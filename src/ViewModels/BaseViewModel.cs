/*
 * A minimal INotifyPropertyChanged base with one Title property, which raises PropertyChanged on
 * every set, even when the value does not change.
 */
using System.ComponentModel;

namespace JalneTix.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { title = value; PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Title))); }
        }

        public event PropertyChangedEventHandler PropertyChanged;
    }
}
