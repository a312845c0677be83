/*
 * Collects a leave application and posts it to the server. InitializeAsync fills Outcomes with the
 * leave types of the user's organisation. The Date1 setter keeps the To date on or after the From
 * date. SubmitAsync checks the type, then the reason, then the connection. It builds a Leave from
 * the first stored UserLogin and the form, posts it, and moves to MainViewModel only when the
 * server answers with a record whose Id is not zero.
 */
using System;
using System.Collections.ObjectModel;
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
    /// Leave application form. Opened from home with the tapped HomeList item and from Leave
    /// Reports with nothing; the data is not used. The reason typed in the editor is sent as
    /// Reasons, the applicant's name as Description, and a new leave is pending (IsApproved "").
    /// </summary>
    public class ApplyLeaveViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        /// <summary>
        /// Replaced by the fetch in InitializeAsync. It stays empty when the device is offline or
        /// the fetch throws.
        /// </summary>
        ObservableCollection<LeaveType> _Outcomes = new ObservableCollection<LeaveType>();
        public ObservableCollection<LeaveType> Outcomes
        {
            get { return _Outcomes; }
            set
            {
                _Outcomes = value;
                RaisePropertyChanged(() => Outcomes);
            }
        }

        LeaveType _selectedOutcome;
        public LeaveType selectedOutcome
        {
            get { return _selectedOutcome; }
            set
            {
                _selectedOutcome = value;
                RaisePropertyChanged(() => selectedOutcome);
            }
        }

        /// <summary>
        /// Set to today and never changed here, so the From date cannot be set in the past.
        /// </summary>
        DateTime _MinimumDateFrom = DateTime.Today;
        public DateTime MinimumDateFrom
        {
            get { return _MinimumDateFrom; }
            set
            {
                _MinimumDateFrom = value;
                RaisePropertyChanged(() => MinimumDateFrom);
            }
        }

        /// <summary>
        /// Kept equal to Date1 by the Date1 setter.
        /// </summary>
        DateTime _MinimumDateTo = DateTime.Today;
        public DateTime MinimumDateTo
        {
            get { return _MinimumDateTo; }
            set
            {
                _MinimumDateTo = value;
                RaisePropertyChanged(() => MinimumDateTo);
            }
        }

        /// <summary>
        /// The From date. The To date may not fall before it, so a later From moves To along.
        /// </summary>
        DateTime _Date1 = DateTime.Today;
        public DateTime Date1
        {
            get { return _Date1; }
            set
            {
                _Date1 = value;
                RaisePropertyChanged(() => Date1);
                // The setter only pushes To forward. With From 10 and To 8, setting From to 10
                // raises MinimumDateTo to 10 and moves To to 10. Setting From back to 8 afterwards
                // lowers the minimum but leaves To at 10.
                MinimumDateTo = value;
                if (Date2 < value)
                    Date2 = value;
            }
        }

        DateTime _Date2 = DateTime.Today;
        public DateTime Date2
        {
            get { return _Date2; }
            set
            {
                _Date2 = value;
                RaisePropertyChanged(() => Date2);
            }
        }

        string _Description;
        public string Description
        {
            get { return _Description; }
            set
            {
                _Description = value;
                RaisePropertyChanged(() => Description);
            }
        }

        public ICommand SubmitButtonCmnd => new Command(SubmitAsync);

        public async void SubmitAsync()
        {
            // Each check shows one alert and stops, in a fixed order: leave type, then reason,
            // then connection. Nothing is sent until all three pass.
            if (selectedOutcome == null)
            {
                UserDialogs.Instance.Alert("Please select leave type.", "Alert", "Ok");
                return;
            }
            // A reason made only of whitespace counts as missing.
            if (string.IsNullOrWhiteSpace(Description))
            {
                UserDialogs.Instance.Alert("Please enter leave reason.", "Alert", "Ok");
                return;
            }
            if (!CrossConnectivity.Current.IsConnected)
            {
                UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
                return;
            }

            var realmDB = Realm.GetInstance();
            var myUser = realmDB.All<UserLogin>().FirstOrDefault();

            // Empty approval fields mark the leave as not yet decided. CreatedOn is today's date
            // in the same text format as DOF and DOT.
            Leave leave = new Leave();
            leave.UserId = myUser.EmployeeId;
            leave.OrganisationId = Convert.ToInt32(myUser.OrganisationId);
            leave.DOF = DateString(Date1);
            leave.DOT = DateString(Date2);
            leave.TypeOfLeave = selectedOutcome.Type;
            leave.Reasons = Description;
            leave.Description = myUser.UserName;
            leave.IsApproved = "";
            leave.ApprovedBy = "";
            leave.ApprovedOn = "";
            leave.IsVisible = "yes";
            leave.CreatedBy = myUser.EmployeeId.ToString();
            leave.CreatedOn = DateString(DateTime.Today);
            leave.ModifiedBy = "";
            leave.ModifiedOn = "";

            try
            {
                UserDialogs.Instance.ShowLoading("Applying Leave, Please Wait", MaskType.Clear);
                string uri = "https://welritec-api.example/api/Leaves";
                var posts = await _genericRepository.PostAsyncSingle<Leave>(leave, uri);
                UserDialogs.Instance.HideLoading();

                // A returned record with Id 0 is treated as a failure, the same as a null answer.
                if (posts != null && posts.Id != 0)
                {
                    UserDialogs.Instance.Alert("Leave applied successfully.", "Alert", "Ok");
                    // After success the app goes to the main screen rather than back, so the form
                    // is left behind.
                    await _navigationservice.NavigateToAsync<MainViewModel>();
                }
                else
                {
                    UserDialogs.Instance.Alert("Oops something went wrong. Please try again.", "Alert", "Ok");
                }
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
            }
        }

        /// <summary>
        /// Gives zero-padded day/month/year text; day 7 of month 11 gives "07/11/" followed by the
        /// four-digit year.
        /// </summary>
        static string DateString(DateTime dt)
        {
            return dt.Day.ToString("00") + '/' + dt.Month.ToString("00") + '/' + dt.Year.ToString();
        }

        public ApplyLeaveViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        /// <summary>
        /// The navigation data is ignored. Only the organisation of the stored user decides which
        /// leave types are loaded.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            var realmDB = Realm.GetInstance();
            var myUser = realmDB.All<UserLogin>().FirstOrDefault();

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    UserDialogs.Instance.ShowLoading("Fetching Leave Types, Please Wait", MaskType.Black);
                    string uri = "https://welritec-api.example/api/LeaveTypes/ByOrganisationId/" + myUser.OrganisationId;
                    // Whatever the repository returns replaces Outcomes as it is.
                    Outcomes = await _genericRepository.GetAsyncList<LeaveType>(uri);
                    UserDialogs.Instance.HideLoading();
                }
                catch (Exception)
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
                }
            }
            else
            {
                // When offline, only an alert is shown, and Outcomes keeps its empty starting
                // collection.
                UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
            }
        }
    }
}
