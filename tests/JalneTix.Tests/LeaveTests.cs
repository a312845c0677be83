/*
 * Drives the app end to end through PhoneRun to check reports, leave requests and approvals,
 * travel-allowance claims, notifications and the About page. Each test signs in by mobile number,
 * taps PUNCH IN to reach the home actions, and moves by tapping the numbered control whose line
 * holds some text. Switching user means signing out through the menu first. Results are checked on
 * the printed screen and by reading records back from the server through GenericRepository.
 */
using System;
using System.Linq;
using JalneTix.Models;
using JalneTix.Services;
using JalneTix.ViewModels;
using Realms;
using Xunit;

namespace JalneTix.Tests
{
    public class LeaveTests
    {
        /// <summary>
        /// Server address handed to GenericRepository; RulesTests shows Rebase keeping such a URL's
        /// path and query while taking scheme and host from AppSettings.ApiBaseUrl.
        /// </summary>
        const string Api = "https://welritec-api.example/api/";

        /// <summary>
        /// Day(0) is today and Day(5) is five days on, both as dd/MM/yyyy, the form the screens and
        /// Leave.DOF carry.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("dd/MM/yyyy");

        static void SignOut(PhoneRun run)
        {
            run.Host.Do("menu");
            // The first Logout is the menu entry; the second is looked up on the screen that tap
            // opens.
            run.Tap("Logout");
            run.Tap("Logout");
        }

        [Fact]
        public void ReportsOfferFourPagesToARepresentativeAndSixToAManager()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                run.Tap("PUNCH IN");
                run.Tap("REPORTS");
                Assert.DoesNotContain("ADD TEAM TOUR PLANS", run.Screen);
                // Each report item must open a page whose screen starts with its title banner;
                // back returns to the list for the next item.
                foreach (var (item, title) in new[] { ("TRAVEL ALLOWANCE", "TA-Reports"), ("LEAVE REPORTS", "Leave Reports"), ("CALL REPORTS", "Call Reports"), ("HOLIDAYS", "Holidays") })
                {
                    run.Tap(item);
                    Assert.StartsWith("== " + title + " ==", run.Screen);
                    run.Host.Do("back");
                }
                SignOut(run);

