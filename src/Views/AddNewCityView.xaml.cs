/*
 * Xamarin.Forms page with no logic of its own; its content is declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddNewCityView:ContentPage
    {
        public AddNewCityView()
        {
            // Builds the page's content from its XAML.
            InitializeComponent ();
        }
    }
}
