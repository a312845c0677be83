/*
 * Sets the About page title and offers a command that opens a fixed web page in the device's
 * browser.
 */
using System;
using System.Windows.Input;
using Xamarin.Forms;

namespace JalneTix.ViewModels
{
    public class AboutViewModel : BaseViewModel
    {
        public AboutViewModel()
        {
            Title = "About";
            OpenWebCommand = new Command(() => Device.OpenUri(new Uri("https://xamarin.com/platform")));
        }

        public ICommand OpenWebCommand { get; }
    }
}
