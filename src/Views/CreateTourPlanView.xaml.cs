/*
 * Code-behind for a Xamarin.Forms page whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateTourPlanView : ContentPage
    {
        public CreateTourPlanView()
        {
            // Builds the page's controls from its XAML; must run before any control is used.
            InitializeComponent();
        }
    }
}
