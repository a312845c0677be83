using JalneTix.Interfaces;

namespace JalneTix.ViewModels
{
    public class AllTourPlansViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        public AllTourPlansViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
    }
}