                run.SignIn("9000000002");
                run.Tap("PUNCH IN");
                run.Tap("REPORTS");
                run.Tap("ADD TEAM TOUR PLANS");
                Assert.IsType<EditTourPlansViewModel>(run.Host.BindingContext);
                run.Host.Do("back");
                run.Tap("VIEW TEAM CALL REPORTS");
                Assert.IsType<EmployeeCallReportsViewModel>(run.Host.BindingContext);
            }
        }

        [Fact]
        public void HolidaysListTheOrganisationsDaysWithWeekdays()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                run.Tap("PUNCH IN");
                run.Tap("REPORTS");
                run.Tap("HOLIDAYS");
                Assert.Contains("Diwali | 08/11/2026 - 09/11/2026 | Sunday - Monday", run.Screen);
                // The list must hold exactly three rows.
                Assert.Equal(3, run.Screen.Split('\n').Count(l => l.Contains("[row]")));
            }
        }

        [Fact]
        public void ApplyingForLeaveNeedsATypeAndAReasonAndPostsItPending()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                run.Tap("PUNCH IN");
                run.Tap("APPLY LEAVE");
                // An empty form fails on leave type first; the reason alert appears only once a
                // type is set.
                run.Tap("Submit");
                Assert.Contains("[Alert] Alert: Please select leave type.", run.Alerts());
                run.Type("Leave Type", "Sick");
                run.Tap("Submit");
                Assert.Contains("[Alert] Alert: Please enter leave reason.", run.Alerts());

                run.Type("[date]", Day(5));
                // Typing into the first date control leaves two date lines showing that day.
                Assert.Equal(2, run.Screen.Split('\n').Count(l => l.Contains("[date] " + Day(5))));
                run.Type("Leave Reason", "Fever");
                run.Tap("Submit");

                Assert.Contains("[Alert] Alert: Leave applied successfully.", run.Alerts());
                Assert.IsType<HomePageViewModel>(run.Host.BindingContext);
                // The stored leave keeps the typed date, starts Pending, and puts the reason in
                // Reasons and the applicant's display name in Description.
                var leave = new GenericRepository().GetListAsyncList<Leave>(Api + "Leaves/ByUserId?userId=101").Result.First();
                Assert.Equal("Sick", leave.TypeOfLeave);
                Assert.Equal(Day(5), leave.DOF);
                Assert.Equal("Pending", leave.IsAppRovedText);
                Assert.Equal(("Fever", "Ravi Kumar"), (leave.Reasons, leave.Description));
            }
        }

        [Fact]
        public void AManagersApprovalShowsInTheApplicantsLeaveReports()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                run.Tap("PUNCH IN");
                run.Tap("REPORTS");
                run.Tap("LEAVE REPORTS");
                // The representative's list is expected to start with one pending leave and no
                // approval entry.
                Assert.Contains("Pending", run.Screen);
                Assert.DoesNotContain("Approve Leave", run.Screen);
                SignOut(run);

                run.SignIn("9000000002");
                run.Tap("PUNCH IN");
                run.Tap("REPORTS");
                run.Tap("LEAVE REPORTS");
                Assert.Contains("No Record Found", run.Screen);
                run.Tap("Approve Leave");
                Assert.IsType<LeavesToApprovedViewModel>(run.Host.BindingContext);
                Assert.Contains("Ravi Kumar", run.Screen);
                // Accept turns the row Approved and removes its Accept control.
                run.Tap("Accept");
                Assert.Contains("Approved", run.Screen);
                Assert.DoesNotContain("Accept", run.Screen);
                SignOut(run);

                run.SignIn("9000000001");
                run.Tap("PUNCH IN");
                run.Tap("REPORTS");
                run.Tap("LEAVE REPORTS");
                Assert.Contains("Approved", run.Screen);
                // Single also requires user 101 to have exactly one leave on the server.
                Assert.Equal("Approved", new GenericRepository().GetListAsyncList<Leave>(Api + "Leaves/ByUserId?userId=101").Result.Single().IsApproved);
            }
        }

        [Fact]
        public void AManagerApprovesAndRejectsTravelAllowanceClaims()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000002");
                run.Tap("PUNCH IN");
                run.Tap("REPORTS");
                run.Tap("TRAVEL ALLOWANCE");
                run.Tap("Approve TA-Requests");
                Assert.IsType<AllowanceToApproveViewModel>(run.Host.BindingContext);
                // Tap acts on the first numbered line holding the text, so Reject hits the topmost
                // claim and Accept hits the topmost claim still offering Accept.
                run.Tap("Reject");
                run.Tap("Accept");

                var claims = new GenericRepository().GetListAsyncList<TravelAllowance>(Api + "TravelAllowances/ByReportingTo?id=102").Result;
                // Ordered by id the claims read rejected, approved, approved, and the rejected
                // claim records an approved amount of 0.
                Assert.Equal(new[] { "no", "yes", "yes" }, claims.OrderBy(c => c.Id).Select(c => c.IsApproved));
                Assert.Equal(new[] { 0, 2000, 3100 }, claims.OrderBy(c => c.Id).Select(c => c.ApprovedAllowance));
                SignOut(run);

                run.SignIn("9000000001");
                run.Tap("PUNCH IN");
                run.Tap("REPORTS");
                run.Tap("TRAVEL ALLOWANCE");
                Assert.DoesNotContain("Approve TA-Requests", run.Screen);
                Assert.Contains("Rejected", run.Screen);
                // Exactly one screen line may mention Approved.
                Assert.Equal(1, run.Screen.Split('\n').Count(l => l.Contains("Approved")));
            }
        }

        [Fact]
        public void ATappedNotificationOpensItsPageFromHomeOnce()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000002");
                foreach (var (type, page) in new[] { ("LeaveApplied", typeof(LeavesToApprovedViewModel)), ("LeaveStatus", typeof(ApprovedLeavesViewModel)), ("TAApplied", typeof(AllowanceToApproveViewModel)), ("TAStatus", typeof(AllReportViewModel)) })
                {
                    // Each notification must open its page directly; going Home through the menu
                    // before the next one makes every notification start from the home screen.
                    run.Host.Do("notify " + type);
                    Assert.IsType(page, run.Host.BindingContext);
                    run.Host.Do("menu");
                    run.Tap("Home");
                    Assert.Contains("SCHEDULE", run.Screen);
                }
            }
        }

        [Fact]
        public void AboutFromTheMenuHandsItsAddressToThePlatform()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                run.Host.Do("menu");
                run.Tap("About");
                Assert.StartsWith("== About ==", run.Screen);
                run.Tap("Learn more");
                // The address reaches the platform, which prints an [open] line to the output log
                // rather than to the screen, so Output is searched.
                Assert.Contains("[open] https://xamarin.com/platform", run.Output);
            }
        }
    }
}
