using JalneTix.Interfaces;

namespace JalneTix.ViewModels
{
    public class EmployeeCallReportsViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        public EmployeeCallReportsViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
    }
}
