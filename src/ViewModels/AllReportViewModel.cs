using JalneTix.Interfaces;

namespace JalneTix.ViewModels
{
    public class AllReportViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        public AllReportViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
    }
}
