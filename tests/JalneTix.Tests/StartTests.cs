/*
 * Drives the app through PhoneRun from sign-in, OTP and home to attendance, calls and logout. Each
 * test checks three things: the screen text and alerts, the local Realm store, and records read
 * back from the server with GenericRepository. The connectivity and store-version plugins hold
 * static overrides, which each test resets in a finally block so that later tests are unaffected.
 * Mobile 9000000001 signs in as employee 101. Mobile 9000000003 signs in as user 103, a user whose
 * sign-in downloads no clients or cities.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using JalneTix.Models;
using JalneTix.Services;
using JalneTix.ViewModels;
using Phone;
using Plugin.Connectivity;
using Plugin.LatestVersion;
using Realms;
using Xunit;

namespace JalneTix.Tests
{
    public class StartTests
    {
        /// <summary>
        /// Today in dd/MM/yyyy, the form of plan dates and of the attendance record's DateTime.
        /// </summary>
        static readonly string Today = DateTime.Today.ToString("dd/MM/yyyy");
        const string Api = "https://welritec-api.example/api/";

        [Fact]
        public void ChangeCompanyShowsTheOrganisationOfTheCode()
        {
            using (var run = new PhoneRun())
            {
                // A fresh run opens on the sign-in page.
                Assert.IsType<SigninPageViewModel>(run.Host.BindingContext);

                // Each tap on redo64.png opens the company-code prompt, which takes the next
                // queued answer.
                run.Answers.Enqueue("NOPE");
                run.Tap("redo64.png");
                Assert.Contains("[Alert] Alert: Invalid company code. Please try again.", run.Alerts());

                run.Answers.Enqueue("wel01");
                run.Tap("redo64.png");
                Assert.Contains("Welritec Pharma", run.Screen);
                // A valid code replaces the stored organisation; Single() shows there is one row
                // after each change.
                Assert.Equal("Welritec Pharma", Realm.GetInstance().All<Organisation>().Single().Name);

                run.Answers.Enqueue("SAH02");
                run.Tap("redo64.png");
                run.Type("Registered Mobile Number", "9000000001");
                run.Tap("SIGN IN");
                // A mobile that signs in under the first code is not registered under the second,
                // so the lookup depends on the organisation.
                Assert.Contains("[Alert] Alert: This mobile number is not registered.", run.Alerts());
                Assert.Equal("Sahyadri Healthcare", Realm.GetInstance().All<Organisation>().Single().Name);
            }
        }

        [Fact]
        public void SignInAsksTheServerForARegisteredMobile()
        {
            using (var run = new PhoneRun())
            {
                // An empty field is refused before any lookup, and an unknown number draws the
                // not-registered alert.
                run.Tap("SIGN IN");
                Assert.Contains("[Alert] Alert: Please enter your registered mobile number.", run.Alerts());

                run.Type("Registered Mobile Number", "9999999999");
                run.Tap("SIGN IN");
                Assert.Contains("[Alert] Alert: This mobile number is not registered.", run.Alerts());

                run.Type("Registered Mobile Number", "9000000001");
                run.Tap("SIGN IN");
                var confirm = run.Page<ConfirmOTPViewModel>();
                Assert.Equal("Welritec Pharma", confirm.CompanyName);
                // The confirm page holds the organisation name and a four-digit OTP, which the
                // next test reads back to fill the boxes.
                Assert.Matches("^[0-9]{4}$", confirm.OTP);
                Assert.Contains("Welritec Pharma", run.Screen);
            }
        }

        [Fact]
        public void ConfirmRefusesAWrongOtpAndStoresTheUserWithTheRightOne()
        {
            using (var run = new PhoneRun())
            {
                run.Type("Registered Mobile Number", "9000000001");
                run.Tap("SIGN IN");
                var otp = run.Page<ConfirmOTPViewModel>().OTP;
                // A first digit that surely differs from the OTP's: 2 when the OTP starts with 1,
                // otherwise 1.
                var wrong = otp[0] == '1' ? "2" : "1";
                // Host.Do("n x") types x into input n; inputs 3 to 6 take the four digits in
                // order.
                run.Host.Do("3 " + wrong);
                for (var i = 1; i < 4; i++)
                    run.Host.Do((3 + i) + " " + otp[i]);
                // Filling the last box runs the check with no Confirm tap. A wrong code stores no
                // UserLogin.
                Assert.Contains("[Alert] Alert: Invalid OTP. Please try again.", run.Alerts());
                Assert.Empty(Realm.GetInstance().All<UserLogin>());

                // Correcting only the first box and tapping Confirm completes sign-in.
                run.Host.Do("3 " + otp[0]);
                run.Tap("[button] Confirm");

                Assert.IsType<HomePageViewModel>(run.Host.BindingContext);
                var realm = Realm.GetInstance();
                // Sign-in stores employee 101 with OTP cleared. It also downloads that user's
                // clients, specialities, cities and single manager mapping.
                Assert.Equal(101, realm.All<UserLogin>().Single().EmployeeId);
                Assert.Null(realm.All<UserLogin>().Single().OTP);
                Assert.Equal(4, realm.All<Clients>().Count());
                Assert.Equal(3, realm.All<Speciality>().Count());
                Assert.Equal(3, realm.All<City>().Count());
                Assert.Equal("Meera Shah", realm.All<UserMapping>().Single().Cl);
            }
        }

        [Fact]
        public void APicOneUserDownloadsNothingAndSeesNoSchedule()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000003");

                // The trailing newline makes the SCHEDULE check match only a row whose whole text
                // is SCHEDULE, not a longer label starting with it.
                Assert.Empty(Realm.GetInstance().All<Clients>());
                Assert.Empty(Realm.GetInstance().All<City>());
                Assert.DoesNotContain("[row] SCHEDULE\n", run.Screen);
                Assert.Contains("UNSCHEDULED CALLS", run.Screen);
            }
        }

        [Fact]
        public void HomeShowsTodaysPlansAndRefusesTapsUntilPunchedIn()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                // With no plans yet, home shows the date and the empty message, and SCHEDULE is
                // refused until punch in.
                Assert.Contains(Today, run.Screen);
                Assert.Contains("No plan for today.", run.Screen);
                run.Tap("SCHEDULE");
                Assert.Contains("[Alert] Alert: Looks like you have not punched in, Please punch in first.", run.Alerts());

                // Plans and a call are posted to the server after home has loaded, so they show
                // only once Home is opened again from the menu. Wait and Result are used because
                // the Fact is synchronous.
                var api = new GenericRepository();
                api.PutTourPlanAsync(new ObservableCollection<TourPlan>
                {
                    new TourPlan { UserId = 101, CityId = 1, ClientId = 1, Date = Today },
                    new TourPlan { UserId = 101, CityId = 2, ClientId = 3, Date = Today }
                }, Api + "TourPlan/PostTour").Wait();
                var done = api.GetListAsyncList<TourPlan>(Api + "TourPlan/ByUserIdCurrentDate?id=101").Result.First();
                // The call on the first plan marks it Completed, while the second plan stays
                // Pending.
                api.PostAsyncSingle(new CallDetail { TourPlanId = done.Id, UserId = 101, ClientId = 1, Date = Today }, Api + "CallDetails").Wait();

                run.Host.Do("menu");
                run.Tap("Home");

                Assert.Contains("Dr. Anil Deshmukh | Mumbai | Completed", run.Screen);
                Assert.Contains("Dr. Prakash Joshi | Pune | Pending", run.Screen);
                Assert.DoesNotContain("No plan for today.", run.Screen);
            }
        }

        [Fact]
        public void HomeOfflineShowsTheRetryStackAndAFailedLoadOpensNoList()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                // Makes the app see itself as offline. The value is static, so finally clears it
                // for later tests.
                CrossConnectivity.IsConnectedOverride = false;
                try
                {
                    run.Host.Do("menu");
                    run.Tap("Home");
                    Assert.Contains("[Alert] Alert: Something went wrong, Please check you have an active internet connection.Then try again.", run.Alerts());
                    Assert.Contains("RETRY", run.Screen);
                    // Offline, home shows the RETRY stack and keeps punch in disabled.
                    Assert.Contains("PUNCH IN (disabled)", run.Screen);
                }
                finally
                {
                    CrossConnectivity.IsConnectedOverride = null;
                }
                // Connectivity is back, so RETRY reloads home and the retry stack goes away.
                run.Tap("RETRY");
                Assert.DoesNotContain("RETRY", run.Screen);

                // With the server down the home load fails. A SCHEDULE tap afterwards still draws
                // the punch-in alert instead of opening a list.
                run.WithServerDown(() =>
                {
                    run.Host.Do("menu");
                    run.Tap("Home");
                    run.Alerts();
                    run.Tap("SCHEDULE");
                });
                Assert.Contains("[Alert] Alert: Looks like you have not punched in, Please punch in first.", run.Alerts());
            }
        }

        [Fact]
        public void HomeOffersANewerVersionFromTheStore()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                // Reporting 2.0 from the store makes home offer an update. The queued y accepts
                // it, which opens the store exactly once.
                CrossLatestVersion.SetLatestVersion("2.0");
                try
                {
                    var opened = CrossLatestVersion.StoreOpenCount;
                    run.Answers.Enqueue("y");
                    run.Host.Do("menu");
                    run.Tap("Home");
                    Assert.Contains("There is a new version 2.0 of this App is available.", run.Output);
                    Assert.Equal(opened + 1, CrossLatestVersion.StoreOpenCount);
                }
                finally
                {
                    // Cleared even on failure, so later tests see no newer version.
                    CrossLatestVersion.SetLatestVersion(null);
                }
            }
        }

        [Fact]
        public void PunchInAndOutFromHomeAreRecorded()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                run.Tap("PUNCH OUT");
                Assert.Contains("[Alert] Alert: Looks like you have not punched in, Please punch in first.", run.Alerts());

                // With the server down, PUNCH OUT gives the connection alert instead of an
                // unhandled error.
                run.WithServerDown(() => run.Tap("PUNCH OUT"));
                Assert.Contains("[Alert] Alert: Something went wrong, Please check you have an active internet connection.Then try again.", run.Alerts());
                Assert.Empty(run.Host.Errors);

                run.Tap("PUNCH IN");
                // Punch in disables the button and leaves one server record that is signed in but
                // not out. PUNCH OUT then marks that same record signed out, dated today.
                Assert.Contains("PUNCH IN (disabled)", run.Screen);
                var api = new GenericRepository();
                var record = api.GetListAsyncList<Attendance>(Api + "Attendance/isSignIn?Userid=101").Result.Single();
                Assert.True(record.IsSignIn);
                Assert.False(record.IsSignOut);

                run.Tap("PUNCH OUT");
                record = api.GetListAsyncList<Attendance>(Api + "Attendance/isSignIn?Userid=101").Result.Single();
                Assert.True(record.IsSignOut);
                Assert.Equal(Today, record.DateTime);
                Assert.Contains("PUNCH OUT (disabled)", run.Screen);
            }
        }

        [Fact]
        public void AttendancePunchesInThenOutWithPhotoAndPosition()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                run.Host.Do("menu");
                run.Tap("Attendance");
                // Opening Attendance punches in: the page holds an existing photo file path, and
                // the server a record with the position's latitude.
                var page = run.Page<PunchInOutPageViewModel>();
                Assert.True(System.IO.File.Exists(page.UserImage));

                var api = new GenericRepository();
                var record = api.GetListAsyncList<Attendance>(Api + "Attendance/isSignIn?Userid=101").Result.Single();
                // SignIn holds the date, a space, then the time. Split with a count of 2 keeps the
                // time whole, so "dd/MM/yyyy 10:30 AM" gives "10:30 AM".
                Assert.Equal("You have signed in successfully at " + record.SignIn.Split(new[] { ' ' }, 2)[1], page.SignText);
                Assert.Equal("19.076", record.SignInLat);

                // A second visit to Attendance signs out and records the longitude on the server.
                run.Host.Do("menu");
                run.Tap("Attendance");
                Assert.StartsWith("You have signed out successfully at ", run.Page<PunchInOutPageViewModel>().SignText);
                Assert.Contains(api.GetListAsyncList<Attendance>(Api + "Attendance/isSignIn?Userid=101").Result, a => a.IsSignOut && a.SignOutLng == "72.8777");

                // A third visit with the server down ends in the connection alert, with no error.
                run.WithServerDown(() =>
                {
                    run.Host.Do("menu");
                    run.Tap("Attendance");
                });
                Assert.Contains("[Alert] Alert: Something went wrong, Please check you have an active internet connection.Then try again.", run.Alerts());
                Assert.Empty(run.Host.Errors);
            }
        }

        [Fact]
        public void AttendanceRefusesAMockPosition()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                // Under a mock position the page alerts and punches nothing in, so the server
                // holds no record for 101.
                run.WithMockPosition(() =>
                {
                    run.Host.Do("menu");
                    run.Tap("Attendance");
                });
                Assert.Contains(run.Alerts(), a => a.StartsWith("[Alert] Alert - Mock Location Detected"));
                Assert.Empty(new GenericRepository().GetListAsyncList<Attendance>(Api + "Attendance/isSignIn?Userid=101").Result);
            }
        }

        [Fact]
        public void APicOneUserAddsACallFromTheCurrentPosition()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000003");
                // For user 103, ADD CALL posts a call right away with the fixed text Call Added
                // and the current latitude.
                run.Tap("PUNCH IN");
                run.Tap("ADD CALL");

                var call = new GenericRepository().GetListAsyncList<CallDetail>(Api + "CallDetails/Get3ByUserId?UserId=103").Result.Single();
                Assert.Equal("Call Added", call.Description);
                Assert.Equal("19.076", call.Lat);
                Assert.Contains("Call Added", run.Screen);
                Assert.Contains("<Plus>", run.Screen);
            }
        }

        [Fact]
        public void SignOutClearsTheLocalDataAndARestartKeepsASignedInUser()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                // A second host, started while the first run is still open, finds the stored login
                // and opens on home. Its input function returns null and its output goes to a
                // buffer nobody reads.
                using (var again = new PhoneHost(() => null, new System.IO.StringWriter()) { EchoInput = false })
                {
                    again.Start();
                    Assert.IsType<HomePageViewModel>(again.BindingContext);
                }
            }
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                run.Host.Do("menu");
                // Logout asks first: Cancel stays on home, and confirming Logout returns to
                // sign-in and empties the stored login and clients.
                run.Tap("Logout");
                run.Tap("Cancel");
                Assert.IsType<HomePageViewModel>(run.Host.BindingContext);

                run.Host.Do("menu");
                run.Tap("Logout");
                run.Tap("Logout");

                Assert.IsType<SigninPageViewModel>(run.Host.BindingContext);
                Assert.Empty(Realm.GetInstance().All<UserLogin>());
                Assert.Empty(Realm.GetInstance().All<Clients>());
            }
        }
    }
}
