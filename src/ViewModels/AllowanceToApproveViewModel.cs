using JalneTix.Interfaces;

namespace JalneTix.ViewModels
{
    public class AllowanceToApproveViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        public AllowanceToApproveViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
    }
}
