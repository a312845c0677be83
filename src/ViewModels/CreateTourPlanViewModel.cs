/*
 * Handles the first step of a tour plan: a date, then a city, then on to client selection. The
 * screen makes a round trip through SelectCityViewModel. CityFocused sends the picked date as
 * text. InitializeAsync later receives a TourPlan, keeps it as MyTourPlan, parses its date back
 * and shows its city name. ClientFocused fills the user, organisation, creator and date into
 * MyTourPlan and passes it to SelectClientViewModel, but only when City validates and a CityId is
 * present.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Acr.UserDialogs;
using JalneTix.Interfaces;
using JalneTix.Models;
using JalneTix.Validation;
using Realms;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    /// <summary>
    /// Starts a tour plan of the signed-in user: a date from today on, then a city, then the
    /// clients. City selection comes back by opening this screen again with the TourPlan that
    /// carries the date and the chosen city.
    /// </summary>
    public class CreateTourPlanViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        /// <summary>
        /// Replaced by the TourPlan passed to InitializeAsync. Its CityId decides whether client
        /// selection may open.
        /// </summary>
        TourPlan MyTourPlan = new TourPlan();

        /// <summary>
        /// With the invariant culture, the "/" in the parse format matches a literal slash, which
        /// is the separator that DateString writes.
        /// </summary>
        CultureInfo provider = CultureInfo.InvariantCulture;

        DateTime _Date;
        public DateTime Date
        {
            get { return _Date; }
            set
            {
                _Date = value;
                RaisePropertyChanged(() => Date);
            }
        }

        DateTime _MinimumDate;
        public DateTime MinimumDate
        {
            get { return _MinimumDate; }
            set
            {
                _MinimumDate = value;
                RaisePropertyChanged(() => MinimumDate);
            }
        }

        ValidatableObject<string> _City = new ValidatableObject<string>();
        public ValidatableObject<string> City
        {
            get { return _City; }
            set
            {
                _City = value;
                RaisePropertyChanged(() => City);
            }
        }

        /// <summary>
        /// Only City gets a rule in AddValidations.
        /// </summary>
        ValidatableObject<string> _Clients = new ValidatableObject<string>();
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
        public ICommand ValidateCityCommand => new Command(() => { ValidateCity(); });

        public ICommand ValidateClientsCommand => new Command(() => { ValidateClients(); });

        bool ValidateCity()
        {
            return _City.Validate();
        }

        bool ValidateClients()
        {
            return _Clients.Validate();
        }

        void AddValidations()
        {
            _City.Validations.Add(new IsNotNullOrEmptyRule<string>
            { ValidationMessage = "City is required." });
        }
        #endregion

        public CreateTourPlanViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
            // Runs once per instance, so City carries a single rule.
            AddValidations();
        }

        /// <summary>
        /// The picked date as the dd/MM/yyyy text that InitializeAsync parses back.
        /// </summary>
        string DateString()
        {
            return Date.Day.ToString("00") + "/" + Date.Month.ToString("00") + "/" + Date.Year.ToString();
        }

        public ICommand CityFocusedCommand => new Command(CityFocused);
        public async void CityFocused(object obj)
        {
            // SelectCityViewModel keeps only the date of what it gets and opens this screen
            // again with it and the city.
            TourPlan tourDate = new TourPlan();
            tourDate.Date = DateString();
            await _navigationservice.NavigateToAsync<SelectCityViewModel>(tourDate);
        }

        public ICommand ClientFocusedCommand => new Command(ClientFocused);
        public async void ClientFocused(object obj)
        {
            // A city name alone is not enough. Without a CityId brought back from the city screen,
            // this still shows the alert.
            if (ValidateCity() && MyTourPlan.CityId != 0)
            {
                UserLogin user = Realm.GetInstance().All<UserLogin>().FirstOrDefault();

                MyTourPlan.UserId = user.EmployeeId;
                MyTourPlan.OrganisationId = Convert.ToInt32(user.OrganisationId);
                MyTourPlan.CreatedBy = user.EmployeeId.ToString();
                // The date is read again from the picker, so a date changed after the city was
                // picked is the one passed on.
                MyTourPlan.Date = DateString();

                await _navigationservice.NavigateToAsync<SelectClientViewModel>(MyTourPlan);
            }
            else
            {
                UserDialogs.Instance.Alert("Please select city first.", "Alert", "Ok");
            }
        }

        public override async Task InitializeAsync(object data)
        {
            // Set on every initialization, so only today or later can be picked.
            MinimumDate = DateTime.Now.Date;
            if (data is TourPlan tourPlan)
            {
                MyTourPlan = tourPlan;
                // The text came from DateString through the city screen, so it is in dd/MM/yyyy
                // form.
                Date = DateTime.ParseExact(MyTourPlan.Date, "dd/MM/yyyy", provider);
                City.Value = MyTourPlan.CityName;
            }
            else
            {
                // A fresh open with no TourPlan starts on today.
                Date = DateTime.Now.Date;
            }
        }
    }
}
