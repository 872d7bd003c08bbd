// Stand-in for the maker's EntityServices tier: the change-notifying base of property-grid objects.
using System.ComponentModel;

namespace EntityServices.Models
{
    public class BaseFilterProperties : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        protected void NotifyPropertyChanged(string propertyName) => PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }
}
