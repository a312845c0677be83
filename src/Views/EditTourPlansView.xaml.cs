/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;


namespace JalneTix.Views
{

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EditTourPlansView : ContentPage
    {
        public EditTourPlansView()
        {
            // Builds the XAML-declared controls; named elements stay null until this returns.
            InitializeComponent();
        }
    }


}
