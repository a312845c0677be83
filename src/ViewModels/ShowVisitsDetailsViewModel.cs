using JalneTix.Interfaces;

namespace JalneTix.ViewModels
{
    public class ShowVisitsDetailsViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        public ShowVisitsDetailsViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
    }
}
