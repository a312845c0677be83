/*
 * Lets the user pick a city for an unscheduled call from the cities stored locally in Realm, or
 * submit a new city to the server, and passes the choice on to AddUnscheduleCallViewModel.
 * InitializeAsync requires a TourPlan argument. getData copies that argument's Date into the
 * shared tourPlan field, then loads every stored City into CitiesList and citiesListAll.
 * SearchData narrows CitiesList by name, and ListTapped fills in the city and organisation on
 * tourPlan before navigating with it. ButtonAddCityAsync posts a new city, stores the returned
 * record in Realm and reloads the list so the city appears at once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using JalneTix.Interfaces;
using JalneTix.Models;
using Newtonsoft.Json;
using System.Windows.Input;
using Acr.UserDialogs;
using Plugin.Connectivity;
using Xamarin.Forms;
using JalneTix.Services;
using Realms;

namespace JalneTix.ViewModels
{
    public class SelectUnscheduleCityViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;
        /// <summary>
        /// Carries the Date from the caller and receives the city and organisation on each tap. The
        /// same instance is passed on every time.
        /// </summary>
        TourPlan tourPlan = new TourPlan();
        /// <summary>
        /// Cities currently shown. SearchData replaces this list, while getData resets it from
        /// Realm.
        /// </summary>
        List<Models.City> _citiesList = new List<Models.City>();
        /// <summary>
        /// Every city loaded from Realm, kept as the source for each search.
        /// </summary>
        List<Models.City> _citiesListAll = new List<Models.City>();
        List<Models.City> _SearchList = new List<Models.City>();
        string _SearchEntryText;
        public List<Models.City> CitiesList
        {
            get { return _citiesList; }
            set
            {
                _citiesList = value;
                RaisePropertyChanged(() => CitiesList);
            }
        }
        public List<Models.City> citiesListAll
        {
            get { return _citiesListAll; }
            set
            {
                _citiesListAll = value;
                RaisePropertyChanged(() => citiesListAll);
            }
        }

        public List<Models.City> SearchList
        {
            get { return _SearchList; }
            set
            {
                _SearchList = value;
                RaisePropertyChanged(() => SearchList);
            }
        }

        public string SearchEntryText
        {
            get { return _SearchEntryText; }
            set
            {
                _SearchEntryText = value;
                RaisePropertyChanged(() => SearchEntryText);
            }
        }

        public ICommand SearchTextChanged =>
new Command(SearchData);
        /// <summary>
        /// Filters citiesListAll by a case-insensitive substring of Name, so the text "pu" matches
        /// a city named "Pune". A null or empty text restores the full list instance.
        /// </summary>
        void SearchData()
        {
            if (SearchEntryText != null)
            {
                if (SearchEntryText.Length > 0)
                {
                    List<Models.City> matches = citiesListAll.Where(x => x.Name.ToLower().Contains(SearchEntryText.ToLower())).ToList();
                    // SearchList is rebuilt on each non-empty search to hold exactly the current
                    // matches.
                    this.SearchList = new List<Models.City>();
                    foreach (var item in matches)
                    {
                        this.SearchList.Add(item);
                    }
                    // CitiesList gets its own copy of the matches rather than the matches list
                    // itself.
                    CitiesList = new List<Models.City>(matches);
                }
                else if (SearchEntryText == string.Empty)
                {
                    CitiesList = citiesListAll;
                }
                else
                    CitiesList = citiesListAll;
            }
            else
                CitiesList = citiesListAll;
        }

        #region ListTapped
        public ICommand ListTappedCommand =>
        new Command<Models.City>(ListTapped);

        /// <summary>
        /// Ignores null and Id 0 cities. The navigation call is not awaited, so this method returns
        /// before the next page is pushed.
        /// </summary>
        public void ListTapped(Models.City obj)
        {
            if (obj != null && obj.Id != 0)
            {
                var user = Realm.GetInstance().All<UserLogin>().ToList().FirstOrDefault();
                // The organisation comes from the first stored UserLogin, and city fields are
                // overwritten on each tap.
                tourPlan.OrganisationId = Convert.ToInt32(user.OrganisationId);
                tourPlan.CityId = obj.Id;
                tourPlan.CityName = obj.Name;
                _navigationservice.NavigateToAsync<AddUnscheduleCallViewModel>(tourPlan);
            }
        }
        #endregion ListTapped

        #region Add City
        public ICommand ButtonAddCityCommand =>
new Command(ButtonAddCityAsync);

        public async void ButtonAddCityAsync()
        {
            PromptResult pResult = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                Placeholder = "Enter New City",
                InputType = InputType.Name,
                AndroidStyleId = 1,
                OkText = "Add",
                Title = "Apply New City"
            }); ;

            // Cancelling the prompt, or entering only whitespace, does nothing.
            if (pResult.Ok && !string.IsNullOrWhiteSpace(pResult.Text))
            {
                var realmDB = Realm.GetInstance();
                var userlogin = realmDB.All<UserLogin>().ToList().FirstOrDefault();
                City city = new City();
                city.Name = pResult.Text;
                // New cities are submitted already verified, approved and visible, with an empty
                // pin code and modifier.
                city.IsVerified = true;
                city.PinCode = "";
                city.IsApproved = "yes";
                city.IsVisible = "yes";
                city.ModifiedBy = "";
                city.OrganisationId = Convert.ToInt32(userlogin.OrganisationId);
                // Invariant culture keeps the slashes and digits fixed: a two-digit day, a
                // two-digit month and a four-digit year.
                city.ModifiedOn = System.DateTime.Now.ToString("dd/MM/yyyy", System.Globalization.CultureInfo.InvariantCulture);
                string setPostMethodUrl = "https://welritec-api.example/api/Cities";
                City MyCity = await _genericRepository.PostAsyncSingleCity<City>(city, setPostMethodUrl);
                // A non-zero Id means the server created the city. Id 0 with Message "Already
                // Exist" means the name is taken, and any other reply is treated as a failure.
                if (MyCity.Id != 0)
                {
                    // The returned city is saved locally inside a write transaction, so the reload
                    // below finds it.
                    realmDB.Write(() =>
                    {
                        realmDB.Add(MyCity, update: false);
                    });
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert("City Added Successfully.","Alert","Ok");
                    // A new TourPlan carrying only the current date is passed, because getData
                    // reads nothing but Date from its argument.
                    TourPlan tour = new TourPlan();
                    tour.Date = tourPlan.Date;
                    await getData(tour);
                }
                else if(MyCity.Id == 0 && MyCity.Message == "Already Exist")
                {
                    UserDialogs.Instance.Alert(pResult.Text + " "+ MyCity.Message, "Alert", "Ok");
                }
                else
                {
                    UserDialogs.Instance.Alert("Opps something went wrong. Please try again later.", "Error", "Ok");
                }
            }
        }
        #endregion Add City
        public SelectUnscheduleCityViewModel(INavigationService navigationService, IGenericRepository genericRepository)
                : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
        /// <summary>
        /// Loads from Realm only, with no network call. data must be a TourPlan, because its Date
        /// is read straight after the cast.
        /// </summary>
        public async Task getData(object data)
        {
            TourPlan plan = data as TourPlan;
            tourPlan.Date = plan.Date;
            var realmDB = Realm.GetInstance();
            var userlogin = realmDB.All<UserLogin>().ToList().FirstOrDefault();
            List<Models.City> city = realmDB.All<Models.City>().ToList();
            // Both properties receive the same list instance. SearchData never changes that list's
            // contents; it only reassigns CitiesList.
            CitiesList = city;
            citiesListAll = city;
        }
        public override async Task InitializeAsync(object data)
        {
            if (data != null)
            {
                await getData(data);
            }
            else
            {
                // Without an argument there is no date to carry forward, so the page goes back.
                await _navigationservice.NavigateBackAsync();
            }
        }
    }
}
