/*
 * Code-behind for a XAML page compiled at build time; construction only builds its UI.
 */
using JalneTix.Models;
using JalneTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SigninPageView : ContentPage
    {
        public SigninPageView()
        {
            // Creates the XAML-defined controls, so named elements exist only after this call.
            InitializeComponent();
        }

    }
}
