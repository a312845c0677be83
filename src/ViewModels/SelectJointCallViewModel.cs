/*
 * Lets the user choose a joint-call partner for a batch of tour plans handed over by the previous
 * screen, then posts the whole batch to the server. InitializeAsync keeps the incoming
 * ObservableCollection<TourPlan> in tourPlan and loads the logged-in employee's user mappings into
 * JointUserList and JointUserListAll. SearchData filters between those two lists. Tapping a
 * mapping stamps a JoinUserId and an OrganisationId on every plan before posting, while the submit
 * button posts with only OrganisationId set. Both post paths treat the reply "Added" as success
 * and move to MainViewModel; any other reply keeps the user here with an error alert.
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
using Xamarin.Forms;
using Acr.UserDialogs;
using Plugin.Connectivity;
using System.Collections.ObjectModel;
using Realms;
using JalneTix.Services;

namespace JalneTix.ViewModels
{
    public class SelectJointCallViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;
        /// <summary>
        /// Holds the batch received in InitializeAsync. ListTappedAsync and SubmitButtonAsync
        /// change its items in place before sending it.
        /// </summary>
        ObservableCollection<TourPlan> tourPlan = new ObservableCollection<TourPlan>();
        /// <summary>
        /// The list bound to the view, replaced by SearchData on each search.
        /// </summary>
        List<UserMapping> _JointUserList = new List<UserMapping>();
        /// <summary>
        /// Full result of the last successful fetch, used to refilter on each keystroke and to
        /// restore the list when the text is cleared.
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
                RaisePropertyChanged(() => JointUserList);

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
        /// Always filters from JointUserListAll, so typing narrows the result and deleting
        /// characters widens it again. A null or empty text puts the full list back.
        /// </summary>
        void SearchData()
        {
            if (SearchEntryText != null)
            {
                if (SearchEntryText.Length > 0)
                {
                    // Lowers both Cl and the search text, so a search for "SH" matches an entry
                    // whose Cl is "Ashok".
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
        /// The loader is shown before the argument is checked. A tap on anything that is not a
        /// UserMapping, or on a mapping with Id 0, only hides the loader again.
        /// </summary>
        public async void ListTappedAsync(object obj)
        {
            UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Black);
            UserMapping employee = obj as UserMapping;
            var user = Realm.GetInstance().All<UserLogin>().ToList().FirstOrDefault();
            if (employee != null && employee.Id != 0)
            {
                foreach (TourPlan plan in tourPlan)
                {
                    // The join user depends on the logged-in user's level. At level "0" the
                    // mapping's ReportingTo is used; at any other level its UserId is used. For
                    // example, with ReportingTo 12 and UserId 40, a level-"0" user sets 12 on
                    // every plan and other users set 40.
                    if (user.level == "0")
                    {
                        plan.JoinUserId = employee.ReportingTo;
                    }
                    else
                    {
                        plan.JoinUserId = employee.UserId;
                    }
                    // Every plan in the batch gets the same join user and the logged-in user's
                    // organisation.
                    plan.OrganisationId = Convert.ToInt32(user.OrganisationId);
                }

                string setPostMethodUrl = "https://welritec-api.example/api/TourPlan/PostTour";
                // The whole collection goes out in one request. The returned string must equal
                // "Added" exactly, so any other text, including a difference in case, takes the
                // error branch.
                string response = await _genericRepository.PutTourPlanAsync<TourPlan>(tourPlan, setPostMethodUrl);
                UserDialogs.Instance.HideLoading();
                if (response == "Added")
                {
                    UserDialogs.Instance.Alert("Tour Plan has been added successfully.", "Success", "Ok");
                    // On success the app moves forward to MainViewModel instead of going back
                    // through the selection screens.
                    await _navigationservice.NavigateToAsync<MainViewModel>();
                }
                else
                {
                    UserDialogs.Instance.Alert("Opps something went wrong. Please try again.", "Error", "Ok");
                }
            }
            else
            {
                UserDialogs.Instance.HideLoading();
            }
        }
        #endregion ListTapped

        public ICommand ButtonSubmitCommand =>
new Command(SubmitButtonAsync);
        /// <summary>
        /// Posts the same batch without touching JoinUserId, so each plan keeps whatever JoinUserId
        /// it carried when it arrived.
        /// </summary>
        public async void SubmitButtonAsync()
        {
            UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Black);
            // The first stored UserLogin supplies the organisation stamped on every plan below.
            var user = Realm.GetInstance().All<UserLogin>().ToList().FirstOrDefault();
            foreach (TourPlan plan in tourPlan)
            {
                plan.OrganisationId = Convert.ToInt32(user.OrganisationId);
            }
            string setPostMethodUrl = "https://welritec-api.example/api/TourPlan/PostTour";
            string response = await _genericRepository.PutTourPlanAsync<TourPlan>(tourPlan, setPostMethodUrl);
            UserDialogs.Instance.HideLoading();
            if (response == "Added")
            {
                UserDialogs.Instance.Alert("Tour Plan has been added successfully.", "Success", "Ok");
                await _navigationservice.NavigateToAsync<MainViewModel>();
            }
            else
            {
                UserDialogs.Instance.Alert("Opps something went wrong. Please try again.", "Error", "Ok");
            }
        }
        public SelectJointCallViewModel(INavigationService navigationService, IGenericRepository genericRepository)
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
        /// Unlike SelectEmployeeViewModel, a null argument sends the user straight back without
        /// fetching, because there is no batch to attach a partner to.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            if (data != null)
            {
                // The cast keeps a reference to the caller's collection, so the later edits change
                // the same TourPlan objects the previous screen built.
                tourPlan = data as ObservableCollection<TourPlan>;
                var realmDB = Realm.GetInstance();
                var userlogin = realmDB.All<UserLogin>().ToList().FirstOrDefault();
                if (CrossConnectivity.Current.IsConnected)
                {

                    UserDialogs.Instance.ShowLoading("Fetching Joint Users, Please Wait", MaskType.Black);

                    // The query is scoped by the logged-in employee's id and level, the same
                    // inputs SelectEmployeeViewModel uses.
                    string address = "https://welritec-api.example/api/UserMappings?id=" + userlogin.EmployeeId.ToString() + "&level=" + userlogin.level;
                    try
                    {
                        var EmployeeList = await _genericRepository.GetAsyncList<UserMapping>(address);
                        // An empty result only shows the no-record panel and leaves both lists
                        // unchanged.
                        if (EmployeeList.Count != 0)
                        {
                            IsVisibleNoRecordStack = false;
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
                        // Any exception from the fetch hides the loader and alerts. The page stays
                        // open, so the submit button can still post the batch.
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.Alert("Something went wrong, Please check you have an active Internet connection.Then try again.", "Alert", "Ok");
                    }
                }
                else
                {
                    // When offline, the user is alerted and sent back before the list is loaded.
                    UserDialogs.Instance.Alert("Please try after some time.", "Internet Error", "Ok");
                    await _navigationservice.NavigateBackAsync();
                }
            }
            else
            {
                await _navigationservice.NavigateBackAsync();
            }

        }
    }
}
