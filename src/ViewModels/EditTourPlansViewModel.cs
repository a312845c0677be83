using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using JalneTix.Interfaces;
using JalneTix.Models;
using Plugin.Connectivity;
using Realms;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    /// <summary>
    /// A manager's view of one team member's tour plans of a month. Opened without data it only
    /// offers the employee field; SelectEmployeeViewModel then opens this screen again with the
    /// tapped UserMapping, whose UserId is the member and Cl the member's name.
    /// </summary>
    public class EditTourPlansViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        UserMapping SelectedEmployee;

        /// <summary>
        /// The first day of the month shown.
        /// </summary>
        DateTime SelectedMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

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

        ObservableCollection<Grouping<string, TourPlan>> _SortedItems = new ObservableCollection<Grouping<string, TourPlan>>();
        public ObservableCollection<Grouping<string, TourPlan>> SortedItems
        {
            get { return _SortedItems; }
            set
            {
                _SortedItems = value;
                RaisePropertyChanged(() => SortedItems);
            }
        }

        bool _MainListIsVisible = false;
        public bool MainListIsVisible
        {
            get { return _MainListIsVisible; }
            set
            {
                _MainListIsVisible = value;
                RaisePropertyChanged(() => MainListIsVisible);
            }
        }

        bool _AddTPStackIsVisible = false;
        public bool AddTPStackIsVisible
        {
            get { return _AddTPStackIsVisible; }
            set
            {
                _AddTPStackIsVisible = value;
                RaisePropertyChanged(() => AddTPStackIsVisible);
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

        public EditTourPlansViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        #region Commands
        public ICommand EmployeeFocusedCommand => new Command(async () =>
        {
            await _navigationservice.NavigateToAsync<SelectEmployeeViewModel>();
        });

        public ICommand LabelArrowPreviousCommand => new Command(async () =>
        {
            SelectedMonth = SelectedMonth.AddMonths(-1);
            await getData();
        });

        public ICommand LabelCurrentMonthCommand => new Command(async () =>
        {
            SelectedMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            await getData();
        });

        public ICommand LabelArrowNextCommand => new Command(async () =>
        {
            SelectedMonth = SelectedMonth.AddMonths(1);
            await getData();
        });

        /// <summary>
        /// With an employee shown, the plan form opens with that employee and today's date filled
        /// in; without one, the form asks for the employee itself.
        /// </summary>
        public ICommand ItemAddCommand => new Command(async () =>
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

        public ICommand ListTappedCommand => new Command<TourPlan>(ListTapped);

        /// <summary>
        /// A verified plan opens the call recorded for it; tapping a pending plan does nothing.
        /// </summary>
        public async void ListTapped(TourPlan obj)
        {
            if (obj != null && obj.IsVerified)
            {
                await _navigationservice.NavigateToAsync<ShowVisitsDetailsViewModel>(obj);
            }
        }

        public ICommand OnDeleteClickedCommand => new Command<TourPlan>(OnDeleteClicked);

        /// <summary>
        /// Asks first, then deletes the plan on the server and reloads the month. Verified plans
        /// are never deleted.
        /// </summary>
        public async void OnDeleteClicked(TourPlan obj)
        {
            if (obj == null || obj.IsVerified)
                return;

            if (CrossConnectivity.Current.IsConnected)
            {
                bool answer = await UserDialogs.Instance.ConfirmAsync("Do you want to delete the tour plan of " + obj.ClientName + " on " + obj.Date + "?", "Delete Tour Plan", "Yes", "No");
                if (answer)
                {
                    try
                    {
                        UserDialogs.Instance.ShowLoading("Deleting Tour Plan, Please Wait", MaskType.Black);
                        string url = "https://welritec-api.example/api/TourPlan/" + obj.Id;
                        string response = await _genericRepository.DeleteAsync(url);
                        UserDialogs.Instance.HideLoading();
                        if (response == "Deleted")
                        {
                            UserDialogs.Instance.Alert("Tour plan deleted successfully.", "Alert", "Ok");
                            await getData();
                        }
                        else
                        {
                            UserDialogs.Instance.Alert("Opps something went wrong. Please try again.", "Alert", "Ok");
                        }
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.Alert(ex.Message, "Alert", "Ok");
                    }
                }
            }
            else
            {
                UserDialogs.Instance.Alert("Internet is not available.", "Please try after some time.", "Ok");
            }
        }
        #endregion

        #region Get Data
        /// <summary>
        /// Loads the employee's plans of SelectedMonth, grouped by their dd/MM/yyyy date.
        /// </summary>
        public async Task getData()
        {
            if (SelectedEmployee == null)
                return;

            if (CrossConnectivity.Current.IsConnected)
            {
                string monthName = SelectedMonth.ToString("MMMM yyyy", CultureInfo.InvariantCulture);
                try
                {
                    UserDialogs.Instance.ShowLoading("Fetching Tour Plans of " + monthName + ", Please Wait", MaskType.Black);
                    string url = "https://welritec-api.example/api/TourPlan/ByUserIdMonth?id=" + SelectedEmployee.UserId + "&month=" + SelectedMonth.Month + "&year=" + SelectedMonth.Year;
                    var tourPlans = await _genericRepository.GetAsyncList<TourPlan>(url);
                    UserDialogs.Instance.HideLoading();

                    foreach (var plan in tourPlans)
                    {
                        plan.PendingText = plan.IsVerified == true ? "Completed" : "Pending";
                        plan.PendingBackColor = plan.IsVerified == true ? "#2196F3" : "#FF6060";
                        plan.PendingTextColor = plan.IsVerified == true ? "White" : "white";
                        plan.IsDeleteVisible = !plan.IsVerified;
                    }

                    SortedItems = new ObservableCollection<Grouping<string, TourPlan>>(
                        tourPlans.GroupBy(x => x.Date).Select(g => new Grouping<string, TourPlan>(g.Key, g)));

                    MainListIsVisible = SortedItems.Count != 0;
                    AddTPStackIsVisible = SortedItems.Count == 0;
                }
                catch (Exception ex)
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert(ex.Message, "Alert", "Ok");
                }
            }
            else
            {
                UserDialogs.Instance.Alert("Internet is not available.", "Please try after some time.", "Ok");
            }
        }

        public override async Task InitializeAsync(object data)
        {
            if (data is UserMapping employee)
            {
                SelectedEmployee = employee;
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
        #endregion
    }
}
