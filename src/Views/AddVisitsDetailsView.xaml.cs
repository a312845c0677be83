/*
 * Code-behind for a Xamarin.Forms page whose layout comes from its compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddVisitsDetailsView : ContentPage
    {
        public AddVisitsDetailsView()
        {
            // Creates the controls declared in XAML, so named element fields stay null before this
            // call.
            InitializeComponent();
        }
    }
}
