/*
 * Drives the screen for logging an unscheduled client call: it collects city, client, outcome,
 * description, an optional joint user and an optional next call date, then posts the call with the
 * device's location. InitializeAsync builds today's dd/MM/yyyy string and then calls getData,
 * which needs a connection, fills the outcome choices, loads joint users and copies city and
 * client from a passed TourPlan. The focus commands open picker pages for city and client.
 * OnSubmitAsync validates, fills the shared CallDetails object, reads a location, posts the call
 * and may post a follow-up tour plan before returning to the main view model.
 */
using JalneTix.Interfaces;
using JalneTix.Models;
using JalneTix.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using System.Collections.ObjectModel;

using Xamarin.Forms;
using Realms;
using Acr.UserDialogs;
using Plugin.Connectivity;
using Xamarin.Essentials;


namespace JalneTix.ViewModels
{
   /// <summary>
   /// View model bound to the unscheduled-call page; the fields below hold both what the user picks
   /// and what is written into the outgoing CallDetail.
   /// </summary>
   public class AddUnscheduleCallViewModel : ViewModelBase
    {

        INavigationService _navigationservice;
        IGenericRepository _genericRepository;
        /// <summary>
        /// Today's date as dd/MM/yyyy, set in InitializeAsync before getData runs; CityFocused,
        /// CallDetails.Date and CallDetails.CreatedOn all read it, so it is null until
        /// initialization.
        /// </summary>
        string TodayDateString;

        #region BindingProperties

        string _ClientName;
        public string ClientName
        {
            get
            {
                return _ClientName;
            }
            set
            {
                _ClientName = value;
                RaisePropertyChanged(() => ClientName);
            }
        }

        /// <summary>
        /// Next call date picked by the user; getData sets it to tomorrow at midnight, and
        /// OnSubmitAsync formats it only when IsNextCallDateStack is true.
        /// </summary>
        DateTime _Date1;
        public DateTime Date1
        {
            get
            {
                return _Date1;
            }
            set
            {
                _Date1 = value;
                RaisePropertyChanged(() => Date1);
            }
        }



        /// <summary>
        /// getData sets this to tomorrow, the same value Date1 starts with.
        /// </summary>
        DateTime _MinimumDate;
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

        string _JointCallName;
        public string JointCallName
        {
            get
            {
                return _JointCallName;
            }
            set
            {
                _JointCallName = value;
                RaisePropertyChanged(() => JointCallName);
            }
        }

        /// <summary>
        /// Copied from the passed TourPlan's JoinUserId in getData.
        /// </summary>
        int _JointCallId;
        public int JointCallId
        {
            get
            {
                return _JointCallId;
            }
            set
            {
                _JointCallId = value;
                RaisePropertyChanged(() => JointCallId);
            }
        }


        /// <summary>
        /// Tour plan handed to getData; its client and city fields feed both the posted call and
        /// the follow-up plan, and it is passed to the client picker. It starts as an empty
        /// TourPlan, so it is not null before getData replaces it.
        /// </summary>
        TourPlan _TodayTourPlan = new TourPlan();
        public TourPlan TodayTourPlan
        {
            get
            {
                return _TodayTourPlan;
            }
            set
            {
                _TodayTourPlan = value;
                RaisePropertyChanged(() => TodayTourPlan);
            }
        }


        /// <summary>
        /// getData appends three fixed entries: Positive, Neutral and Negative.
        /// </summary>
        ObservableCollection<callOutcomes> _Outcomes = new ObservableCollection<callOutcomes> { };
        public ObservableCollection<callOutcomes> Outcomes
        {
            get
            {
                return _Outcomes;
            }
            set
            {
                _Outcomes = value;
                RaisePropertyChanged(() => Outcomes);
            }
        }


        /// <summary>
        /// One instance is reused; OnSubmitAsync overwrites its fields on each submit before
        /// posting it.
        /// </summary>
        CallDetail _CallDetails = new CallDetail();
        public CallDetail CallDetails
        {
            get
            {
                return _CallDetails;
            }
            set
            {
                _CallDetails = value;
                RaisePropertyChanged(() => CallDetails);
            }
        }

