/*
 * Xamarin.Forms page whose layout comes from compiled XAML; the code-behind only loads that
 * markup.
 */
using JalneTix.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace JalneTix.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ShowVisitsDetailsView : ContentPage
    {
        public ShowVisitsDetailsView()
        {
            // Builds the controls declared in XAML, so named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
