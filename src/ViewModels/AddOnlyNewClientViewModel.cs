/*
 * Backs a form for registering a new client. It holds the entered name, mobile, email, speciality
 * and address values as bindable properties, validates them, and posts the assembled Clients
 * record to a web API. AddValidations attaches rules in the constructor, and the per-field
 * validators also switch IsCityEnabled, which gates moving on to city selection. FocusedCity
 * copies the current entries into AddClient and navigates to AddNewCityViewModel with it.
 * InitializeAsync hands any incoming object to GetData, which refills the form from it.
 * SubmitButtonAsync checks connectivity and validation, posts AddClient, and on success stores the
 * returned client in the local Realm database before navigating to MainViewModel.
 */
using JalneTix.Interfaces;
using JalneTix.Models;
using JalneTix.Validation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    public class AddOnlyNewClientViewModel : ViewModelBase
    {

        INavigationService _navigationservice;
        private IGenericRepository _genericRepository;
        Models.EmployeeClients MyEmployeeClients = new Models.EmployeeClients();
        Models.NavigationStack navigationStack = new Models.NavigationStack();
        Models.NavigationStack _LastPageNavigationStack = new Models.NavigationStack();
        public List<NameSalutation> nameSalutations
        {
            get { return _nameSalutations; }
            set
            {
                _nameSalutations = value;
                RaisePropertyChanged(() => nameSalutations);
            }
        }
        public NavigationStack LastPageNavigationStack
        {
            get { return _LastPageNavigationStack; }
            set
            {
                _LastPageNavigationStack = value;
                RaisePropertyChanged(() => LastPageNavigationStack);
            }
        }
        /// <summary>
        /// Backing store for SpecialitySelectedIndex; GetData sets it to the restored speciality's
        /// position in specialityList, or -1 when nothing matches.
        /// </summary>
        int _SpecialitySelectedIndex { get; set; }
        public int SpecialitySelectedIndex
        {
            get
            {
                return _SpecialitySelectedIndex;
            }
            set
            {
                _SpecialitySelectedIndex = value;
                RaisePropertyChanged(() => SpecialitySelectedIndex);
            }
        }
        public ValidatableObject<string> selectedSaluVal
        {
            get { return _selectedSaluVal; }
            set
            {
                _selectedSaluVal = value;
                RaisePropertyChanged(() => selectedSaluVal);
            }
        }
        public ValidatableObject<string> FName
        {
            get { return _FName; }
            set
            {
                _FName = value;
                RaisePropertyChanged(() => FName);
            }
        }

        public ValidatableObject<string> LName
        {
            get { return _LName; }
            set
            {
                _LName = value;
                RaisePropertyChanged(() => LName);
            }
        }

        public ValidatableObject<string> City
        {
            get { return _City; }
            set
            {
                _City = value;
                RaisePropertyChanged(() => City);
            }
        }

        public ValidatableObject<string> Email
        {
            get { return _Email; }
            set
            {
                _Email = value;
                RaisePropertyChanged(() => Email);
            }
        }

        public ValidatableObject<string> Mobile
        {
            get { return _Mobile; }
            set
            {
                _Mobile = value;
                RaisePropertyChanged(() => Mobile);
            }
        }
        public string Qualification
        {
            get { return _Qualification; }
            set
            {
                _Qualification = value;
                RaisePropertyChanged(() => Qualification);
            }
        }
        public string Address
        {
            get { return _Address; }
            set
            {
                _Address = value;
                RaisePropertyChanged(() => Address);
            }
        }
        public string LandlineNo
        {
            get { return _LandlineNo; }
            set
            {
                _LandlineNo = value;
                RaisePropertyChanged(() => LandlineNo);
            }
        }
        public string CityId
        {
            get { return _CityId; }
            set
            {
                _CityId = value;
                RaisePropertyChanged(() => CityId);
            }
        }
        /// <summary>
        /// Enables the city entry. It is turned on whenever first name and mobile both pass
        /// validation, and only ValidateMobile turns it off again.
        /// </summary>
        public bool IsCityEnabled
        {
            get { return _IsCityEnabled; }
            set
            {
                _IsCityEnabled = value;
                RaisePropertyChanged(() => IsCityEnabled);
            }
        }


        /// <summary>
        /// AddValidations attaches its rules to these instances, so the view should bind to these
        /// same objects.
        /// </summary>
        private ValidatableObject<string> _selectedSaluVal = new ValidatableObject<string>();

        private ValidatableObject<string> _FName = new ValidatableObject<string>();
        private ValidatableObject<string> _LName = new ValidatableObject<string>();
        private ValidatableObject<string> _City = new ValidatableObject<string>();
        private ValidatableObject<string> _Email = new ValidatableObject<string>();
        private ValidatableObject<string> _Mobile = new ValidatableObject<string>();
        string _Qualification;
        string _Address;
        string _LandlineNo;
        string _CityId;
        bool _IsCityEnabled;
        string LastNavigationPage;

        private List<NameSalutation> _nameSalutations = new List<NameSalutation>();
        /// <summary>
        /// One Clients object gathers the form values; FocusedCity writes into it before handing it
        /// to the city page, and SubmitButtonAsync fills the same instance again before posting it.
        /// </summary>
        private Clients _AddClient = new Clients();
        private EmployeeClients _AddEmployeeClient = new EmployeeClients();

        public Clients AddClient
        {
            get { return _AddClient; }
            set
            {
                _AddClient = value;
                RaisePropertyChanged(() => AddClient);
            }
        }
        public EmployeeClients AddEmployeeClient
        {
            get { return _AddEmployeeClient; }
            set
            {
                _AddEmployeeClient = value;
                RaisePropertyChanged(() => AddEmployeeClient);
            }
        }

        private List<Speciality> _specialityList = new List<Speciality>();

        public List<Speciality> specialityList
        {
            get { return _specialityList; }
            set
            {
                _specialityList = value;
                
                RaisePropertyChanged(() => specialityList);
            }
        }
        private Speciality _SelectedSpeciality = new Speciality();

        public Speciality SelectedSpeciality
        {
            get { return _SelectedSpeciality; }
            set
            {
                _SelectedSpeciality = value;
                
                RaisePropertyChanged(() => SelectedSpeciality);
            }
        }

        /// <summary>
        /// The getter builds a new Command on each read; the work is in FocusedCity.
        /// </summary>
        public ICommand CityFocusedCommand
        {
            get { return new Command(() => { FocusedCity(); }); }
        }

        /// <summary>
        /// Runs when the city entry gains focus. The checks are joined with &amp;&amp;, so
        /// evaluation stops at the first failure and later fields show no message. Only when first
        /// name, last name and mobile all pass does it copy the entries into AddClient and open the
        /// city page with it.
        /// </summary>
        public void FocusedCity()
        {
            var realmDB = Realms.Realm.GetInstance();
            // The first stored UserLogin supplies the employee and organisation ids below, so a
            // stored login is expected to exist.
            var userLogins = realmDB.All<Models.UserLogin>().ToList();
            if (ValidateUserFName() && ValidateUserLName() && ValidateMobile())
            {
               
                AddClient.Email = Email.Value;
                AddClient.FName = FName.Value;
                AddClient.LName = LName.Value;
                // Convert.ToInt64 throws FormatException on non-numeric text and returns 0 for
                // null.
                AddClient.Mobile = Convert.ToInt64(Mobile.Value);
                // The prefix is fixed to Dr. and is not taken from selectedSaluVal.
                AddClient.Prefix = "Dr.";
                // Here a missing speciality is allowed and stored as an empty string, which
                // GetData's IsNullOrEmpty check skips when restoring.
                AddClient.Speciality = SelectedSpeciality != null ? SelectedSpeciality.Id.ToString() : "";
                AddClient.Qualification = Qualification;
                AddClient.Address = Address;
                AddClient.LandNumber = LandlineNo;
                AddClient.IsVerified = true;

                AddClient.IsVisible = "yes";
                AddClient.IsApproved = "yes";
                AddClient.UserId =  userLogins.FirstOrDefault().EmployeeId.ToString();
                AddClient.OrganisationId = Convert.ToInt32(userLogins.FirstOrDefault().OrganisationId);
                // The returned Task is not awaited, so FocusedCity returns once navigation has
                // started.
                _navigationservice.NavigateToAsync<AddNewCityViewModel>(AddClient);
            }
        }



        #region Public Property
        public ICommand ValidateUserFNameCommand
        {
            get { return new Command(() => { ValidateUserFName(); }); }
        }

        public ICommand ValidateUserLNameCommand
        {
            get { return new Command(() => { ValidateUserLName(); }); }
        }

        public ICommand ValidateCityCommand
        {
            get { return new Command(() => { ValidateCity(); }); }
        }

        public ICommand ValidateMobileCommand
        {
            get { return new Command(() => { ValidateMobile(); }); }
        }


        public ICommand ValidateEmailCommand
        {
            get { return new Command(() => { ValidateEmail(); }); }
        }
        #endregion
        #region Private Methods
        /// <summary>
        /// _FName.Validate() runs twice and _Mobile once. The first pair only decides whether to
        /// enable the city entry, never to disable it, and the returned value reflects the first
        /// name alone.
        /// </summary>
        private bool ValidateUserFName()
        {
            if (_FName.Validate() && _Mobile.Validate())
            {
                IsCityEnabled = true;
            }
            return _FName.Validate();
        }
        /// <summary>
        /// Uses the same first-name-plus-mobile enable check as ValidateUserFName, but returns the
        /// last-name result.
        /// </summary>
        private bool ValidateUserLName()
        {
            if (_FName.Validate() && _Mobile.Validate())
            {
                IsCityEnabled = true;
            }
            return _LName.Validate();
        }

        private bool ValidateCity()
        {
            return _City.Validate();
        }


        /// <summary>
        /// Enables the city entry on the same first-name-plus-mobile condition and returns the
        /// email result.
        /// </summary>
        private bool ValidateEmail()
        {
            if (_FName.Validate() && _Mobile.Validate())
            {
                IsCityEnabled = true;
            }
            return _Email.Validate();
        }

        /// <summary>
        /// The only validator that also clears IsCityEnabled, so a failing first name or mobile
        /// locks the city entry again when the mobile is checked.
        /// </summary>
        private bool ValidateMobile()
        {
            if (_FName.Validate() && _Mobile.Validate())
            {
                IsCityEnabled = true;
            }
            else
            {
                IsCityEnabled = false;
            }
            return _Mobile.Validate();
        }
        /// <summary>
        /// Each check is stored in its own variable before combining, so all three run and every
        /// failing field gets its message, unlike the short-circuit chain in FocusedCity. Last name
        /// and email do not affect this result.
        /// </summary>
        private bool Validate()
        {
            bool isValidUser = ValidateUserFName();
            bool isValidCity = ValidateCity();
            bool isValidMobile = ValidateMobile();

            return isValidUser && isValidMobile && isValidCity;
        }

        /// <summary>
        /// Called once from the constructor. Mobile gets two rules, non-empty first and then the
        /// digit rule; first name, city and mobile are the only fields given rules.
        /// </summary>
        private void AddValidations()
        {
            _FName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "First name is required." });
            _City.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "City is required." });
            _Mobile.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Mobile is required." });
            _Mobile.Validations.Add(new IsValidMobileDigitRule<string> { ValidationMessage = "Enter valid mobile number" });
        }

        #endregion
        /// <summary>
        /// The navigation service goes to the base class and is also kept here for the
        /// NavigateToAsync calls.
        /// </summary>
        public AddOnlyNewClientViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;

            AddValidations();
        }

        public ICommand SubmitButtonCmnd
        {
            get { return new Command(SubmitButtonAsync); }
        }
        /// <summary>
        /// async void, because Command invokes it as a fire-and-forget handler. Exceptions raised
        /// inside the try become an alert, and the catch hides the loading overlay since it may
        /// still be showing.
        /// </summary>
        public async void SubmitButtonAsync(object obj)
        {
            // Checked first; without a connection nothing is validated or sent.
            bool IsConnected = Plugin.Connectivity.CrossConnectivity.Current.IsConnected;
            if (IsConnected)
            {
                try
                {
                    if (Validate())
                    {
                        // SelectedSpeciality starts as a new Speciality, so this branch is skipped
                        // only if the binding sets it to null.
                        if (SelectedSpeciality != null)
                        {
                            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Adding Client, Please Wait", Acr.UserDialogs.MaskType.Black);
                            var uri = "https://welritec-api.example/api/Client";
                            var realmDB = Realms.Realm.GetInstance();
                            var userLogins = realmDB.All<Models.UserLogin>().ToList();
                            AddClient.Email = Email.Value;
                            AddClient.FName = FName.Value;
                            AddClient.LName = LName.Value;
                            AddClient.Mobile = Convert.ToInt64(Mobile.Value);
                            AddClient.Prefix = "Dr.";
                            AddClient.Qualification = Qualification;
                            AddClient.LandNumber = LandlineNo;
                            AddClient.Address = Address;
                            AddClient.Speciality = SelectedSpeciality.Id.ToString();
                            AddClient.IsVerified = true;
                            AddClient.IsVisible = "yes";
                            AddClient.IsApproved = "yes";


                            // Local time formatted as two-digit day, two-digit month and
                            // four-digit year separated by slashes, followed by 12-hour time with
                            // an AM/PM designator, such as 2:07 PM.
                            AddClient.CreatedOn = DateTime.Now.ToString("dd/MM/yyyy h:mm tt");
                            // UserId and CreatedBy both take the first stored login's EmployeeId.
                            AddClient.UserId = userLogins.FirstOrDefault().EmployeeId.ToString();
                            AddClient.CreatedBy = userLogins.FirstOrDefault().EmployeeId.ToString();
                            AddClient.OrganisationId = Convert.ToInt32(userLogins.FirstOrDefault().OrganisationId);
                            // CityId holds the text restored by GetData. Convert.ToInt32 returns 0
                            // when it was never set (null), and throws on non-numeric text, which
                            // the catch turns into an alert.
                            AddClient.CityId = Convert.ToInt32(CityId);
                            // Posts AddClient and gets back the client from the response; the
                            // loading overlay is hidden before the result is examined.
                            var thisClient = await _genericRepository.PostAsyncSingle(AddClient, uri);
                            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                            // A non-zero Id is treated as a created client; an Id of 0 is reported
                            // as an existing doctor with the same first and last name.
                            if (thisClient.Id != 0)
                            {
                                // Realm accepts additions only inside a Write transaction.
                                realmDB.Write(() =>
                                {
                                    realmDB.Add(thisClient);
                                });
                                Acr.UserDialogs.UserDialogs.Instance.Alert("Client Added Successfully.", "Alert", "Ok");
                                // After success the user is taken to MainViewModel; on the
                                // duplicate branch the form stays open for editing.
                                await _navigationservice.NavigateToAsync<MainViewModel>();
                            }
                            else if (thisClient.Id == 0)
                            {
                                Acr.UserDialogs.UserDialogs.Instance.Alert(("Dr. " + FName.Value + " " + LName.Value + " Already Exist."), "Alert", "Ok");
                            }
                            else
                            {
                                Acr.UserDialogs.UserDialogs.Instance.Alert("Opps something went wrong. Please try again.", "Alert", "Ok");
                            }
                        }
                        else
                        {
                            Acr.UserDialogs.UserDialogs.Instance.Alert("Please Select Speciality.", "Alert", "Ok");
                        }
                    }
                }
                catch (Exception ex)
                {
                    Acr.UserDialogs.UserDialogs.Instance.HideLoading();

                    Acr.UserDialogs.UserDialogs.Instance.Alert(ex.Message, "Alert", "Ok");
                }
            }
            else
            {
                Acr.UserDialogs.UserDialogs.Instance.Alert("Internet is not available.", "Please try after some time.", "Ok");
            }
        }

        /// <summary>
        /// Clears IsCityEnabled and loads every stored Speciality into specialityList for the
        /// picker. When data is supplied, it is expected to be a Clients, and each form field is
        /// refilled from it. The city entry stays disabled until a validator enables it again.
        /// </summary>
        public async Task GetData(object data)
        {

            IsCityEnabled = false;
            Acr.UserDialogs.UserDialogs.Instance.ShowLoading("Loading, Please Wait", Acr.UserDialogs.MaskType.Black);
            var realmDB = Realms.Realm.GetInstance();
            var localclient = realmDB.All<Models.UserLogin>().FirstOrDefault();
            var localspeciality = realmDB.All<Speciality>().ToList();
            specialityList = localspeciality;
            if (data != null)
            {
                var Lastclients = data as Clients;
                if (!string.IsNullOrEmpty(Lastclients.Prefix))
                {
                    var Lastsalu = nameSalutations.Where(x => x.Salutation == Lastclients.Prefix).FirstOrDefault();
                }
                if (!string.IsNullOrEmpty(Lastclients.Speciality))
                {
                    // Speciality is stored as a string id and matched against each item's Id. For
                    // example, "3" finds the item with Id 3, and if it is second in the list the
                    // picker index becomes 1. With no match Lastspeciality is null, IndexOf
                    // returns -1 and the picker shows no selection.
                    var Lastspeciality = specialityList.Where(x => x.Id == Convert.ToInt32(Lastclients.Speciality)).FirstOrDefault();
                    SpecialitySelectedIndex = specialityList.IndexOf(Lastspeciality);
                    SelectedSpeciality = Lastspeciality;
                }
                Email.Value = Lastclients.Email;
                FName.Value = Lastclients.FName;
                LName.Value = Lastclients.LName;
                Mobile.Value = Lastclients.Mobile.ToString();
                Qualification = Lastclients.Qualification;
                Address = Lastclients.Address;
                LandlineNo = Lastclients.LandNumber;
                // Restores the city name for display and keeps CityId as text until
                // SubmitButtonAsync converts it.
                City.Value = Lastclients.CityName;
                CityId = Lastclients.CityId.ToString();
            }

            Acr.UserDialogs.UserDialogs.Instance.HideLoading();

        }
        /// <summary>
        /// Receives the navigation parameter and leaves all loading to GetData.
        /// </summary>
        public override async Task InitializeAsync(object data)
        {
            await GetData(data);
        }


    }
}
