/*
 * Drives the screen where the user types a one-time code split over four boxes. InitializeAsync
 * must run first: it keeps the UserLogin it is given in thisUser, copies that user's OTP for
 * comparison and shows the organisation name read from Realm. Both the fourth-box text-changed
 * command and the confirm button join the four boxes into OTPFinal and compare it with OTP. On a
 * match they store the user in Realm without its password fields, download reference lists into
 * Realm, and navigate to MainViewModel. On a mismatch they show an alert and stay on the screen.
 */
using JalneTix.Interfaces;
using JalneTix.Models;
using Realms;
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Xamarin.Forms;

using Acr.UserDialogs;

using System.Net.Http.Headers;



namespace JalneTix.ViewModels
{
    public class ConfirmOTPViewModel : ViewModelBase
    {
        /// <summary>
        /// Kept for the navigation to MainViewModel after a successful check; the same service is
        /// also handed to the base class.
        /// </summary>
        INavigationService _navigationservice;
        /// <summary>
        /// Performs every list download below; each call takes a full URL and returns a list of the
        /// requested model type.
        /// </summary>
        IGenericRepository _genericRepository;
        public ConfirmOTPViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base (navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        /// <summary>
        /// Replaced in InitializeAsync by the UserLogin passed in. This is the object whose secret
        /// fields are cleared and which is written to Realm once the code matches.
        /// </summary>
        private UserLogin thisUser = new UserLogin();

        #region Setters & Getters
        /// <summary>
        /// Filled from the first stored Organisation during InitializeAsync, for display on the
        /// screen.
        /// </summary>
        private string _CompanyName;
        public string CompanyName
        {
            get { return _CompanyName; }
            set { _CompanyName = value; RaisePropertyChanged(() => CompanyName); }
        }
        private string _username;
        public string Username
        {
            get { return _username; }
            set { _username = value; RaisePropertyChanged(() => Username); }
        }

        private string _password;

        public string Password
        {
            get { return _password; }
            set { _password = value; RaisePropertyChanged(() => Password); }
        }

        /// <summary>
        /// Expected code, copied from the incoming user. Entered digits are compared against it as
        /// an exact, case-sensitive string.
        /// </summary>
        private string _otp;

        public string OTP
        {
            get { return _otp; }
            set { _otp = value; RaisePropertyChanged(() => OTP); }
        }

        /// <summary>
        /// OTP1 to OTP4 each hold one entry box's text. They stay null until the view writes to
        /// them.
        /// </summary>
        private string _otp1;

        public string OTP1
        {
            get { return _otp1; }
            set { _otp1 = value; RaisePropertyChanged(() => OTP1); }
        }

        private string _otp2;

        public string OTP2
        {
            get { return _otp2; }
            set { _otp2 = value; RaisePropertyChanged(() => OTP2); }
        }

        private string _otp3;

        public string OTP3
        {
            get { return _otp3; }
            set { _otp3 = value; RaisePropertyChanged(() => OTP3); }
        }

        private string _otp4;

        public string OTP4
        {
            get { return _otp4; }
            set { _otp4 = value; RaisePropertyChanged(() => OTP4); }
        }

        /// <summary>
        /// Rebuilt from the four trimmed boxes on every check and published through property change
        /// before the comparison.
        /// </summary>
        private string _otpFinal;

        public string OTPFinal
        {
            get { return _otpFinal; }
            set { _otpFinal = value; RaisePropertyChanged(() => OTPFinal); }
        }

        #endregion


        #region OTP Text changed Methods

        /// <summary>
        /// This is an expression-bodied property, so each read builds a new Command instead of
        /// returning a cached one.
        /// </summary>
        public ICommand OTP4TextChanged => new Xamarin.Forms.Command(OTP4ChangedTextAsync);

        /// <summary>
        /// Declared async void so it can serve as a Command callback. All errors are handled
        /// inside, because there is no Task to carry them to a caller.
        /// </summary>
        private async void OTP4ChangedTextAsync(object obj)
        {
            // The HideLoading after the try/catch clears this mask on every path, including the
            // mismatch alert and the error alerts.
            UserDialogs.Instance.ShowLoading("Loading Please Wait", MaskType.Clear);
            try
            {



                // If any box is still null, reading Length throws a NullReferenceException, which
                // the catch below turns into the generic error alert. A box holding only a space
                // passes this test but trims to empty: boxes "1", " ", "3", "4" give OTPFinal
                // "134", which cannot equal a four-character OTP.
                if (OTP4.Length >= 1 && OTP3.Length >= 1 && OTP2.Length >= 1 && OTP1.Length >= 1)
                {
                    // Boxes "1", "2", "3", "4" give "1234". Trim removes only surrounding
                    // whitespace, so a box holding "12" contributes two characters.
                    OTPFinal = OTP1.Trim() + OTP2.Trim() + OTP3.Trim() + OTP4.Trim();

                    var realmDB = Realm.GetInstance();

                    // Plain string equality, so an OTP left null by InitializeAsync never matches
                    // a built code.
                    if (OTP == OTPFinal)
                    {
                        realmDB.Write(() =>
                        {
                            // The password, confirm-password and OTP values are nulled inside the
                            // write transaction, so the stored UserLogin row keeps none of them.
                            thisUser.Password = thisUser.ConfirmPassword = thisUser.OTP = null;
                            realmDB.Add<UserLogin>(thisUser, false);
                        });

                        // Fetch from realm

                        List<UserLogin> Userdetail = realmDB.All<UserLogin>().ToList();
                        string Url;


                        // Uses the first UserLogin row the query returns, which need not be
                        // thisUser if older rows exist. The lists are downloaded only when that
                        // row's Pic is anything other than "1"; otherwise control goes straight to
                        // navigation.
                        if (Userdetail.FirstOrDefault().Pic != "1")
                        {



                            // Each following block uses one pattern: show a step-specific mask,
                            // GET a list keyed by the user's EmployeeId or OrganisationId, add
                            // every item to Realm in a single write transaction, then hide the
                            // mask. An empty list writes nothing. An exception in any step skips
                            // the remaining steps and the navigation.
                            UserDialogs.Instance.ShowLoading("Fetching Clients, Please Wait", MaskType.Clear);
                            Url = "https://welritec-api.example/api/Client/ByUserId?userId=" + Userdetail.FirstOrDefault().EmployeeId.ToString();
                            var Clientresult = await _genericRepository.GetListAsyncList<Clients>(Url);
                            if (Clientresult.Count > 0)
                            {
                                realmDB.Write(() =>
                                {
                                    foreach (var thisClient in Clientresult)
                                    {
                                        realmDB.Add<Clients>(thisClient, false);
                                    }
                                });
                            }
                            UserDialogs.Instance.HideLoading();

                            UserDialogs.Instance.ShowLoading("Fetching Specialities, Please Wait", MaskType.Clear);
                            // Speciality and city lists are keyed by OrganisationId, which is
                            // appended as a path segment rather than as a query parameter.
                            Url = "https://welritec-api.example/api/Specialities/SpecialitiesByOrganisationId/" + Userdetail.FirstOrDefault().OrganisationId;
                            var Specialityresult = await _genericRepository.GetListAsyncList<Speciality>(Url);

                            if (Specialityresult.Count > 0)
                            {
                                realmDB.Write(() =>
                                {
                                    foreach (var thisSpeciality in Specialityresult)
                                    {
                                        realmDB.Add<Speciality>(thisSpeciality, false);
                                    }
                                });
                            }
                            UserDialogs.Instance.HideLoading();

                            UserDialogs.Instance.ShowLoading("Fetching Cities, Please Wait", MaskType.Clear);
                            Url = "https://welritec-api.example/api/Cities/CitiesByOrganisation/" + Userdetail.FirstOrDefault().OrganisationId;
                            var Cityresult = await _genericRepository.GetListAsyncList<City>(Url);
                            if (Cityresult.Count > 0)
                            {
                                realmDB.Write(() =>
                                {
                                    foreach (var thisCity in Cityresult)
                                    {
                                        realmDB.Add<City>(thisCity, false);
                                    }
                                });
                            }
                            UserDialogs.Instance.HideLoading();


                            UserDialogs.Instance.ShowLoading("loading, Please Wait", MaskType.Clear);
                            // Sends both the user's EmployeeId and level as query parameters.
                            Url = "https://welritec-api.example/api/UserMappings?id=" + Userdetail.FirstOrDefault().EmployeeId.ToString() + "&level=" + Userdetail.FirstOrDefault().level;
                            var UMresult = await _genericRepository.GetListAsyncList<UserMapping>(Url);
                            if (UMresult.Count > 0)
                            {
                                realmDB.Write(() =>
                                {
                                    foreach (var thisMapping in UMresult)
                                    {
                                        realmDB.Add<UserMapping>(thisMapping, false);
                                    }
                                });
                            }
                            UserDialogs.Instance.HideLoading();

                            // This attendance step exists only on the text-changed path;
                            // OnSubmitAsync has no matching download.
                            UserDialogs.Instance.ShowLoading("Fetching Punch In/Out info. Please Wait", MaskType.Gradient);
                            Url = "https://welritec-api.example/api/Attendance/isSignIn?Userid=" + Userdetail.FirstOrDefault().EmployeeId.ToString();
                            var attedanceResult = await _genericRepository.GetListAsyncList<Attendance>(Url);
                            if (attedanceResult.Count > 0)
                            {
                                realmDB.Write(() =>
                                {
                                    foreach (var thisAtt in attedanceResult)
                                    {
                                        realmDB.Add<Attendance>(thisAtt, false);
                                    }
                                });
                            }
                            UserDialogs.Instance.HideLoading();
                        }
                        
                        // Reached after any match, whether or not the lists were fetched. The mask
                        // is hidden afterwards by the final HideLoading.
                        await _navigationservice.NavigateToAsync<MainViewModel>();


                    }
                    else
                    {
                        // The boxes are left as typed, so the user can correct one and trigger the
                        // check again.
                        UserDialogs.Instance.Alert("Invalid OTP. Please try again.", "Alert", "OK");
                    }


                }


            }
            catch (Exception ex)
            {
                // The message is compared as exact text. Only the standard English null-reference
                // wording maps to the generic retry alert; every other exception shows its own
                // message.
                if (ex.Message == "Object reference not set to an instance of an object.")
                {
                    UserDialogs.Instance.Alert("An Error occured, please try again after sometime.", "Error", "Ok");
                }
                else
                {
                    UserDialogs.Instance.Alert(ex.Message, "Error", "Ok");
                }
            }
            UserDialogs.Instance.HideLoading();
            
        }

        #endregion

        public ICommand btnConfirmOtpClickedCommand => new Xamarin.Forms.Command(OnSubmitAsync);
        /// <summary>
        /// Runs the same check, save and navigation as OTP4ChangedTextAsync when the confirm button
        /// is pressed, with the same handling of null and whitespace boxes. It downloads four lists
        /// instead of five, leaving out attendance.
        /// </summary>
        public async void OnSubmitAsync(object obj)
        {

            UserDialogs.Instance.ShowLoading("Loading Please Wait", MaskType.Clear);

            try
            {
                if (OTP4.Length >= 1 && OTP3.Length >= 1 && OTP2.Length >= 1 && OTP1.Length >= 1)
                {
                    OTPFinal = OTP1.Trim() + OTP2.Trim() + OTP3.Trim() + OTP4.Trim();

                    var realmDB = Realm.GetInstance();

                    // The same exact comparison as on the text-changed path; a mismatch skips the
                    // save and shows the invalid-code alert.
                    if (OTP == OTPFinal)
                    {
                        realmDB.Write(() =>
                        {
                            thisUser.Password = thisUser.ConfirmPassword = thisUser.OTP = null;
                            realmDB.Add<UserLogin>(thisUser, false);
                        });

                        List<UserLogin> Userdetail = realmDB.All<UserLogin>().ToList();

                        string Url;


                        // The same Pic test as the text-changed path decides whether the downloads
                        // run. If no UserLogin row exists, FirstOrDefault returns null and this
                        // access throws into the catch.
                        if (Userdetail.FirstOrDefault().Pic != "1")
                        {


                            UserDialogs.Instance.ShowLoading("Fetching Clients, Please Wait", MaskType.Clear);
                            Url = "https://welritec-api.example/api/Client/ByUserId?userId=" + Userdetail.FirstOrDefault().EmployeeId.ToString();
                            var Clientresult = await _genericRepository.GetListAsyncList<Clients>(Url);
                            if (Clientresult.Count > 0)
                            {
                                realmDB.Write(() =>
                                {
                                    foreach (var thisClient in Clientresult)
                                    {
                                        realmDB.Add<Clients>(thisClient, false);
                                    }
                                });
                            }
                            UserDialogs.Instance.HideLoading();

                            UserDialogs.Instance.ShowLoading("Fetching Specialities, Please Wait", MaskType.Clear);
                            Url = "https://welritec-api.example/api/Specialities/SpecialitiesByOrganisationId/" + Userdetail.FirstOrDefault().OrganisationId;
                            var Specialityresult = await _genericRepository.GetListAsyncList<Speciality>(Url);

                            if (Specialityresult.Count > 0)
                            {
                                realmDB.Write(() =>
                                {
                                    foreach (var thisSpeciality in Specialityresult)
                                    {
                                        realmDB.Add<Speciality>(thisSpeciality, false);
                                    }
                                });
                            }
                            UserDialogs.Instance.HideLoading();

                            UserDialogs.Instance.ShowLoading("Fetching Cities, Please Wait", MaskType.Clear);
                            Url = "https://welritec-api.example/api/Cities/CitiesByOrganisation/" + Userdetail.FirstOrDefault().OrganisationId;
                            var Cityresult = await _genericRepository.GetListAsyncList<City>(Url);
                            if (Cityresult.Count > 0)
                            {
                                realmDB.Write(() =>
                                {
                                    foreach (var thisCity in Cityresult)
                                    {
                                        realmDB.Add<City>(thisCity, false);
                                    }
                                });
                            }
                            UserDialogs.Instance.HideLoading();


                            UserDialogs.Instance.ShowLoading("Fetching Cities, Please Wait", MaskType.Clear);
                            // Builds the user-mapping URL from EmployeeId and level exactly as the
                            // text-changed path does.
                            Url = "https://welritec-api.example/api/UserMappings?id=" + Userdetail.FirstOrDefault().EmployeeId.ToString() + "&level=" + Userdetail.FirstOrDefault().level;
                            var UMresult = await _genericRepository.GetListAsyncList<UserMapping>(Url);
                            if (UMresult.Count > 0)
                            {
                                realmDB.Write(() =>
                                {
                                    foreach (var thisMapping in UMresult)
                                    {
                                        realmDB.Add<UserMapping>(thisMapping, false);
                                    }
                                });
                            }
                            UserDialogs.Instance.HideLoading();
                        }


                        // Navigation happens only after every attempted download and write has
                        // finished without an exception.
                        await _navigationservice.NavigateToAsync<MainViewModel>();


                    }
                    else
                    {
                        UserDialogs.Instance.Alert("Invalid OTP. Please try again.", "Alert", "OK");
                    }


                }


            }
            catch (Exception ex)
            {

                if (ex.Message == "Object reference not set to an instance of an object.")
                {
                    UserDialogs.Instance.Alert("An Error occured, please try again after sometime.", "Error", "Ok");
                }
                else
                {
                    UserDialogs.Instance.Alert(ex.Message, "Error", "Ok");
                }
            }
            // Clears whatever mask is still shown, whether the check matched, failed or threw.
            UserDialogs.Instance.HideLoading();

        }

        public async Task getData()
        {

        }

        public async void RefreshDataAsync()
        {
            await getData();
        }

        /// <summary>
        /// Must run before either OTP command, since it supplies OTP and thisUser. With null data
        /// it does nothing, which leaves OTP null so no entry can match.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            if (data != null)
            {
                var realmDb = Realm.GetInstance();
                var localOrg = realmDb.All<Organisation>().ToList();
                // Expects at least one Organisation row in Realm. With none, FirstOrDefault
                // returns null and reading Name throws, and this method has no catch.
                CompanyName = localOrg.FirstOrDefault().Name;

                // This local variable shadows the field until it is copied over below. If data is
                // not a UserLogin, the as-cast yields null and reading OTP throws.
                var thisUser = data as UserLogin;
                OTP = thisUser.OTP;
                this.thisUser = thisUser;
                await getData();
            }


        }

    }
}
