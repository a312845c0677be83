/*
 * Shows what was recorded on a visit. The client's name, mobile and address come from the received
 * plan. The outcome, description, time, joint user and next-call date come from the call fetched
 * by that plan's Id. InitializeAsync accepts only a TourPlan. getData fills the client fields
 * first and leaves the page if offline. Otherwise it reveals the joint and next-call sections only
 * when the call carries them.
 */
using Acr.UserDialogs;
using JalneTix.Interfaces;
using JalneTix.Models;
using Plugin.Connectivity;
using Realms;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace JalneTix.ViewModels
{
    /// <summary>
    /// Read-only details of the call recorded for a verified tour plan. The client comes from the
    /// plan; the call is fetched by the plan's Id. The joint user's name is looked up in the stored
    /// UserMappings the same way AddVisitsDetailsViewModel chose the JointUserId: by ReportingTo
    /// for a level "0" user, by UserId otherwise.
    /// </summary>
    public class ShowVisitsDetailsViewModel : ViewModelBase
    {
        INavigationService _navigationservice;
        IGenericRepository _genericRepository;

        string _ClientName;
        public string ClientName
        {
            get { return _ClientName; }
            set { _ClientName = value; RaisePropertyChanged(() => ClientName); }
        }

        string _ClientMobile;
        public string ClientMobile
        {
            get { return _ClientMobile; }
            set { _ClientMobile = value; RaisePropertyChanged(() => ClientMobile); }
        }

        string _ClientAddress;
        public string ClientAddress
        {
            get { return _ClientAddress; }
            set { _ClientAddress = value; RaisePropertyChanged(() => ClientAddress); }
        }

        string _Time;
        public string Time
        {
            get { return _Time; }
            set { _Time = value; RaisePropertyChanged(() => Time); }
        }

        string _OutComeName;
        public string OutComeName
        {
            get { return _OutComeName; }
            set { _OutComeName = value; RaisePropertyChanged(() => OutComeName); }
        }

        string _Description;
        public string Description
        {
            get { return _Description; }
            set { _Description = value; RaisePropertyChanged(() => Description); }
        }

        string _JointCallName;
        public string JointCallName
        {
            get { return _JointCallName; }
            set { _JointCallName = value; RaisePropertyChanged(() => JointCallName); }
        }

        bool _IsJointTrue;
        public bool IsJointTrue
        {
            get { return _IsJointTrue; }
            set { _IsJointTrue = value; RaisePropertyChanged(() => IsJointTrue); }
        }

        /// <summary>
        /// The next-call date as the call carries it (dd/MM/yyyy).
        /// </summary>
        string _Date1;
        public string Date1
        {
            get { return _Date1; }
            set { _Date1 = value; RaisePropertyChanged(() => Date1); }
        }

        bool _IsNextCallTrue;
        public bool IsNextCallTrue
        {
            get { return _IsNextCallTrue; }
            set { _IsNextCallTrue = value; RaisePropertyChanged(() => IsNextCallTrue); }
        }

        public ShowVisitsDetailsViewModel(INavigationService navigationService, IGenericRepository genericRepository) : base(navigationService)
        {
            _navigationservice = navigationService;
            _genericRepository = genericRepository;
        }

        public async Task getData(TourPlan tour)
        {
            // The client fields are set before the connectivity check, so they are filled even
            // when the call cannot be fetched.
            ClientName = tour.ClientName;
            ClientMobile = tour.ClientMobile;
            ClientAddress = tour.ClientAddress;
            // Both sections start hidden and are switched on below only once their data is found.
            IsJointTrue = false;
            IsNextCallTrue = false;

            // Offline, an alert is shown and the page is left.
            if (!CrossConnectivity.Current.IsConnected)
            {
                UserDialogs.Instance.Alert("Please try after some time.", "Internet Error", "Ok");
                await _navigationservice.NavigateBackAsync();
                return;
            }

            // The overlay opens before the try so the catch can hide it. On success it is hidden
            // straight after the request, before any lookup.
            UserDialogs.Instance.ShowLoading("Fetching Data, Please Wait", MaskType.Clear);
            try
            {
                string uri = "https://welritec-api.example/api/CallDetails/ByTourPlanId?id=" + tour.Id;
                var call = await _genericRepository.GetAsync<CallDetail>(uri);
                UserDialogs.Instance.HideLoading();
                // A missing call, or one with Id 0, counts as none recorded. Only the client
                // fields stay on screen, and the page stays open.
                if (call == null || call.Id == 0)
                {
                    UserDialogs.Instance.Alert("No Record Found", "Alert", "Ok");
                    return;
                }

                OutComeName = call.Outcome;
                Description = call.Description;
                Time = call.Time;

                // A JointUserId of 0 is treated as no joint user, and the joint section stays
                // hidden.
                if (call.JointUserId != 0)
                {
                    var realmDB = Realm.GetInstance();
                    var user = realmDB.All<UserLogin>().FirstOrDefault();
                    var mappings = realmDB.All<UserMapping>().ToList();
                    // For a level "0" user the joint id is matched against ReportingTo, otherwise
                    // against UserId. With JointUserId 12, that is the first mapping whose
                    // ReportingTo, or whose UserId, is 12.
                    var joint = user != null && user.level == "0"
                        ? mappings.FirstOrDefault(x => x.ReportingTo == call.JointUserId)
                        : mappings.FirstOrDefault(x => x.UserId == call.JointUserId);
                    // With no matching mapping, the joint section stays hidden even though the
                    // call names a joint user.
                    if (joint != null)
                    {
                        JointCallName = joint.Cl;
                        IsJointTrue = true;
                    }
                }

                // A null or empty NextCall leaves the next-call section hidden.
                if (!string.IsNullOrEmpty(call.NextCall))
                {
                    Date1 = call.NextCall;
                    IsNextCallTrue = true;
                }
            }
            catch (Exception ex)
            {
                // Any failure of the request or of the lookup lands here, and fields already set
                // before it stay on screen.
                UserDialogs.Instance.HideLoading();
                UserDialogs.Instance.Alert(ex.Message, "Alert", "Ok");
            }
        }

        public override async Task InitializeAsync(object data)
        {
            // Anything other than a TourPlan sends the user straight back.
            if (data is TourPlan tour)
            {
                await getData(tour);
            }
            else
            {
                await _navigationservice.NavigateBackAsync();
            }
        }
    }
}
