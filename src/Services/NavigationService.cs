/*
 * Resolves view models from the Autofac scope, pairs each with a page found by naming convention,
 * and places the page according to the kind of main page currently shown. InitializeAsync starts
 * on the main view when the default Realm holds a UserLogin row, and on sign-in otherwise. Each
 * navigation shows the page first and only then awaits the view model's InitializeAsync with the
 * parameter, so loading runs while the page is already on screen. Going back and trimming the back
 * stack act on the navigation page inside the master-detail page when there is one.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Autofac;
using JalneTix.Interfaces;
using JalneTix.Models;
using JalneTix.ViewModels;
using JalneTix.Views;
using Realms;
using Xamarin.Forms;

namespace JalneTix.Services
{
    /// <summary>
    /// Finds the view of a view model by name (XViewModel opens Views.XView), binds it to the view model
    /// and shows it: MainView becomes the main page with the home page as its detail, the sign-in page
    /// gets its own navigation page, every other page is pushed onto the current navigation page.
    /// </summary>
    public class NavigationService : INavigationService
    {
        /// <summary>
        /// App registers view models without a lifetime, so each Resolve from this scope gives a
        /// new instance.
        /// </summary>
        readonly ILifetimeScope scope;

        public NavigationService(ILifetimeScope scope)
        {
            this.scope = scope;
        }

        public Task InitializeAsync()
        {
            if (Realm.GetInstance().All<UserLogin>().Any())
                return NavigateToAsync<MainViewModel>();
            return NavigateToAsync<SigninPageViewModel>();
        }

        public Task NavigateToAsync<TViewModel>() where TViewModel : ViewModelBase
        {
            return NavigateToAsync(typeof(TViewModel), null);
        }

        public Task NavigateToAsync<TViewModel>(object parameter) where TViewModel : ViewModelBase
        {
            return NavigateToAsync(typeof(TViewModel), parameter);
        }

        public async Task NavigateBackAsync()
        {
            var navigation = CurrentNavigationPage();
            // The root page is never popped. With only one page on the stack, this does nothing.
            if (navigation != null && navigation.Navigation.NavigationStack.Count > 1)
                await navigation.PopAsync();
        }

        public Task RemoveLastFromBackStackAsync()
        {
            var navigation = CurrentNavigationPage();
            var stack = navigation?.Navigation.NavigationStack;
            if (stack != null && stack.Count > 1)
                navigation.Navigation.RemovePage(stack[stack.Count - 2]);
            return Task.FromResult(true);
        }

        public static Type ViewTypeFor(Type viewModelType)
        {
            // For example, JalneTix.ViewModels.AllReportViewModel becomes
            // JalneTix.Views.AllReportViewModel after the first replace, and
            // JalneTix.Views.AllReportView after the second. A view model without a matching view
            // class throws here.
            var viewName = viewModelType.FullName.Replace(".ViewModels.", ".Views.").Replace("ViewModel", "View");
            return viewModelType.Assembly.GetType(viewName)
                ?? throw new InvalidOperationException("No view found for " + viewModelType.Name);
        }

        async Task NavigateToAsync(Type viewModelType, object parameter)
        {
            var page = CreatePage(viewModelType, out var viewModel);

            if (page is MainView mainView)
            {
                // The main view always gets the home page as its detail, and both view models are
                // initialised with the same parameter.
                var home = CreatePage(typeof(HomePageViewModel), out var homeViewModel);
                mainView.Detail = new WELRITECNavigationPage(home);
                // Detail is set before the main view becomes MainPage, so the first frame already
                // shows home.
                Application.Current.MainPage = mainView;
                await viewModel.InitializeAsync(parameter);
                await homeViewModel.InitializeAsync(parameter);
                return;
            }

            if (page is SigninPageView)
            {
                // Sign-in replaces the whole main page, including any master-detail page, so there
                // is nothing to go back to from it.
                Application.Current.MainPage = new WELRITECNavigationPage(page);
            }
            else
            {
                var navigation = CurrentNavigationPage();
                if (navigation != null)
                {
                    // Closes the side menu, so the pushed page is visible rather than hidden
                    // behind the open menu.
                    if (Application.Current.MainPage is MasterDetailPage masterDetail)
                        masterDetail.IsPresented = false;
                    await navigation.PushAsync(page);
                }
                else
                {
                    // Used when the main page is neither a navigation page nor a master-detail
                    // page with one as its detail.
                    Application.Current.MainPage = new WELRITECNavigationPage(page);
                }
            }
            // Runs only after the page is on screen, so data loads into a page that is already
            // visible.
            await viewModel.InitializeAsync(parameter);
        }

        Page CreatePage(Type viewModelType, out ViewModelBase viewModel)
        {
            var page = (Page)Activator.CreateInstance(ViewTypeFor(viewModelType));
            viewModel = (ViewModelBase)scope.Resolve(viewModelType);
            // The page binds to the view model before it is shown, and InitializeAsync fills it
            // afterwards.
            page.BindingContext = viewModel;
            return page;
        }

        static NavigationPage CurrentNavigationPage()
        {
            var mainPage = Application.Current?.MainPage;
            if (mainPage is MasterDetailPage masterDetail)
                return masterDetail.Detail as NavigationPage;
            return mainPage as NavigationPage;
        }
    }
}
