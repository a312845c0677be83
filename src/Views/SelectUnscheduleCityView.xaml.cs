/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectUnscheduleCityView : ContentPage
    {
        public SelectUnscheduleCityView()
        {
            // Builds the XAML-declared controls, so code using them must come after this call.
            InitializeComponent();
        }
    }
}