        /// <summary>
        /// Must be non-null for OnSubmitAsync to go past the outcome check; its OutcomeName becomes
        /// CallDetails.Outcome.
        /// </summary>
        callOutcomes _selectedOutcome;
        public callOutcomes selectedOutcome
        {
            get
            {
                return _selectedOutcome;
            }
            set
            {
                _selectedOutcome = value;
                RaisePropertyChanged(() => selectedOutcome);
            }
        }

        /// <summary>
        /// Optional joint user; when set, OnSubmitAsync copies either its ReportingTo or its UserId
        /// into JointUserId, depending on the logged-in user's level.
        /// </summary>
        UserMapping _SelectedJointCallName;
        public UserMapping SelectedJointCallName
        {
            get
            {
                return _SelectedJointCallName;
            }
            set
            {
                _SelectedJointCallName = value;
                RaisePropertyChanged(() => SelectedJointCallName);
            }
        }

        /// <summary>
        /// Filled by getData from the local UserMapping table or from the server.
        /// </summary>
        List<UserMapping> _JointUserList = new List<UserMapping>();
        public List<UserMapping> JointUserList
        {
            get
            {
                return _JointUserList;
            }
            set
            {
                _JointUserList = value;
                RaisePropertyChanged(() => JointUserList);
            }
        }

