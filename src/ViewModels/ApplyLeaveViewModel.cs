using JalneTix.Interfaces;

namespace JalneTix.ViewModels
{
    public class ApplyLeaveViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        public ApplyLeaveViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
    }
}
