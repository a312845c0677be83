using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JalneTix.Interfaces;
using JalneTix.Models;
using Plugin.Connectivity;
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

            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    UserDialogs.Instance.ShowLoading("Fetching Holidays, Please Wait", MaskType.Black);
                    string uri = "https://welritec-api.example/api/Holidays/ByOrganisationId/" + myUser.OrganisationId;
                    var result = await _genericRepository.GetAsyncList<Holidays>(uri);
                    UserDialogs.Instance.HideLoading();

                    HolidayList = result;
                    MainListIsVisible = result.Count != 0;
                    AddTPStackIsVisible = result.Count == 0;
                }
                catch (Exception)
                {
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
                }
            }
            else
            {
                UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
            }
        }

        public override async Task InitializeAsync(object data)
        {
            await getData();
        }
    }
}
