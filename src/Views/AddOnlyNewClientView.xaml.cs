/*
 * Code-behind for a Xamarin.Forms page whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using JalneTix.Models;
using JalneTix.Controls;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AddOnlyNewClientView : ContentPage
    {
        public AddOnlyNewClientView()
        {
            // Builds the XAML-declared controls; named elements are null until this runs.
            InitializeComponent();
        }
    }
}
