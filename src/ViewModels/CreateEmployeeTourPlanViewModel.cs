/*
 * A view model for a screen that builds one EmployeeTourPlan by sending it through picker screens
 * for employee, city and client. Before each navigation it writes the chosen date, and for client
 * selection details from the first stored UserLogin in Realm, onto the shared plan, then passes
 * that same object along. When the screen is opened with a plan, InitializeAsync parses its date
 * back into Dates and fills the City and Employee fields from it. City and Employee get not-empty
 * rules in the constructor, and these gate city selection, client selection and submit.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JalneTix.Interfaces;
using JalneTix.Models;
using JalneTix.Validation;
using Xamarin.Forms;
using Acr.UserDialogs;
using Plugin.Connectivity;
using Realms;

namespace JalneTix.ViewModels
{
    public class CreateEmployeeTourPlanViewModel : ViewModelBase
    {
        private INavigationService _navigationservice;

        private IGenericRepository _genericRepository;

        private DateTime _Dates;
        public DateTime Dates
        {
            get
            {
                return _Dates;
            }
            set
            {
                _Dates = value;
                RaisePropertyChanged(() => Dates);
            }
        }

        /// <summary>
        /// The plan handed from screen to screen. InitializeAsync replaces it with the instance it
        /// receives, so later edits land on that passed object rather than a fresh one.
        /// </summary>
        private EmployeeTourPlan MyEmployeeTourplan = new EmployeeTourPlan();

        /// <summary>
        /// With the invariant culture, "/" in the dd/MM/yyyy format stays a slash whatever the
        /// device culture, so formatting here and ParseExact in InitializeAsync agree.
        /// </summary>
        CultureInfo provider = CultureInfo.InvariantCulture;

        /// <summary>
        /// Set to today in both branches of InitializeAsync.
        /// </summary>
        private DateTime _MinimumDate;
        public DateTime MinimumDate
        {
            get
            {
                return _MinimumDate;
            }
            set
            {
                _MinimumDate = value;
                RaisePropertyChanged(() => MinimumDate);
            }

        }

        private ValidatableObject<string> _City = new ValidatableObject<string>();
        public ValidatableObject<string> City
        {
            get { return _City; }
            set
            {
                _City = value;
                RaisePropertyChanged(() => City);
            }
        }

        private ValidatableObject<string> _Employee = new ValidatableObject<string>();
        public ValidatableObject<string> Employee
        {
            get { return _Employee; }
            set
            {
                _Employee = value;
                RaisePropertyChanged(() => Employee);
            }
        }

        private ValidatableObject<string> _JointCall = new ValidatableObject<string>();
        public ValidatableObject<string> JointCall
        {
            get { return _JointCall; }
            set
            {
                _JointCall = value;
                RaisePropertyChanged(() => JointCall);
            }
        }

        private ValidatableObject<string> _Clients = new ValidatableObject<string>();
        public ValidatableObject<string> Clients
        {
            get { return _Clients; }
            set
            {
                _Clients = value;
                RaisePropertyChanged(() => Clients);
            }
        }

        #region Validation Methods

        public ICommand ValidateEmployeeCommand
        {
            get
            {
                return new Command(() =>
                {
                    ValidateEmployee();
                });
            }
        }

        public ICommand ValidateCityCommand
        {
            get
            {
                return new Command(() =>
                {
                    ValidateCity();
                });
            }
        }

        public ICommand ValidateClientsCommand
        {
            get
            {
                return new Command(() =>
                {
                    ValidateClients();
                });
            }
        }

        bool ValidateEmployee()
        {
            return _Employee.Validate();

        }

        bool ValidateCity()
        {
            return _City.Validate();

        }

        bool ValidateJointCall()
        {
            return _JointCall.Validate();
        }

        bool ValidateClients()
        {
            return _Clients.Validate();
        }

        /// <summary>
        /// Both checks run before the results are combined, so each field refreshes its own
        /// validation state. Writing them inline with &amp;&amp; would skip the employee check
        /// whenever the city check fails.
        /// </summary>
        bool Validate()
        {
            var isValidCity = ValidateCity();
            var isValidEmployee = ValidateEmployee();

            return isValidCity && isValidEmployee;
        }

        /// <summary>
        /// Only City and Employee get rules here. JointCall and Clients have no rules added in this
        /// class.
        /// </summary>
        void AddValidations()
        {
            _City.Validations.Add(new IsNotNullOrEmptyRule<string>
            { ValidationMessage = "City is required." });

            _Employee.Validations.Add(new IsNotNullOrEmptyRule<string>
            { ValidationMessage = "Employee is required." });
        }

        #endregion

        #region Constructor and Initialize Method

        public CreateEmployeeTourPlanViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
            AddValidations();
        }

        public ICommand CityFocusedCommand => new Command(CityFocused);
        /// <summary>
        /// A city can be picked only after an employee has been chosen. If the employee is empty,
        /// nothing happens apart from the field's validation update.
        /// </summary>
        public void CityFocused(object obj)
        {
            if (ValidateEmployee())
            {
                // The city list opens this screen again from the plan, so the picked date goes with it.
                MyEmployeeTourplan.Date = Dates.ToString("dd/MM/yyyy", provider);
                _navigationservice.NavigateToAsync<SelectCityViewModel>(MyEmployeeTourplan);
            }
        }

        public ICommand EmployeeFocusedCommand => new Command(EmployeeFocused);
        public void EmployeeFocused(object obj)
        {

            // Builds the same dd/MM/yyyy shape by hand. For example, day 5 and month 3 give
            // "05/03/" followed by the year, which ParseExact in InitializeAsync can read back.
            var day = Dates.Day.ToString("00");
            var month = Dates.Month.ToString("00");
            var year = Dates.Year.ToString();
            var date = day + "/" + month + "/" + year;

            MyEmployeeTourplan.Date = date;

            // The organisation comes from the first UserLogin record stored in Realm.
            var realm = Realm.GetInstance();
            UserLogin user = realm.All<UserLogin>().FirstOrDefault();
            MyEmployeeTourplan.OrganisationId = Convert.ToInt32(user.OrganisationId);

            _navigationservice.NavigateToAsync<SelectEmployeeViewModel>(MyEmployeeTourplan);
        }

        public ICommand ClientFocusedCommand => new Command(ClientFocused);
        public void ClientFocused(object obj)
        {
            // Client selection needs both the city and the employee to pass validation.
            if (Validate() == true)
            {
                var realm = Realm.GetInstance();
                UserLogin user = realm.All<UserLogin>().FirstOrDefault();

                MyEmployeeTourplan.OrganisationId = Convert.ToInt32(user.OrganisationId);
                // The plan is marked verified and stamped with the logged-in employee as creator
                // before it goes to client selection.
                MyEmployeeTourplan.IsVerified = true;
                MyEmployeeTourplan.CreatedBy = user.EmployeeId.ToString();

                var day = Dates.Day.ToString("00");
                var month = Dates.Month.ToString("00");
                var year = Dates.Year.ToString();
                var date = day + "/" + month + "/" + year;

                MyEmployeeTourplan.Date = date;

                _navigationservice.NavigateToAsync<SelectClientViewModel>(MyEmployeeTourplan);
            }
        }

        public ICommand SubmitButtonCmnd => new Command(SubmitButtonAsync);
        public void SubmitButtonAsync(object obj)
        {
            // Connectivity is checked first. When offline, only the alert is shown and no
            // validation runs.
            if (CrossConnectivity.Current.IsConnected == true)
            {
                try
                {
                    if (Validate() == true)
                    {
                        // On valid input this shows a loading dialog and does nothing more.
                        UserDialogs.Instance.ShowLoading("Adding Client, Please Wait", MaskType.Clear);
                    }
                }
                catch (Exception ex)
                {
                    // The dialog may already be up when the exception is thrown, so it is hidden
                    // before the error message is shown.
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert(ex.Message, "Alert", "Ok");
                }
            }
            else
            { UserDialogs.Instance.Alert("Internet is not available.", "Please try after some time.", "Ok"); }
        }

        /// <summary>
        /// Called with the plan returned by a picker screen, or with null on first entry, when only
        /// the minimum date is set.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            if (data != null)
            {
                MyEmployeeTourplan = data as EmployeeTourPlan;

                // ParseExact throws if the stored date is not exactly dd/MM/yyyy. Every path in
                // this class that passes the plan on writes it in that shape.
                Dates = DateTime.ParseExact(MyEmployeeTourplan.Date, "dd/MM/yyyy", provider);

                MinimumDate = DateTime.Now.Date;

                City.Value = MyEmployeeTourplan.CityName;
                // The Employee field shows the plan's PendingText value.
                Employee.Value = MyEmployeeTourplan.PendingText;
            }
            else
            {
                MinimumDate = DateTime.Now.Date;
            }
        }
        #endregion

    }
}
