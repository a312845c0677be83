using System;
using System.Collections.Generic;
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
    /// Lists the clients of the plan's city to tick: for a TourPlan the signed-in user's clients
    /// stored in Realm, for an EmployeeTourPlan that employee's clients from the server. Submit
    /// turns each ticked client into a TourPlan and hands the batch to SelectJointCallViewModel,
    /// which posts it.
    /// </summary>
    public class SelectClientViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        /// <summary>
        /// "TourPlan" or "EmployeeTourPlan", from the type of the plan this screen was opened with.
        /// </summary>
        string LastPageViewModel;
        TourPlan tourPlan = new TourPlan();
        EmployeeTourPlan EmployeetourPlan = new EmployeeTourPlan();

        /// <summary>
        /// Unmanaged copies of the stored clients, so ticking a switch changes nothing in Realm.
        /// </summary>
        List<Clients> ClientListAll = new List<Clients>();
        List<EmployeeClients> EmployeeClientListAll = new List<EmployeeClients>();

        /// <summary>
        /// The shown rows: Clients or EmployeeClients, both with Name and CheckedIsVisible.
        /// Filtering keeps the same objects, so ticks survive a search.
        /// </summary>
        IEnumerable<object> _ClientList = new List<object>();
        public IEnumerable<object> ClientList
        {
            get { return _ClientList; }
            set
            {
                _ClientList = value;
                RaisePropertyChanged(() => ClientList);
            }
        }

        bool _IsListAndButtonVisible;
        public bool IsListAndButtonVisible
        {
            get { return _IsListAndButtonVisible; }
            set
            {
                _IsListAndButtonVisible = value;
                RaisePropertyChanged(() => IsListAndButtonVisible);
            }
        }

        bool _IsVisibleNoRecordStack;
        public bool IsVisibleNoRecordStack
        {
            get { return _IsVisibleNoRecordStack; }
            set
            {
                _IsVisibleNoRecordStack = value;
                RaisePropertyChanged(() => IsVisibleNoRecordStack);
            }
        }

        string _SearchEntryText;
        public string SearchEntryText
        {
            get { return _SearchEntryText; }
            set
            {
                _SearchEntryText = value;
                RaisePropertyChanged(() => SearchEntryText);
            }
        }

        public SelectClientViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        #region Commands
        public ICommand HomeClickedCmd => new Command(HomeClicked);
        public async void HomeClicked(object obj)
        {
            await _navigationservice.NavigateToAsync<MainViewModel>();
        }

        public ICommand SearchTextChanged => new Command(SearchData);

        /// <summary>
        /// Case-insensitive match on Name; empty text shows every client again.
        /// </summary>
        void SearchData()
        {
            string text = string.IsNullOrEmpty(SearchEntryText) ? "" : SearchEntryText.ToLower();
            if (LastPageViewModel == "EmployeeTourPlan")
            {
                ClientList = EmployeeClientListAll.Where(x => x.Name.ToLower().Contains(text)).ToList();
            }
            else
            {
                ClientList = ClientListAll.Where(x => x.Name.ToLower().Contains(text)).ToList();
            }
        }

        public ICommand ButtonAddClientCommand => new Command(ButtonAddClient);

        /// <summary>
        /// Opens the client form. After saving, it removes its city screen, its first page and this
        /// screen from the back stack and goes back, so the user is on the plan form again and
        /// opening Select Client there lists the new client.
        /// </summary>
        public async void ButtonAddClient(object obj)
        {
            NavigationStack navigationStack = new NavigationStack();
            if (LastPageViewModel == "EmployeeTourPlan")
            {
                // For another employee's client the form takes the owner from Id.
                navigationStack.Id = EmployeetourPlan.UserId;
                navigationStack.ModalName = "SelectEmoloyeeCityViewModel";
            }
            else
            {
                navigationStack.Id = tourPlan.UserId;
                navigationStack.ModalName = "SelectCityViewModel";
            }
            await _navigationservice.NavigateToAsync<AddNewClientViewModel>(navigationStack);
        }

        public ICommand SubmitButtonCommand => new Command(SubmitButton);

        /// <summary>
        /// One TourPlan per ticked client, for the plan's user (the signed-in user or the chosen
        /// employee), city and date, created by the signed-in user. New plans are not verified
        /// until a visit is recorded.
        /// </summary>
        public async void SubmitButton(object obj)
        {
            var user = Realm.GetInstance().All<UserLogin>().FirstOrDefault();
            DateTime tdate = DateTime.Today;
            string TodayDateString = tdate.Day.ToString("00") + "/" + tdate.Month.ToString("00") + "/" + tdate.Year.ToString();

            ObservableCollection<TourPlan> tourPlans = new ObservableCollection<TourPlan>();
            if (LastPageViewModel == "EmployeeTourPlan")
            {
                foreach (var client in EmployeeClientListAll.Where(x => x.CheckedIsVisible))
                {
                    tourPlans.Add(NewTourPlan(EmployeetourPlan.UserId, EmployeetourPlan.CityId, EmployeetourPlan.CityName, EmployeetourPlan.Date,
                        client.Id, client.Name, client.Email, client.Mobile, client.Address, user, TodayDateString));
                }
            }
            else
            {
                foreach (var client in ClientListAll.Where(x => x.CheckedIsVisible))
                {
                    tourPlans.Add(NewTourPlan(user.EmployeeId, tourPlan.CityId, tourPlan.CityName, tourPlan.Date,
                        client.Id, client.Name, client.Email, client.Mobile, client.Address, user, TodayDateString));
                }
            }

            if (tourPlans.Count == 0)
            {
                UserDialogs.Instance.Alert("Please select at least one client.", "Alert", "Ok");
                return;
            }
            await _navigationservice.NavigateToAsync<SelectJointCallViewModel>(tourPlans);
        }

        TourPlan NewTourPlan(int userId, int cityId, string cityName, string date, int clientId, string clientName,
            string clientEmail, long clientMobile, string clientAddress, UserLogin user, string today)
        {
            return new TourPlan
            {
                UserId = userId,
                CityId = cityId,
                CityName = cityName,
                ClientId = clientId,
                Date = date,
                ClientName = clientName,
                ClientEmail = clientEmail,
                ClientMobile = clientMobile == 0 ? "" : clientMobile.ToString(),
                ClientAddress = clientAddress,
                JoinUserId = 0,
                NumberOfCalls = "",
                TimeFrom = "",
                TimeTo = "",
                OrganisationId = Convert.ToInt32(user.OrganisationId),
                IsVerified = false,
                IsApproved = "yes",
                IsVisible = "yes",
                CreatedBy = user.EmployeeId.ToString(),
                CreatedOn = today,
                ModifiedBy = "",
                ModifiedOn = ""
            };
        }
        #endregion

        #region Get Data
        /// <summary>
        /// Loads the clients of the plan's city; a type other than the two plans goes back.
        /// </summary>
        public async Task getData(object data)
        {
            var user = Realm.GetInstance().All<UserLogin>().FirstOrDefault();
            if (data is TourPlan plan)
            {
                LastPageViewModel = "TourPlan";
                tourPlan = plan;
                string userId = user.EmployeeId.ToString();
                ClientListAll = Realm.GetInstance().All<Clients>().ToList()
                    .Where(x => x.CityId == plan.CityId && (x.UserId ?? "").Trim() == userId)
                    .Select(x => CopyOf(x)).ToList();
                ClientList = ClientListAll;
                ShowList(ClientListAll.Count);
            }
            else if (data is EmployeeTourPlan employeePlan)
            {
                LastPageViewModel = "EmployeeTourPlan";
                EmployeetourPlan = employeePlan;
                if (CrossConnectivity.Current.IsConnected)
                {
                    try
                    {
                        UserDialogs.Instance.ShowLoading("Fetching Clients, Please Wait", MaskType.Black);
                        string url = "https://welritec-api.example/api/Client/ByUserId?userId=" + employeePlan.UserId;
                        var clients = await _genericRepository.GetListAsyncList<EmployeeClients>(url);
                        UserDialogs.Instance.HideLoading();
                        EmployeeClientListAll = clients.Where(x => x.CityId == employeePlan.CityId).ToList();
                        ClientList = EmployeeClientListAll;
                        ShowList(EmployeeClientListAll.Count);
                    }
                    catch (Exception ex)
                    {
                        UserDialogs.Instance.HideLoading();
                        UserDialogs.Instance.Alert(ex.Message, "Alert", "Ok");
                    }
                }
                else
                {
                    UserDialogs.Instance.Alert("Please try after some time.", "Internet Error", "Ok");
                    await _navigationservice.NavigateBackAsync();
                }
            }
            else
            {
                await _navigationservice.NavigateBackAsync();
            }
        }

        void ShowList(int count)
        {
            IsListAndButtonVisible = count != 0;
            IsVisibleNoRecordStack = count == 0;
        }

        static Clients CopyOf(Clients c)
        {
            return new Clients
            {
                Id = c.Id,
                OrganisationId = c.OrganisationId,
                Prefix = c.Prefix,
                FName = c.FName,
                LName = c.LName,
                Mobile = c.Mobile,
                Email = c.Email,
                CityId = c.CityId,
                CityName = c.CityName,
                Address = c.Address,
                UserId = c.UserId,
                CheckedIsVisible = false
            };
        }

        public override async Task InitializeAsync(object data)
        {
            await getData(data);
        }
        #endregion
    }
}
