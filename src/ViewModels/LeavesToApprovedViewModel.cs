/*
 * Shows the leave requests of the people reporting to the signed-in employee and lets that manager
 * decide on each. The manager's EmployeeId comes from the first UserLogin in Realm and is used
 * both for the query and as ApprovedBy. The approve and reject commands share SetStatusAsync,
 * which edits the tapped Leave, sends it with a PUT and then reloads the list through getData.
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
    /// The leaves of the manager's team. Approving or rejecting a pending row stores the decision
    /// ("Approved" / "Rejected") with the manager and the date, then reloads the list.
    /// </summary>
    public class LeavesToApprovedViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        ObservableCollection<Leave> _LeaveList = new ObservableCollection<Leave>();
        public ObservableCollection<Leave> LeaveList
        {
            get { return _LeaveList; }
            set
            {
                _LeaveList = value;
                RaisePropertyChanged(() => LeaveList);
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

        /// <summary>
        /// The view repeats Leave Reports' "Approve Leave" button; this page is already that list,
        /// so it stays hidden.
        /// </summary>
        public bool IsALVisible
        {
            get { return false; }
        }

        /// <summary>
        /// The command is rebuilt on each read of the property, and the bound row's Leave arrives
        /// as its parameter.
        /// </summary>
        public ICommand OnApproveClickedCommand => new Command<Leave>(async (leave) => await SetStatusAsync(leave, "Approved"));

        public ICommand OnCancelClickedCommand => new Command<Leave>(async (leave) => await SetStatusAsync(leave, "Rejected"));

        async Task SetStatusAsync(Leave leave, string status)
        {
            // A tap with no bound row does nothing.
            if (leave == null)
                return;
            // Offline, the leave is left untouched and the list is not reloaded.
            if (!CrossConnectivity.Current.IsConnected)
            {
                UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
                return;
            }

            var realmDB = Realm.GetInstance();
            var myUser = realmDB.All<UserLogin>().FirstOrDefault();
            DateTime dt = DateTime.Today;

            // The decision is written onto the shown Leave object before the request is sent, so
            // the row carries it until getData replaces the list.
            leave.IsApproved = status;
            leave.ApprovedBy = myUser.EmployeeId.ToString();
            // Built by hand as dd/MM/yyyy: day 5 of month 3 gives "05/03/" followed by the
            // four-digit year.
            leave.ApprovedOn = dt.Day.ToString("00") + '/' + dt.Month.ToString("00") + '/' + dt.Year.ToString();

            // The loading overlay is hidden on both paths, and a failed PUT only shows an alert.
            try
            {
                UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Clear);
                string uri = "https://welritec-api.example/api/Leaves";
                await _genericRepository.PutAsyncSingle<Leave>(leave, uri);
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("Oops something went wrong. Please try again.", "Alert", "Ok");
            }
            // Runs after success and after failure alike, so the list is fetched again from the
            // server either way.
            await getData();
        }

        public LeavesToApprovedViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        public async Task getData()
        {
            var realmDB = Realm.GetInstance();
            var myUser = realmDB.All<UserLogin>().FirstOrDefault();

            // Queries leaves by reporting manager, passing the signed-in employee's id.
            string uri = "https://welritec-api.example/api/Leaves/ByReportingTo?id=" + myUser.EmployeeId;
            var result = await LoadListAsync<Leave>(_genericRepository, "Fetching Leaves, Please Wait", uri);
            // A null result keeps the previous list and flags. Otherwise exactly one of the list
            // and the empty panel is shown.
            if (result != null)
            {
                LeaveList = result;
                MainListIsVisible = result.Count != 0;
                AddTPStackIsVisible = result.Count == 0;
            }
        }

        public override async Task InitializeAsync(object data)
        {
            await getData();
        }
    }
}
