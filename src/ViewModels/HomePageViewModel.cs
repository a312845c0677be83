/*
 * Drives the home screen: it works out from the stored login and the server whether the user has
 * punched in today, and shows either today's tour plans or recent calls, plus a menu of other
 * pages. InitializeAsync fixes today's date string and then calls getData. getData resets the
 * punch buttons and punchedIn, loads the lists, and then reads attendance from the server or from
 * the Realm cache. The tap and add commands check punchedIn, so they only act after a load that
 * found a punch-in. Punch in and punch out send an Attendance record to the server and navigate to
 * MainViewModel when the reply has a nonzero Id. The first stored UserLogin is treated as the
 * current user throughout, and a Pic value of "1" switches the screen from tour plans to calls.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using JalneTix.Models;
using JalneTix.Interfaces;
using System.Collections.ObjectModel;
using Realms;
using System.Transactions;
using Plugin.Connectivity;
using Xamarin.Essentials;
using Acr.UserDialogs;
using Plugin.Connectivity.Abstractions;
using Plugin.Permissions;
using Plugin.LatestVersion;
using Plugin.LatestVersion.Abstractions;
using System.Windows.Input;

namespace JalneTix.ViewModels
{
	/// <summary>
	/// Home screen view model. The tap handlers open the lists only when today's attendance shows
	/// a punch-in (punchedIn); a failed load leaves it unset.
	/// </summary>
	public class HomePageViewModel : ViewModelBase
	{
		/// <summary>
		/// Both are set once by the constructor, and every server request and page change in this
		/// class goes through them.
		/// </summary>
		INavigationService _navigationservice;
		IGenericRepository _genericRepository;

		/// <summary>
		/// Recent calls, used instead of the tour plan when the user's Pic is "1". getData replaces
		/// the whole collection, and the setter raises the change so the bound list switches to the
		/// new instance.
		/// </summary>
		ObservableCollection<CallDetail> _CallDetailsList = new ObservableCollection<CallDetail>();
		public ObservableCollection<CallDetail> CallDetailsList
		{
			get
			{
				return _CallDetailsList;
			}
			set
			{
				_CallDetailsList = value;
				RaisePropertyChanged(() => CallDetailsList);
			}

		}

		String _TodayDate;
		public string TodayDate
		{
			get
			{
				return _TodayDate;
			}
			set
			{
				_TodayDate = value;
				RaisePropertyChanged(() => TodayDate);
			}
		}

		/// <summary>
		/// Menu entries with Ids 1 to 4, which HomeListCommand dispatches on. On a repeat load
		/// getData assigns a fresh list, so the four entries are not appended a second time. For
		/// Pic "1" users the first entry (Id 1) is removed.
		/// </summary>
		List<HomeList> _homeLists = new List<HomeList>();
		public List<HomeList> homeLists
		{
			get
			{
				return _homeLists;
			}
			set
			{
				_homeLists = value;
				RaisePropertyChanged(() => homeLists);
			}

		}

		List<HomeList> _homeLists1 = new List<HomeList>();
		public List<HomeList> homeLists1
		{
			get
			{
				return _homeLists1;
			}
			set
			{
				_homeLists1 = value;
				RaisePropertyChanged(() => homeLists1);
			}

		}


		/// <summary>
		/// Each successful branch of getData turns on one of MainListIsVisible (tour plans),
		/// MainListIsVisibleB (recent calls) and AddTPStackIsVisible (nothing to show), turns the
		/// others off and clears ErrorStackIsVisible.
		/// </summary>
		bool _MainListIsVisible = false;
		public bool MainListIsVisible
		{
			get
			{
				return _MainListIsVisible;
			}
			set
			{
				_MainListIsVisible = value;
				RaisePropertyChanged(() => MainListIsVisible);
			}
		}

		bool _MainListIsVisibleB = false;
		public bool MainListIsVisibleB
		{
			get
			{
				return _MainListIsVisibleB;
			}
			set
			{
				_MainListIsVisibleB = value;
				RaisePropertyChanged(() => MainListIsVisibleB);
			}
		}

		bool _ErrorStackIsVisible = false;
		public bool ErrorStackIsVisible
		{
			get
			{
				return _ErrorStackIsVisible;
			}
			set
			{
				_ErrorStackIsVisible = value;
				RaisePropertyChanged(() => ErrorStackIsVisible);
			}
		}

		/// <summary>
		/// True only when recent calls were loaded for a Pic "1" user. Every other load path sets
		/// it false.
		/// </summary>
		bool _AddUNSCBVisible = false;
		public bool AddUNSCBVisible
		{
			get
			{
				return _AddUNSCBVisible;
			}
			set
			{
				_AddUNSCBVisible = value;
				RaisePropertyChanged(() => AddUNSCBVisible);
			}
		}

		bool _AddTPStackIsVisible = false;
		public bool AddTPStackIsVisible
		{
			get
			{
				return _AddTPStackIsVisible;
			}
			set
			{
				_AddTPStackIsVisible = value;
				RaisePropertyChanged(() => AddTPStackIsVisible);
			}
		}

		/// <summary>
		/// A single instance that AddNewTP fills and posts. Every field it sends is written again
		/// on each tap, so values from an earlier attempt do not carry over.
		/// </summary>
		CallDetail _CallDetails = new CallDetail();
		public CallDetail CallDetails
		{
			get
			{
				return _CallDetails;
			}
			set
			{
				_CallDetails = value;
				RaisePropertyChanged(() => CallDetails);
			}
		}



		/// <summary>
		/// Reset to false at the start of each getData, and set true only when the first attendance
		/// record returned has IsSignIn set.
		/// </summary>
		bool punchedIn = false;

		/// <summary>
		/// Starts false. getData enables both punch buttons and then disables them one by one as
		/// attendance shows a punch-in or a punch-out. It disables both when there is no connection
		/// or a load fails.
		/// </summary>
		bool _SignInIsEnable = false;
		public bool SignInIsEnable
		{
			get
			{
				return _SignInIsEnable;
			}
			set
			{
				_SignInIsEnable = value;
				RaisePropertyChanged(() => SignInIsEnable);
			}
		}



		/// <summary>
		/// Colour strings bound by the view: "#2196F3" while punching in is still possible,
		/// "LightGray" once attendance shows a punch-in.
		/// </summary>
		String _SignInBackColor;
		public String SignInBackColor
		{
			get
			{
				return _SignInBackColor;
			}
			set
			{
				_SignInBackColor = value;
				RaisePropertyChanged(() => SignInBackColor);
			}
		}

		String _SignInTextColor;
		public String SignInTextColor
		{
			get
			{
				return _SignInTextColor;
			}
			set
			{
				_SignInTextColor = value;
				RaisePropertyChanged(() => SignInTextColor);
			}
		}

		bool _SignOutIsEnable = false;
		public bool SignOutIsEnable
		{
			get
			{
				return _SignOutIsEnable;
			}
			set
			{
				_SignOutIsEnable = value;
				RaisePropertyChanged(() => SignOutIsEnable);
			}
		}

		/// <summary>
		/// Today's tour plans. getData fills in PendingText and the two pending colours on each
		/// item before assigning the list.
		/// </summary>
		ObservableCollection<TourPlan> _TodayTourPlan = new ObservableCollection<TourPlan>();
		public ObservableCollection<TourPlan> TodayTourPlan
		{
			get
			{
				return _TodayTourPlan;
			}
			set
			{
				_TodayTourPlan = value;
				RaisePropertyChanged(() => TodayTourPlan);
			}
		}

		/// <summary>
		/// dd/MM/yyyy text set by InitializeAsync. AddNewTP copies it into Date and CreatedOn, so
		/// it holds null until InitializeAsync has run.
		/// </summary>
		string TodayDateString;

		/// <summary>
		/// Attendance records from the server or from the local cache. Only the first record is
		/// read when the punch state is decided.
		/// </summary>
		List<Attendance> _attendances = new List<Attendance>();
		public List<Attendance> attendances
		{
			get
			{
				return _attendances;
			}
			set
			{
				_attendances = value;
				RaisePropertyChanged(() => attendances);
			}
		}

		/// <summary>
		/// A new Command is built on every read of the property. The tapped TourPlan is passed
		/// through to ListTapped.
		/// </summary>
		public ICommand ListTappedCommand
		{
			get
			{
				return new Command<TourPlan>(ListTapped);
			}
		}

		/// <summary>
		/// An unverified plan opens the page for adding visit details, and a verified one opens the
		/// read-only details page; the plan is passed along in both cases. The navigation is not
		/// awaited, so the method returns before the page opens.
		/// </summary>
		public void ListTapped(TourPlan tourPlan)
		{
			if (punchedIn)
			{
				if (tourPlan.IsVerified == false)
				{
					_navigationservice.NavigateToAsync<AddVisitsDetailsViewModel>(tourPlan);
				}
				else
				{
					_navigationservice.NavigateToAsync<ShowVisitsDetailsViewModel>(tourPlan);
				}
			}
			else
			{
				UserDialogs.Instance.Alert("Looks like you have not punched in, Please punch in first.", "Alert", "Ok");
				return;
			}

		}

		public ICommand AddNewTPCommand
		{
			get
			{
				return new Command(AddNewTP);
			}
		}

		/// <summary>
		/// For Pic "1" users this records an unscheduled call at the device's current location and
		/// posts it. For any other user it only opens the page for adding an unscheduled call.
		/// </summary>
		public async void AddNewTP()
		{
			if (punchedIn)
			{
				// myUser and localUser both read the first stored UserLogin, so at least one login
				// must be stored before this runs.
				var realmDB = Realm.GetInstance();
				var myUser = realmDB.All<UserLogin>().FirstOrDefault();
				var localUser = realmDB.All<UserLogin>();

				if (myUser.Pic == "1")
				{
					// TourPlanId and ClientId are sent as 0. Time is the current clock in "h:mm
					// tt" form, for example "3:05 PM".
					CallDetails.TourPlanId = 0;
					CallDetails.UserId = localUser.FirstOrDefault().EmployeeId;
					CallDetails.ClientId = 0;
					CallDetails.Date = TodayDateString;
					CallDetails.Time = DateTime.Now.ToString("h:mm tt"); ;
					CallDetails.OrganisationId = Convert.ToInt32(localUser.FirstOrDefault().OrganisationId);
					CallDetails.Description = "Call Added";
					CallDetails.Outcome = "";
					CallDetails.CustomerSign = "";
					CallDetails.TypeCall = "";
					CallDetails.Event = "";
					CallDetails.LocationName = "";
					CallDetails.DistanceTravelled = "0 km";
					CallDetails.IsApproved = "yes";
					CallDetails.IsVisible = "yes";
					CallDetails.ModifiedBy = "";
					CallDetails.ModifiedOn = "";
					CallDetails.CreatedBy = "";
					CallDetails.CreatedOn = TodayDateString;
					CallDetails.NextCall = "";
					CallDetails.IsVerified = true;

					try
					{
						// Address holds an accuracy name. "Default", "Best", "High", "Low" and
						// "Lowest" map to the matching level, and empty or any other text gives
						// Medium; for example "High" requests GeolocationAccuracy.High.
						GeolocationAccuracy locationAccuracy = GeolocationAccuracy.Medium;

						if (!string.IsNullOrEmpty(myUser.Address))
						{
							if (myUser.Address == "Default")
							{
								locationAccuracy = GeolocationAccuracy.Default;
							}
							else if (myUser.Address == "Best")
							{
								locationAccuracy = GeolocationAccuracy.Best;
							}
							else if (myUser.Address == "High")
							{
								locationAccuracy = GeolocationAccuracy.High;
							}
							else if (myUser.Address == "Low")
							{
								locationAccuracy = GeolocationAccuracy.Low;
							}
							else if (myUser.Address == "Lowest")
							{
								locationAccuracy = GeolocationAccuracy.Lowest;
							}
							else
							{
								locationAccuracy = GeolocationAccuracy.Medium;
							}
						}

						UserDialogs.Instance.ShowLoading("Fetching Location, Please Wait", MaskType.Clear);
						// The location request times out after 5 seconds. When no location comes
						// back, the code below only hides the loading indicator and shows no
						// message.
						var location = await Geolocation.GetLocationAsync(new GeolocationRequest(locationAccuracy, TimeSpan.FromSeconds(5)));

						if (location != null)
						{
							// A location from a mock provider is never posted. Android and iOS get
							// different instructions for turning the mock provider off.
							if (location.IsFromMockProvider)
							{
								if (DeviceInfo.Platform.ToString() == "Android")
								{
									UserDialogs.Instance.HideLoading();
									UserDialogs.Instance.Alert("Please follow the steps below to disable or delete the Mock location provider application before punching the call.\n\r \n\r1. On your Android device, go to Settings. \n\r2. Scroll to Developer Options.\n\r3. Open Developer Options and Turn it OFF.\n\r4. Else scroll down and turn OFF/Unselect Mock Location individually.", "Alert - Mock Location Detected", "Ok");
								}
								else if (DeviceInfo.Platform.ToString() == "iOS")
								{
									UserDialogs.Instance.HideLoading();
									UserDialogs.Instance.Alert("\n\r Please disable or delete the Mock location provider application before punching the call.\n\r ", "Alert - Mock Location Detected", "Ok");
								}

							}
							else
							{
								// Coordinates are stored as text using the default number
								// formatting of double.
								CallDetails.Lat = location.Latitude.ToString();
								CallDetails.lng = location.Longitude.ToString();

								string uri = "https://welritec-api.example/api/CallDetails";
								UserDialogs.Instance.ShowLoading("Adding Call, Please Wait", MaskType.Clear);
								// The server returns the saved record, and a nonzero Id is taken
								// as success, which leads on to MainViewModel. An Id of 0 shows a
								// retry alert.
								var posts = await _genericRepository.PostAsyncSingle<CallDetail>(CallDetails, uri);

								if (posts.Id != 0)
								{
									await _navigationservice.NavigateToAsync<MainViewModel>();
								}
								else
								{
									UserDialogs.Instance.HideLoading();
									UserDialogs.Instance.Alert("Oops something went wrong. Please try again.", "Alert", "Ok");
								}
							}
						}
						else
						{
							UserDialogs.Instance.HideLoading();
						}
					}
					catch (FeatureNotSupportedException fnsEx)
					{
						// Handle not supported on device exception
						UserDialogs.Instance.HideLoading();
						UserDialogs.Instance.Alert(fnsEx.ToString(), "Feature not supported.", "Ok");
					}
					catch (FeatureNotEnabledException fneEx)
					{
						UserDialogs.Instance.HideLoading();
						// The alert only appears for this exact message. Any other not-enabled
						// error just hides the loading indicator.
						if (fneEx.Message == "Location services are not enabled on device.")
						{
							UserDialogs.Instance.Alert("Please follow the steps below to enable device location and accuracy.\n\r \n\r1. On your Android device, open the Settings app. \n\r2. Tap Location.\n\r3. Set location as ON.\n\r4. Tap Mode and change the setting to High Accuracy.", "Location Service not enabled.", "Ok");
						}
					}
					catch (PermissionException pEx)
					{
						UserDialogs.Instance.HideLoading();
						UserDialogs.Instance.Alert("Permission denied by user, please grant the location permission and try again.", "Permission Not Granted.", "Ok");
					}
					catch (Exception ex)
					{
						UserDialogs.Instance.HideLoading();
						// A null reference is matched by its message text and reported as a
						// connection problem. Any other exception is shown in full.
						if (ex.Message == "Object reference not set to an instance of an object.")
						{
							UserDialogs.Instance.Alert("Something went wrong, Please check you have an active Internet connection.Then try again.", "Alert", "Ok");
						}
						else
						{
							UserDialogs.Instance.Alert(ex.ToString(), "Error", "Ok");
						}
					}
				}
				else
				{
					// Users whose Pic is not "1" get the separate unscheduled-call page instead of
					// an automatic post.
					await _navigationservice.NavigateToAsync<AddUnscheduleCallViewModel>();
					return;
				}



			}
			else
			{
				UserDialogs.Instance.Alert("Looks like you have not punched in, Please punch in first.", "Alert", "Ok");
				return;
			}

		}


		public ICommand OtherListTappedCommand
		{
			get
			{
				return new Command<HomeList>(HomeListCommand);
			}
		}

		/// <summary>
		/// Ids 1 to 4 open the schedule, unscheduled calls, reports and leave pages, and only the
		/// leave page receives the tapped item. Any other Id does nothing. None of these
		/// navigations is awaited.
		/// </summary>
		public void HomeListCommand(HomeList homeList)
		{
			if (punchedIn)
			{
				if (homeList.Id == 1)
				{
					_navigationservice.NavigateToAsync<AllTourPlansViewModel>();
				}
				if (homeList.Id == 2)
				{
					_navigationservice.NavigateToAsync<UnscheduleCallViewModel>();
				}
				if (homeList.Id == 3)
				{
					_navigationservice.NavigateToAsync<ReportViewModel>();
				}
				if (homeList.Id == 4)
				{
					_navigationservice.NavigateToAsync<ApplyLeaveViewModel>(homeList);
				}
			}
			else
			{
				UserDialogs.Instance.Alert("Looks like you have not punched in, Please punch in first.", "Alert", "Ok");
				return;
			}

		}

		/// <summary>
		/// Loads the home screen. Both punch buttons start enabled, meaning not punched in, and are
		/// narrowed once attendance arrives. If a stored notification has a known type, this
		/// removes it, so that it redirects once, navigates to its page and loads nothing else.
		/// If its type is unknown, data comes from
		/// the server alone. With no notification, the local attendance cache is used.
		/// </summary>
		public async Task getData()
		{
			Notifications notifications = new Notifications();
			var realmDB = Realm.GetInstance();
			// Only the first stored notification is considered on each load.
			var noti = realmDB.All<Notifications>().FirstOrDefault();
			var data = realmDB.All<Notifications>().ToList();
			// A live Realm query, so by the time the cache check below reads it, it already
			// reflects any deletions made earlier in the method.
			var localAttendance = realmDB.All<Attendance>();




			// The punch state is reset before any data arrives, so a load that fails before
			// attendance is read leaves punchedIn false.
			SignOutIsEnable = true;
			SignInIsEnable = true;
			punchedIn = false;
			AddUNSCBVisible = false;
			DateTime dt = DateTime.Today;
			// Day and month are zero-padded, so day 5 of month 3 gives "05/03/" followed by the
			// four-digit year. This local variable shadows the property, which is assigned through
			// this.TodayDate.
			string d = dt.Day.ToString("00");
			string m = dt.Month.ToString("00");
			string y = dt.Year.ToString();
			string TodayDate = d + '/' + m + '/' + y;
			this.TodayDate = TodayDate;
			SignInBackColor = "#2196F3";
			SignInTextColor = "White";

			try
			{
				// Without a connection, control skips to the end of the try block, where both
				// punch buttons are disabled and the error panel is shown.
				if (CrossConnectivity.Current.IsConnected)
				{
					if (noti != null)
					{

						// The notification is deleted inside a write transaction before
						// navigating, so it redirects only once. In these four cases nothing else
						// on the home screen is loaded.
						if (noti.Type == "LeaveApplied")
						{
							realmDB.Write(() => realmDB.Remove(noti));
							await _navigationservice.NavigateToAsync<LeavesToApprovedViewModel>();
						}
						else if (noti.Type == "LeaveStatus")
						{
							realmDB.Write(() => realmDB.Remove(noti));
							await _navigationservice.NavigateToAsync<ApprovedLeavesViewModel>();
						}
						else if (noti.Type == "TAApplied")
						{
							realmDB.Write(() => realmDB.Remove(noti));
							await _navigationservice.NavigateToAsync<AllowanceToApproveViewModel>();
						}
						else if (noti.Type == "TAStatus")
						{
							realmDB.Write(() => realmDB.Remove(noti));
							await _navigationservice.NavigateToAsync<AllReportViewModel>();
						}
						else
						{
							// A notification of any other type is left in storage, so every later
							// load comes back to this branch while it remains.
							if (homeLists.Count != 0)
							{
								homeLists = new List<HomeList>();
								homeLists.Add(new HomeList { Id = 1, Name = "SCHEDULE" });
								homeLists.Add(new HomeList { Id = 2, Name = "UNSCHEDULED CALLS" });
								homeLists.Add(new HomeList { Id = 3, Name = "REPORTS" });
								homeLists.Add(new HomeList { Id = 4, Name = "APPLY LEAVE" });
							}
							else
							{
								homeLists.Add(new HomeList { Id = 1, Name = "SCHEDULE" });
								homeLists.Add(new HomeList { Id = 2, Name = "UNSCHEDULED CALLS" });
								homeLists.Add(new HomeList { Id = 3, Name = "REPORTS" });
								homeLists.Add(new HomeList { Id = 4, Name = "APPLY LEAVE" });
							}

							// The loading indicator shown here is hidden once the list request
							// finishes.
							UserDialogs.Instance.ShowLoading("Loading Employee Data Please Wait", MaskType.Black);

							var myUser = realmDB.All<UserLogin>().FirstOrDefault();
							// Pic "1" users do not get the SCHEDULE entry (Id 1) and see recent
							// calls instead of today's tour plan.
							if (myUser.Pic == "1")
							{
								homeLists.RemoveAt(0);
								string uri = "https://welritec-api.example/api/CallDetails/Get3ByUserId?UserId=" + myUser.EmployeeId;

								var recentCalls = await _genericRepository.GetAsyncList<CallDetail>(uri);
								UserDialogs.Instance.HideLoading();
								// A null or empty result shows the empty-state panel, with the
								// add-call button hidden.
								if (recentCalls != null && recentCalls.Count > 0)
								{
									MainListIsVisible = false;
									MainListIsVisibleB = true;
									AddTPStackIsVisible = false;
									AddUNSCBVisible = true;
									ErrorStackIsVisible = false;
									CallDetailsList = recentCalls;
									UserDialogs.Instance.HideLoading();
								}
								else
								{
									UserDialogs.Instance.HideLoading();
									MainListIsVisible = false;
									MainListIsVisibleB = false;
									AddUNSCBVisible = false;
									AddTPStackIsVisible = true;
									ErrorStackIsVisible = false;
								}
							}
							else
							{
								string uri = "https://welritec-api.example/api/TourPlan/ByUserIdCurrentDate?id=" + myUser.EmployeeId;
								var tourPlanDay = await _genericRepository.GetAsyncList<TourPlan>(uri);
								AddUNSCBVisible = false;
								// An empty plan list shows the empty-state panel instead of the
								// list.
								if (tourPlanDay.Count != 0)
								{
									foreach (var result in tourPlanDay)
									{
										// A verified plan shows "Completed" on blue, and an
										// unverified one shows "Pending" on "#FF6060". The text is
										// white in both cases.
										result.PendingText = result.IsVerified == true ? "Completed" : "Pending";
										result.PendingBackColor = result.IsVerified == true ? "#2196F3" : "#FF6060";
										result.PendingTextColor = result.IsVerified == true ? "White" : "white";
									}
									MainListIsVisible = true;
									MainListIsVisibleB = false;
									AddTPStackIsVisible = false;
									ErrorStackIsVisible = false;
									TodayTourPlan = tourPlanDay;
									UserDialogs.Instance.HideLoading();
								}
								else
								{
									UserDialogs.Instance.HideLoading();
									MainListIsVisible = false;
									MainListIsVisibleB = false;
									AddTPStackIsVisible = true;
									ErrorStackIsVisible = false;
								}
							}

							UserDialogs.Instance.ShowLoading("Fetching Punch In/Out info. Please Wait", MaskType.Black);
							// In this branch attendance always comes from the server and the local
							// cache is neither read nor written.
							string attendanceUri = "https://welritec-api.example/api/Attendance/isSignIn?Userid=" + myUser.EmployeeId;
							var attendanceData = await _genericRepository.GetListAsyncList<Attendance>(attendanceUri);
							attendances = attendanceData;
							UserDialogs.Instance.HideLoading();

							// Only the first record counts. IsSignIn marks the user as punched in
							// and greys out sign-in, and IsSignOut disables sign-out. A null or
							// empty result leaves both buttons enabled.
							if (attendanceData != null && attendanceData.Count != 0)
							{
								if (attendanceData.FirstOrDefault().IsSignIn == true)
								{
									punchedIn = true;
									SignInIsEnable = false;
									SignInBackColor = "LightGray";
									SignInTextColor = "White";
								}

								if (attendanceData.FirstOrDefault().IsSignOut == true)
								{
									SignOutIsEnable = false;
								}
							}
							else if (attendanceData == null)
							{
								SignOutIsEnable = true;
								SignInIsEnable = true;
							}
							else
							{
								SignOutIsEnable = true;
								SignInIsEnable = true;
							}
						}
						// Also reached after the four redirecting notification types, to make sure
						// no indicator stays on screen.
						UserDialogs.Instance.HideLoading();
					}
					else
					{
						// With no pending notification the same menu and list are loaded, but
						// attendance goes through the one-day local cache below.
						if (homeLists.Count != 0)
						{
							homeLists = new List<HomeList>();
							homeLists.Add(new HomeList { Id = 1, Name = "SCHEDULE" });
							homeLists.Add(new HomeList { Id = 2, Name = "UNSCHEDULED CALLS" });
							homeLists.Add(new HomeList { Id = 3, Name = "REPORTS" });
							homeLists.Add(new HomeList { Id = 4, Name = "APPLY LEAVE" });
						}
						else
						{
							homeLists.Add(new HomeList { Id = 1, Name = "SCHEDULE" });
							homeLists.Add(new HomeList { Id = 2, Name = "UNSCHEDULED CALLS" });
							homeLists.Add(new HomeList { Id = 3, Name = "REPORTS" });
							homeLists.Add(new HomeList { Id = 4, Name = "APPLY LEAVE" });
						}

						UserDialogs.Instance.ShowLoading("Loading Employee Data Please Wait", MaskType.Black);

						var myUser = realmDB.All<UserLogin>().FirstOrDefault();
						if (myUser.Pic == "1")
						{
							homeLists.RemoveAt(0);
							string uri = "https://welritec-api.example/api/CallDetails/Get3ByUserId?UserId=" + myUser.EmployeeId;

							var recentCalls = await _genericRepository.GetAsyncList<CallDetail>(uri);
							UserDialogs.Instance.HideLoading();
							if (recentCalls != null && recentCalls.Count > 0)
							{
								MainListIsVisible = false;
								MainListIsVisibleB = true;
								AddTPStackIsVisible = false;
								AddUNSCBVisible = true;
								ErrorStackIsVisible = false;
								CallDetailsList = recentCalls;
								UserDialogs.Instance.HideLoading();
							}
							else
							{
								UserDialogs.Instance.HideLoading();
								MainListIsVisible = false;
								MainListIsVisibleB = false;
								AddUNSCBVisible = false;
								AddTPStackIsVisible = true;
								ErrorStackIsVisible = false;
							}

						}
						else
						{
							string uri = "https://welritec-api.example/api/TourPlan/ByUserIdCurrentDate?id=" + myUser.EmployeeId;
							AddUNSCBVisible = false;
							var tourPlanDay = await _genericRepository.GetAsyncList<TourPlan>(uri);
							UserDialogs.Instance.HideLoading();
							if (tourPlanDay.Count != 0)
							{
								foreach (var result in tourPlanDay)
								{
									result.PendingText = result.IsVerified == true ? "Completed" : "Pending";
									result.PendingBackColor = result.IsVerified == true ? "#2196F3" : "#FF6060";
									result.PendingTextColor = result.IsVerified == true ? "White" : "white";
								}
								MainListIsVisible = true;
								MainListIsVisibleB = false;
								AddTPStackIsVisible = false;
								ErrorStackIsVisible = false;
								TodayTourPlan = tourPlanDay;
							}
							else
							{
								UserDialogs.Instance.HideLoading();
								MainListIsVisible = false;
								MainListIsVisibleB = false;
								AddTPStackIsVisible = true;
								ErrorStackIsVisible = false;
							}
						}

						// Attendance is cached locally for one day only. A punched-out record whose
						// DateTime equals today's dd/MM/yyyy string is reused, as no later punch
						// changes it. Otherwise every cached record is removed and today's records
						// are fetched again.
						var signedOutToday = localAttendance.Where(x => x.DateTime == TodayDate && x.IsSignOut).ToList();
						if (signedOutToday.Count > 0)
						{
							attendances = signedOutToday;
						}
						else
						{
							// Each cached record is deleted in its own transaction. This clears
							// records from earlier days as well as today's records that were not
							// punched out.
							var GetLocalData = realmDB.All<Attendance>();
							if (GetLocalData.ToList().Count > 0)
							{
								foreach (var localItem in GetLocalData)
								{
									using (var trans = realmDB.BeginWrite())
									{
										realmDB.Remove(localItem);
										trans.Commit();
									}
								}
							}

							UserDialogs.Instance.ShowLoading("Fetching Punch In/Out info. Please Wait", MaskType.Black);
							string uri = "https://welritec-api.example/api/Attendance/isSignIn?Userid=" + myUser.EmployeeId;
							List<Attendance> attedanceResult = await _genericRepository.GetListAsyncList<Attendance>(uri);
							// Today's records are stored only when the server returned some. The
							// next load reads this cache when it checks for a punch-out.
							if (attedanceResult != null && attedanceResult.Count > 0)
							{
								realmDB.Write(() =>
								{
									foreach (var item in attedanceResult)
									{
										realmDB.Add(item, false);
									}
								});
							}

							// Assigned even when the result is null. The check below then leaves
							// both buttons enabled.
							attendances = attedanceResult;
							UserDialogs.Instance.HideLoading();

						}


						// The same first-record rule as in the notification branch decides
						// punchedIn and the two buttons, whether the records came from the cache
						// or the server.
						if (attendances != null && (attendances.Count != 0))
						{
							if (attendances.FirstOrDefault().IsSignIn == true)
							{
								punchedIn = true;
								SignInIsEnable = false;
								SignInBackColor = "LightGray";
								SignInTextColor = "White";
							}

							if (attendances.FirstOrDefault().IsSignOut == true)
							{
								SignOutIsEnable = false;
							}

						}
						else if (attendances == null)
						{
							SignOutIsEnable = true;
							SignInIsEnable = true;
						}
						else
						{
							SignOutIsEnable = true;
							SignInIsEnable = true;
						}

					}

					try
					{
						// The location result is discarded. Only the exceptions this call can
						// raise are handled below, and when one is raised the app update check is
						// skipped.
						await Geolocation.GetLastKnownLocationAsync();
						UserDialogs.Instance.HideLoading();
						// Exceptions from the version check are not caught inside getAppUpdate
						// itself, so they reach the general catch below and are shown as an error
						// alert.
						await getAppUpdate();

					}
					catch (FeatureNotSupportedException fnsEx)
					{
						UserDialogs.Instance.HideLoading();
						// Handle not supported on device exception
						UserDialogs.Instance.Alert(fnsEx.ToString(), "Feature not supported.", "Ok");
					}
					catch (FeatureNotEnabledException fneEx)
					{
						if (fneEx.Message == "Location services are not enabled on device.")
						{
							UserDialogs.Instance.Alert("Please follow the steps below to enable device location and accuracy.\n\r \n\r1. On your Android device, open the Settings app. \n\r2. Tap Location.\n\r3. Set location as ON.\n\r4. Tap Mode and change the setting to High Accuracy.", "Location Service not enabled.", "Ok");
						}
					}
					catch (PermissionException pEx)
					{
						UserDialogs.Instance.HideLoading();
						UserDialogs.Instance.Alert("Permission Denied by user, please grant the location permission and try again.", "Permission Not Granted.", "Ok");
					}
					catch (Exception ex)
					{
						if (ex.Message == "Object reference not set to an instance of an object.")
						{
							UserDialogs.Instance.HideLoading();
							UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
						}
						else
						{
							UserDialogs.Instance.HideLoading();
							UserDialogs.Instance.Alert(ex.ToString(), "Error", "Ok");
						}
					}
					UserDialogs.Instance.HideLoading();
					// Every connected path ends here, so the no-connection handling below runs
					// only when CrossConnectivity reports no connection.
					return;
				}



				UserDialogs.Instance.HideLoading();
				// Without a connection both punch buttons are disabled, and the error panel is
				// shown with an alert.
				SignOutIsEnable = false;
				SignInIsEnable = false;

				ErrorStackIsVisible = true;

				UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
				return;

			}
			catch (Exception ex)
			{
				// Any failure during loading, including a failed server call or a missing stored
				// login, disables both punch buttons.
				UserDialogs.Instance.HideLoading();
				SignOutIsEnable = false;
				SignInIsEnable = false;

				// A null reference shows the error panel without an alert. Any other error shows
				// its message in an alert and leaves the panels as they were.
				if (ex.Message.Contains("Object reference not set to an instance of an object."))
				{
					MainListIsVisible = false;
					AddTPStackIsVisible = false;
					ErrorStackIsVisible = true;
				}
				else
				{
					UserDialogs.Instance.Alert(ex.Message, "Alert", "Ok");
				}

				return;
			}
		}

		/// <summary>
		/// Runs on Android only. When the installed build is older than the store version, it asks
		/// the user and opens the store page if they answer Yes. A failure while opening the store
		/// is swallowed.
		/// </summary>
		async Task getAppUpdate()
		{
			if (DeviceInfo.Platform.ToString() == "Android")
			{
				if (!await CrossLatestVersion.Current.IsUsingLatestVersion())
				{
					string latestVersion = await CrossLatestVersion.Current.GetLatestVersionNumber();

					bool answer = await UserDialogs.Instance.ConfirmAsync($"There is a new version " + latestVersion + " of this App is available. Update your App now for better experience.", $"New Version - " + latestVersion, "Yes", "No");

					try
					{
						if (answer == true)
						{
							await CrossLatestVersion.Current.OpenAppInStore();
						}
					}
					catch (Exception ex)
					{

					}
				}
			}
		}

		public ICommand SignOutCommand
		{
			get
			{
				return new Command(SignOutAsync);
			}
		}

		/// <summary>
		/// Reads today's attendance from the server and, if any record exists, marks the first one
		/// punched out and sends it back with a PUT. Any record at all is enough here, whatever its
		/// IsSignIn value.
		/// </summary>
		private async void SignOutAsync(object obj)
		{

			if (CrossConnectivity.Current.IsConnected)
			{
				UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Clear);
				var realmDB = Realm.GetInstance();
				var myUser = realmDB.All<UserLogin>().FirstOrDefault();

				string urinew = "https://welritec-api.example/api/Attendance/isSignIn?Userid=" + myUser.EmployeeId;
				ObservableCollection<Attendance> Checkresults;
				try
				{
					// A failed attendance request ends the command with a connection alert before
					// anything is changed.
					Checkresults = await _genericRepository.GetAsyncList<Attendance>(urinew);
				}
				catch (Exception)
				{
					UserDialogs.Instance.HideLoading();
					UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
					return;
				}

				Attendance attendance = new Attendance();
				DateTime dt = DateTime.Today;
				string d = dt.Day.ToString("00");
				string m = dt.Month.ToString("00");
				string y = dt.Year.ToString();
				string TodayDate = d + '/' + m + '/' + y;
				if (Checkresults.Count > 0)
				{
					attendance = Checkresults.FirstOrDefault();
					// The record's date is rewritten to today's dd/MM/yyyy, and SignOut gets the
					// full time in "dd/MM/yyyy h:mm:ss tt" form.
					attendance.DateTime = TodayDate;

					attendance.SignOut = DateTime.Now.ToString("dd/MM/yyyy h:mm:ss tt");
					attendance.IsSignOut = true;
					try
					{
						// Sign-out coordinates are sent as "0"; no location is read during punch
						// out.
						attendance.SignOutLat = "0";
						attendance.SignOutLng = "0";
						string uri = "https://welritec-api.example/api/Attendance";
						UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Clear);
						var posts = await _genericRepository.PutAsyncSingle<Attendance>(attendance, uri);

						// A nonzero Id in the reply counts as success and leads to MainViewModel.
						// An Id of 0 shows a retry alert.
						if (posts.Id != 0)
						{
							await _navigationservice.NavigateToAsync<MainViewModel>();
						}
						else
						{
							UserDialogs.Instance.HideLoading();
							UserDialogs.Instance.Alert("Opps something went wrong. Please try again.", "Alert", "Ok");
						}
					}
					catch (FeatureNotSupportedException fnsEx)
					{
						// Handle not supported on device exception
						UserDialogs.Instance.Alert(fnsEx.ToString(), "Feature not supported.", "Ok");
					}
					catch (FeatureNotEnabledException fneEx)
					{
						if (fneEx.Message == "Location services are not enabled on device.")
						{
							UserDialogs.Instance.Alert("Please follow the steps below to enable device location and accuracy.\n\r \n\r1. On your Android device, open the Settings app. \n\r2. Tap Location.\n\r3. Set location as ON.\n\r4. Tap Mode and change the setting to High Accuracy.", "Location Service not enabled.", "Ok");
						}
					}
					catch (PermissionException pEx)
					{
						UserDialogs.Instance.HideLoading();
						UserDialogs.Instance.Alert("Permission Denied by user, please grant the location permission and try again.", "Permission Not Granted.", "Ok");
					}
					catch (Exception ex)
					{
						UserDialogs.Instance.HideLoading();
						if (ex.Message.Contains("Object reference not set to an instance of an object."))
						{
							UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
						}
						else
						{
							UserDialogs.Instance.Alert(ex.ToString(), "Error", "Ok");
						}
					}

				}
				else
				{
					// An empty attendance list means no punch-in was found for today.
					UserDialogs.Instance.HideLoading();

					UserDialogs.Instance.Alert("Looks like you have not punched in, Please punch in first.", "Alert", "Ok");
				}

			}
			else
			{

				// With no connection the command makes no server call and only shows the alert.
				UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
			}

		}

		public ICommand SignInCommand
		{
			get
			{
				return new Command(SignInAsync);
			}
		}

		/// <summary>
		/// Builds a new Attendance record for the current user with today's date and the current
		/// time and posts it. The record is not written to the local cache here. With no connection
		/// it only hides the loading indicator and shows no message.
		/// </summary>
		private async void SignInAsync(object obj)
		{
			if (CrossConnectivity.Current.IsConnected)
			{
				UserDialogs.Instance.ShowLoading("Loading, Please Wait", MaskType.Clear);
				var realmDB = Realm.GetInstance();
				var myUser = realmDB.All<UserLogin>().FirstOrDefault();

				Attendance attendance = new Attendance();
				DateTime dt = DateTime.Today;
				string d = dt.Day.ToString("00");
				string m = dt.Month.ToString("00");
				string y = dt.Year.ToString();
				string TodayDate = d + '/' + m + '/' + y;
				attendance.SignIn = DateTime.Now.ToString("dd/MM/yyyy h:mm:ss tt");
				attendance.IsSignIn = true;
				attendance.SignOut = "";
				attendance.SignOutLat = "";
				attendance.SignOutLng = "";
				attendance.UserId = myUser.EmployeeId;
				// OrganisationId is stored as text on the login and converted to int for the
				// attendance record.
				attendance.OrganisationId = Convert.ToInt32(myUser.OrganisationId);
				attendance.DateTime = TodayDate;
				try
				{
					// Sign-in coordinates are sent as "0"; no location is read during punch in.
					attendance.SignInLat = "0";
					attendance.SignInLng = "0";

					string uri = "https://welritec-api.example/api/Attendance";

					var posts = await _genericRepository.PostAsyncSingle<Attendance>(attendance, uri);

					// As with punch out, a nonzero Id in the reply leads to MainViewModel, and an
					// Id of 0 shows a retry alert.
					if (posts.Id != 0)
					{
						await _navigationservice.NavigateToAsync<MainViewModel>();
					}
					else
					{
						UserDialogs.Instance.HideLoading();
						UserDialogs.Instance.Alert("Opps something went wrong. Please try again.", "Alert", "Ok");
					}

				}
				catch (FeatureNotSupportedException fnsEx)
				{
					// Handle not supported on device exception
					UserDialogs.Instance.HideLoading();
					UserDialogs.Instance.Alert(fnsEx.ToString(), "Feature not supported.", "Ok");
				}
				catch (FeatureNotEnabledException fneEx)
				{
					if (fneEx.Message == "Location services are not enabled on device.")
					{
						UserDialogs.Instance.Alert("Please follow the steps below to enable device location and accuracy.\n\r \n\r1. On your Android device, open the Settings app. \n\r2. Tap Location.\n\r3. Set location as ON.\n\r4. Tap Mode and change the setting to High Accuracy.", "Location Service not enabled.", "Ok");
					}
				}
				catch (PermissionException pEx)
				{
					UserDialogs.Instance.HideLoading();
					UserDialogs.Instance.Alert("Permission Denied by user, please grant the location permission and try again.", "Permission Not Granted.", "Ok");
				}
				catch (Exception ex)
				{
					if (ex.Message.Contains("Object reference not set to an instance of an object."))
					{
						UserDialogs.Instance.HideLoading();
						UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
					}
					else
					{
						UserDialogs.Instance.HideLoading();
						UserDialogs.Instance.Alert(ex.ToString(), "Error", "Ok");
					}

				}
				UserDialogs.Instance.HideLoading();
			}
			UserDialogs.Instance.HideLoading();
		}

		/// <summary>
		/// The navigation service is passed to the base class and also kept here for the navigation
		/// calls in this class.
		/// </summary>
		public HomePageViewModel(INavigationService navigationService, IGenericRepository genericRepository)
			: base(navigationService)
		{
			_navigationservice = navigationService;
			_genericRepository = genericRepository;
		}

		public override async Task InitializeAsync(object data)
		{
			DateTime dt = DateTime.Today;
			string d = dt.Day.ToString("00");
			string m = dt.Month.ToString("00");
			string y = dt.Year.ToString();
			// TodayDateString has to be set before getData runs, because AddNewTP reads it for
			// Date and CreatedOn.
			TodayDateString = d + '/' + m + '/' + y;

			await getData();
		}

		/// <summary>
		/// Reloads everything through getData. Because the method is async void, a caller cannot
		/// await the reload or see its exceptions.
		/// </summary>
		public async void RefreshDataAsync()
		{
			await getData();
		}

		public ICommand RetryNewCommand
		{
			get
			{
				return new Command<HomeList>(RetryAsync);
			}
		}

		/// <summary>
		/// Ignores the item passed in and navigates to MainViewModel rather than calling getData
		/// here.
		/// </summary>
		public async void RetryAsync(HomeList obj)
		{
			await _navigationservice.NavigateToAsync<MainViewModel>();
		}
	}
}