        /// <summary>
        /// Runs only the client validation; the bool it returns is discarded, so the command only
        /// updates the client field's validation state.
        /// </summary>
        public ICommand ValidateClientsCommand => new Command(() => ValidateClients());
        private bool ValidateCity()
        {
            return _City1.Validate();
        }
        private bool ValidateClients()
        {
            return _Clients.Validate();
        }
        /// <summary>
        /// Both checks run into locals before combining, so city and client each get their own
        /// validation result even when the first fails; writing them inline with &amp;&amp; would
        /// skip the second check.
        /// </summary>
        private bool Validate()
        {
            var isValidCity = ValidateCity();
            var isValidClients = ValidateClients();
            return isValidCity && isValidClients;
        }
        /// <summary>
        /// Called once from the constructor; a second call would add each rule again.
        /// </summary>
        private void AddValidations()
        {
            _City1.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "City is required." });
            _Clients.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Clients is required." });

        }

        private ValidatableObject<string> _City1 = new ValidatableObject<string>();
        public ValidatableObject<string> City1
        {
            get
            {
                return _City1;
            }
            set
            {
                _City1 = value;
                RaisePropertyChanged(() => City1);
            }
        }


        /// <summary>
        /// No rules are added to this field; OnSubmitAsync checks its Value for empty by hand.
        /// </summary>
        private ValidatableObject<string> _Description = new ValidatableObject<string>();
        public ValidatableObject<string> Description
        {
            get
            {
                return _Description;
            }
            set
            {
                _Description = value;
                RaisePropertyChanged(() => Description);
            }
        }



        /// <summary>
        /// Kept equal to IsNextCallDate by that property's setter; OnSubmitAsync reads this flag,
        /// not IsNextCallDate, to decide whether a next call date is sent.
        /// </summary>
        bool _IsNextCallDateStack;
        public bool IsNextCallDateStack
        {
            get
            {
                return _IsNextCallDateStack;
            }
            set
            {
                _IsNextCallDateStack = value;
                RaisePropertyChanged(() => IsNextCallDateStack);
            }
        }

        bool _IsJointCallVisible;
        public bool IsJointCallVisible
        {
            get
            {
                return _IsJointCallVisible;
            }
            set
            {
                _IsJointCallVisible = value;
                RaisePropertyChanged(() => IsJointCallVisible);
            }
        }

        bool _IsNextCallDate;
        public bool IsNextCallDate
        {
            get
            {
                return _IsNextCallDate;
            }
            set
            {
                _IsNextCallDate = value;
                RaisePropertyChanged(() => IsNextCallDate);

                // Setting IsNextCallDate to true sets IsNextCallDateStack to true, which makes the
                // next submit send a NextCall date and a follow-up plan; false clears both.
                if (_IsNextCallDate == true)
                {
                    IsNextCallDateStack = true;
                }
                else
                {
                    IsNextCallDateStack = false;
                }

            }

        }

        private ValidatableObject<string> _Clients = new ValidatableObject<string>();
        public ValidatableObject<string> Clients
        {
            get
            {
                return _Clients;
            }
            set
            {
                _Clients = value;
                RaisePropertyChanged(() => Clients);
            }
        }
        #endregion

        public ICommand ListTappedCommand
        {
            get
            {
                return new Xamarin.Forms.Command<TourPlan>(ListTapped);
            }
        }
        /// <summary>
        /// Only unverified plans open AddNewCityViewModel; tapping a verified plan does nothing.
        /// The navigation task is not awaited.
        /// </summary>
        public void ListTapped(TourPlan tourPlan)
        {
            if (tourPlan.IsVerified == false)
            {
                _navigationservice.NavigateToAsync<AddNewCityViewModel>(tourPlan);
            }
        }

        //City Picker On Focused
        public ICommand CityFocusedCommand
        {
            get
            {
                return new Xamarin.Forms.Command(CityFocused);
            }
        }
        /// <summary>
        /// The argument is ignored; the city picker gets a new TourPlan whose only set field is
        /// today's date string.
        /// </summary>
        public void CityFocused(object obj)
        {
            TourPlan tourPlan = new TourPlan();
            tourPlan.Date = TodayDateString;
            _navigationservice.NavigateToAsync<SelectUnscheduleCityViewModel>(tourPlan);
        }


        //Client On Focus
        public ICommand ClientFocusedCommand
        {
            get
            {
                return new Xamarin.Forms.Command(ClientFocused);
            }
        }
        /// <summary>
        /// Passes the current TodayTourPlan object itself rather than a new plan.
        /// </summary>
        public void ClientFocused(object obj)
        {
            _navigationservice.NavigateToAsync<SelectUnscheduleClientViewModel>(TodayTourPlan);
        }


        public ICommand SubmitButtonCmnd
        {
            get
            {
                return new Xamarin.Forms.Command(OnSubmitAsync);
            }
        }

        /// <summary>
        /// Records whether this submit set a next call date; it is read after the call is saved to
        /// decide on the follow-up plan.
        /// </summary>
        private bool IsNextCallDateSet;

        /// <summary>
        /// Checks run in order: city and client validation, then outcome, then description, and
        /// each failing check shows one alert or validation message and posts nothing. Past them it
        /// builds CallDetails, gets a location, posts the call and, on success, navigates to
        /// MainViewModel.
        /// </summary>
        public async void OnSubmitAsync(object obj)
        {
            if (Validate())
            {
                if (selectedOutcome == null)
                {
                    UserDialogs.Instance.Alert("Please select an outcome first.", "Alert", "Ok");
                }
                else if (!string.IsNullOrEmpty(Description.Value))
                {

                    // The first stored UserLogin supplies employee id, organisation, level and the
                    // location accuracy setting used below.
                    var realm = Realm.GetInstance();
                    var UserDetails = realm.All<UserLogin>().ToList();
                    // TourPlanId is 0 for this unscheduled call; ClientId comes from
                    // TodayTourPlan.
                    CallDetails.TourPlanId = 0;
                    CallDetails.UserId = UserDetails.FirstOrDefault().EmployeeId;

                    if(SelectedJointCallName != null)
                    {
                        // A user whose level is "0" records the selected mapping's ReportingTo as
                        // the joint user; any other level records its UserId. With no joint user
                        // selected, JointUserId keeps whatever CallDetails already held.
                        if(UserDetails.FirstOrDefault().level == "0")
                        {
                            CallDetails.JointUserId = SelectedJointCallName.ReportingTo;
                        }
                        else
                        {
                            CallDetails.JointUserId = SelectedJointCallName.UserId;
                        }
                    }

                    CallDetails.ClientId = TodayTourPlan.ClientId;
                    CallDetails.Date = TodayDateString;
                    // The "h:mm tt" format gives a 12-hour time with no leading zero, e.g. 15:05
                    // becomes "3:05 PM".
                    CallDetails.Time = DateTime.Now.ToString("h:mm tt");
                    // OrganisationId is stored as text on UserLogin and converted to int here.
                    CallDetails.OrganisationId = Convert.ToInt32(UserDetails.FirstOrDefault().OrganisationId);
                    CallDetails.Description = Description.Value;
                    CallDetails.Outcome = selectedOutcome.OutcomeName.ToString();
                    CallDetails.CustomerSign = "";
                    CallDetails.TypeCall = "";
                    CallDetails.Event = "";
                    CallDetails.LocationName = "";
                    // These fields are sent with fixed values for every call made from this
                    // screen.
                    CallDetails.DistanceTravelled = "0 km";
                    CallDetails.IsApproved = "yes";
                    CallDetails.IsVisible = "yes";
                    CallDetails.ModifiedBy = "";
                    CallDetails.ModifiedOn = "";
                    CallDetails.CreatedBy = "";
                    CallDetails.CreatedOn = TodayDateString;
                    if (IsNextCallDateStack) 
                    {
                        // Day and month are zero-padded to two digits, so day 5 of month 3 gives
                        // "05/03/" followed by the four-digit year, the same pattern as
                        // TodayDateString.
                        var dd = Date1.Day.ToString("00");
                        var mm = Date1.Month.ToString("00");
                        var yyyy = Date1.Year.ToString();
                        var NextCallDate = dd + "/" + mm + "/" + yyyy;
                        // Set on every submit, so a later submit without a next call date posts
                        // no follow-up tour plan.
                        IsNextCallDateSet = true;
                        CallDetails.NextCall = NextCallDate;
                    }
                    else
                    {
                        IsNextCallDateSet = false;
                        CallDetails.NextCall = "";
                    }
                    CallDetails.IsVerified = true;
                    try
                    {
                        UserLogin userDetails = UserDetails.FirstOrDefault();

                        // The user record's Address field holds an accuracy name; "Default",
                        // "Best", "High", "Low" and "Lowest" map to the matching level, while
                        // empty or any other text, e.g. "Fast", gives Medium.
                        GeolocationAccuracy accuracyPref = GeolocationAccuracy.Default;

                        if (!string.IsNullOrEmpty(userDetails.Address))
                        {
                            if (userDetails.Address == "Default")
                                accuracyPref = GeolocationAccuracy.Default;
                            else if (userDetails.Address == "Best")
                                accuracyPref = GeolocationAccuracy.Best;
                            else if (userDetails.Address == "High")
                                accuracyPref = GeolocationAccuracy.High;
                            else if (userDetails.Address == "Low")
                                accuracyPref = GeolocationAccuracy.Low;
                            else if (userDetails.Address == "Lowest")
                                accuracyPref = GeolocationAccuracy.Lowest;
                            else
                                accuracyPref = GeolocationAccuracy.Medium;
                        }
                        else
                        {
                            accuracyPref = GeolocationAccuracy.Medium;
                        }

                        // The loading indicator stays up until a mock-location return, the second
                        // ShowLoading, or the HideLoading at the end of the method.
                        UserDialogs.Instance.ShowLoading("Fetching Location, Please Wait", MaskType.Clear);
                        // Waits up to 20 seconds; if no location comes back, the null check below
                        // skips posting and no alert is shown.
                        var location = await Geolocation.GetLocationAsync(new GeolocationRequest(accuracyPref,
                                               TimeSpan.FromSeconds(20)));


                        if (location != null)
                        {
                            // Mock locations stop the submit: Android and iOS users get
                            // instructions, and on any other platform the loading indicator is
                            // hidden and the method returns with no message.
                            if (location.IsFromMockProvider)
                            {
                                if (DeviceInfo.Platform.ToString() == DevicePlatform.Android.ToString())
                                {
                                    UserDialogs.Instance.HideLoading();
                                    UserDialogs.Instance.Alert("Please follow the steps below to disable or delete the Mock location provider application before punching the call.\n\r \n\r1. On your Android device, go to Settings. \n\r2. Scroll to Developer Options.\n\r3. Open Developer Options and Turn it OFF.\n\r4. Else scroll down and turn OFF/Unselect Mock Location individually.", "Alert - Mock Location Detected", "Ok");
                                    return;
                                }
                                else if (DeviceInfo.Platform.ToString() == DevicePlatform.iOS.ToString())
                                {
                                    UserDialogs.Instance.HideLoading();
                                    UserDialogs.Instance.Alert("\n\r Please disable or delete the Mock location provider application before punching the call.\n\r ", "Alert - Mock Location Detected", "Ok");
                                    return;
                                }
                                // Returning here skips the final HideLoading, so each early return
                                // hides the indicator itself.
                                UserDialogs.Instance.HideLoading();
                                return;
                            }

                            // Coordinates are stored as strings produced by double.ToString.
                            CallDetails.Lat = location.Latitude.ToString();
                            CallDetails.lng = location.Longitude.ToString();

                            var urlPath = "https://welritec-api.example/api/CallDetails";
                            // Replaces the location message with a loading message while the call
                            // is posted.
                            UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Clear);
                            CallDetail savedCall = await _genericRepository.PostAsyncSingle<CallDetail>(CallDetails, urlPath);
                            // A saved call is recognised by a non-zero Id; an Id of 0 shows a
                            // retry alert and stays on the page.
                            if (savedCall.Id != 0)
                            {
                                if (IsNextCallDateSet == true)
                                {
                                    
                                    // The follow-up plan goes in a collection because
                                    // PutTourPlanAsync takes a collection of plans.
                                    ObservableCollection<TourPlan> followUpPlans = new ObservableCollection<TourPlan>();

                                    // The follow-up plan is scheduled on the NextCall date for the
                                    // same client and city, with CreatedOn including the current
                                    // time.
                                    followUpPlans.Add(new TourPlan
                                    {
                                        UserId = UserDetails.FirstOrDefault().EmployeeId,
                                        CityId = TodayTourPlan.CityId,
                                        ClientId = TodayTourPlan.ClientId,
                                        OrganisationId = Convert.ToInt32(UserDetails.FirstOrDefault().OrganisationId),
                                        Date = CallDetails.NextCall,
                                        NumberOfCalls = "",
                                        TimeTo = "",
                                        TimeFrom = "",
                                        ClientName = TodayTourPlan.ClientName,
                                        ClientEmail = TodayTourPlan.ClientEmail,
                                        ClientAddress = TodayTourPlan.ClientAddress,
                                        ClientMobile = TodayTourPlan.ClientMobile,
                                        CityName = TodayTourPlan.CityName,
                                        CreatedBy = TodayTourPlan.UserId.ToString(),
                                        CreatedOn = DateTime.Now.ToString("dd/MM/yyyy h:mm:ss tt"),
                                        IsVerified = true,
                                        IsVisible = "yes"
                                    });



                                    var ServiceUrl = "https://welritec-api.example/api/TourPlan/PostTour";
                                    // The result is not checked; navigation to MainViewModel
                                    // follows whether or not this post succeeds.
                                    await _genericRepository.PutTourPlanAsync<TourPlan>(followUpPlans, ServiceUrl);

                                }
                                await _navigationservice.NavigateToAsync<MainViewModel>();
                            }
                            else
                            {
                                UserDialogs.Instance.Alert("Oops something went wrong. Please try again.", "Alert", "Ok");
                            }
                        }
                    }
                    catch (FeatureNotSupportedException fnsEx)
                    {
                        // Handle not supported on device exception
                        UserDialogs.Instance.Alert(fnsEx.ToString(), "Feature not supported.", "Ok");
                           
                    }
                    catch (FeatureNotEnabledException fneEx)
                    {
                        // Handle not enabled on device exception
                        if(fneEx.Message == "Location services are not enabled on device.")
                        {
                            // Only an exception with exactly this message shows the steps; any
                            // other FeatureNotEnabledException shows nothing, and the loading
                            // indicator is hidden at the end of the method.
                            UserDialogs.Instance.Alert("Please follow the steps below to enable device location and accuracy.\n\r \n\r1. On your Android device, open the Settings app. \n\r2. Tap Location.\n\r3. Set location as ON.\n\r4. Tap Mode and change the setting to High Accuracy.", "Location Service not enabled.", "Ok");
                        }
                    }
                    catch (PermissionException)
                    {
                        // Handle permission exception
                        UserDialogs.Instance.HideLoading();
                        // Hides the loading indicator before the alert; the later HideLoading runs
                        // as well.
                        UserDialogs.Instance.Alert("Permission denied by user, please grant the location permission and try again.", "Permission Not Granted.", "Ok");
                    }
                    catch (Exception ex)
                    {
                        // The match is on the exact message text, so a null-reference message is
                        // reported as a connectivity problem; any other exception shows its full
                        // text.
                        if(ex.Message == "Object reference not set to an instance of an object.")
                        {
                            UserDialogs.Instance.Alert("Something went wrong, Please check you have an active Internet connection.Then try again.", "Alert", "Ok");
                        }
                        else
                        {
                            UserDialogs.Instance.Alert(ex.ToString(), "Error", "Ok");
                        }
                    }

                }
                else
                {
                    UserDialogs.Instance.Alert("Please add Description.", "Alert", "Ok");
                }
            }
           
            // Runs after every path that does not return early, including validation failures
            // where no indicator was shown.
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Validation rules are attached here, once, so City1 and Clients can be validated as soon
        /// as the view model exists.
        /// </summary>
        public AddUnscheduleCallViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
            AddValidations();
        }

        /// <summary>
        /// Loads everything the page needs; without a connection it only shows an alert and
        /// navigates back.
        /// </summary>
        public async Task getData(object data)
        {
            if (CrossConnectivity.Current.IsConnected)
            {
                // Hides the next-call and joint-call sections and sets both dates to tomorrow.
                IsNextCallDateStack = false;
                IsJointCallVisible = false;
                Date1 = DateTime.Now.Date.AddDays(1);
                MinimumDate = DateTime.Now.Date.AddDays(1);
                // Appended on each call, so the list grows if getData runs more than once.
                Outcomes.Add(new callOutcomes { OutcomeName = "Positive" });
                Outcomes.Add(new callOutcomes { OutcomeName = "Neutral" });
                Outcomes.Add(new callOutcomes { OutcomeName = "Negative" });

                Realm RealmDb = Realm.GetInstance();
                var UserDetails = RealmDb.All<UserLogin>().FirstOrDefault();


                var items = RealmDb.All<UserMapping>();
                List<UserMapping> UMresult = new List<UserMapping>();
                // The local UserMapping table is used when it holds any; else they are fetched.
                if(items.Any())
                {
                    UMresult = items.ToList();
                }
                else
                {
                    UserDialogs.Instance.ShowLoading("loading, Please Wait", MaskType.Clear);
                    // The query passes the employee id and level of the first stored user.
                    string serviceUrlJointCall = "https://welritec-api.example/api/UserMappings?id=" + UserDetails.EmployeeId.ToString() + "&level=" + UserDetails.level;
                    UMresult = await _genericRepository.GetListAsyncList<UserMapping>(serviceUrlJointCall);
                    if (UMresult.Count > 0)
                    {
                        // All fetched mappings are added in one write transaction, and only when
                        // the server returned at least one, so the next visit reads them from the
                        // local table.
                        RealmDb.Write(() => {
                            foreach (var itemUser in UMresult)
                            {
                                RealmDb.Add(itemUser, false);
                            }
                        });
                    }
                    UserDialogs.Instance.HideLoading();
                }

                //Joint Call Visibility
                if (UMresult != null)
                {
                    JointUserList = UMresult;
                    IsJointCallVisible = true;
                }
                else
                {
                    IsJointCallVisible = false;
                }


                //This is passed as tourPlan Model.
                if (data != null)
                {

                    // Expects a TourPlan; any other type makes tourPlan null and the next lines
                    // throw.
                    var tourPlan = data as TourPlan;
                    TodayTourPlan = tourPlan;
                    // City and client names fill the validatable fields, so a passed plan
                    // satisfies both required rules.
                    City1.Value = TodayTourPlan.CityName;
                    Clients.Value = tourPlan.ClientName;
                    JointCallId = tourPlan.JoinUserId;
                }
            }
            else
            {
                UserDialogs.Instance.Alert("Please try after some time.", "Internet Error", "Ok");
                await _navigationservice.NavigateBackAsync();
            }
        }
        /// <summary>
        /// TodayDateString is built before getData runs, because the pickers and the submit read
        /// it; e.g. day 7 of month 11 gives "07/11/" followed by the year.
        /// </summary>
        public async override Task InitializeAsync(object data)
        {
            var dt = DateTime.Today;
            var dd = dt.Day.ToString("00");
            var mm = dt.Month.ToString("00");
            var yyyy = dt.Year.ToString();
            TodayDateString = dd + "/" + mm + "/" + yyyy;

            await getData(data);
        }
    }
}
