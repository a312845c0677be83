/*
 * Code-behind for a Xamarin.Forms page with build-time compiled XAML; the constructor just loads
 * the markup.
 */
namespace JalneTix.Views {
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class LeavesToApprovedView : global::Xamarin.Forms.ContentPage {
        
        public LeavesToApprovedView() {
            // Builds the elements declared in the XAML, so named elements stay null until this
            // runs.
            this.InitializeComponent();
        }
    }
}
