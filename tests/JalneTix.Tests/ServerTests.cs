/*
 * Checks server replies for clients, tour plans, calls and user mappings through
 * GenericRepository, and drives two picker screens with PhoneRun. Each of the first three tests
 * posts into its own freshly started server, so Single() over its lists sees only the seeded data
 * and what that test posted.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Api;
using JalneTix.Constants;
using JalneTix.Models;
using JalneTix.Services;
using JalneTix.ViewModels;
using Realms;
using Xunit;

namespace JalneTix.Tests
{
    /// <summary>
    /// The server stand-in's rules, through the app's own repository.
    /// </summary>
    public class ServerTests
    {
        /// <summary>
        /// Starts a server on port 0, so the OS picks a free port. It points AppSettings.ApiBaseUrl
        /// at the address actually bound before building the repository, then runs the test body.
        /// The finally block stops the server even when an assertion throws, and xUnit awaits the
        /// returned task for each Fact.
        /// </summary>
        static async Task<GenericRepository> Server(Func<GenericRepository, Task> use)
        {
            var server = ApiServer.Start("http://127.0.0.1:0");
            try
            {
                AppSettings.ApiBaseUrl = server.Urls.First();
                var repository = new GenericRepository();
                await use(repository);
                return repository;
            }
            finally
            {
                await server.StopAsync();
            }
        }

        /// <summary>
        /// Every request URL in these tests is this prefix plus a resource path.
        /// </summary>
        const string Api = "https://welritec-api.example/api/";

        [Fact]
        public Task ARepeatedClientIsRefusedAndANewOneIsListed() => Server(async api =>
        {
            var client = new Clients { FName = "Neha", LName = "Joshi", Mobile = 9866666666, CityId = 2, UserId = "101", OrganisationId = 1 };
            // The server fills CityName from CityId, so CityId 2 comes back as Pune.
            var added = await api.PostAsyncSingle(client, Api + "Client");
            Assert.NotEqual(0, added.Id);
            Assert.Equal("Pune", added.CityName);

            // Posting the same client again is refused without throwing: the reply has Id 0 and
            // the message Already Exist.
            var again = await api.PostAsyncSingle(client, Api + "Client");
            Assert.Equal(0, again.Id);
            Assert.Equal("Already Exist", again.Message);

            var mine = await api.GetListAsyncList<Clients>(Api + "Client/ByUserId?userId=101");
            Assert.Contains(mine, c => c.Id == added.Id);
        });

        [Fact]
        public Task ACallForAPlanMarksThePlanVerified() => Server(async api =>
        {
            var today = DateTime.Today.ToString("dd/MM/yyyy");
            // PostTour answers with the text Added. Date is today in dd/MM/yyyy, the form
            // ByUserIdCurrentDate matches.
            Assert.Equal("Added", await api.PutTourPlanAsync(new ObservableCollection<TourPlan> { new TourPlan { UserId = 101, CityId = 1, ClientId = 1, Date = today } }, Api + "TourPlan/PostTour"));
            var plan = (await api.GetListAsyncList<TourPlan>(Api + "TourPlan/ByUserIdCurrentDate?id=101")).Single();
            Assert.False(plan.IsVerified);
            Assert.Equal("Dr. Anil Deshmukh", plan.ClientName);

            // A call that names the plan's Id is what flips that plan's IsVerified.
            var call = await api.PostAsyncSingle(new CallDetail { TourPlanId = plan.Id, UserId = 101, ClientId = 1, Date = today }, Api + "CallDetails");

            Assert.NotEqual(0, call.Id);
            Assert.True((await api.GetListAsyncList<TourPlan>(Api + "TourPlan/ByUserIdCurrentDate?id=101")).Single().IsVerified);
            Assert.Equal(call.Id, (await api.GetListAsyncList<CallDetail>(Api + "CallDetails/Get3ByUserId?UserId=101")).Single().Id);
        });

        [Fact]
        public Task UserMappingsOfARepresentativeNameTheManager() => Server(async api =>
        {
            // With level=0, user 101 has exactly one mapping, pointing at user 102.
            var mine = await api.GetListAsyncList<UserMapping>(Api + "UserMappings?id=101&level=0");
            Assert.Equal("Meera Shah", mine.Single().Cl);
            Assert.Equal(102, mine.Single().ReportingTo);
        });

        [Fact]
        public void SelectCityAddsACityOnceAndRefusesItAgain()
        {
            using (var run = new PhoneRun())
            {
                // Punch in comes first, because home refuses SCHEDULE until then.
                run.SignIn("9000000001");
                run.Tap("PUNCH IN");
                run.Tap("SCHEDULE");
                run.Tap("<Plus>");
                run.Tap("Select City");
                Assert.IsType<SelectCityViewModel>(run.Host.BindingContext);

                // The prompt reads the queued answer as the new name. A repeat of the same name is
                // refused, and Realm keeps one row.
                run.Answers.Enqueue("Aurangabad");
                run.Tap("+ New city");
                Assert.Contains("[Alert] Alert: City Added Successfully.", run.Alerts());
                Assert.Single(Realm.GetInstance().All<City>().Where(c => c.Name == "Aurangabad"));
                Assert.Contains("Aurangabad", run.Screen);

                run.Answers.Enqueue("Aurangabad");
                run.Tap("+ New city");
                Assert.Contains("[Alert] Alert: Aurangabad Already Exist", run.Alerts());
                Assert.Single(Realm.GetInstance().All<City>().Where(c => c.Name == "Aurangabad"));
            }
        }

        [Fact]
        public void SelectEmployeeListsTheManagersTeam()
        {
            using (var run = new PhoneRun())
            {
                run.SignIn("9000000002");
                run.Tap("PUNCH IN");
                run.Tap("REPORTS");
                run.Tap("ADD TEAM TOUR PLANS");
                // A load with the server down shows the connection alert, and the empty Errors
                // list shows the failure was handled, not thrown. Going back and tapping again
                // with the server up loads the team.
                run.WithServerDown(() => run.Tap("[entry]"));
                Assert.Contains("[Alert] Alert: Something went wrong, Please check you have an active Internet connection.Then try again.", run.Alerts());
                Assert.Empty(run.Host.Errors);
                run.Host.Do("back");
                run.Tap("[entry]");

                var employees = run.Page<SelectEmployeeViewModel>().JointUserList;
                // The team comes back in the server's order.
                Assert.Equal(new[] { "Ravi Kumar", "Amit Patil" }, employees.Select(e => e.Cl));
                Assert.Contains("Ravi Kumar", run.Screen);
            }
        }
    }
}
