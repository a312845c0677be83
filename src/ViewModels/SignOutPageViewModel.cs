/*
 * Confirms or cancels signing out. The logout command deletes the whole local Realm database in
 * one write transaction and then opens the sign-in page. Cancel only goes back one page.
 */
using System.Windows.Input;
using JalneTix.Interfaces;
using Realms;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    public class SignOutPageViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        public ICommand SubmitLogoutCommand => new Command(Logout);

        public ICommand SubmitCancelCommand => new Command(Cancel);

        public SignOutPageViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        /// <summary>
        /// Clears every local record, so the next start opens the sign-in page.
        /// </summary>
        public async void Logout()
        {
            var realmDB = Realm.GetInstance();
            // RemoveAll deletes objects of every type, the stored organisation included, so the
            // next mobile-number sign-in sends no organisationId until an organisation is stored
            // again.
            realmDB.Write(() => realmDB.RemoveAll());
            await _navigationservice.NavigateToAsync<SigninPageViewModel>();
        }

        public async void Cancel()
        {
            await _navigationservice.NavigateBackAsync();
        }
    }
}
