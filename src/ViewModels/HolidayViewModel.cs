/*
 * Fetches the holidays of the signed-in user's organisation and binds them to a list page. The
 * organisation id comes from the first UserLogin stored in Realm. InitializeAsync loads at once
 * and ignores its argument. The two visibility flags switch the page between the list and an
 * empty-state panel.
 */
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using JalneTix.Interfaces;
using JalneTix.Models;
using Realms;

namespace JalneTix.ViewModels
{
    /// <summary>
    /// The organisation's holidays. ReportViewModel passes the tapped menu item, which is not used.
    /// </summary>
    public class HolidayViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        /// <summary>
        /// Starts as an empty collection so the list has something to bind to before the first load
        /// finishes.
        /// </summary>
        ObservableCollection<Holidays> _HolidayList = new ObservableCollection<Holidays>();
        public ObservableCollection<Holidays> HolidayList
        {
            get { return _HolidayList; }
            set
            {
                _HolidayList = value;
                RaisePropertyChanged(() => HolidayList);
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

        public HolidayViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        public async Task getData()
        {
            var realmDB = Realm.GetInstance();
            var myUser = realmDB.All<UserLogin>().FirstOrDefault();

            // The organisation id is appended as the last path segment of the Holidays endpoint.
            string uri = "https://welritec-api.example/api/Holidays/ByOrganisationId/" + myUser.OrganisationId;
            var result = await LoadListAsync<Holidays>(_genericRepository, "Fetching Holidays, Please Wait", uri);
            // A null result leaves the list and both flags as they were, so after a failed first
            // load neither the list nor the empty panel is shown.
            if (result != null)
            {
                HolidayList = result;
                // Exactly one flag is true: 4 holidays show the list, 0 shows the empty panel.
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
