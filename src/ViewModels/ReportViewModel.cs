/*
 * Builds the report menu for the signed-in user and turns a tapped item into navigation. getData,
 * run from InitializeAsync, always lists entries with Ids 1 to 4 and adds Ids 5 and 6 only for a
 * stored user whose level is not "0" and whose Pic is not "1". HomeListCommand maps each Id to one
 * target view model, so the Ids used in the two methods must stay in step.
 */
using JalneTix.Interfaces;
using JalneTix.Models;
using JalneTix.Services;
using Realms;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    public class ReportViewModel : ViewModelBase
    {
        private INavigationService _navigationservice;
        IGenericRepository _genericRepository;
        private List<HomeList> _ReportLists = new List<HomeList>();

        public List<HomeList> ReportLists
        {
            get { return _ReportLists; }
            set
            {
                _ReportLists = value;
                RaisePropertyChanged(() => ReportLists);
            }
        }
        /// <summary>
        /// Each read gives a new typed Command whose parameter is the tapped HomeList.
        /// </summary>
        public ICommand OtherListTappedCommand => new Command<HomeList>(HomeListCommand);

        /// <summary>
        /// Navigation calls are not awaited, so the handler returns before navigation ends; only Id
        /// 4 passes the tapped item on, and an Id outside 1 to 6 does nothing.
        /// </summary>
        public void HomeListCommand(HomeList homeList) //Has to be public because it is for Command Binding
        {
            if (homeList.Id == 1)
                _navigationservice.NavigateToAsync<AllReportViewModel>();
            else if (homeList.Id == 2)
                _navigationservice.NavigateToAsync<ApprovedLeavesViewModel>();
            else if (homeList.Id == 3)
                _navigationservice.NavigateToAsync<CallReportsViewModel>();
            else if (homeList.Id == 4)
                _navigationservice.NavigateToAsync<HolidayViewModel>(homeList);
            else if (homeList.Id == 5)
                _navigationservice.NavigateToAsync<EditTourPlansViewModel>();
            else if (homeList.Id == 6)
                _navigationservice.NavigateToAsync<EmployeeCallReportsViewModel>();
        }
        public ReportViewModel(INavigationService navigationService, IGenericRepository genericRepository)
    : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }
        public async Task getData()
        {

            var realmInstance = Realm.GetInstance();
            // The first stored UserLogin decides which entries appear.
            var user = realmInstance.All<UserLogin>().ToList().FirstOrDefault();

            // A new list on each call keeps repeated initialization from duplicating entries.
            ReportLists = new List<HomeList>();

            ReportLists.Add(new HomeList { Id = 1, Name = "TRAVEL ALLOWANCE" });
            ReportLists.Add(new HomeList { Id = 2, Name = "LEAVE REPORTS" });
            ReportLists.Add(new HomeList { Id = 3, Name = "CALL REPORTS" });
            ReportLists.Add(new HomeList { Id = 4, Name = "HOLIDAYS" });
            // Both conditions must hold, so either a level of "0" or a Pic of "1" hides the two
            // team entries.
            if((user.level!="0") && (user.Pic!="1"))
            {
                ReportLists.Add(new HomeList { Id = 5, Name = "ADD TEAM TOUR PLANS" });
                ReportLists.Add(new HomeList { Id = 6, Name = "VIEW TEAM CALL REPORTS" });
            }
        }
        public override async Task InitializeAsync(object data)
        {
            await getData();
        }
    }
}
