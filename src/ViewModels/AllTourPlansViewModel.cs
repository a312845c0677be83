/*
 * Shows tour plans one month at a time. InitializeAsync fixes PlansUserId from the first stored
 * UserLogin and calls getData, and each month command moves SelectedMonth and then calls getData
 * again. getData fetches the month from the server, sets each plan's status text, colours and
 * delete button, groups the plans by date, and switches between the list and the empty panel.
 * Deleting asks for confirmation, sends a DELETE, and reloads only when the server replies with
 * the exact text Deleted. Both getData and delete check connectivity first, and each hides its
 * loading overlay on success and on failure.
 */
using System;
using System.Collections.ObjectModel;
using System.Globalization;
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
    /// The signed-in user's tour plans of one month, grouped by date. The month starts as the
    /// current one and moves with the arrows; a plan not yet verified can be deleted.
    /// </summary>
    public class AllTourPlansViewModel : ViewModelBase
    {
        /// <summary>
        /// Neither reference changes after construction.
        /// </summary>
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        /// <summary>
        /// Whose plans are shown: the signed-in user here, a team member in EditTourPlansViewModel.
        /// </summary>
        protected int PlansUserId;

        /// <summary>
        /// The first day of the month shown.
        /// </summary>
        DateTime SelectedMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);

        ObservableCollection<Grouping<string, TourPlan>> _SortedItems = new ObservableCollection<Grouping<string, TourPlan>>();
        public ObservableCollection<Grouping<string, TourPlan>> SortedItems
        {
            get { return _SortedItems; }
            set
            {
                _SortedItems = value;
                RaisePropertyChanged(() => SortedItems);
            }
        }

        /// <summary>
        /// Both panel flags start false, so neither panel shows until a load succeeds.
        /// </summary>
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

        public AllTourPlansViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        #region Commands
        /// <summary>
        /// AddMonths keeps day 1, so stepping back from January wraps to December of the previous
        /// year.
        /// </summary>
        public ICommand LabelArrowPreviousCommand => new Command(async () =>
        {
            SelectedMonth = SelectedMonth.AddMonths(-1);
            await getData();
        });

        /// <summary>
        /// Jumps back to the current month whatever month is shown, then reloads.
        /// </summary>
        public ICommand LabelCurrentMonthCommand => new Command(async () =>
        {
            SelectedMonth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
            await getData();
        });

        public ICommand LabelArrowNextCommand => new Command(async () =>
        {
            SelectedMonth = SelectedMonth.AddMonths(1);
            await getData();
        });

        /// <summary>
        /// Virtual, so a derived view model can change what the add button opens.
        /// </summary>
        public virtual ICommand ItemAddCommand => new Command(async () =>
        {
            await _navigationservice.NavigateToAsync<CreateTourPlanViewModel>();
        });

        /// <summary>
        /// The tapped plan arrives as the command parameter.
        /// </summary>
        public ICommand ListTappedCommand => new Command<TourPlan>(ListTapped);

        /// <summary>
        /// A verified plan opens the call recorded for it; a pending one is recorded from the home
        /// screen on its day, so tapping it here does nothing.
        /// </summary>
        public async void ListTapped(TourPlan obj)
        {
            if (obj != null && obj.IsVerified)
            {
                await _navigationservice.NavigateToAsync<ShowVisitsDetailsViewModel>(obj);
            }
        }

        public ICommand OnDeleteClickedCommand => new Command<TourPlan>(OnDeleteClicked);

        /// <summary>
        /// Asks first, then deletes the plan on the server and reloads the month. Verified plans
        /// keep their record of the visit, so they are never deleted.
        /// </summary>
        public async void OnDeleteClicked(TourPlan obj)
        {
            // The same rule that hides the delete button in getData is enforced here, so a
            // verified plan passed in by any route is ignored.
            if (obj == null || obj.IsVerified)
                return;

            // When offline, the user is told so without being asked to confirm.
            if (CrossConnectivity.Current.IsConnected)
            {
                bool answer = await UserDialogs.Instance.ConfirmAsync("Do you want to delete the tour plan of " + obj.ClientName + " on " + obj.Date + "?", "Delete Tour Plan", "Yes", "No");
                if (answer)
                {
                    try
                    {
                        UserDialogs.Instance.ShowLoading("Deleting Tour Plan, Please Wait", MaskType.Black);
                        string url = "https://welritec-api.example/api/TourPlan/" + obj.Id;
                        string response = await _genericRepository.DeleteAsync(url);
                        // The overlay is hidden before any result alert, so the alert is not
                        // covered.
                        UserDialogs.Instance.HideLoading();
                        // The comparison is exact and ordinal. Any other body counts as failure,
                        // including a JSON-quoted "Deleted" with its quotes.
                        if (response == "Deleted")
                        {
                            UserDialogs.Instance.Alert("Tour plan deleted successfully.", "Alert", "Ok");
                            // The month is reloaded rather than the plan removed locally, so the
                            // list matches the server.
                            await getData();
                        }
                        else
                        {
                            UserDialogs.Instance.Alert("Opps something went wrong. Please try again.", "Alert", "Ok");
                        }
                    }
                    catch (Exception ex)
                    {
                        // DeleteAsync throws on a non-success status, so a delete the server
                        // refuses ends here and shows the exception message.
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.Alert(ex.Message, "Alert", "Ok");
                    }
                }
            }
            else
            {
                UserDialogs.Instance.Alert("Internet is not available.", "Please try after some time.", "Ok");
            }
        }
        #endregion

        #region Get Data
        /// <summary>
        /// Loads the plans of SelectedMonth and groups them by their dd/MM/yyyy date, in the
        /// server's date order.
        /// </summary>
        public async Task getData()
        {
            // PlansUserId is 0 until InitializeAsync sets it, so a month command pressed before
            // that loads nothing.
            if (PlansUserId == 0)
                return;

            if (CrossConnectivity.Current.IsConnected)
            {
                // The invariant culture keeps the month name in English whatever the device
                // language, as the full month name followed by the four-digit year.
                string monthName = SelectedMonth.ToString("MMMM yyyy", CultureInfo.InvariantCulture);
                try
                {
                    UserDialogs.Instance.ShowLoading("Fetching Tour Plans of " + monthName + ", Please Wait", MaskType.Black);
                    // Month is sent as 1 to 12 and year as four digits. For example, user 42 in
                    // the third month gives id=42&month=3 followed by &year= and the year.
                    string url = "https://welritec-api.example/api/TourPlan/ByUserIdMonth?id=" + PlansUserId + "&month=" + SelectedMonth.Month + "&year=" + SelectedMonth.Year;
                    // GetAsync throws on a failed status, and that failure is caught below.
                    var tourPlans = await _genericRepository.GetAsyncList<TourPlan>(url);
                    UserDialogs.Instance.HideLoading();

                    foreach (var plan in tourPlans)
                    {
                        // Status text and colours are set on each plan here rather than in the
                        // view, and both depend only on IsVerified.
                        plan.PendingText = plan.IsVerified == true ? "Completed" : "Pending";
                        plan.PendingBackColor = plan.IsVerified == true ? "#2196F3" : "#FF6060";
                        plan.PendingTextColor = plan.IsVerified == true ? "White" : "white";
                        // Only pending plans show a delete button.
                        plan.IsDeleteVisible = !plan.IsVerified;
                    }

                    // GroupBy collects every plan with the same date into one group, even when the
                    // plans are not adjacent, and keeps both groups and plans in the server's
                    // order. For example, dates A, B, A give group A with two plans, then group B
                    // with one.
                    SortedItems = new ObservableCollection<Grouping<string, TourPlan>>(
                        tourPlans.GroupBy(x => x.Date).Select(g => new Grouping<string, TourPlan>(g.Key, g)));

                    // Exactly one panel shows: the grouped list when any plan exists, the empty
                    // panel otherwise.
                    MainListIsVisible = SortedItems.Count != 0;
                    AddTPStackIsVisible = SortedItems.Count == 0;
                }
                catch (Exception ex)
                {
                    // The overlay is hidden again here, because the failure may come from the
                    // request or from later processing.
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert(ex.Message, "Alert", "Ok");
                }
            }
            else
            {
                // When offline, the plans already shown stay on screen unchanged.
                UserDialogs.Instance.Alert("Internet is not available.", "Please try after some time.", "Ok");
            }
        }

        public override async Task InitializeAsync(object data)
        {
            // A stored UserLogin row is required; with none, reading EmployeeId throws. Setting
            // PlansUserId here is what lets getData and the month commands load anything.
            PlansUserId = Realm.GetInstance().All<UserLogin>().FirstOrDefault().EmployeeId;
            await getData();
        }
        #endregion
    }
}
