/*
 * Lets the user pick an employee from the user mappings the server returns for the logged-in user,
 * then passes the choice to whichever screen opened this one. InitializeAsync sets LastViewModel
 * from the runtime type of the navigation argument, or to "No" when the argument is null, and
 * keeps any date that argument carried. It then fetches the list into both JointUserList and
 * JointUserListAll. SearchData narrows JointUserList using JointUserListAll, and ListTappedAsync
 * reads LastViewModel to choose the next view model and what to send it. InitializeAsync therefore
 * has to run before a tap, or the routing finds no matching branch.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using JalneTix.Interfaces;
using JalneTix.Models;
using Newtonsoft.Json;
using Acr.UserDialogs;
using Xamarin.Forms;
using Plugin.Connectivity;
using Plugin.LatestVersion;
using System.Collections.ObjectModel;
using JalneTix.Services;
using Realms;
using Xamarin.Essentials;
using Plugin.Permissions.Abstractions;
using Plugin.Permissions;

namespace JalneTix.ViewModels
{
    public class SelectEmployeeViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;
        /// <summary>
        /// Serves the TourPlan caller. InitializeAsync sets its Date once, and each tap overwrites
        /// UserId and PendingText on this same instance before passing it on.
        /// </summary>
        TourPlan tourPlan = new TourPlan();
        /// <summary>
        /// Holds only the Date carried in by the EmployeeTourPlan caller. ListTappedAsync copies
        /// that date into a new object on each tap instead of passing this one.
        /// </summary>
        EmployeeTourPlan EmployeetourPlan = new EmployeeTourPlan();
        /// <summary>
        /// The list currently bound to the view; SearchData replaces it with filtered lists built
        /// from _JointUserListAll.
        /// </summary>
        List<UserMapping> _JointUserList = new List<UserMapping>();
        /// <summary>
        /// Full result of the last successful fetch, kept so that clearing the search text restores
        /// every entry.
        /// </summary>
        List<UserMapping> _JointUserListAll = new List<UserMapping>();
        List<UserMapping> _JointUserList1 = new List<UserMapping>();
        bool _IsVisibleNoRecordStack;
        string _SearchEntryText;
        ObservableCollection<Models.City> _SearchList = new ObservableCollection<Models.City>();
        public List<UserMapping> JointUserList
        {
            get { return _JointUserList; }
            set
            {
                _JointUserList = value;
                RaisePropertyChanged(() => JointUserList);

            }
        }
        public List<UserMapping> JointUserListAll
        {
            get { return _JointUserListAll; }
            set
            {
                _JointUserListAll = value;
                RaisePropertyChanged(() => JointUserListAll);

            }
        }

        public List<UserMapping> JointUserList1
        {
            get { return _JointUserList1; }
            set
            {
                _JointUserList1 = value;
                RaisePropertyChanged(() => JointUserList1);

            }
        }

        public bool IsVisibleNoRecordStack
        {
            get { return _IsVisibleNoRecordStack; }
            set
            {
                _IsVisibleNoRecordStack = value;
                RaisePropertyChanged(() => IsVisibleNoRecordStack);
            }
        }
        public string SearchEntryText
        {
            get { return _SearchEntryText; }
            set
            {
                _SearchEntryText = value;
                RaisePropertyChanged(() => SearchEntryText);
            }
        }
        public ObservableCollection<Models.City> SearchList
        {
            get { return _SearchList; }
            set
            {
                _SearchList = value;
                RaisePropertyChanged(() => SearchList);
            }
        }
        public ICommand SearchTextChanged =>
new Command(SearchData);
        /// <summary>
        /// Always filters the full list rather than the one on screen, so each keystroke starts
        /// afresh and deleting characters widens the result again. A null or empty search text
        /// restores the full list by assigning the same instance.
        /// </summary>
        void SearchData()
        {
            if (SearchEntryText != null)
            {
                if (SearchEntryText.Length > 0)
                {
                    // The match is a case-insensitive substring test on Cl because both sides are
                    // lowered. For example, the text "AN" is lowered to "an" and keeps an entry
                    // whose Cl is "Anand".
                    JointUserList = JointUserListAll.Where(x => x.Cl.ToLower().Contains(SearchEntryText.ToLower())).ToList();
                }
                else if (SearchEntryText == string.Empty)
                {
                    JointUserList = JointUserListAll;
                }
                else
                    JointUserList = JointUserListAll;
            }
            else
                JointUserList = JointUserListAll;
        }
        #region ListTapped
        public ICommand ListTappedCommand =>
        new Command<object>(ListTappedAsync);

        /// <summary>
        /// Both tour-plan callers go to CreateEmployeeTourPlanViewModel with the chosen UserId and
        /// Cl attached to a plan. "No" sends the mapping itself to EditTourPlansViewModel, and
        /// "CallDetail" sends it to EmployeeCallReportsViewModel. A LastViewModel that matches none
        /// of these four strings causes no navigation.
        /// </summary>
        public async void ListTappedAsync(object obj)
        {
            // The as cast yields null when the command parameter is not a UserMapping.
            UserMapping employee = obj as UserMapping;

            if (LastViewModel == "TourPlan")
            {
                tourPlan.UserId = employee.UserId;
                tourPlan.PendingText = employee.Cl;
                await _navigationservice.NavigateToAsync<CreateEmployeeTourPlanViewModel>(tourPlan);
            }
            else if (LastViewModel == "EmployeeTourPlan")
            {
                // A new object is built on each tap, so the stored EmployeetourPlan keeps only the
                // incoming date.
                EmployeeTourPlan employeePlan = new EmployeeTourPlan();

                employeePlan.Date = EmployeetourPlan.Date;
                employeePlan.UserId = employee.UserId;
                employeePlan.PendingText = employee.Cl;
                await _navigationservice.NavigateToAsync<CreateEmployeeTourPlanViewModel>(employeePlan);
            }
            else if (LastViewModel == "No")
            {
                await _navigationservice.NavigateToAsync<EditTourPlansViewModel>(employee);
            }
            else if (LastViewModel == "CallDetail")
            {
                await _navigationservice.NavigateToAsync<EmployeeCallReportsViewModel>(employee);
            }

        }
        #endregion ListTapped

        public ICommand ButtonSubmitCommand =>
new Command(SubmitButtonAsync);
        public async void SubmitButtonAsync()
        {
            UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Black);
            // Uses the same first-UserLogin lookup as InitializeAsync.
            var realmDB = Realm.GetInstance();
            var userlogin = realmDB.All<UserLogin>().ToList().FirstOrDefault();
        }
        /// <summary>
        /// Names the caller. Only InitializeAsync sets it, and ListTappedAsync reads it.
        /// </summary>
        private string LastViewModel;


        public SelectEmployeeViewModel(INavigationService navigationService, IGenericRepository genericRepository)
                : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
        public async Task getData()
        {
        }
        public async void RefreshDataAsync()
        {
            await getData();
        }
        /// <summary>
        /// The caller is classified by the short type name of data rather than by is or as, so only
        /// those exact class names match. A CallDetail argument sets the tag, but no fields are
        /// copied from it.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            if (data != null)
            {
                var type = data.GetType();
                if (type.Name == "TourPlan")
                {
                    LastViewModel = "TourPlan";
                    TourPlan plan = data as TourPlan;
                    tourPlan.Date = plan.Date;
                }

                if (type.Name == "EmployeeTourPlan")
                {
                    LastViewModel = "EmployeeTourPlan";
                    EmployeeTourPlan employeePlan = data as EmployeeTourPlan;
                    EmployeetourPlan.Date = employeePlan.Date;
                }

                if (type.Name == "CallDetail")
                {
                    LastViewModel = "CallDetail";
                }
            }
            else
            {
                // A null argument is treated as the edit-tour-plan flow, which ListTappedAsync
                // routes to EditTourPlansViewModel.
                LastViewModel = "No";
            }
            var realmDB = Realm.GetInstance();
            // The first UserLogin stored in Realm supplies the EmployeeId and level that scope the
            // server query.
            var userlogin = realmDB.All<UserLogin>().ToList().FirstOrDefault();

            // When offline, the page shows an alert and navigates straight back instead of showing
            // an empty list.
            if (CrossConnectivity.Current.IsConnected)
            {
                UserDialogs.Instance.ShowLoading("Fetching Employers, Please Wait", MaskType.Black);
                string address = "https://welritec-api.example/api/UserMappings?id=" + userlogin.EmployeeId.ToString() + "&level=" + userlogin.level;
                try
                {
                    var EmployeeList = await _genericRepository.GetAsyncList<UserMapping>(address);
                    // An empty result shows the no-record panel and leaves both lists unchanged,
                    // so whatever was bound before stays bound. On a first load that is the empty
                    // lists the fields started with.
                    if (EmployeeList.Count != 0)
                    {
                        IsVisibleNoRecordStack = false;
                        // The lists start as two separate copies, so filtering JointUserList does
                        // not alter the stored full list.
                        JointUserList = EmployeeList.ToList();
                        JointUserListAll = EmployeeList.ToList();
                    }
                    else
                    {
                        IsVisibleNoRecordStack = true;
                    }
                    UserDialogs.Instance.HideLoading();
                }
                catch (Exception)
                {
                    // Any exception thrown by the fetch hides the loader and shows a generic
                    // alert. The page stays open with its previous lists.
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert("Something went wrong, Please check you have an active Internet connection.Then try again.", "Alert", "Ok");
                }
            }
            else
            {
                UserDialogs.Instance.Alert("Please try after some time.", "Internet Error", "Ok");
                await _navigationservice.NavigateBackAsync();
            }
        }
    }
}
