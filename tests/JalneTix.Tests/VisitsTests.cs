/*
 * Records visits against tour plans, adds unscheduled calls and new clients, and pages through
 * monthly call reports. Plans and calls are mostly set up straight on the server through
 * GenericRepository. The test then drives the screens with PhoneRun and reads the results back
 * from the server or the local Realm store. Follow-up dates are tested both ways: switched on, a
 * save posts a new plan; refused under a mock position and then switched off, a save posts no
 * plan. Plan Ids must stay consecutive for the second kind of check to hold.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using JalneTix.Models;
using JalneTix.Services;
using JalneTix.ViewModels;
using Realms;
using Xunit;

namespace JalneTix.Tests
{
    public class VisitsTests
    {
        const string Api = "https://welritec-api.example/api/";

        /// <summary>
        /// Today plus the given number of days in dd/MM/yyyy, the form plan and call dates use.
        /// Day(0) is today and Day(3) three days on.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("dd/MM/yyyy");

        /// <summary>
        /// Posts one plan for user 101 in city 1 today for the given client. It returns the last of
        /// today's plans, which each caller uses as the one just posted.
        /// </summary>
        static TourPlan PlanForToday(GenericRepository api, int clientId = 1)
        {
            api.PutTourPlanAsync(new ObservableCollection<TourPlan> { new TourPlan { UserId = 101, CityId = 1, ClientId = clientId, Date = Day(0) } }, Api + "TourPlan/PostTour").Wait();
            // Calls that compare Ids rely on each posted plan taking the next Id.
            return api.GetListAsyncList<TourPlan>(Api + "TourPlan/ByUserIdCurrentDate?id=101").Result.Last();
        }

        /// <summary>
        /// Sets a follow-up date, has the save refused for a mock position, then turns the follow-up
        /// off again.
        /// </summary>
        static void RefuseSaveWithFollowUp(PhoneRun run, string save, int days)
        {
            // Tapping the switch shown as off turns the follow-up on, so the date entry can take a
            // value.
            run.Tap("[switch off]");
            run.Type("[date]", Day(days));
            // Only the save under the mock position is refused; the typed date stays on the form.
            run.WithMockPosition(() => run.Tap(save));
            Assert.Contains(run.Alerts(), a => a.StartsWith("[Alert] Alert - Mock Location Detected"));
            // The switch is turned off again, so the caller's next save must ignore the date still
            // typed.
            run.Tap("[switch on]");
        }

        [Fact]
        public void RecordingAVisitCompletesThePlanAndPlansTheNextCall()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                var api = new GenericRepository();
                var plan = PlanForToday(api);
                // The plan was posted before punch in, so home lists it as Pending and tapping it
                // opens the visit form.
                run.Tap("PUNCH IN");
                run.Tap("Dr. Anil Deshmukh | Mumbai | Pending");
                Assert.IsType<AddVisitsDetailsViewModel>(run.Host.BindingContext);

                // Save checks the outcome first, then the description, with one alert for each.
                run.Tap("Save");
                Assert.Contains("[Alert] Alert: Please select an outcome first.", run.Alerts());
                run.Type("Call Outcomes", "Positive");
                run.Tap("Save");
                Assert.Contains("[Alert] Alert: Please add some Description.", run.Alerts());
                // The joint-call pick is stored as the other user's Id, checked below as 102.
                run.Type("Joint Call", "Meera Shah");
                run.Type("Description", "Discussed samples");
                run.Tap("[switch off]");
                run.Type("[date]", Day(3));
                run.Tap("Save");

                Assert.Contains("Dr. Anil Deshmukh | Mumbai | Completed", run.Screen);
                var call = api.GetAsync<CallDetail>(Api + "CallDetails/ByTourPlanId?id=" + plan.Id).Result;
                Assert.Equal("Positive", call.Outcome);
                Assert.Equal(102, call.JointUserId);
                Assert.Equal("19.076", call.Lat);
                Assert.Equal(Day(3), call.NextCall);
                var later = DateTime.Today.AddDays(3);
                // The follow-up plan is fetched by the month and year of the follow-up date
                // itself, since three days on can fall in the next month or year.
                var next = api.GetListAsyncList<TourPlan>(Api + "TourPlan/ByUserIdMonth?id=101&month=" + later.Month + "&year=" + later.Year).Result;
                // The follow-up creates an unverified plan for the same client on that date.
                Assert.Contains(next, p => p.Date == Day(3) && p.ClientId == 1 && !p.IsVerified);

                // A refused save with a follow-up date, then one without: no undated plan is posted.
                var second = PlanForToday(api, 2);
                run.Host.Do("menu");
                run.Tap("Home");
                run.Tap("Dr. Sunita Rao | Mumbai | Pending");
                run.Type("Call Outcomes", "Neutral");
                run.Type("Description", "Left samples");
                RefuseSaveWithFollowUp(run, "Save", 4);
                run.Tap("Save");
                Assert.Contains("Dr. Sunita Rao | Mumbai | Completed", run.Screen);
                // Had the refused save or the dateless save posted a plan, the next plan's Id
                // would skip past second.Id + 1.
                Assert.Equal(second.Id + 1, PlanForToday(api).Id);
            }
        }

        [Fact]
        public void ACompletedPlanShowsTheCallRecordedForIt()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                var api = new GenericRepository();
                var plan = PlanForToday(api);
                // The call is posted straight to the server with every field set, so the view is
                // tested without the form.
                api.PostAsyncSingle(new CallDetail { TourPlanId = plan.Id, UserId = 101, ClientId = 1, Date = Day(0), Time = "10:30 AM", Outcome = "Neutral", Description = "Left samples", JointUserId = 102, NextCall = Day(5) }, Api + "CallDetails").Wait();
                run.Tap("PUNCH IN");
                // With a call recorded, the plan's Completed row opens the read-only view.
                run.Tap("Completed");

                Assert.IsType<ShowVisitsDetailsViewModel>(run.Host.BindingContext);
                foreach (var shown in new[] { "Dr. Anil Deshmukh", "Neutral", "Left samples", "10:30 AM", "Meera Shah", Day(5) })
                    Assert.Contains(shown, run.Screen);
            }
        }

        [Fact]
        public void AnUnscheduledCallNeedsCityAndClientAndIsListed()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                run.Tap("PUNCH IN");
                run.Tap("UNSCHEDULED CALLS");
                Assert.Contains("No Record Found", run.Screen);
                run.Tap("Add Unscheduled Call");

                // Submitting an empty form shows both required-field messages on the screen rather
                // than in an alert.
                run.Tap("Submit");
                Assert.Contains("City is required.", run.Screen);
                Assert.Contains("Clients is required.", run.Screen);
                run.Tap("[entry]");
                // Typing "pu" filters the city list, hiding Mumbai. The prompt still adds Thane,
                // and Pune is then picked.
                run.Type("Search Here", "pu");
                Assert.DoesNotContain("Mumbai", run.Screen);
                run.Answers.Enqueue("Thane");
                run.Tap("+ New city");
                Assert.Contains("[Alert] Alert: City Added Successfully.", run.Alerts());
                run.Tap("Pune");
                Assert.Contains("Pune", run.Screen);

                run.Tap("Select Client");
                // The client picker lists only the chosen city's clients.
                Assert.DoesNotContain("Dr. Anil Deshmukh", run.Screen);
                run.Tap("Dr. Prakash Joshi");
                run.Type("Call Outcomes", "Neutral");
                run.Type("Add description", "Met at the clinic");
                RefuseSaveWithFollowUp(run, "Submit", 2);
                run.Tap("Submit");

                Assert.IsType<HomePageViewModel>(run.Host.BindingContext);
                run.Tap("UNSCHEDULED CALLS");
                Assert.Contains("Dr. Prakash Joshi | " + Day(0) + " | Neutral", run.Screen);
                // An unscheduled call is stored with TourPlanId 0 and listed by client, date and
                // outcome.
                Assert.Equal(0, new GenericRepository().GetListAsyncList<CallDetail>(Api + "CallDetails/UnscheduledByUserId?userId=101").Result.Single().TourPlanId);
                // The switched-off follow-up posted no plan, so the first plan now takes Id 1.
                Assert.Equal(1, PlanForToday(new GenericRepository()).Id);
            }
        }

        [Fact]
        public void AddingAClientChecksTheFormAndStoresTheNewDoctor()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                run.Tap("PUNCH IN");
                run.Tap("UNSCHEDULED CALLS");
                run.Tap("Add Unscheduled Call");
                run.Tap("[entry]");
                run.Tap("Nashik");
                run.Tap("Select Client");
                run.Tap("Add client");

                run.Tap("Save");
                Assert.Contains("First name is required.", run.Screen);
                Assert.Contains("Mobile is required.", run.Screen);
                Assert.Contains("City is required.", run.Screen);
                run.Type("First name", "Sunil");
                run.Type("Last name", "Rao");
                // A mobile with letters shows the error, and the field is then found by that error
                // text, so the next Type fills it.
                run.Type("Mobile", "98ab");
                Assert.Contains("Enter valid mobile number", run.Screen);
                run.Type("Enter valid mobile number", "9822000011");
                run.Type("Qualification", "MBBS");
                run.Type("Address", "9 College Road");
                run.Type("Landline No.", "0253222333");
                // Tapping the city error text opens the city picker.
                run.Tap("City is required.");
                run.Type("Search Here", "as");
                // The list is filtered again from all cities on each change, so going from "as" to
                // "a" brings Mumbai back.
                run.Type("Search Here", "a");
                Assert.Contains("Mumbai", run.Screen);
                run.Tap("Nashik");
                run.Tap("Save");
                // Speciality is checked only once the form's other fields are valid.
                Assert.Contains("[Alert] Alert: Please Select Speciality.", run.Alerts());
                run.Type("Specialization", "Physician");
                run.Tap("Save");
                Assert.Contains("[Alert] Alert: Client Added Successfully.", run.Alerts());
                // The new client is stored locally with every typed field and the picked city's
                // Id.
                Assert.Single(Realm.GetInstance().All<Clients>().Where(c => c.FName == "Sunil" && c.CityId == 3 && c.Qualification == "MBBS" && c.Address == "9 College Road" && c.LandNumber == "0253222333"));

                run.Tap("UNSCHEDULED CALLS");
                run.Tap("Add Unscheduled Call");
                run.Tap("[entry]");
                run.Tap("Nashik");
                run.Tap("Select Client");
                // The saved client is offered in the picker for its city.
                Assert.Contains("Dr. Sunil Rao", run.Screen);
                run.Tap("Add client");
                run.Type("First name", "Sunil");
                run.Type("Last name", "Rao");
                run.Type("Mobile", "9822000011");
                run.Type("Specialization", "Physician");
                run.Tap("Select City");
                run.Tap("Nashik");
                run.Tap("Save");
                // Same name and mobile again is refused, with the doctor's name in the message.
                Assert.Contains("[Alert] Alert: Dr. Sunil Rao Already Exist.", run.Alerts());
            }
        }

        [Fact]
        public void CallReportsGroupAMonthsCallsByDate()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                var api = new GenericRepository();
                var first = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 1);
                // Two calls on the 5th of last month and one on the 10th, so last month has two
                // date groups holding three rows between them.
                foreach (var day in new[] { first.AddMonths(-1).AddDays(4), first.AddMonths(-1).AddDays(4), first.AddMonths(-1).AddDays(9) })
                    api.PostAsyncSingle(new CallDetail { UserId = 101, ClientId = 2, Date = day.ToString("dd/MM/yyyy"), Time = "9:00 AM", Description = "Call" }, Api + "CallDetails").Wait();
                run.Tap("PUNCH IN");
                run.Tap("REPORTS");
                run.Tap("CALL REPORTS");
                // The current month has no calls.
                Assert.Contains("No Record Found", run.Screen);

                // Each arrow moves one month: left shows last month grouped under "-- date --"
                // headers, and a second left shows an empty month.
                run.Tap("<ArrowLeft>");
                var screen = run.Screen;
                Assert.Contains("-- " + first.AddMonths(-1).AddDays(4).ToString("dd/MM/yyyy") + " --", screen);
                Assert.Contains("-- " + first.AddMonths(-1).AddDays(9).ToString("dd/MM/yyyy") + " --", screen);
                Assert.Equal(3, screen.Split('\n').Count(l => l.Contains("Dr. Sunita Rao")));
                run.Tap("<ArrowLeft>");
                Assert.Contains("No Record Found", run.Screen);
                run.Tap("<Calendar>");
                Assert.Contains("No Record Found", run.Screen);
                run.Tap("<ArrowRight>");
                Assert.Contains("No Record Found", run.Screen);
            }
        }

        [Fact]
        public void AManagerSeesAnEmployeesCallsOfTheMonth()
        {
            using (var run = new PhoneRun())
            {
                // The call for user 101 is posted before the manager signs in, so it is already on
                // the server when the report loads.
                new GenericRepository().PostAsyncSingle(new CallDetail { UserId = 101, ClientId = 2, Date = Day(0), Time = "10:00 AM", Description = "Team call" }, Api + "CallDetails").Wait();
                run.SignIn("9000000002");
                run.Tap("PUNCH IN");
                run.Tap("REPORTS");
                run.Tap("VIEW TEAM CALL REPORTS");
                run.Tap("Select an Employee");
                run.Tap("Ravi Kumar");

                Assert.IsType<EmployeeCallReportsViewModel>(run.Host.BindingContext);
                Assert.Contains("Ravi Kumar", run.Screen);
                Assert.Contains("Dr. Sunita Rao | 10:00 AM", run.Screen);
                // The call is dated today, so the month after it has no records.
                run.Tap("<ArrowRight>");
                Assert.Contains("No Record Found", run.Screen);
            }
        }
    }
}
