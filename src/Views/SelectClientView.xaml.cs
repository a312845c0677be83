/*
 * Xamarin.Forms page whose constructor builds its layout from XAML compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectClientView : ContentPage
    {
        public SelectClientView()
        {
            // Creates the XAML-declared controls, so named elements are usable only after this
            // call.
            InitializeComponent();
        }

        private void Switch_Toggled(object sender, ToggledEventArgs e)
        {
        }
    }
}
