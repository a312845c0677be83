/*
 * Loads one user's call details for one month and groups them by date for a grouped list.
 * ReportUserId and ReportMonth are the shared state. InitializeAsync sets the user from the first
 * stored UserLogin and loads. The three month commands go through ShowMonthAsync, which changes
 * ReportMonth only when a user is set and then reloads. getData fetches by user, month and year,
 * marks which calls have a location, and swaps in either a new grouped collection or an empty one.
 */
using Acr.UserDialogs;
using JalneTix.Interfaces;
using JalneTix.Models;
using Plugin.Connectivity;
using Realms;
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    /// <summary>
    /// The signed-in user's calls of one month, grouped by date (Key = dd/MM/yyyy, in the server's
    /// date order). The arrows move a month back or forward and the calendar returns to the
    /// current month. EmployeeCallReportsViewModel reuses this for a team member.
    /// </summary>
    public class CallReportsViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        /// <summary>
        /// Whose calls are shown; 0 means nobody is chosen yet and nothing is loaded.
        /// </summary>
        protected int ReportUserId;

        /// <summary>
        /// The first day of the month shown.
        /// </summary>
        protected DateTime ReportMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        /// <summary>
        /// Always replaced as a whole by getData and never edited item by item.
        /// </summary>
        ObservableCollection<Grouping<string, CallDetail>> _SortedItems = new ObservableCollection<Grouping<string, CallDetail>>();
        public ObservableCollection<Grouping<string, CallDetail>> SortedItems
        {
            get { return _SortedItems; }
            set { _SortedItems = value; RaisePropertyChanged(() => SortedItems); }
        }

        bool _MainListIsVisible;
        public bool MainListIsVisible
        {
            get { return _MainListIsVisible; }
            set { _MainListIsVisible = value; RaisePropertyChanged(() => MainListIsVisible); }
        }

        bool _AddTPStackIsVisible;
        public bool AddTPStackIsVisible
        {
            get { return _AddTPStackIsVisible; }
            set { _AddTPStackIsVisible = value; RaisePropertyChanged(() => AddTPStackIsVisible); }
        }

        /// <summary>
        /// ReportMonth is always the first of a month, so AddMonths stays on the first. Going back
        /// from January gives December of the year before.
        /// </summary>
        public ICommand LabelArrowPreviousCommand => new Command(async () => await ShowMonthAsync(ReportMonth.AddMonths(-1)));

        public ICommand LabelCurrentMonthCommand => new Command(async () => await ShowMonthAsync(new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1)));

        public ICommand LabelArrowNextCommand => new Command(async () => await ShowMonthAsync(ReportMonth.AddMonths(1)));

        public CallReportsViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        async Task ShowMonthAsync(DateTime month)
        {
            // Without a user, ReportMonth is left unchanged, so the arrows and the calendar do
            // nothing until a user is set.
            if (ReportUserId == 0)
            {
                return;
            }
            ReportMonth = month;
            await getData();
        }

        public async Task getData()
        {
            // When offline, the previous list and flags stay on screen.
            if (!CrossConnectivity.Current.IsConnected)
            {
                UserDialogs.Instance.Alert("Please try after some time.", "Internet Error", "Ok");
                return;
            }

            // Shown before the try block and hidden in both the success branch and the catch.
            UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Black);
            try
            {
                string uri = "https://welritec-api.example/api/CallDetails/ByUserIdMonth?userId=" + ReportUserId
                    + "&month=" + ReportMonth.Month + "&year=" + ReportMonth.Year;
                var calls = await _genericRepository.GetListAsyncList<CallDetail>(uri);
                UserDialogs.Instance.HideLoading();
                if (calls != null && calls.Count > 0)
                {
                    foreach (var call in calls)
                    {
                        // True only when the call has a location name that is neither null nor
                        // empty.
                        call.IsVisibleLocation = !string.IsNullOrEmpty(call.LocationName);
                    }
                    // GroupBy keeps groups in the order their dates first appear and keeps the
                    // calls in their original order inside each group. Calls dated A, B, A give
                    // group A with two calls, then group B with one.
                    SortedItems = new ObservableCollection<Grouping<string, CallDetail>>(
                        calls.GroupBy(x => x.Date).Select(g => new Grouping<string, CallDetail>(g.Key, g)));
                    MainListIsVisible = true;
                    AddTPStackIsVisible = false;
                }
                else
                {
                    // An empty or null answer clears the old month's calls, so they do not stay on
                    // screen under the new month.
                    SortedItems = new ObservableCollection<Grouping<string, CallDetail>>();
                    MainListIsVisible = false;
                    AddTPStackIsVisible = true;
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // The exception's own message is shown as it is.
                UserDialogs.Instance.Alert(ex.Message, "Alert", "Ok");
            }
        }

        public override async Task InitializeAsync(object data)
        {
            // Sets the base user before the first load. A subclass can set ReportUserId
            // differently, since the field is protected.
            var user = Realm.GetInstance().All<UserLogin>().FirstOrDefault();
            ReportUserId = user.EmployeeId;
            await getData();
        }
    }
}
