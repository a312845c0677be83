/*
 * Backs the home page and exposes the injected MenuViewModel so the side menu can bind to it. The
 * navigation service and repository are only stored.
 */
using JalneTix.Interfaces;

namespace JalneTix.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        public MenuViewModel MenuViewModel { get; }

        public MainViewModel(INavigationService navigationService, IGenericRepository genericRepository, MenuViewModel menuViewModel) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
            MenuViewModel = menuViewModel;
        }
    }
}
