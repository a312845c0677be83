/*
 * Lets the user pick a client for an unscheduled call from the clients stored in Realm for the
 * city on the form's plan. InitializeAsync checks that a plan with a city arrived and then calls
 * getData, which keeps the plan and fills ClientListAll. SearchData filters that full list into
 * ClientList. ShowList keeps the list and the no-record panel in step with what is shown.
 */
using Acr.UserDialogs;
using JalneTix.Interfaces;
using JalneTix.Models;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    /// <summary>
    /// Lists the locally stored clients of the city already chosen on the unscheduled-call form.
    /// A tap opens the form again with the plan's city and date kept and the client filled in, as
    /// SelectUnscheduleCityViewModel does for the city.
    /// </summary>
    public class SelectUnscheduleClientViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;
        /// <summary>
        /// The plan received from the form; ListTapped copies its date, user, organisation and city
        /// into the new plan.
        /// </summary>
        TourPlan tourPlan = new TourPlan();

        List<Clients> _ClientList = new List<Clients>();
        public List<Clients> ClientList
        {
            get { return _ClientList; }
            set { _ClientList = value; RaisePropertyChanged(() => ClientList); }
        }

        /// <summary>
        /// Every client of the city. Searches always filter from this list, so narrowing a search
        /// and then widening it loses no clients.
        /// </summary>
        List<Clients> _ClientListAll = new List<Clients>();
        public List<Clients> ClientListAll
        {
            get { return _ClientListAll; }
            set { _ClientListAll = value; RaisePropertyChanged(() => ClientListAll); }
        }

        string _SearchEntryText;
        public string SearchEntryText
        {
            get { return _SearchEntryText; }
            set { _SearchEntryText = value; RaisePropertyChanged(() => SearchEntryText); }
        }

        bool _IsVisibleListView;
        public bool IsVisibleListView
        {
            get { return _IsVisibleListView; }
            set { _IsVisibleListView = value; RaisePropertyChanged(() => IsVisibleListView); }
        }

        bool _IsVisibleNoRecordStack;
        public bool IsVisibleNoRecordStack
        {
            get { return _IsVisibleNoRecordStack; }
            set { _IsVisibleNoRecordStack = value; RaisePropertyChanged(() => IsVisibleNoRecordStack); }
        }

        public ICommand SearchTextChanged => new Command(SearchData);

        /// <summary>
        /// Case-insensitive match on the shown name; empty text shows every client of the city.
        /// </summary>
        void SearchData()
        {
            if (string.IsNullOrEmpty(SearchEntryText))
            {
                ShowList(ClientListAll);
            }
            else
            {
                var text = SearchEntryText.ToLower();
                ShowList(ClientListAll.Where(x => x.Name.ToLower().Contains(text)).ToList());
            }
        }

        /// <summary>
        /// Exactly one of the two flags is true, so a search that matches nothing shows the
        /// no-record panel.
        /// </summary>
        void ShowList(List<Clients> clients)
        {
            ClientList = clients;
            IsVisibleListView = clients.Count > 0;
            IsVisibleNoRecordStack = clients.Count == 0;
        }

        public ICommand ListTappedCommand => new Command<Clients>(ListTapped);

        public void ListTapped(Clients obj)
        {
            // A tap with no client does nothing.
            if (obj == null)
            {
                return;
            }
            // A new plan is built instead of editing the received one, and fields not set here,
            // such as Id, keep their defaults. A Mobile of 0 becomes an empty string.
            var filled = new TourPlan
            {
                Date = tourPlan.Date,
                UserId = tourPlan.UserId,
                OrganisationId = tourPlan.OrganisationId,
                CityId = tourPlan.CityId,
                CityName = tourPlan.CityName,
                ClientId = obj.Id,
                ClientName = obj.Name.Trim(),
                ClientMobile = obj.Mobile == 0 ? "" : obj.Mobile.ToString(),
                ClientAddress = obj.Address,
                ClientEmail = obj.Email,
            };
            // Navigation is not awaited, and the form opens again going forward with the filled
            // plan rather than by going back.
            _navigationservice.NavigateToAsync<AddUnscheduleCallViewModel>(filled);
        }

        public ICommand ButtonAddClientCommand => new Command(ButtonAddClient);

        public void ButtonAddClient()
        {
            // Opens the new-client form with no parameter, so it receives neither this city nor
            // the plan.
            _navigationservice.NavigateToAsync<AddOnlyNewClientViewModel>();
        }

        public SelectUnscheduleClientViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        public void getData(TourPlan plan)
        {
            tourPlan = plan;
            var realmDB = Realm.GetInstance();
            // Every stored client is loaded into memory and then filtered by city alone, whatever
            // its UserId.
            var clients = realmDB.All<Clients>().ToList().Where(x => x.CityId == plan.CityId).ToList();
            ClientListAll = clients;
            ShowList(clients);
        }

        /// <summary>
        /// Expects the form's TourPlan; with no city chosen on it (CityId 0) the user is sent back
        /// to choose one first.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            // Any other type of data gives null here and takes the same alert-and-back path.
            var plan = data as TourPlan;
            if (plan == null || plan.CityId == 0)
            {
                UserDialogs.Instance.Alert("Please select city first.", "Alert", "Ok");
                await _navigationservice.NavigateBackAsync();
                return;
            }
            // getData is synchronous, so the Realm read finishes before InitializeAsync returns.
            getData(plan);
        }
    }
}
