/*
 * Code-behind for a Xamarin.Forms page whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views {
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SelectCityView : ContentPage {
        public SelectCityView() {
            // Builds the page's controls from its XAML; without it the page stays empty.
            this.InitializeComponent();
        }
    }
}
