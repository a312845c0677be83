/*
 * Loads the signed-in user's calls that have no tour plan and decides which of three parts of the
 * page is shown: CallDetailsList, CallDetailsListB, or the AddTPStackIsVisible part. getData first
 * hides all three parts. It then reads the user from the local Realm, fetches the calls for that
 * user's EmployeeId, and fills one of the two lists according to the user's Pic value. It falls
 * back to the AddTPStackIsVisible part when nothing comes back or the request fails.
 * InitializeAsync runs getData each time it is called, and when offline, getData alerts and
 * navigates back.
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
    /// The user's calls made without a tour plan, newest first. The view has two lists, as home
    /// does: CallDetailsList (client, outcome) for users who record calls on clients, and
    /// CallDetailsListB (date, description) for Pic "1" users, whose calls have no client. Pic "1"
    /// users add calls from home, so the add button is hidden for them.
    /// </summary>
    public class UnscheduleCallViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        /// <summary>
        /// Both lists start as empty collections rather than null, so the bindings have something
        /// to show before any data arrives.
        /// </summary>
        ObservableCollection<CallDetail> _CallDetailsList = new ObservableCollection<CallDetail>();
        public ObservableCollection<CallDetail> CallDetailsList
        {
            get { return _CallDetailsList; }
            set { _CallDetailsList = value; RaisePropertyChanged(() => CallDetailsList); }
        }

        ObservableCollection<CallDetail> _CallDetailsListB = new ObservableCollection<CallDetail>();
        public ObservableCollection<CallDetail> CallDetailsListB
        {
            get { return _CallDetailsListB; }
            set { _CallDetailsListB = value; RaisePropertyChanged(() => CallDetailsListB); }
        }

        bool _MainListIsVisible;
        public bool MainListIsVisible
        {
            get { return _MainListIsVisible; }
            set { _MainListIsVisible = value; RaisePropertyChanged(() => MainListIsVisible); }
        }

        bool _MainListIsVisibleB;
        public bool MainListIsVisibleB
        {
            get { return _MainListIsVisibleB; }
            set { _MainListIsVisibleB = value; RaisePropertyChanged(() => MainListIsVisibleB); }
        }

        bool _AddTPStackIsVisible;
        public bool AddTPStackIsVisible
        {
            get { return _AddTPStackIsVisible; }
            set { _AddTPStackIsVisible = value; RaisePropertyChanged(() => AddTPStackIsVisible); }
        }

        bool _IsUnscheduleCallButtonVisible;
        public bool IsUnscheduleCallButtonVisible
        {
            get { return _IsUnscheduleCallButtonVisible; }
            set { _IsUnscheduleCallButtonVisible = value; RaisePropertyChanged(() => IsUnscheduleCallButtonVisible); }
        }

        public ICommand SubmitButtonCmnd => new Command(SubmitButton);

        public async void SubmitButton()
        {
            await _navigationservice.NavigateToAsync<AddUnscheduleCallViewModel>();
        }

        public UnscheduleCallViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        public async Task getData()
        {
            // All three parts are hidden first, so while loading or after an error none of the
            // previous state stays on screen.
            MainListIsVisible = false;
            MainListIsVisibleB = false;
            AddTPStackIsVisible = false;

            // Alert returns without waiting for the user to dismiss it, so the page navigates back
            // straight after showing the message.
            if (!CrossConnectivity.Current.IsConnected)
            {
                UserDialogs.Instance.Alert("Please try after some time.", "Internet Error", "Ok");
                await _navigationservice.NavigateBackAsync();
                return;
            }

            // A UserLogin must already be stored in Realm; the first one found is taken as the
            // signed-in user.
            var user = Realm.GetInstance().All<UserLogin>().FirstOrDefault();
            // Pic is compared as text, so only the exact string "1" selects the second list and
            // hides the add button.
            bool isPicUser = user.Pic == "1";
            IsUnscheduleCallButtonVisible = !isPicUser;

            // The overlay comes after the connectivity check. Because of that, every path below
            // must call HideLoading, as both the success branch and the catch branch do.
            UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Black);
            try
            {
                string uri = "https://welritec-api.example/api/CallDetails/UnscheduledByUserId?userId=" + user.EmployeeId;
                var calls = await _genericRepository.GetAsyncList<CallDetail>(uri);
                UserDialogs.Instance.HideLoading();
                // A null or empty answer shows the AddTPStackIsVisible part instead of either
                // list.
                if (calls != null && calls.Count > 0)
                {
                    if (isPicUser)
                    {
                        // The fetched collection replaces the list object itself. The setter then
                        // raises the change, so the bound view picks up the new collection.
                        CallDetailsListB = calls;
                        MainListIsVisibleB = true;
                    }
                    else
                    {
                        CallDetailsList = calls;
                        MainListIsVisible = true;
                    }
                }
                else
                {
                    AddTPStackIsVisible = true;
                }
            }
            catch (Exception ex)
            {
                UserDialogs.Instance.HideLoading();
                // On failure the AddTPStackIsVisible part is shown and the alert carries the
                // exception's own message, not the fixed connection text used by the other pages.
                AddTPStackIsVisible = true;
                UserDialogs.Instance.Alert(ex.Message, "Alert", "Ok");
            }
        }

        /// <summary>
        /// Each initialization reloads from the server, and the data argument is ignored.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            await getData();
        }
    }
}
