/*
 * Backs a screen for recording a visit to a client taken from a tour plan. InitializeAsync formats
 * today's date as dd/MM/yyyy and calls getData, which adds three outcome choices, copies client
 * fields from the passed TourPlan, sets the follow-up date to tomorrow and loads joint-call users
 * from the server. OnSubmitAsync checks the outcome and description, fills CallDetails from the
 * tour plan, the first stored UserLogin and the form, reads a device location, and posts the call.
 * When the server returns a non-zero id, it posts a follow-up tour plan list and navigates to
 * MainViewModel. Both getData and OnSubmitAsync read the stored login record through Realm.
 */
using Acr.UserDialogs;
using JalneTix.Interfaces;
using JalneTix.Models;
using Newtonsoft.Json;
using Plugin.Connectivity;
using Plugin.Media;
using Plugin.Permissions.Abstractions;
using Realms;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    /// <summary>
    /// Bindable form state plus the submit logic; its base class receives the navigation service as
    /// well.
    /// </summary>
    public class AddVisitsDetailsViewModel : ViewModelBase
    {
        /// <summary>
        /// Both services are set only by the constructor and are used for navigation and for every
        /// server call.
        /// </summary>
        private INavigationService _navigationservice;
        private IGenericRepository _genericRepository;

        private string _ClientName;

        public string ClientName
        {
            get { return _ClientName; }
            set { _ClientName = value; RaisePropertyChanged(() => ClientName); }
        }
        private string _ClientMobile;

        public string ClientMobile
        {
            get { return _ClientMobile; }
            set { _ClientMobile = value; RaisePropertyChanged(() => ClientMobile); }
        }
        private string _ClientAddress;

        public string ClientAddress
        {
            get { return _ClientAddress; }
            set { _ClientAddress = value; RaisePropertyChanged(() => ClientAddress); }
        }
        private string _Description;

        public string Description
        {
            get { return _Description; }
            set { _Description = value; RaisePropertyChanged(() => Description); }
        }
        /// <summary>
        /// Follow-up date picked by the user, starting at tomorrow; it is read on submit only when
        /// IsNextCallDateStack is true.
        /// </summary>
        private DateTime _Date;

        public DateTime Date
        {
            get { return _Date; }
            set { _Date = value; RaisePropertyChanged(() => Date); }
        }

        /// <summary>
        /// getData sets this to tomorrow, the same value as the starting Date.
        /// </summary>
        private DateTime _MinimumDate;

        public DateTime MinimumDate
        {
            get { return _MinimumDate; }
            set { _MinimumDate = value; RaisePropertyChanged(() => MinimumDate); }
        }

        /// <summary>
        /// Starts as an empty plan so reads before getData, or after getData with null data, do not
        /// hit null; getData replaces it with the passed plan, which then supplies ids and client
        /// fields on submit.
        /// </summary>
        private TourPlan _TodayTourPlan=new TourPlan();

        public TourPlan TodayTourPlan
        {
            get { return _TodayTourPlan; }
            set { _TodayTourPlan = value; RaisePropertyChanged(() => TodayTourPlan); }
        }
        /// <summary>
        /// When non-null on submit, this sets CallDetails.JointUserId, taken from ReportingTo or
        /// UserId depending on the user's level.
        /// </summary>
        private UserMapping _SelectedJointCallName;

        public UserMapping SelectedJointCallName
        {
            get { return _SelectedJointCallName; }
            set { _SelectedJointCallName = value; RaisePropertyChanged(() => SelectedJointCallName); }
        }

        /// <summary>
        /// Copied from the tour plan's JoinUserId in getData.
        /// </summary>
        private int _JointCallId;

        public int JointCallId
        {
            get { return _JointCallId; }
            set { _JointCallId = value;RaisePropertyChanged(()=>JointCallId); }
        }

        private bool _IsJointCallVisible;

        public bool IsJointCallVisible
        {
            get { return _IsJointCallVisible; }
            set { _IsJointCallVisible = value;RaisePropertyChanged(()=>IsJointCallVisible); }
        }

        private bool _IsNextCallDateStack;

        public bool IsNextCallDateStack
        {
            get { return _IsNextCallDateStack; }
            set { _IsNextCallDateStack = value;RaisePropertyChanged(()=>IsNextCallDateStack); }
        }


        /// <summary>
        /// The user's follow-up choice; submit reads IsNextCallDateStack, which this setter keeps
        /// equal to it.
        /// </summary>
        private bool _IsNextCallDate;

        public bool IsNextCallDate
        {
            get { return _IsNextCallDate; }
            set { _IsNextCallDate = value;RaisePropertyChanged(()=>IsNextCallDate);
                // Mirrors the value into IsNextCallDateStack, raising its change notification as
                // well.
                if (_IsNextCallDate)
                {
                    IsNextCallDateStack = true;
                }
                else
                {
                    IsNextCallDateStack = false;
                }
            }
        }


        private List<UserMapping> _JointUserList = new List<UserMapping>();

        public List<UserMapping> JointUserList
        {
            get { return _JointUserList; }
            set { _JointUserList = value; RaisePropertyChanged(() => JointUserList); }
        }

        /// <summary>
        /// One instance filled in place by each submit; fields a submit skips, such as Lat and lng
        /// when no usable location is read, keep earlier values.
        /// </summary>
        private CallDetail _CallDetails=new CallDetail();

        public CallDetail CallDetails
        {
            get { return _CallDetails; }
            set { _CallDetails = value; RaisePropertyChanged(() => CallDetails); }
        }

        /// <summary>
        /// getData first sets this from whether the tour has a JoinUserId, then overwrites it with
        /// whether the joint-user list came back non-empty.
        /// </summary>
        private bool _IsJointTrue;

        public bool IsJointTrue
        {
            get { return _IsJointTrue; }
            set { _IsJointTrue = value;RaisePropertyChanged(()=>IsJointTrue); }
        }

        /// <summary>
        /// getData appends Positive, Neutral and Negative on every call; the chosen entry's
        /// OutcomeName becomes CallDetails.Outcome.
        /// </summary>
        private ObservableCollection<callOutcomes> _Outcomes=new ObservableCollection<callOutcomes>();

        public ObservableCollection<callOutcomes> Outcomes
        {
            get { return _Outcomes; }
            set { _Outcomes = value;RaisePropertyChanged(()=>Outcomes); }
        }

        private callOutcomes _selectedOutcome;

        public callOutcomes selectedOutcome
        {
            get { return _selectedOutcome; }
            set { _selectedOutcome = value; RaisePropertyChanged(() => selectedOutcome); }
        }

        /// <summary>
        /// Set on each submit, true when a follow-up date is sent. It decides whether a follow-up
        /// tour plan is added after the visit is saved.
        /// </summary>
        private bool IsNextCallDateSet=false;
        /// <summary>
        /// Each read builds a new Command bound to ListTapped.
        /// </summary>
        public ICommand ListTappedCommand
        {
            get { return new Command<TourPlan>(ListTapped); }
        }

        /// <summary>
        /// Only unverified plans open AddNewCityViewModel, with the plan as its data; verified
        /// plans are ignored.
        /// </summary>
        public void ListTapped(TourPlan tourPlan)
        {

            if (tourPlan.IsVerified == false)
            {
                _navigationservice.NavigateToAsync<AddNewCityViewModel>(tourPlan);
            }
        }


        public ICommand SubmitCommand => new Command(OnSubmitAsync);

        /// <summary>
        /// Today's local date as dd/MM/yyyy, set by InitializeAsync; for example, day 5 of month 3
        /// gives "05/03/" followed by the four-digit year. Submit uses it for Date and CreatedOn.
        /// </summary>
        string TodayDateString;

        /// <summary>
        /// Runs as an async void command handler. Exceptions raised inside the try block become
        /// alerts, and the loading dialog is hidden at the end on every path.
        /// </summary>
        public async void OnSubmitAsync(object obj)
        {
            // The outcome is checked before the description, so when both are missing only the
            // outcome alert appears.
            if (selectedOutcome == null)
            {
                UserDialogs.Instance.Alert("Please select an outcome first.", "Alert", "Ok");
            }
            else if (string.IsNullOrEmpty(Description))
            {
                UserDialogs.Instance.Alert("Please add some Description.", "Alert", "Ok");
            }
            else
            {
                // Takes the first stored login as the current user for level, organisation,
                // employee id and location accuracy.
                var realmDb = Realm.GetInstance();
                var UserDb = realmDb.All<UserLogin>().FirstOrDefault();

                CallDetails.TourPlanId = TodayTourPlan.Id;
                CallDetails.UserId =TodayTourPlan.UserId;
                if (SelectedJointCallName != null)
                {
                    // A level "0" user records the selected mapping's ReportingTo as the joint
                    // user; any other level records its UserId. With no selection, JointUserId is
                    // left unchanged.
                    if (UserDb.level=="0")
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
                // Time comes from the clock at submit, in "h:mm tt" form such as "2:05 PM", while
                // the date comes from the string fixed at initialization.
                CallDetails.Time = DateTime.Now.ToString("h:mm tt");
                CallDetails.OrganisationId = Convert.ToInt32(UserDb.OrganisationId);
                CallDetails.Description = Description;
                CallDetails.Outcome = selectedOutcome.OutcomeName;
                CallDetails.CustomerSign = "";
                CallDetails.TypeCall = "";
                CallDetails.Event = "";
                CallDetails.LocationName = "";
                CallDetails.DistanceTravelled = "0 km";
                CallDetails.IsApproved = "yes";
                CallDetails.IsVisible = "yes";
                CallDetails.ModifiedBy = "";
                CallDetails.ModifiedOn = "";
                CallDetails.CreatedBy = UserDb.EmployeeId.ToString();
                CallDetails.CreatedOn = TodayDateString;
                // The follow-up date uses the same dd/MM/yyyy layout as TodayDateString, and the
                // flag records the choice for the follow-up plan step after saving.
                if (IsNextCallDateStack == true)
                {
                    var day = Date.Day.ToString("00");
                    var month = Date.Month.ToString("00");
                    var year = Date.Year.ToString();
                    var next = day + "/" + month + "/" + year;
                    IsNextCallDateSet = true;
                    CallDetails.NextCall = next;
                }
                else
                {
                    IsNextCallDateSet = false;
                    CallDetails.NextCall = "";
                }
                CallDetails.IsVerified = true;
                // Covers location reading and both server posts, so failures in those steps become
                // alerts rather than escaping the async void handler.
                try
                {
                    // The accuracy name is read from UserDb.Address. Empty or unrecognised values
                    // fall back to Medium.
                    GeolocationAccuracy accuracy = GeolocationAccuracy.Medium;
                    if (string.IsNullOrEmpty(UserDb.Address) == false)
                    {
                        if (UserDb.Address == "Default")
                        {
                            accuracy = GeolocationAccuracy.Default;
                        }
                        else if (UserDb.Address == "Best")
                        {
                            accuracy = GeolocationAccuracy.Best;
                        }
                        else if (UserDb.Address == "High")
                        {
                            accuracy = GeolocationAccuracy.High;
                        }
                        else if (UserDb.Address == "Low")
                        {
                            accuracy = GeolocationAccuracy.Low;
                        }
                        else if (UserDb.Address == "Lowest")
                        {
                            accuracy = GeolocationAccuracy.Lowest;
                        }
                        else
                        {
                            accuracy = GeolocationAccuracy.Medium;
                        }
                    }
                    UserDialogs.Instance.ShowLoading("Fetching Location, Please Wait", MaskType.Clear);
                    // Waits at most 20 seconds. A null location skips everything below without a
                    // message, and the loading dialog is closed at the end of the method.
                    var location = await Geolocation.GetLocationAsync(new GeolocationRequest(accuracy, TimeSpan.FromSeconds(20)));

                    
                    if (location != null)
                    {
                        // A mocked location stops the submit. Android and iOS get their own
                        // instructions, and other platforms get no alert.
                        if(location.IsFromMockProvider==true)
                        {
                            var platfrom = DeviceInfo.Platform;

                            if (platfrom.ToString() == "Android")
                            {
                                UserDialogs.Instance.HideLoading();
                                UserDialogs.Instance.Alert("Please follow the steps below to disable or delete the Mock location provider application before punching the call.\n\r \n\r1. On your Android device, go to Settings. \n\r2. Scroll to Developer Options.\n\r3. Open Developer Options and Turn it OFF.\n\r4. Else scroll down and turn OFF/Unselect Mock Location individually.", "Alert - Mock Location Detected", "Ok");

                            }
                            else if(platfrom.ToString() == "iOS")
                            {
                                UserDialogs.Instance.HideLoading();
                                UserDialogs.Instance.Alert("\n\r Please disable or delete the Mock location provider application before punching the call.\n\r ", "Alert - Mock Location Detected", "Ok");
                            }
                        }
                        else
                        {
                            CallDetails.Lat = location.Latitude.ToString();
                            CallDetails.lng = location.Longitude.ToString();

                            string baseUrl = "https://welritec-api.example/api/CallDetails";
                            UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Clear);
                            // A saved call is recognised by a non-zero Id in the returned object.
                            var savedCall = await _genericRepository.PostAsyncSingle<CallDetail>(CallDetails, baseUrl);
                            if (savedCall.Id != 0)
                            {
                                // This list gets one entry only when a follow-up date was sent,
                                // and it is posted even when empty.
                                ObservableCollection<TourPlan> tourPlan = new ObservableCollection<TourPlan>();
                                if (IsNextCallDateSet == true)
                                {
                                    // The follow-up plan copies client and city details from
                                    // today's plan and is dated with NextCall. UserId comes from
                                    // the login's EmployeeId, while CreatedBy comes from today's
                                    // plan's UserId.
                                    tourPlan.Add(new TourPlan
                                    {
                                        UserId = UserDb.EmployeeId,
                                        CityId = TodayTourPlan.CityId,
                                        ClientId = TodayTourPlan.ClientId,
                                        Date = CallDetails.NextCall,
                                        OrganisationId = Convert.ToInt32(UserDb.OrganisationId),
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
                                }

                                string uriTour = "https://welritec-api.example/api/TourPlan/PostTour";
                                await _genericRepository.PutTourPlanAsync<TourPlan>(tourPlan, uriTour);


                                // Leaves the screen only after both posts have completed.
                                await _navigationservice.NavigateToAsync<MainViewModel>();

                            }
                            else
                            {
                                // An Id of 0 means the server did not save the call, so the user
                                // stays on the form and can resubmit.
                                UserDialogs.Instance.Alert("Opps something went wrong. Please try again.", "Alert", "Ok");
                            }
                        }
                    }
                }
                catch (FeatureNotSupportedException fnsEx)
                {
                    // Shows the full exception text as the message.
                    UserDialogs.Instance.Alert(fnsEx.ToString(), "Feature not supported.", "Ok");
                }
                catch (FeatureNotEnabledException fneEx)
                {
                    // Only this exact message text gets the enabling instructions; other
                    // FeatureNotEnabledException messages show no alert.
                    if (fneEx.Message == "Location services are not enabled on device.")
                    {
                        UserDialogs.Instance.Alert("Please follow the steps below to enable device location and accuracy.\n\r \n\r1. On your Android device, open the Settings app. \n\r2. Tap Location.\n\r3. Set location as ON.\n\r4. Tap Mode and change the setting to High Accuracy.", "Location Service not enabled.", "Ok");
                    }
                }
                catch (Xamarin.Essentials.PermissionException pEx)
                {
                    // Raised when location permission is denied; the user is asked to grant it and
                    // retry.
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert("Permission Denied by user, please grant the location permission and try again.", "Permission Not Granted.", "Ok");
                }
                catch (Exception ex)
                {
                    // A null reference, for instance when the returned call is null, is reported
                    // as a connectivity problem. The test matches the runtime's English message
                    // text, and any other message shows the full exception.
                    if (ex.Message == "Object reference not set to an instance of an object.")
                    {
                        UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
                    }
                    else
                    {
                        UserDialogs.Instance.Alert(ex.ToString(), "Error", "Ok");
                    }


                }
            }
            // Also runs after the validation alerts, where no loading dialog was shown.
            UserDialogs.Instance.HideLoading();
        }

        /// <summary>
        /// Keeps both services for navigation and for the repository calls made by getData and
        /// OnSubmitAsync.
        /// </summary>
        public AddVisitsDetailsViewModel(INavigationService navigationService,IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        /// <summary>
        /// Resets the joint flags and appends the outcomes before checking data, so the outcome
        /// choices exist even when data is null.
        /// </summary>
        public async Task getData(object data)
        {
            IsJointTrue = false;
            IsJointCallVisible = false;
            Outcomes.Add(new callOutcomes
            {
                OutcomeName="Positive"
            });
            Outcomes.Add(new callOutcomes { OutcomeName = "Neutral" });
            Outcomes.Add(new callOutcomes { OutcomeName = "Negative" });

            // With null data, the client fields, dates and joint list are left unset.
            if (data != null)
            {
                // When offline, the user gets an alert and the screen navigates back without
                // loading anything.
                if (CrossConnectivity.Current.IsConnected == true)
                {
                    UserDialogs.Instance.ShowLoading("Fetching Data, Please Wait", MaskType.Clear);
                    IsNextCallDateStack = false;
                    var Tour = data as TourPlan;
                    TodayTourPlan = Tour;
                    ClientAddress = Tour.ClientAddress;
                    ClientMobile = Tour.ClientMobile;
                    ClientName = Tour.ClientName;
                    // Date and MinimumDate both start at tomorrow's date with no time part.
                    Date = DateTime.Now.Date.AddDays(1);
                    MinimumDate = DateTime.Now.Date.AddDays(1);

                    JointCallId = Tour.JoinUserId;

                    if (Tour.JoinUserId != 0)
                    {
                        IsJointTrue = true;
                    }
                    else
                    {
                        IsJointTrue = false;
                    }

                    var realmDb = Realm.GetInstance();
                    var UserDb = realmDb.All<UserLogin>().FirstOrDefault();

                    // Joint users are requested by the current employee id and level.
                    var uri = "https://welritec-api.example/api/UserMappings?id=" + UserDb.EmployeeId.ToString()+ "&level="+UserDb.level;

                    ObservableCollection<UserMapping> userMappings = await _genericRepository.GetAsyncList<UserMapping>(uri);
                    // A non-empty list shows the joint-call picker and forces IsJointTrue on,
                    // replacing the result set from JoinUserId above.
                    if (userMappings.Count != 0)
                    {
                        JointUserList = userMappings.ToList();
                        IsJointCallVisible = true;
                        IsJointTrue = true;
                    }
                    else
                    {
                        IsJointCallVisible = false;
                        IsJointTrue = false;
                    }

                    UserDialogs.Instance.HideLoading();

                }
                else
                {
                    UserDialogs.Instance.Alert("Please try after some time.", "Internet Error", "Ok");
                    await _navigationservice.NavigateBackAsync();
                }
            }
        }
        /// <summary>
        /// TodayDateString is fixed here, before getData runs, and stays the same for every submit
        /// from this screen.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            var todaydate = DateTime.Today;
            var day = todaydate.Day.ToString("00");
            var month = todaydate.Month.ToString("00");
            var year = todaydate.Year.ToString();
            TodayDateString = day + "/" + month + "/" + year;
            await getData(data);
        }
    }
}
