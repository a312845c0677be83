using System;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using JalneTix.Interfaces;

namespace JalneTix.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected readonly INavigationService NavigationService;

        protected ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual Task InitializeAsync(object data)
        {
            return Task.FromResult(false);
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            var name = ((MemberExpression)property.Body).Member.Name;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
