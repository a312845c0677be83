/*
 * Code-behind for a Xamarin.Forms page with build-time compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CallReportsView : ContentPage
    {
        public CallReportsView()
        {
            // Builds the XAML controls before any named element is used.
            InitializeComponent();
        }
    }
}
