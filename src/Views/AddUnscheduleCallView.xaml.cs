/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddUnscheduleCallView : ContentPage
    {
        public AddUnscheduleCallView()
        {
            // Creates the controls defined in the XAML before the page is used.
            InitializeComponent();
        }
    }
}
