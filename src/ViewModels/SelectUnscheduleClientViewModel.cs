using JalneTix.Interfaces;

namespace JalneTix.ViewModels
{
    public class SelectUnscheduleClientViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        public SelectUnscheduleClientViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
    }
}
