using JalneTix.Interfaces;

namespace JalneTix.ViewModels
{
    public class ApprovedLeavesViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        public ApprovedLeavesViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
    }
}
