/*
 * Checks three navigation pieces in isolation: the name-based mapping from a view model type to
 * its view type, removal of the page beneath the current one from the back stack, and
 * EventToCommandBehavior passing a tapped list item to a command.
 */
using System.Collections.Generic;
using System.Linq;
using Autofac;
using JalneTix.Interfaces;
using JalneTix.Services;
using JalneTix.ViewModels;
using JalneTix.Views;
using Xamarin.Forms;
using Xunit;

namespace JalneTix.Tests
{
    public class NavigationTests
    {
        [Fact]
        public void AViewModelOpensTheViewOfTheSameName()
        {
            Assert.Equal(typeof(SelectCityView), NavigationService.ViewTypeFor(typeof(SelectCityViewModel)));
            Assert.Equal(typeof(HomePageView), NavigationService.ViewTypeFor(typeof(HomePageViewModel)));
        }

        [Fact]
        public void RemoveLastFromBackStackRemovesThePageUnderTheCurrentOne()
        {
            using (var run = new PhoneRun())
            {
                var navigation = run.Host.App.Container.Resolve<INavigationService>();
                // OnLoop runs each navigation on the host's loop; nobody is signed in, so both
                // pushes land above the sign-in page.
                run.Host.OnLoop(() => navigation.NavigateToAsync<SignOutPageViewModel>());
                var first = run.Host.CurrentPage;
                run.Host.OnLoop(() => navigation.NavigateToAsync<SignOutPageViewModel>());
                var second = run.Host.CurrentPage;

                // Removing the last back-stack entry drops the first pushed page, leaving the
                // sign-in page under the second, which keeps its view model.
                run.Host.OnLoop(() => navigation.RemoveLastFromBackStackAsync());

                var stack = second.Navigation.NavigationStack;
                Assert.Equal(new[] { typeof(SigninPageView), typeof(SignOutPageView) }, stack.Select(p => p.GetType()));
                Assert.Same(second, stack.Last());
                Assert.DoesNotContain(first, stack);
                Assert.IsType<SignOutPageViewModel>(second.BindingContext);
            }
        }

        [Fact]
        public void EventToCommandBehaviorHandsTheTappedItemToItsCommand()
        {
            using (var run = new PhoneRun())
            {
                object received = null;
                var list = new ListView { ItemsSource = new List<string> { "Pune", "Nashik" } };
                list.Behaviors.Add(new EventToCommandBehavior
                {
                    EventName = "ItemTapped",
                    Command = new Command<object>(item => received = item),
                    EventArgsConverter = new ItemTappedConverter()
                });

                // Tapping row index 1 makes ItemTappedConverter pull out the item at that row, the
                // second string, which the behavior passes to the command.
                list.NotifyRowTapped(1, null);

                Assert.Equal("Nashik", received);
            }
        }
    }
}
