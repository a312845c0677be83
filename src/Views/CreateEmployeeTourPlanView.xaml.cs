/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CreateEmployeeTourPlanView : ContentPage
    {
        public CreateEmployeeTourPlanView()
        {
            // Builds the XAML-declared controls, which are null until this runs.
            InitializeComponent();
        }
    }
}
