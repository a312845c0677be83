/*
 * Backs a form for adding a client and is driven by the parameter passed to InitializeAsync.
 * getData loads specialities from the local Realm database, records the runtime type name of that
 * parameter in LastNavigationPage and, depending on it, prefills the fields or keeps a
 * NavigationStack. The validation commands run field rules and switch IsCityEnabled once first
 * name and mobile both pass. FocusedCity copies the form into a Clients or EmployeeClients object
 * and hands it to the city-selection page. SubmitButtonAsync validates, builds a Clients record,
 * posts it through the repository, stores the returned record in Realm and navigates according to
 * LastPageNavigationStack.ModalName.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Realms;
using Acr.UserDialogs;
using JalneTix.Interfaces;
using JalneTix.Validation;
using Plugin.Connectivity;
using Xamarin.Forms;
using JalneTix.Models;


namespace JalneTix.ViewModels
{
    public class AddNewClientViewModel : ViewModelBase
    {
        /// <summary>
        /// Injected through the constructor; used for every page change and back-stack removal.
        /// </summary>
        INavigationService _navigationservice;
        /// <summary>
        /// Injected through the constructor; SubmitButtonAsync posts the new client through it.
        /// </summary>
        IGenericRepository _genericRepository;
        /// <summary>
        /// Replaced by getData when the parameter is an EmployeeClients; SubmitButtonAsync reads
        /// its UserId when LastNavigationPage is "EmployeeClients".
        /// </summary>
        JalneTix.Models.EmployeeClients MyEmployeeClients = new JalneTix.Models.EmployeeClients();
        /// <summary>
        /// Replaced by getData when the parameter is a NavigationStack; FocusedCity reads its
        /// ModalName to choose the object to send and its Id as the employee client's UserId.
        /// </summary>
        NavigationStack navigationStack = new NavigationStack();
        /// <summary>
        /// Its ModalName is set by getData to "AddingTourPlan" or "AddingEmployeeTourPlan" when the
        /// incoming record carries a Message, and SubmitButtonAsync uses it to decide where to go
        /// after a successful save.
        /// </summary>
        public NavigationStack LastPageNavigationStack
        {
            get { return _LastPageNavigationStack; }
            set
            {
                _LastPageNavigationStack = value;
                RaisePropertyChanged(() => LastPageNavigationStack);
            }
        }
        NavigationStack _LastPageNavigationStack = new NavigationStack();
        int _SpecialitySelectedIndex { get; set; }
        /// <summary>
        /// Position of the selected speciality in specialityList; set by getData through IndexOf,
        /// so it is -1 when the stored speciality id matches no entry.
        /// </summary>
        public int SpecialitySelectedIndex
        {
            get { return _SpecialitySelectedIndex; }
            set
            {
                _SpecialitySelectedIndex = value;
                RaisePropertyChanged(() => SpecialitySelectedIndex);
            }
        }
        /// <summary>
        /// Gets the "required" rule in AddValidations; its Value is copied into the Clients or
        /// EmployeeClients object by FocusedCity and SubmitButtonAsync.
        /// </summary>
        ValidatableObject<string> _FName = new ValidatableObject<string>();
        public ValidatableObject<string> FName
        {
            get { return _FName; }
            set
            {
                _FName = value;
                RaisePropertyChanged(() => FName);
            }
        }
        /// <summary>
        /// No rules are attached to it in AddValidations, and Validate does not check it.
        /// </summary>
        ValidatableObject<string> _LName = new ValidatableObject<string>();
        public ValidatableObject<string> LName
        {
            get { return _LName; }
            set
            {
                _LName = value;
                RaisePropertyChanged(() => LName);
            }
        }
        /// <summary>
        /// Carries the "required" rule and is prefilled from CityName in getData; Validate checks
        /// it before submitting.
        /// </summary>
        ValidatableObject<string> _City = new ValidatableObject<string>();
        public ValidatableObject<string> City
        {
            get { return _City; }
            set
            {
                _City = value;
                RaisePropertyChanged(() => City);
            }
        }
        ValidatableObject<string> _Email = new ValidatableObject<string>();
        public ValidatableObject<string> Email
        {
            get { return _Email; }
            set
            {
                _Email = value;
                RaisePropertyChanged(() => Email);
            }
        }
        /// <summary>
        /// Carries two rules, "required" and the mobile-digit rule; its text is later turned into a
        /// number with Convert.ToInt64, which throws FormatException on text that is not a whole
        /// number.
        /// </summary>
        ValidatableObject<string> _Mobile = new ValidatableObject<string>();
        public ValidatableObject<string> Mobile
        {
            get { return _Mobile; }
            set
            {
                _Mobile = value;
                RaisePropertyChanged(() => Mobile);
            }
        }
        string _Qualification;
        public string Qualification
        {
            get { return _Qualification; }
            set
            {
                _Qualification = value;
                RaisePropertyChanged(() => Qualification);
            }
        }
        string _Address;
        public string Address
        {
            get { return _Address; }
            set
            {
                _Address = value;
                RaisePropertyChanged(() => Address);
            }
        }
        string _LandlineNo;
        public string LandlineNo
        {
            get { return _LandlineNo; }
            set
            {
                _LandlineNo = value;
                RaisePropertyChanged(() => LandlineNo);
            }
        }
        /// <summary>
        /// Held as text and turned into an int only at submit; Convert.ToInt32 gives 0 for a null
        /// string, so an unset city goes out as 0.
        /// </summary>
        string _CityId;
        public string CityId
        {
            get { return _CityId; }
            set
            {
                _CityId = value;
                RaisePropertyChanged(() => CityId);
            }
        }
        List<NameSalutation> _nameSalutations = new List<NameSalutation>();

        /// <summary>
        /// AddValidations runs here, so every ValidatableObject has its rules before any Validate
        /// call; the rules are attached once per view-model instance.
        /// </summary>
        public AddNewClientViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
            AddValidations();
        }


        /// <summary>
        /// Starts false, is reset to false by getData, and is set by the validators once first name
        /// and mobile pass their rules.
        /// </summary>
        bool _IsCityEnabled = false;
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
        /// One instance is reused: FocusedCity fills it before going to city selection, and
        /// SubmitButtonAsync fills it again and posts it.
        /// </summary>
        Clients _AddClient = new Clients();
        public Clients AddClient
        {
            get { return _AddClient; }
            set
            {
                _AddClient = value;
                RaisePropertyChanged(() => AddClient);
            }
        }
        /// <summary>
        /// Filled only by FocusedCity when the NavigationStack's ModalName is
        /// "SelectEmoloyeeCityViewModel".
        /// </summary>
        EmployeeClients _AddEmployeeClient = new EmployeeClients();
        public EmployeeClients AddEmployeeClient
        {
            get { return _AddEmployeeClient; }
            set
            {
                _AddEmployeeClient = value;
                RaisePropertyChanged(() => AddEmployeeClient);
            }
        }
        /// <summary>
        /// Holds the simple type name of the InitializeAsync parameter ("Clients",
        /// "NavigationStack" or "EmployeeClients"); it stays null when the parameter is null or of
        /// another type.
        /// </summary>
        string LastNavigationPage;
        List<Speciality> _specialityList = new List<Speciality>();
        public List<Speciality> specialityList
        {
            get { return _specialityList; }
            set
            {
                _specialityList = value;
                RaisePropertyChanged(() => specialityList);
            }
        }


        /// <summary>
        /// Starts as a new Speciality rather than null, but getData can set it to null when no
        /// speciality matches the stored id; SubmitButtonAsync then shows "Please Select
        /// Speciality."
        /// </summary>
        Speciality _SelectedSpeciality = new Speciality();
        public Speciality SelectedSpeciality
        {
            get => _SelectedSpeciality;
            set
            {
                _SelectedSpeciality = value;
                RaisePropertyChanged(() => SelectedSpeciality);
            }
        }

        /// <summary>
        /// A new Command is built on every get; each one just runs FocusedCity.
        /// </summary>
        public ICommand CityFocusedCommand
        {
            get { return new Command(() => { FocusedCity(); }); }
        }

        /// <summary>
        /// Reads the logged-in user from Realm and expects at least one UserLogin row, since
        /// FirstOrDefault() is dereferenced. After validation, it fills the object that matches how
        /// the page was opened and passes it to SelectCityViewModel.
        /// </summary>
        public void FocusedCity()
        {
            var user = Realm.GetInstance().All<UserLogin>().ToList();
            // Both checks run, and ValidateMobile can also switch IsCityEnabled back to false when
            // either field fails.
            if (ValidateUserFName() && ValidateMobile())
            {
                if (LastNavigationPage == "Clients")
                {
                    AddClient.Email = Email.Value;
                    AddClient.FName = FName.Value;
                    AddClient.LName = LName.Value;
                    AddClient.Mobile = Convert.ToInt64(Mobile.Value);
                    // The prefix is fixed; it does not come from any field.
                    AddClient.Prefix = "Dr.";
                    // Stores the speciality id as text, or an empty string when nothing is
                    // selected.
                    AddClient.Speciality = SelectedSpeciality != null ? SelectedSpeciality.Id.ToString() : "";
                    AddClient.Qualification = Qualification;
                    AddClient.Address = Address;
                    AddClient.LandNumber = LandlineNo;
                    AddClient.IsVerified = true;
                    AddClient.IsVisible = "yes";
                    AddClient.IsApproved = "yes";
                    // The client is assigned to the logged-in employee.
                    AddClient.UserId = user.FirstOrDefault().EmployeeId.ToString();
                    AddClient.OrganisationId = Convert.ToInt32(user.FirstOrDefault().OrganisationId);
                    _navigationservice.NavigateToAsync<SelectCityViewModel>(AddClient);
                }

                else if (LastNavigationPage == "NavigationStack")
                {
                    // The same city page is opened in both branches; ModalName only decides
                    // whether a Clients or an EmployeeClients object is sent to it.
                    if (navigationStack.ModalName == "SelectCityViewModel")
                    {
                        AddClient.Email = Email.Value;
                        AddClient.FName = FName.Value;
                        AddClient.LName = LName.Value;
                        AddClient.Mobile = Convert.ToInt64(Mobile.Value);
                        AddClient.Prefix = "Dr.";
                        AddClient.Speciality = SelectedSpeciality != null ? SelectedSpeciality.Id.ToString() : "";
                        AddClient.Qualification = Qualification;
                        AddClient.Address = Address;
                        AddClient.LandNumber = LandlineNo;
                        AddClient.IsVerified = true;
                        AddClient.IsVisible = "yes";
                        AddClient.IsApproved = "yes";
                        AddClient.UserId = user.FirstOrDefault().EmployeeId.ToString();
                        AddClient.OrganisationId = Convert.ToInt32(user.FirstOrDefault().OrganisationId);
                        _navigationservice.NavigateToAsync<SelectCityViewModel>(AddClient);
                    }
                    else if (navigationStack.ModalName == "SelectEmoloyeeCityViewModel")
                    {
                        AddEmployeeClient.Email = Email.Value;
                        AddEmployeeClient.FName = FName.Value;
                        AddEmployeeClient.LName = LName.Value;
                        AddEmployeeClient.Mobile = Convert.ToInt64(Mobile.Value);
                        AddEmployeeClient.Prefix = "Dr.";
                        AddEmployeeClient.Speciality = SelectedSpeciality != null ? SelectedSpeciality.Id.ToString() : "";
                        AddEmployeeClient.Qualification = Qualification;
                        AddEmployeeClient.Address = Address;
                        AddEmployeeClient.LandNumber = LandlineNo;
                        AddEmployeeClient.IsVerified = true;
                        AddEmployeeClient.IsVisible = "yes";
                        AddEmployeeClient.IsApproved = "yes";
                        // Here the owner is the Id carried by the navigation stack rather than the
                        // logged-in employee.
                        AddEmployeeClient.UserId = navigationStack.Id.ToString();
                        AddEmployeeClient.OrganisationId = Convert.ToInt32(user.FirstOrDefault().OrganisationId);

                        _navigationservice.NavigateToAsync<SelectCityViewModel>(AddEmployeeClient);
                    }


                }




            }
        }
        #region Validation Commands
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
        #region Validations

        /// <summary>
        /// Validates first name and mobile, and turns IsCityEnabled on only when both pass; it
        /// never turns it off. It then returns the first-name result by running the rules again.
        /// For example, a filled first name with an empty mobile leaves IsCityEnabled unchanged and
        /// returns true.
        /// </summary>
        bool ValidateUserFName()
        {
            if (_FName.Validate() && _Mobile.Validate())
            {
                IsCityEnabled = true;
            }
            return _FName.Validate();
        }

        /// <summary>
        /// Uses the same enable-city check as the first-name validator, but returns only the
        /// last-name result.
        /// </summary>
        bool ValidateUserLName()
        {
            if (_FName.Validate() && _Mobile.Validate())
            {
                IsCityEnabled = true;
            }
            return _LName.Validate();
        }
        /// <summary>
        /// Used only by Validate; it does not touch IsCityEnabled.
        /// </summary>
        bool ValidateCity()
        {
            return _City.Validate();
        }
        /// <summary>
        /// Email has no rules attached and Validate does not check it, so this only affects the
        /// enable-city flag and the field's own state.
        /// </summary>
        bool ValidateEmail()
        {
            if (_FName.Validate() && _Mobile.Validate())
            {
                IsCityEnabled = true;
            }
            return _Email.Validate();
        }

        /// <summary>
        /// The only validator that sets IsCityEnabled back to false, so clearing the mobile or
        /// first name and leaving the mobile field disables city selection again.
        /// </summary>
        bool ValidateMobile()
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
        /// All three validators are called into locals before combining, so each field is evaluated
        /// even when an earlier one fails, rather than stopping at the first false.
        /// </summary>
        bool Validate()
        {
            bool isValidUserName = ValidateUserFName();
            bool isValidCity = ValidateCity();
            bool isValidMobile = ValidateMobile();
            return isValidUserName && isValidMobile && isValidCity;
        }
        void AddValidations()
        {
            // The messages here are the texts attached to each rule; Mobile gets both the
            // non-empty rule and the digit rule, in that order.
            _FName.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "First name is required." });
            _City.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "City is required." });
            _Mobile.Validations.Add(new IsNotNullOrEmptyRule<string> { ValidationMessage = "Mobile is required." });
            _Mobile.Validations.Add(new IsValidMobileDigitRule<string> { ValidationMessage = "Enter valid mobile number" });
        }
        #endregion
        #region Command
        public ICommand HomeClickedCmd
        {
            get
            {
                // The command parameter is passed along but ignored by HomeClicked.
                return new Command<object>((obj) => HomeClicked(obj));
            }
        }
        public async void HomeClicked(object obj)
        {
            await _navigationservice.NavigateToAsync<MainViewModel>();
        }

        public ICommand SubmitButtonCmnd
        {
            // Bound to the submit button; the method group is wrapped in a new Command on every
            // get.
            get { return new Command<object>(SubmitButtonAsync); }
        }
        /// <summary>
        /// Declared async void, so the try/catch below is the only handler for failures during
        /// posting. The connectivity check comes first, and with no connection nothing is validated
        /// or sent.
        /// </summary>
        public async void SubmitButtonAsync(object obj)
        {
            if (CrossConnectivity.Current.IsConnected == true)
            {
                try
                {
                    // When validation fails the method ends here with no dialog.
                    if (Validate())
                    {
                        if (SelectedSpeciality != null)
                        {
                            // The loading overlay is hidden right after the post returns, and
                            // again in the catch block.
                            UserDialogs.Instance.ShowLoading("Adding Client, Please Wait", MaskType.Black);
                            // Endpoint used for the POST request.
                            var url = "https://api.example/api/Client";
                            var realmDB = Realm.GetInstance();
                            var user = realmDB.All<UserLogin>().ToList();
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
                            // Formatted as day/month/four-digit year followed by a 12-hour time
                            // with AM or PM, using the device's local time.
                            AddClient.CreatedOn = DateTime.Now.ToString("dd/MM/yyyy h:mm tt");
                            // Clients → owner is the logged-in employee; EmployeeClients → owner
                            // is the UserId of the record passed in. For any other value, UserId
                            // keeps whatever AddClient already held, for example from a
                            // FocusedCity call.
                            if (LastNavigationPage == "Clients")
                            {
                                AddClient.UserId = user.FirstOrDefault().EmployeeId.ToString();
                            }
                            else if (LastNavigationPage == "EmployeeClients")
                            {
                                AddClient.UserId = MyEmployeeClients.UserId;
                            }
                            // The creator is always the logged-in employee, whoever the owner is.
                            AddClient.CreatedBy = user.FirstOrDefault().EmployeeId.ToString();
                            AddClient.OrganisationId = Convert.ToInt32(user.FirstOrDefault().OrganisationId);
                            // Returns 0 when CityId is null.
                            AddClient.CityId = Convert.ToInt32(CityId);

                            // The returned Clients is treated as the server's record; a non-zero
                            // Id means the client was created.
                            var thisClient = await _genericRepository.PostAsyncSingle<Clients>(AddClient, url);
                            UserDialogs.Instance.HideLoading();
                            if (thisClient.Id != 0)
                            {


                                // Realm changes must happen inside a write transaction. Passing
                                // update: false adds the object instead of overwriting an existing
                                // one.
                                realmDB.Write(() =>
                                {
                                    realmDB.Add(thisClient, update: false);
                                });
                                var _users = realmDB.All<Clients>().ToList();


                                // A ModalName is set only when the form was opened from a tour
                                // plan; without one the user goes home.
                                if (LastPageNavigationStack.ModalName != null)
                                {
                                    if (LastPageNavigationStack.ModalName == "AddingTourPlan")
                                    {
                                        // Three back-stack entries are dropped before
                                        // NavigateBackAsync, so going back skips those pages and
                                        // returns to the page behind them.
                                        await _navigationservice.RemoveLastFromBackStackAsync();
                                        await _navigationservice.RemoveLastFromBackStackAsync();
                                        await _navigationservice.RemoveLastFromBackStackAsync();
                                        UserDialogs.Instance.Alert("Client Created Successfully", "Alert", "Ok");
                                        await _navigationservice.NavigateBackAsync();
                                    }
                                    else if (LastPageNavigationStack.ModalName == "AddingEmployeeTourPlan")
                                    {
                                        // Same back-stack handling as the "AddingTourPlan" branch,
                                        // chosen when the form was opened from an employee client.
                                        await _navigationservice.RemoveLastFromBackStackAsync();
                                        await _navigationservice.RemoveLastFromBackStackAsync();
                                        await _navigationservice.RemoveLastFromBackStackAsync();
                                        UserDialogs.Instance.Alert("Client Created Successfully", "Alert", "Ok");
                                        await _navigationservice.NavigateBackAsync();
                                    }
                                }
                                else
                                {
                                    // Without a ModalName, a successful save returns to the main
                                    // page.
                                    await _navigationservice.NavigateToAsync<MainViewModel>();
                                }
                            }
                            else
                            {
                                if (thisClient.Id == 0)
                                {
                                    // A zero Id from the server is reported to the user as a
                                    // duplicate of the entered name.
                                    UserDialogs.Instance.Alert("Dr. " + this.FName.Value + " " + this.LName.Value + " Already Exist.", "Alert", "Ok");
                                }
                                else
                                {
                                    UserDialogs.Instance.Alert("Opps something went wrong. Please try again.", "Alert", "Ok");
                                }
                            }
                        }
                        else
                        {
                            UserDialogs.Instance.Alert("Please Select Speciality.", "Alert", "Ok");
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Clears the overlay shown before the post so it does not stay on screen after
                    // an exception, then shows the exception message.
                    UserDialogs.Instance.HideLoading();
                    UserDialogs.Instance.Alert(ex.Message, "Alert", "Ok");
                }
            }
            else
            {
                // Shown when CrossConnectivity reports no connection; no data is sent.
                UserDialogs.Instance.Alert("Internet is not available.", "Please try after some time.", "Ok");
            }
        }
        #endregion

        #region Local Storage
        /// <summary>
        /// Called once from InitializeAsync. It resets the city flag, loads specialities, and then
        /// branches on the parameter's simple type name to prefill the form or store navigation
        /// state, wrapped in a loading overlay.
        /// </summary>
        public async Task getData(object data)
        {
            IsCityEnabled = false;
            UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Black);
            var realmDB = Realm.GetInstance();
            var user = realmDB.All<UserLogin>().FirstOrDefault();
            // The speciality list comes only from the local Realm copy; nothing is fetched here.
            var tempSpeciality = realmDB.All<Speciality>().ToList();
            specialityList = tempSpeciality;
            if (data != null)
            {
                Type type = data.GetType();
                // Compares the simple type name, so any type named "Clients" matches, whatever its
                // namespace.
                if (type.Name == "Clients")
                {
                    LastNavigationPage = type.Name;
                    var Lastclients = data as Clients;
                    if (!string.IsNullOrEmpty(Lastclients.Speciality))
                    {
                        // The stored speciality is id text; Convert.ToInt32 throws on text that is
                        // not a number, and no match gives a null stype and index -1.
                        var stype = specialityList.Where(x => x.Id == Convert.ToInt32(Lastclients.Speciality)).FirstOrDefault();
                        SpecialitySelectedIndex = specialityList.IndexOf(stype);
                        SelectedSpeciality = stype;
                    }
                    Email.Value = Lastclients.Email;
                    FName.Value = Lastclients.FName;
                    LName.Value = Lastclients.LName;
                    // Mobile is numeric on the model and is turned back into text for the
                    // validated field.
                    Mobile.Value = Lastclients.Mobile.ToString();
                    Qualification = Lastclients.Qualification;
                    Address = Lastclients.Address;
                    LandlineNo = Lastclients.LandNumber;
                    City.Value = Lastclients.CityName;
                    CityId = Lastclients.CityId.ToString();
                    // A non-empty Message marks this as opened from a tour plan, which changes the
                    // navigation after a successful submit.
                    if (!string.IsNullOrEmpty(Lastclients.Message))
                    {
                        LastPageNavigationStack.Id = 1;
                        LastPageNavigationStack.ModalName = "AddingTourPlan";
                    }
                }
                else if (type.Name == "NavigationStack")
                {
                    LastNavigationPage = type.Name;
                    // Only the stack is kept here; no fields are prefilled, and FocusedCity later
                    // reads its ModalName and Id.
                    navigationStack = data as NavigationStack;
                }
                else if (type.Name == "EmployeeClients")
                {
                    LastNavigationPage = type.Name;
                    var Lastclients = data as EmployeeClients;
                    // Kept so that SubmitButtonAsync can use this record's UserId as the new
                    // client's owner.
                    MyEmployeeClients = Lastclients;
                    if (!string.IsNullOrEmpty(Lastclients.Speciality))
                    {
                        var stype = specialityList.Where(x => x.Id == Convert.ToInt32(Lastclients.Speciality)).FirstOrDefault();
                        SpecialitySelectedIndex = specialityList.IndexOf(stype);
                        SelectedSpeciality = stype;
                    }
                    Email.Value = Lastclients.Email;
                    FName.Value = Lastclients.FName;
                    LName.Value = Lastclients.LName;
                    Mobile.Value = Lastclients.Mobile.ToString();
                    Qualification = Lastclients.Qualification;
                    Address = Lastclients.Address;
                    LandlineNo = Lastclients.LandNumber;
                    City.Value = Lastclients.CityName;
                    CityId = Lastclients.CityId.ToString();
                    // Same tour-plan marker as the Clients branch, but with the employee
                    // ModalName.
                    if (!string.IsNullOrEmpty(Lastclients.Message))
                    {
                        LastPageNavigationStack.Id = 1;
                        LastPageNavigationStack.ModalName = "AddingEmployeeTourPlan";
                    }
                }
            }
            // Reached in every case except an exception, which would leave the overlay shown.
            UserDialogs.Instance.HideLoading();
        }

        public override async Task InitializeAsync(object data)
        {
            // The navigation parameter goes straight to getData, which decides how the form is
            // prepared.
            await getData(data);
        }
        #endregion
    }
}
