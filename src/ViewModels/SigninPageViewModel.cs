/*
 * Drives the sign-in page with two lookups: a company code is exchanged for an organisation, and a
 * mobile number for a user record that is handed on to the OTP page. Both lookups go through the
 * generic repository and show the loading overlay while they wait. An answer with Id or EmployeeId
 * 0 counts as not found. Each success goes through StoreOrganisation, which leaves one
 * organisation in the local Realm and copies its name and image into the bound CompanyName and
 * OrganisationImage. The mobile lookup also reads that stored organisation, and InitializeAsync
 * fills the company fields from it when the page opens.
 */
using System;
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
    /// Sign-in by registered mobile number. The company shown is the stored organisation; the server
    /// answers a registered number with the user and the OTP it sent.
    /// </summary>
    public class SigninPageViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        private string _CompanyName;
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; RaisePropertyChanged(() => CompanyName); }
        }

        private string _OrganisationImage;
        public string OrganisationImage
        {
            get { return _OrganisationImage; }
            set { _OrganisationImage = value; RaisePropertyChanged(() => OrganisationImage); }
        }

        private string _username;
        public string Username
        {
            get { return _username; }
            set { _username = value; RaisePropertyChanged(() => Username); }
        }

        public ICommand BtnClickedChangeCompany => new Command(ChangeCompanyAsync);

        public ICommand SubmitCommand => new Command(OnSubmitAsync);

        public SigninPageViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        public async void ChangeCompanyAsync()
        {
            var pResult = await UserDialogs.Instance.PromptAsync(new PromptConfig
            {
                Title = "Change Company",
                Placeholder = "Enter Company Code",
                OkText = "Ok",
                CancelText = "Cancel",
                InputType = InputType.Default
            });
            // A cancelled prompt or a blank code ends here, with no server call and the stored
            // organisation unchanged.
            if (!pResult.Ok || string.IsNullOrWhiteSpace(pResult.Text))
                return;
            try
            {
                UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Clear);
                // The code is trimmed and escaped, so spaces or an ampersand in it cannot break
                // the query string.
                var organisation = await _genericRepository.GetAsync<Organisation>("https://welritec-api.example/api/Organisation/ByCode?code=" + Uri.EscapeDataString(pResult.Text.Trim()));
                UserDialogs.Instance.HideLoading();
                // Id 0 is the not-found answer. The alert then returns before StoreOrganisation,
                // so the previously stored company stays.
                if (organisation.Id == 0)
                {
                    UserDialogs.Instance.Alert("Invalid company code. Please try again.", "Alert", "Ok");
                    return;
                }
                StoreOrganisation(organisation);
            }
            catch (Exception)
            {
                // Any exception from the lookup lands here, so the loading overlay is hidden again
                // before the connection alert is shown.
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
            }
        }

        public async void OnSubmitAsync()
        {
            if (string.IsNullOrWhiteSpace(Username))
            {
                UserDialogs.Instance.Alert("Please enter your registered mobile number.", "Alert", "Ok");
                return;
            }
            // Checked before the overlay is shown, so an offline tap only alerts and never leaves
            // the overlay up.
            if (!CrossConnectivity.Current.IsConnected)
            {
                UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
                return;
            }
            try
            {
                UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Clear);
                // A stored organisation narrows the lookup. For Id 7 the address ends in
                // ...&organisationId=7, and with nothing stored the parameter is left out
                // entirely.
                var organisation = Realm.GetInstance().All<Organisation>().FirstOrDefault();
                var user = await _genericRepository.GetAsync<UserLogin>("https://welritec-api.example/api/UserLogins/ByMobile?mobile=" + Uri.EscapeDataString(Username.Trim())
                    + (organisation == null ? "" : "&organisationId=" + organisation.Id));
                UserDialogs.Instance.HideLoading();
                // EmployeeId 0 is the not-registered answer. Nothing is stored and the page stays
                // open.
                if (user.EmployeeId == 0)
                {
                    UserDialogs.Instance.Alert("This mobile number is not registered.", "Alert", "Ok");
                    return;
                }
                // The user's own organisation replaces whatever was stored, so a number found
                // under another organisation switches the shown company name. OrganisationImage is
                // then read from this new object, whose initializer sets only Id and Name.
                StoreOrganisation(new Organisation { Id = Convert.ToInt32(user.OrganisationId), Name = user.OrganisationName });
                // The fetched UserLogin is passed as the navigation data for the OTP page.
                await _navigationservice.NavigateToAsync<ConfirmOTPViewModel>(user);
            }
            catch (Exception)
            {
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
            }
        }

        /// <summary>
        /// Keeps one organisation: the new one replaces any stored before.
        /// </summary>
        void StoreOrganisation(Organisation organisation)
        {
            var realmDB = Realm.GetInstance();
            realmDB.Write(() =>
            {
                // ToList copies the results before any removal, so the loop does not walk a query
                // whose contents it is changing.
                foreach (var old in realmDB.All<Organisation>().ToList())
                    realmDB.Remove(old);
                // The removals and the add share one write transaction, so the delete-then-insert
                // is applied as a single change.
                realmDB.Add(organisation);
            });
            // The bound fields follow the newly stored organisation, so the page shows the new
            // company without reloading.
            CompanyName = organisation.Name;
            OrganisationImage = organisation.Image;
        }

        public override Task InitializeAsync(object data)
        {
            // With no organisation stored, both fields become null and the page shows no company.
            var organisation = Realm.GetInstance().All<Organisation>().FirstOrDefault();
            CompanyName = organisation?.Name;
            OrganisationImage = organisation?.Image;
            return base.InitializeAsync(data);
        }
    }
}
