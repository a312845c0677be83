/*
 * Drives tour planning end to end through PhoneRun: a representative plans, browses and deletes
 * visits and adds a client mid-plan, and a manager plans for an employee. Results are checked on
 * the printed screen and alerts, in the local Realm database, and in plans read back from the
 * server through GenericRepository. OpenClientsOfMumbai is the shared path from the month view to
 * the client list.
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
    public class PlansTests
    {
        const string Api = "https://welritec-api.example/api/";

        /// <summary>
        /// Day(0) is today as dd/MM/yyyy, the form the create page, the schedule headers and
        /// TourPlan.Date carry.
        /// </summary>
        static string Day(int days) => DateTime.Today.AddDays(days).ToString("dd/MM/yyyy");

        /// <summary>From the month view: + , a date, a city, then the client list.</summary>
        static void OpenClientsOfMumbai(PhoneRun run, string date)
        {
            run.Tap("<Plus>");
            run.Type("[date]", date);
            // Asking for clients before a city is chosen must raise an alert, not open the list.
            run.Tap("Select Client");
            Assert.Contains("[Alert] Alert: Please select city first.", run.Alerts());
            run.Tap("[entry]");
            // The city search must filter Pune out for 'mum', and after Mumbai is picked the
            // create page still shows the date.
            run.Type("Search Here", "mum");
            Assert.DoesNotContain("Pune", run.Screen);
            run.Tap("Mumbai");
            Assert.Contains(date, run.Screen);
            run.Tap("Select Client");
            Assert.IsType<SelectClientViewModel>(run.Host.BindingContext);
        }

        [Fact]
        public void ARepresentativePlansVisitsForADayAndDeletesOne()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                run.Tap("PUNCH IN");
                run.Tap("SCHEDULE");
                Assert.Contains("No Record Found", run.Screen);

                OpenClientsOfMumbai(run, Day(0));
                Assert.Contains("Dr. Anil Deshmukh", run.Screen);
                Assert.DoesNotContain("Dr. Prakash Joshi", run.Screen);
                run.Tap("Submit");
                Assert.Contains("[Alert] Alert: Please select at least one client.", run.Alerts());
                // Tap takes the first [switch off] line, so the first tap selects the client
                // matching 'rao' and the second, after the wider search 'a', selects the first
                // client still off: two clients end up selected.
                run.Type("Search Here", "rao");
                Assert.DoesNotContain("Dr. Anil Deshmukh", run.Screen);
                run.Tap("[switch off]");
                run.Type("Search Here", "a");
                run.Tap("[switch off]");
                // With the server address on a closed port, Submit must end in the connection
                // alert, with no unhandled error recorded by the host.
                run.WithServerDown(() => run.Tap("Submit"));
                Assert.Contains("[Alert] Alert: Something went wrong, Please check you have an active Internet connection.Then try again.", run.Alerts());
                Assert.Empty(run.Host.Errors);

                // With the server back, the without-joint-call choice sends the plan and returns
                // Home, listing both clients as Pending in Mumbai.
                run.Tap("Submit without joint call");
                Assert.Contains("[Alert] Success: Tour Plan has been added successfully.", run.Alerts());
                Assert.IsType<HomePageViewModel>(run.Host.BindingContext);
                Assert.Contains("Dr. Sunita Rao | Mumbai | Pending", run.Screen);
                Assert.Contains("Dr. Anil Deshmukh | Mumbai | Pending", run.Screen);

                run.Tap("SCHEDULE");
                Assert.Contains("-- " + Day(0) + " --", run.Screen);
                // The queued 'y' answers the delete confirmation; Trash removes the first plan of
                // the day, leaving one of the two on the server.
                run.Answers.Enqueue("y");
                run.Tap("<Trash>");
                Assert.Contains("[Alert] Alert: Tour plan deleted successfully.", run.Alerts());
                Assert.Single(new GenericRepository().GetListAsyncList<TourPlan>(Api + "TourPlan/ByUserIdCurrentDate?id=101").Result);
            }
        }

        [Fact]
        public void TheMonthViewMovesBetweenMonthsAndKeepsVerifiedPlans()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                var api = new GenericRepository();
                // Plans today straight on the server, reads the plan back for its id and posts a
                // call detail against it.
                api.PutTourPlanAsync(new System.Collections.ObjectModel.ObservableCollection<TourPlan>
                {
                    new TourPlan { UserId = 101, CityId = 1, ClientId = 1, Date = Day(0) }
                }, Api + "TourPlan/PostTour").Wait();
                var plan = api.GetListAsyncList<TourPlan>(Api + "TourPlan/ByUserIdCurrentDate?id=101").Result.Single();
                api.PostAsyncSingle(new CallDetail { TourPlanId = plan.Id, UserId = 101, ClientId = 1, Date = Day(0) }, Api + "CallDetails").Wait();
                run.Tap("PUNCH IN");
                run.Tap("SCHEDULE");

                // A plan with a call detail shows Completed and offers no delete control.
                Assert.Contains("Completed", run.Screen);
                Assert.DoesNotContain("<Trash>", run.Screen);
                // Next month and the month before this one are empty; the calendar button brings
                // today's section back.
                run.Tap("<ArrowRight>");
                Assert.Contains("No Record Found", run.Screen);
                run.Tap("<ArrowLeft>");
                run.Tap("<ArrowLeft>");
                Assert.Contains("No Record Found", run.Screen);
                run.Tap("<Calendar>");
                Assert.Contains("-- " + Day(0) + " --", run.Screen);
            }
        }

        [Fact]
        public void AClientAddedWhilePlanningIsOffered()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000001");
                run.Tap("PUNCH IN");
                run.Tap("SCHEDULE");
                OpenClientsOfMumbai(run, Day(2));

                run.Tap("Add client");
                run.Type("First name", "Neha");
                run.Type("Last name", "Joshi");
                run.Type("Specialization", "Dentist");
                run.Type("Mobile", "9866666666");
                run.Type("Qualification", "BDS");
                run.Type("Address", "5 Hill Road");
                run.Tap("Select City");
                run.Tap("Mumbai");
                run.Tap("Save");

                // Saving returns to the create page with the date kept and stores the typed fields
                // in the run's fresh local database.
                Assert.IsType<CreateTourPlanViewModel>(run.Host.BindingContext);
                Assert.Contains(Day(2), run.Screen);
                Assert.Single(Realm.GetInstance().All<Clients>().Where(c => c.FName == "Neha" && c.Qualification == "BDS" && c.Address == "5 Hill Road"));
                run.Tap("Select Client");
                Assert.Contains("Dr. Neha Joshi", run.Screen);
            }
        }

        [Fact]
        public void AManagerPlansForAnEmployee()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000002");
                run.Tap("PUNCH IN");
                run.Tap("REPORTS");
                run.Tap("ADD TEAM TOUR PLANS");
                run.Tap("Select an Employee");
                run.Tap("Ravi Kumar");
                Assert.Contains("No Record Found", run.Screen);

                run.Tap("<Plus>");
                // The create page arrives with the selected employee's name shown.
                Assert.Contains("Ravi Kumar", run.Screen);
                run.Type("[date]", Day(3));
                run.Tap("Select City");
                run.Tap("Pune");
                run.Tap("Select Client");
                Assert.Contains("Dr. Prakash Joshi", run.Screen);
                run.Tap("[switch off]");
                run.Tap("Submit");
                run.Tap("Submit without joint call");
                Assert.Contains("[Alert] Success: Tour Plan has been added successfully.", run.Alerts());

                var later = DateTime.Today.AddDays(3);
                // Queries the planned date's month and year, not today's, since three days ahead
                // can fall in the next month or year.
                var plans = new GenericRepository().GetListAsyncList<TourPlan>(Api + "TourPlan/ByUserIdMonth?id=101&month=" + later.Month + "&year=" + later.Year).Result;
                Assert.Equal(Day(3), plans.Single().Date);
                // The plan is stored for user 101 with the Pune client's id 3 and starts
                // unverified.
                Assert.Equal(3, plans.Single().ClientId);
                Assert.False(plans.Single().IsVerified);
            }
        }
    }
}
