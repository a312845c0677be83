/*
 * Lists the cities stored in the local Realm database, filters them by search text, and lets the
 * user pick a city or add a new one. InitializeAsync passes its navigation parameter to getData,
 * which records the parameter's runtime type name in LastPageViewModel, keeps the object, and
 * loads every City into both CitiesList and citiesListAll. Tapping a city writes its Id and Name
 * into the kept object and navigates to the page that matches the recorded type name. Adding a
 * city prompts for a name, posts it through the generic repository, stores the returned city in
 * Realm and reruns getData to reload the list. getData must run before a tap or an add, because
 * both depend on LastPageViewModel and TodayDateString.
 */
using Acr.UserDialogs;
using JalneTix.Interfaces;
using JalneTix.Models;
using Newtonsoft.Json;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using Xamarin.Essentials;

namespace JalneTix.ViewModels
{
    public class SelectCityViewModel : ViewModelBase
    {
        #region Instances
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;
        /// <summary>
        /// Holds the runtime type name of the navigation parameter, set by getData. ListTapped and
        /// ButtonAddCityAsync branch on it, and while it is null neither does anything
        /// page-specific.
        /// </summary>
        string LastPageViewModel;
        /// <summary>
        /// These are the target objects for each caller type. getData replaces the one that matches
        /// the parameter and sets some of the others to null.
        /// </summary>
        TourPlan tourPlan = new TourPlan();
        EmployeeTourPlan EmployeetourPlan = new EmployeeTourPlan();
        Clients MyClients = new Clients();
        EmployeeClients MyEmployeeClients = new EmployeeClients();
        /// <summary>
        /// CitiesList is what the view shows, while citiesListAll keeps the full Realm result, so
        /// every search filters from the complete set and can return to it.
        /// </summary>
        private List<City> _citiesList = new List<City>();
        private List<City> _citiesListAll = new List<City>();
        /// <summary>
        /// Holds the latest filter matches, and CitiesList receives a copy of them.
        /// </summary>
        private List<City> _SearchList = new List<City>();
        private string _SearchEntryText;
        /// <summary>
        /// Today's date as dd/MM/yyyy, filled by getData and used as CreatedOn for new cities. It
        /// stays null until getData has run.
        /// </summary>
        string TodayDateString;

        #endregion

        #region Constructor
        public SelectCityViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
        #endregion

        #region Properties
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

        public ICommand HomeClickedCmd
        {
            get { return new Command(HomeClicked); }
        }

        public async void HomeClicked(object obj)
        {
            await _navigationservice.NavigateToAsync<MainViewModel>();

        }

        public ICommand ListTappedCommand
        {
            get { return new Command<City>(ListTapped); }
        }

        /// <summary>
        /// Ignores null and cities with Id 0. The navigation task is not awaited.
        /// </summary>
        public void ListTapped(City obj)
        {
            if (obj != null && obj.Id != 0)
            {
                // For example, after getData received a Clients object, tapping a city with Id 7
                // sets MyClients.CityId to 7 and passes MyClients to AddNewClientViewModel. The
                // EmployeeClients branch also goes to AddNewClientViewModel, passing the
                // EmployeeClients object.
                if (LastPageViewModel == "TourPlan")
                {
                    tourPlan.CityId = obj.Id;
                    tourPlan.CityName = obj.Name;
                    _navigationservice.NavigateToAsync<CreateTourPlanViewModel>(tourPlan);
                }
                else if (LastPageViewModel == "EmployeeTourPlan")
                {
                    EmployeetourPlan.CityId = obj.Id;
                    EmployeetourPlan.CityName = obj.Name;
                    _navigationservice.NavigateToAsync<CreateEmployeeTourPlanViewModel>(EmployeetourPlan);
                }
                
                else if (LastPageViewModel == "Clients")
                {
                    MyClients.CityId = obj.Id;
                    MyClients.CityName = obj.Name;
                    _navigationservice.NavigateToAsync<AddNewClientViewModel>(MyClients);
                }
                else if (LastPageViewModel == "EmployeeClients")
                {
                    MyEmployeeClients.CityId = obj.Id;
                    MyEmployeeClients.CityName = obj.Name;
                    _navigationservice.NavigateToAsync<AddNewClientViewModel>(MyEmployeeClients);
                }
            }
        }

        public string SearchEntryText
        {
            get
            {
                return _SearchEntryText;
            }
            set
            {
                _SearchEntryText = value;
                RaisePropertyChanged(() => SearchEntryText);
            }
        }

        public List<City> SearchList
        {
            get
            {
                return _SearchList;
            }
            set
            {
                _SearchList = value;
                RaisePropertyChanged(() => SearchList);
            }
        }

        public ICommand SearchTextChanged
        {
            get { return new Command(SearchData); }
        }

        public ICommand ButtonAddCityCommand
        {
            get { return new Command(ButtonAddCityAsync); }
        }
        #endregion

        #region Methods

