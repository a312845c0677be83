/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using JalneTix.Controls;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class SignOutPageView : ContentPage
	{
        public SignOutPageView()
        {
            // Builds the XAML-defined controls; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
