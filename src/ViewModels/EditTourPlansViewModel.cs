using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JalneTix.Interfaces;
using JalneTix.Models;
using Realms;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    /// <summary>
    /// A manager's view of one team member's tour plans of a month. Opened without data it only
    /// offers the employee field; SelectEmployeeViewModel then opens this screen again with the
    /// tapped UserMapping, whose UserId is the member and Cl the member's name.
    /// </summary>
    public class EditTourPlansViewModel : AllTourPlansViewModel
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        UserMapping SelectedEmployee;

        string _Employee;
        public string Employee
        {
            get { return _Employee; }
            set
            {
                _Employee = value;
                RaisePropertyChanged(() => Employee);
            }
        }

        bool _IsVisibleCalanderStack = false;
        public bool IsVisibleCalanderStack
        {
            get { return _IsVisibleCalanderStack; }
            set
            {
                _IsVisibleCalanderStack = value;
                RaisePropertyChanged(() => IsVisibleCalanderStack);
            }
        }

        public EditTourPlansViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService, genericRepository)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        public ICommand EmployeeFocusedCommand => new Command(async () =>
        {
            await _navigationservice.NavigateToAsync<SelectEmployeeViewModel>();
        });

        /// <summary>
        /// With an employee shown, the plan form opens with that employee and today's date filled
        /// in; without one, the form asks for the employee itself.
        /// </summary>
        public override ICommand ItemAddCommand => new Command(async () =>
        {
            if (SelectedEmployee != null)
            {
                var user = Realm.GetInstance().All<UserLogin>().FirstOrDefault();
                DateTime tdate = DateTime.Today;
                EmployeeTourPlan employeeTourPlan = new EmployeeTourPlan();
                employeeTourPlan.Date = tdate.Day.ToString("00") + "/" + tdate.Month.ToString("00") + "/" + tdate.Year.ToString();
                employeeTourPlan.UserId = SelectedEmployee.UserId;
                employeeTourPlan.PendingText = SelectedEmployee.Cl;
                employeeTourPlan.OrganisationId = Convert.ToInt32(user.OrganisationId);
                await _navigationservice.NavigateToAsync<CreateEmployeeTourPlanViewModel>(employeeTourPlan);
            }
            else
            {
                await _navigationservice.NavigateToAsync<CreateEmployeeTourPlanViewModel>();
            }
        });

        public override async Task InitializeAsync(object data)
        {
            if (data is UserMapping employee)
            {
                SelectedEmployee = employee;
                PlansUserId = employee.UserId;
                Employee = employee.Cl;
                IsVisibleCalanderStack = true;
                await getData();
            }
            else
            {
                IsVisibleCalanderStack = false;
                MainListIsVisible = false;
                AddTPStackIsVisible = false;
            }
        }
    }
}