        /// <summary>
        /// Runs on each search text change. A non-empty text keeps the cities whose Name contains
        /// it, ignoring case through ToLower, so "pu" matches "Pune". A null or empty text restores
        /// the full list.
        /// </summary>
        void SearchData()
        {
            if (SearchEntryText != null)
            {
                if (SearchEntryText.Length > 0)
                {
                    List<City> matches = citiesListAll.Where(x => x.Name.ToLower().Contains(SearchEntryText.ToLower())).ToList();
                    SearchList = new List<City>();
                    foreach (City city in matches)
                    {
                        SearchList.Add(city);
                    }

                    // CitiesList gets a new list copied from SearchList, so the two properties
                    // never share one instance.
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

        /// <summary>
        /// Shows a text prompt and continues only when the user pressed Add with a non-blank name.
        /// </summary>
        public async void ButtonAddCityAsync()
        {
            PromptConfig promptConfig = new PromptConfig();
            promptConfig.Placeholder = "Enter New City";
            promptConfig.InputType = InputType.Name;
            promptConfig.AndroidStyleId = 1;
            promptConfig.OkText = "Add";
            promptConfig.Title = "Apply New City";
            var pResult = await UserDialogs.Instance.PromptAsync(promptConfig);
            if (pResult.Ok && !string.IsNullOrWhiteSpace(pResult.Text))
            {
                City city = new City();

                // The first stored UserLogin supplies the creator id and organisation id for the
                // new city.
                Realm realmDB = Realm.GetInstance();
                var user = realmDB.All<UserLogin>().FirstOrDefault();
                city.Name = pResult.Text;
                city.IsVerified = true;
                city.PinCode = "";
                city.IsApproved = "yes";
                city.IsVisible = "yes";
                city.CreatedBy = user.EmployeeId.ToString();
                city.OrganisationId = Convert.ToInt32(user.OrganisationId);
                // Uses the value that getData last stored, so the date is the one from the most
                // recent getData run.
                city.CreatedOn = TodayDateString;
                string RestUrl = "https://welritec-api.example/api/Cities";
                var myCity = await _genericRepository.PostAsyncSingleCity<City>(city, RestUrl);
                // A non-zero Id from the server means the city was created. It is then added to
                // Realm inside a write transaction, so the reload below includes it.
                if (myCity.Id!= 0)
                {
                    realmDB.Write(() =>
                    {
                        realmDB.Add(myCity);
                    });
                    var CityList = realmDB.All<City>().ToList();

                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert("City Added Successfully.", "Alert", "Ok");

                    // Reruns getData with the current target, so LastPageViewModel keeps its value
                    // and the list is reloaded from Realm. For TourPlan, a fresh object carrying
                    // only the date is passed, and getData copies that date into tourPlan.
                    if (LastPageViewModel == "TourPlan")
                    {
                        TourPlan tourDateObj = new TourPlan();
                        MyClients = null;
                        tourDateObj.Date = tourPlan.Date;
                        await getData(tourDateObj);
                    }
                    else if (LastPageViewModel == "Clients")
                    {
                        await getData(MyClients);
                    }
                    else if (LastPageViewModel == "EmployeeTourPlan")
                    {
                        await getData(EmployeetourPlan);
                    }
                    else if (LastPageViewModel == "EmployeeClients")
                    {
                        await getData(MyEmployeeClients);
                    }
                }
                else if (myCity.Id == 0 && myCity.Message == "Already Exist")
                {
                    UserDialogs.Instance.Alert(pResult.Text + " "+ myCity.Message, "Alert", "Ok");
                }
                else
                {
                    UserDialogs.Instance.Alert("Opps something went wrong. Please try again later.", "Error", "Ok");
                }

            }
        }
        #endregion

        #region Get Data
        /// <summary>
        /// Compares the parameter's type name rather than its type, so only these four class names
        /// are recognised. Any other type leaves LastPageViewModel and the targets unchanged but
        /// still reloads the list.
        /// </summary>
        public async Task getData(Object data)
        {
            DateTime tdate = DateTime.Today;
            string DayString = tdate.Day.ToString("00");
            string MonthString = tdate.Month.ToString("00");
            string YearString = tdate.Year.ToString();
            // For example, day 5 of month 3 gives 05/03 followed by the four-digit year.
            TodayDateString = DayString + "/" + MonthString + "/" + YearString;

            var type = data.GetType();
            Realm realmDB = Realm.GetInstance();
            realmDB.All<UserLogin>().FirstOrDefault();

            if (type.Name == "TourPlan")
            {
                LastPageViewModel = type.Name;
                var plan = data as TourPlan;
                MyClients = null;
                tourPlan.Date = plan.Date;
            }
            else if (type.Name == "Clients")
            {
                LastPageViewModel = type.Name;
                tourPlan = null;
                // MyClients becomes the same object that was passed in, so the Message set below
                // travels with it when ListTapped passes it on.
                MyClients = data as Clients;
                MyClients.Message = "AddingTourPlan";
            }
            else if (type.Name == "EmployeeClients")
            {
                LastPageViewModel = type.Name;
                tourPlan = null;
                MyClients = null;
                MyEmployeeClients = data as EmployeeClients;
                MyEmployeeClients.Message = "AddingEmployeeTourPlan";
            }
            else if (type.Name == "EmployeeTourPlan")
            {
                LastPageViewModel = type.Name;
                MyClients = null;
                EmployeetourPlan = data as EmployeeTourPlan;
            }

            // Both lists start as the same instance holding all stored cities.
            var CityList = realmDB.All<City>().ToList();
            CitiesList = CityList;
            citiesListAll = CityList;

        }
        #endregion

        /// <summary>
        /// With a null parameter the page navigates back and no list is loaded.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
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
