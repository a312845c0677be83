/*
 * Lets the user pick a city for a client, search the cities or add a new one. When the page opens,
 * InitializeAsync passes the incoming Clients object to getData, which loads every City from the
 * local Realm database into both lists and builds today's date string. Searching filters the full
 * list into the displayed one. Tapping a city writes its id and name into the shared MyClients and
 * goes on to the client page with it. Adding a city posts it to the web API, stores the returned
 * city locally and reloads the lists.
 */
using Acr.UserDialogs;
using JalneTix.Interfaces;
using JalneTix.Models;
using JalneTix.Views;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    public class AddNewCityViewModel : ViewModelBase
    {

        #region Objects
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;
        TourPlan tourPlan = new TourPlan();
        EmployeeTourPlan EmployeetourPlan = new EmployeeTourPlan();

        /// <summary>
        /// The Clients object received in getData; a tapped city is copied into it before it is
        /// passed on.
        /// </summary>
        Clients MyClients = new Clients();
        EmployeeClients MyEmployeeClients = new EmployeeClients();

        #endregion
        #region ObjectList
        /// <summary>
        /// The list shown to the user; searching replaces it with the matching cities.
        /// </summary>
        List<City> _citiesList = new List<City>();
        public List<City> CitiesList
        {
            get
            {
                return _citiesList;
            }
            set
            {
                _citiesList = value;
                RaisePropertyChanged(() => CitiesList);
            }
        }

        /// <summary>
        /// The full, unfiltered city list from Realm, which search filters and which is restored
        /// when the search is cleared.
        /// </summary>
        List<City> _citiesListAll = new List<City>();
        public List<City> citiesListAll
        {
            get
            {
                return _citiesListAll;
            }
            set
            {
                _citiesListAll = value;
                RaisePropertyChanged(() => citiesListAll);
            }
        }
        #endregion
        #region CommanList
        public ICommand ListTappedCommand
        {
            get
            {
                // A new command is built on every read of the property, each bound to ListTapped.
                return new Xamarin.Forms.Command<City>(ListTapped);
            }
        }
        public void ListTapped(City obj)
        {
            // Null and cities with Id 0 are ignored, so only cities that carry an id are sent on.
            if (obj != null && obj.Id != 0)
            {
                MyClients.CityId = obj.Id;
                MyClients.CityName = obj.Name;
                _navigationservice.NavigateToAsync<AddOnlyNewClientViewModel>(MyClients);
            }
        }

        #endregion
        #region CommanSearch
        string _SearchEntryText;
        public string SearchEntryText
        {
            get
            {
                return this._SearchEntryText;
            }
            set
            {
                this._SearchEntryText = value;
                RaisePropertyChanged(() => SearchEntryText);
            }
        }

        List<City> _SearchList = new List<City>();
        public List<City> SearchList
        {
            get
            {
                return this._SearchList;
            }
            set
            {
                this._SearchList = value;
                RaisePropertyChanged(() => SearchList);
            }
        }
        public ICommand SearchTextChanged
        {
            get
            {
                return new Command(SearchData);
            }
        }
        /// <summary>
        /// Matching ignores case because both the name and the entry text are lowered: entering
        /// "PUR" keeps any city whose name contains "pur". A null or empty entry shows the full
        /// list again.
        /// </summary>
        private void SearchData()
        {
            if (SearchEntryText != null)
            {
                if (SearchEntryText.Length > 0)
                {
                    List<City> SearchListItems = new List<City>();
                    var matches = citiesListAll.Where(x => x.Name.ToLower().Contains(SearchEntryText.ToLower())).ToList();
                    SearchList = new List<City>();
                    foreach (var item in matches)
                    {
                        SearchList.Add(item);
                    }
                    // A copy of the matches is assigned so the CitiesList setter raises a change
                    // notification for the displayed list.
                    CitiesList = new List<City>(SearchList);
                }
                else if (SearchEntryText == string.Empty)
                {
                    CitiesList = citiesListAll;
                }
                else
                {
                    CitiesList = citiesListAll;
                }
            }
            else
            {
                CitiesList = citiesListAll;
            }
        }


        #endregion
        #region AddNewCity
        public ICommand ButtonAddCityCommand
        {
            get
            {
                return new Xamarin.Forms.Command(ButtonAddCityAsync);
            }
        }
        /// <summary>
        /// Declared async void so it can serve directly as the command action.
        /// </summary>
        public async void ButtonAddCityAsync()
        {
            var pResult = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                Placeholder = "Enter New City",
                InputType = InputType.Name,
                AndroidStyleId = 1,
                OkText = "Add",
                Title = "Apply New City"
            });
            // Cancelled prompts and blank or whitespace-only names stop here and nothing is sent.
            if (pResult.Ok && !string.IsNullOrWhiteSpace(pResult.Text))
            {
                var NewCity = new City();
                var realmDB = Realm.GetInstance();
                // The creator and organisation come from the first UserLogin stored in Realm.
                var user = realmDB.All<UserLogin>().FirstOrDefault();
                NewCity.Name = pResult.Text;
                NewCity.IsVerified = true;
                NewCity.PinCode = "";
                NewCity.IsApproved = "yes";
                NewCity.IsVisible = "yes";
                NewCity.CreatedBy = user.EmployeeId.ToString();
                NewCity.OrganisationId = Convert.ToInt32(user.OrganisationId);
                // Depends on getData having run first, because that is where TodayDateString is
                // set.
                NewCity.CreatedOn = TodayDateString;
                var url = "https://welritec-api.example/api/Cities";
                var MyCity = await _genericRepository.PostAsyncSingleCity<City>(NewCity, url);
                // An Id other than 0 means the API accepted the city. Id 0 with the message
                // "Already Exist" reports a duplicate name, and any other result shows a general
                // error.
                if (MyCity.Id != 0)
                {
                    // Realm only accepts changes inside a write transaction, so the returned city
                    // is added within Write.
                    realmDB.Write(() =>
                    {
                        realmDB.Add(MyCity);
                    });

                    var res = realmDB.All<City>().ToList();

                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert("City Added Successfully.", "Alert", "Ok");

                    // Reloads both lists from Realm so the new city shows up in the displayed
                    // list.
                    await getData(MyClients);
                }
                else if (MyCity.Id == 0 && MyCity.Message == "Already Exist")
                {
                    UserDialogs.Instance.Alert(pResult.Text + " " + MyCity.Message, "Alert", "Ok");
                }
                else
                {
                    UserDialogs.Instance.Alert("Opps something went wrong. Please try again later.", "Error", "Ok");

                }
            }

        }
        #endregion

        /// <summary>
        /// The navigation service goes to the base class and is also kept here for navigating
        /// forward and back.
        /// </summary>
        public AddNewCityViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
        #region passed data
        private string LastPageViewModel;
        private string TodayDateString;
        #endregion
        public async Task getData(object data)
        {
            var today = DateTime.Today;
            var DatenowDay = today.Day.ToString("00");
            var DatenowMonth = today.Month.ToString("00");
            var DatenowYear = today.Year.ToString();
            // Day and month are padded to two digits, so day 5 of month 3 gives "05/03/" followed
            // by the four-digit year.
            TodayDateString = DatenowDay + "/" + DatenowMonth + "/" + DatenowYear;

            var MyType = data.GetType();
            var realmDB = Realm.GetInstance();
            var user = realmDB.All<UserLogin>().FirstOrDefault();
            LastPageViewModel = MyType.Name;
            tourPlan = null;
            // The incoming object is taken as the Clients being built, and its Message is set to
            // "AddingTourPlan" before it is passed on.
            MyClients = data as Clients;
            MyClients.Message = "AddingTourPlan";

            var CurrentCities = realmDB.All<City>().ToList();
            // Both lists start out holding the same list of cities read from Realm.
            CitiesList = CurrentCities;
            citiesListAll = CurrentCities;
        }
        public async override Task InitializeAsync(object data)
        {

            // Without data there is no client to attach a city to, so the page goes back instead
            // of loading.
            if (data != null)
            {
                await getData(data);
            }
            else
            {
                await _navigationservice.NavigateBackAsync();

            }
        }
    }
}
