/*
 * Shows the signed-in user's own leaves. It links to the leave form and, for managers, to the
 * screen of leaves waiting for approval. getData reads the first stored UserLogin and sets the
 * manager flag from its level and Pic. It then fetches the leaves by that employee id and switches
 * between the list and the empty-state view. InitializeAsync calls getData each time the screen is
 * opened.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using JalneTix.Interfaces;
using JalneTix.Models;
using Realms;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    /// <summary>
    /// The current user's leaves with their status. A manager (level not "0" and Pic not "1", as
    /// in ReportViewModel) also gets the button that opens the team's leaves to approve.
    /// </summary>
    public class ApprovedLeavesViewModel : ViewModelBase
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
        /// Starts false, so the approval button stays hidden until getData has read the user.
        /// </summary>
        bool _IsALVisible = false;
        public bool IsALVisible
        {
            get { return _IsALVisible; }
            set
            {
                _IsALVisible = value;
                RaisePropertyChanged(() => IsALVisible);
            }
        }

        /// <summary>
        /// No data is passed, and ApplyLeaveViewModel ignores its data anyway.
        /// </summary>
        public ICommand ItemAddCommand => new Command(async () => await _navigationservice.NavigateToAsync<ApplyLeaveViewModel>());

        public ICommand ApproveLeaveButtonCmnd => new Command(async () => await _navigationservice.NavigateToAsync<LeavesToApprovedViewModel>());

        public ApprovedLeavesViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        public async Task getData()
        {
            var realmDB = Realm.GetInstance();
            var myUser = realmDB.All<UserLogin>().FirstOrDefault();

            // With level "2" and Pic "0" this is true. Level "0" makes it false whatever Pic is,
            // and Pic "1" makes it false whatever the level is. A null level is not equal to "0",
            // so on its own it does not hide the button.
            IsALVisible = (myUser.level != "0") && (myUser.Pic != "1");

            string uri = "https://welritec-api.example/api/Leaves/ByUserId?userId=" + myUser.EmployeeId;
            var result = await LoadListAsync<Leave>(_genericRepository, "Fetching Leaves, Please Wait", uri);
            // A null result keeps the previous list and flags.
            if (result != null)
            {
                LeaveList = result;
                MainListIsVisible = result.Count != 0;
                // Exactly one of the list and the empty-state stack is visible.
                AddTPStackIsVisible = result.Count == 0;
            }
        }

        public override async Task InitializeAsync(object data)
        {
            await getData();
        }
    }
}
