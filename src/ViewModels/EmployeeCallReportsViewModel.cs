using JalneTix.Interfaces;
using JalneTix.Models;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    /// <summary>
    /// A manager's view of one team member's calls of a month. Opened with no data it shows only
    /// the employee field; focusing that field opens SelectEmployeeViewModel with a CallDetail,
    /// whose tap opens this screen again with the chosen UserMapping (UserId = the member).
    /// </summary>
    public class EmployeeCallReportsViewModel : CallReportsViewModel
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        string _Employee;
        public string Employee
        {
            get { return _Employee; }
            set { _Employee = value; RaisePropertyChanged(() => Employee); }
        }

        bool _IsVisibleCalanderStack;
        public bool IsVisibleCalanderStack
        {
            get { return _IsVisibleCalanderStack; }
            set { _IsVisibleCalanderStack = value; RaisePropertyChanged(() => IsVisibleCalanderStack); }
        }

        public ICommand EmployeeFocusedCommand => new Command(EmployeeFocused);

        public void EmployeeFocused()
        {
            _navigationservice.NavigateToAsync<SelectEmployeeViewModel>(new CallDetail());
        }

        public EmployeeCallReportsViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService, genericRepository)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        public override async Task InitializeAsync(object data)
        {
            MainListIsVisible = false;
            AddTPStackIsVisible = false;
            IsVisibleCalanderStack = false;
            if (data is UserMapping employee)
            {
                Employee = employee.Cl;
                ReportUserId = employee.UserId;
                IsVisibleCalanderStack = true;
                await getData();
            }
        }
    }
}
