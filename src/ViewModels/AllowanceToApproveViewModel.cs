/*
 * Loads the travel allowance claims of the signed-in manager's team and records an approve or
 * reject decision on one of them. getData reads the first stored UserLogin, fetches claims by that
 * employee id as the reporting manager, and sets the list and empty-state flags. Both commands go
 * through SetStatusAsync, which edits the tapped claim in place, sends it with a PUT, and then
 * calls getData again whether or not the PUT succeeded.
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
    /// The travel allowance claims of the manager's team. Approving or rejecting a pending claim
    /// stores IsApproved "yes" / "no" (an approved claim's whole TotalAllowance as ApprovedAllowance)
    /// with the manager and the date, and sets the shown Status text
    /// to match ("Approved" / "Rejected"), then reloads the list. No page adds or opens a claim, so
    /// the list tap and + stay unbound.
    /// </summary>
    public class AllowanceToApproveViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        /// <summary>
        /// getData replaces the whole collection rather than editing it, so the setter's change
        /// notice is what refreshes the bound list.
        /// </summary>
        ObservableCollection<TravelAllowance> _Items = new ObservableCollection<TravelAllowance>();
        public ObservableCollection<TravelAllowance> Items
        {
            get { return _Items; }
            set
            {
                _Items = value;
                RaisePropertyChanged(() => Items);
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
        /// Each read of the property builds a new Command, and the command parameter is the tapped
        /// claim.
        /// </summary>
        public ICommand OnApproveClickedCommand => new Command<TravelAllowance>(async (item) => await SetStatusAsync(item, "yes"));

        public ICommand OnCancelClickedCommand => new Command<TravelAllowance>(async (item) => await SetStatusAsync(item, "no"));

        /// <summary>
        /// A null item or a missing connection returns before any field is touched. Past those
        /// checks, the claim is changed locally before the PUT, so after a failed PUT it keeps the
        /// new values until the reload at the end replaces the list.
        /// </summary>
        async Task SetStatusAsync(TravelAllowance item, string isApproved)
        {
            if (item == null)
                return;
            if (!CrossConnectivity.Current.IsConnected)
            {
                UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
                return;
            }

            var realmDB = Realm.GetInstance();
            var myUser = realmDB.All<UserLogin>().FirstOrDefault();
            DateTime dt = DateTime.Today;

            item.IsApproved = isApproved;
            // Approval takes the whole amount. A claim with TotalAllowance 1500 gets
            // ApprovedAllowance 1500 when approved and 0 when rejected; there is no partial
            // approval.
            item.ApprovedAllowance = isApproved == "yes" ? item.TotalAllowance : 0;
            // Assigned after IsApproved so that the status text reflects the decision just made.
            item.Status = item.IsAppRovedText;
            item.ApprovedBy = myUser.EmployeeId.ToString();
            // This is a zero-padded day/month/year text; day 5 of month 3 gives "05/03/" followed
            // by the four-digit year.
            item.ApprovedOn = dt.Day.ToString("00") + '/' + dt.Month.ToString("00") + '/' + dt.Year.ToString();

            try
            {
                UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Clear);
                string uri = "https://welritec-api.example/api/TravelAllowances";
                await _genericRepository.PutAsyncSingle<TravelAllowance>(item, uri);
                UserDialogs.Instance.HideLoading();
            }
            catch (Exception)
            {
                // The loading mask is hidden on both paths, so a failed PUT does not leave the
                // screen blocked.
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("Oops something went wrong. Please try again.", "Alert", "Ok");
            }
            // Runs after both success and failure.
            await getData();
        }

        public AllowanceToApproveViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        public async Task getData()
        {
            var realmDB = Realm.GetInstance();
            var myUser = realmDB.All<UserLogin>().FirstOrDefault();

            // The id sent is the manager's own EmployeeId, so the server returns the claims of the
            // people who report to them.
            string uri = "https://welritec-api.example/api/TravelAllowances/ByReportingTo?id=" + myUser.EmployeeId;
            var result = await LoadListAsync<TravelAllowance>(_genericRepository, "Fetching Travel Allowance, Please Wait", uri);
            // A null result leaves the previous list and flags untouched.
            if (result != null)
            {
                Items = result;
                // Exactly one of the two views is shown: the list for one or more claims, and the
                // empty-state stack for zero.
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
