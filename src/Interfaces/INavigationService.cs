/*
 * Navigation by view model type. A caller names a view model and can pass a parameter that reaches
 * its InitializeAsync, and the service picks and shows the matching page.
 */
using System.Threading.Tasks;
using JalneTix.ViewModels;

namespace JalneTix.Interfaces
{
    public interface INavigationService
    {
        Task InitializeAsync();

        Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase;

        Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase;

        Task NavigateBackAsync();

        Task RemoveLastFromBackStackAsync();
    }
}
