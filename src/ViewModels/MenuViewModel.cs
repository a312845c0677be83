/*
 * Drives the side menu by dispatching each tapped HomeList item on its Id to a navigation. Home,
 * Attendance and Logout go through the navigation service. Attendance first asks the server
 * whether the signed-in employee has a record for today. About is pushed directly onto the detail
 * page's stack.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Acr.UserDialogs;
using JalneTix.Interfaces;
using JalneTix.Models;
using JalneTix.Views;
using Realms;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    /// <summary>
    /// The side menu: Home, Attendance with today's record, About and Logout.
    /// </summary>
    public class MenuViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        /// <summary>
        /// The Ids do not follow display order (About is 4, Logout 3). MenuTapped matches on Id, so
        /// reordering this list changes nothing else.
        /// </summary>
        public List<HomeList> MenuItems { get; } = new List<HomeList>
        {
            new HomeList { Id = 1, Name = "Home" },
            new HomeList { Id = 2, Name = "Attendance" },
            new HomeList { Id = 4, Name = "About" },
            new HomeList { Id = 3, Name = "Logout" }
        };

        public ICommand MenuTappedCommand => new Command<HomeList>(MenuTapped);

        public MenuViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        /// <summary>
        /// Attendance opens the punch page with today's record, or with none so that it punches in.
        /// </summary>
        public async void MenuTapped(HomeList item)
        {
            if (item.Id == 1)
            {
                await _navigationservice.NavigateToAsync<MainViewModel>();
            }
            else if (item.Id == 2)
            {
                var myUser = Realm.GetInstance().All<UserLogin>().FirstOrDefault();
                // The employee id comes from the first UserLogin stored in Realm.
                string uri = "https://welritec-api.example/api/Attendance/isSignIn?Userid=" + myUser.EmployeeId;
                List<Attendance> today;
                // If the request fails, an alert is shown and the menu stays where it is, with no
                // navigation.
                try
                {
                    today = await _genericRepository.GetListAsyncList<Attendance>(uri);
                }
                catch (Exception)
                {
                    UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
                    return;
                }
                await _navigationservice.NavigateToAsync<PunchInOutPageViewModel>(today.FirstOrDefault());
            }
            else if (item.Id == 4)
            {
                // AboutView binds its own AboutViewModel, which is no ViewModelBase for the navigation service.
                var master = (MasterDetailPage)Application.Current.MainPage;
                // The cast above needs MainPage to be a MasterDetailPage, otherwise it throws.
                // Closing the drawer first leaves the pushed page in view.
                master.IsPresented = false;
                // The page is pushed onto the detail's own navigation stack, so going back returns
                // to the current detail page.
                await master.Detail.Navigation.PushAsync(new AboutView());
            }
            else if (item.Id == 3)
            {
                await _navigationservice.NavigateToAsync<SignOutPageViewModel>();
            }
        }
    }
}
