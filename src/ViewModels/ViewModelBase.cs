/*
 * Base for the view models. It holds the navigation service and offers an InitializeAsync that
 * does nothing until a page overrides it to load its data. It also provides a helper that loads a
 * list through the repository behind a loading overlay, and property-change notification that
 * takes the property name from a lambda.
 */
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Acr.UserDialogs;
using JalneTix.Interfaces;
using Plugin.Connectivity;

namespace JalneTix.ViewModels
{
    public abstract class ViewModelBase : INotifyPropertyChanged
    {
        protected readonly INavigationService NavigationService;

        protected ViewModelBase(INavigationService navigationService)
        {
            NavigationService = navigationService;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public virtual Task InitializeAsync(object data)
        {
            // Task.FromResult(false) only supplies an already finished task; the bool is not
            // visible through the Task return type.
            return Task.FromResult(false);
        }

        /// <summary>
        /// Fetches the rows of a list page behind a loading message. Offline, or when the call
        /// fails, it shows the connection alert and returns null.
        /// </summary>
        protected static async Task<ObservableCollection<T>> LoadListAsync<T>(IGenericRepository repository, string loadingText, string uri)
        {
            // When offline, the code skips to the alert after this block, and a failed request
            // falls through to the same alert once its overlay is hidden. Each failure therefore
            // shows the alert exactly once.
            if (CrossConnectivity.Current.IsConnected)
            {
                try
                {
                    UserDialogs.Instance.ShowLoading(loadingText, MaskType.Black);
                    var result = await repository.GetAsyncList<T>(uri);
                    UserDialogs.Instance.HideLoading();
                    return result;
                }
                catch (Exception)
                {
                    UserDialogs.Instance.HideLoading();
                }
            }
            UserDialogs.Instance.Alert("Something went wrong, Please check you have an active internet connection.Then try again.", "Alert", "Ok");
            return null;
        }

        protected void RaisePropertyChanged<T>(Expression<Func<T>> property)
        {
            // The cast expects a member access. For example, () => CompanyName gives the name
            // "CompanyName", while a lambda with any other body shape throws InvalidCastException.
            var name = ((MemberExpression)property.Body).Member.Name;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
