using System.Linq;
using Autofac;
using JalneTix.Interfaces;
using JalneTix.Services;
using JalneTix.ViewModels;
using Xamarin.Forms;

namespace JalneTix
{
    /// <summary>
    /// Builds the container of services and view models, then opens the home screen for a stored user
    /// or the sign-in page.
    /// </summary>
    public class App : Application
    {
        public IContainer Container { get; }

        public App()
        {
            var builder = new ContainerBuilder();
            builder.RegisterType<NavigationService>().As<INavigationService>().SingleInstance();
            builder.RegisterType<GenericRepository>().As<IGenericRepository>().SingleInstance();
            foreach (var viewModel in typeof(App).Assembly.GetTypes().Where(t => t.IsSubclassOf(typeof(ViewModelBase)) && !t.IsAbstract))
                builder.RegisterType(viewModel);
            Container = builder.Build();

            Container.Resolve<INavigationService>().InitializeAsync();
        }
    }
}
